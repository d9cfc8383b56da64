using UnityEngine;

/// <summary>
/// The hose that ties the player on foot to the active vehicle's hose connection point. The
/// player is held within MaxRopeDistance of it along the ground, at the player's own height.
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
        offset.y = 0;

        if (offset.magnitude > MaxRopeDistance)
        {
            Vector3 held = connection.position + offset.normalized * MaxRopeDistance;
            player.position = new Vector3(held.x, player.position.y, held.z);
        }

        CurRopeDistance = Mathf.Min(offset.magnitude, MaxRopeDistance);
    }
}
