using UnityEngine;

/// <summary>
/// The hose that ties the player on foot to the active vehicle's hose connection point. The
/// player is held within MaxRopeDistance of it.
/// </summary>
public class RopeHandler : MonoBehaviour
{
    public static RopeHandler Instance;

    public float MaxRopeDistance = 30f;
    public float CurRopeDistance { get; private set; }

    private void Awake()
    {
        Instance = Instance == null ? this : Instance;
    }

    // After the player has walked this frame.
    private void LateUpdate()
    {
        if (GameManager.Instance.IsInVehicleMode)
        {
            CurRopeDistance = 0;
            return;
        }

        Transform connection = VehicleManager.Instance.GetActiveVehicle().HoseConnectionPoint;
        Transform player = GameManager.Instance.Player.transform;
        Vector3 offset = player.position - connection.position;

        if (offset.magnitude > MaxRopeDistance)
        {
            player.position = connection.position + offset.normalized * MaxRopeDistance;
        }

        CurRopeDistance = Mathf.Min(offset.magnitude, MaxRopeDistance);
    }
}
