using UnityEngine;

/// <summary>
/// The player on foot: walks by the movement input, turns by dragging and sprays the hose.
/// </summary>
public class PlayerHandler : MonoBehaviour
{
    /// <summary>
    /// Eye point of the walking camera; its pitch follows the drag.
    /// </summary>
    public Transform CameraPoint;
    /// <summary>
    /// The hose's water, pointing where the camera looks.
    /// </summary>
    public ParticleSystem HoseWater;

    public float WalkSpeed = 4f;
    /// <summary>
    /// Degrees turned per unit of drag.
    /// </summary>
    public float TurnSpeed = 0.25f;
    public float MaxPitch = 60f;

    public bool IsHoseActive { get; private set; }

    private float Pitch;

    public void ToggleHose()
    {
        SetHoseState(!IsHoseActive);
    }

    public void ForceDisableHose()
    {
        SetHoseState(false);
    }

    private void SetHoseState(bool Active)
    {
        IsHoseActive = Active;
        if (Active)
        {
            HoseWater.Play();
        }
        else
        {
            HoseWater.Stop();
        }
    }

    public void SetWantedRotationPlayer(Vector2 Delta)
    {
        transform.Rotate(0, Delta.x * TurnSpeed, 0);

        // Dragging up looks up.
        Pitch = Mathf.Clamp(Pitch - Delta.y * TurnSpeed, -MaxPitch, MaxPitch);
        CameraPoint.localEulerAngles = new Vector3(Pitch, 0, 0);
    }

    public Vector3 GetCameraPosition()
    {
        return CameraPoint.position;
    }

    public Quaternion GetCameraRotation()
    {
        return CameraPoint.rotation;
    }

    private void Update()
    {
        if (GameManager.Instance.IsInVehicleMode)
        {
            return;
        }

        float forward = InputManager.Instance.GetAcceleration(InputManager.MovementType.Movement);
        float sideways = InputManager.Instance.GetHorizontalTurn(InputManager.MovementType.Movement);
        transform.position += (transform.forward * forward + transform.right * sideways) * WalkSpeed * Time.deltaTime;
    }
}
