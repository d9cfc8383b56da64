using UnityEngine;

/// <summary>
/// Marks a vehicle that can drive into water; VehicleHandler looks it up.
/// </summary>
public class WaterCollisionHandler : MonoBehaviour
{
}
