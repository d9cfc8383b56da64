using UnityEngine;

/// <summary>
/// Tells whether this object is inside a trigger on the Water layer.
/// </summary>
public class WaterDetectionHandler : MonoBehaviour
{
    public bool IsInWater
    {
        get { return WaterContacts > 0; }
    }

    private int WaterLayer;
    private int WaterContacts;

    private void Awake()
    {
        WaterLayer = LayerMask.NameToLayer("Water");
    }

    private void OnTriggerEnter(Collider Other)
    {
        if (Other.gameObject.layer == WaterLayer)
        {
            WaterContacts++;
        }
    }

    private void OnTriggerExit(Collider Other)
    {
        if (Other.gameObject.layer == WaterLayer)
        {
            WaterContacts = Mathf.Max(0, WaterContacts - 1);
        }
    }
}
