/*
 * Relays hide and show requests to a cached array of UnfreezeOnCollision props found under this
 * object. Awake stores the instance in a static field for other code to use.
 */
using UnityEngine;

public class UnfreezeManager : MonoBehaviour {

    public static UnfreezeManager Instance;

    public UnfreezeOnCollision[] UnfreezeRigidbodies;

    // Use this for initialization
    void Awake () {
        Instance = this;
        
	}
	
    [ContextMenu("PopulateList")]
	public void PopulateList()
    {
        // The array is filled only when this menu command runs, so children added later are not
        // hidden or shown until it is run again.
        UnfreezeRigidbodies = GetComponentsInChildren<UnfreezeOnCollision>();
    }

    public void HideAllPhysicalObjects()
    {
        foreach(UnfreezeOnCollision PhysicalObject in UnfreezeRigidbodies)
        {
            PhysicalObject.Hide();
        }
    }

    public void ShowAllPhysicalObjects()
    {
        foreach (UnfreezeOnCollision PhysicalObject in UnfreezeRigidbodies)
        {
            PhysicalObject.Show();
        }
    }
}
