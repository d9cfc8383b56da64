using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the transforms that move with the player: the vehicle, its trailer and the placeholder
/// trailers. GameManager.SeamlessTeleport moves them all when the map loops.
/// </summary>
public class TrafficLaneManager : MonoBehaviour
{
    public static TrafficLaneManager Instance;

    public List<Transform> MonitoredTransforms { get; private set; }

    private void Awake()
    {
        Instance = Instance == null ? this : Instance;
        MonitoredTransforms = new List<Transform>();
    }

    public void AddMonitoredTransform(Transform Monitored)
    {
        // Each transform is kept once, so a teleport never moves it twice.
        if (!MonitoredTransforms.Contains(Monitored))
        {
            MonitoredTransforms.Add(Monitored);
        }
    }

    public void RemoveMonitoredTransform(Transform Monitored)
    {
        MonitoredTransforms.Remove(Monitored);
    }

    public void ClearMonitoredTransforms()
    {
        MonitoredTransforms.Clear();
    }
}
