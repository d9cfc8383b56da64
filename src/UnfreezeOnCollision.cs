/*
 * Keeps a physics prop frozen and cheap until the player touches it. The first Player-tagged
 * collision clears every rigidbody constraint, turns on interpolation and enables gravity. Before
 * that happens, the visibility callbacks switch collisions, the collider and kinematic mode on and
 * off, so unseen props skip physics. After it, they only toggle interpolation. Hide and Show turn
 * every renderer in the hierarchy off or on.
 */
using UnityEngine;

public class UnfreezeOnCollision : MonoBehaviour {

    /// <summary>
    /// Set once on the first Player contact and never cleared, so the unfreeze runs once and the
    /// visibility handlers take their interpolation-only branch from then on.
    /// </summary>
    bool HasTriggered;

	void OnCollisionEnter(Collision Obj)
    {
        Rigidbody thisRigidbody = GetComponent<Rigidbody>();
        

        if (!HasTriggered && Obj.collider.CompareTag("Player"))
        {
            // Clearing constraints to None releases every frozen position and rotation axis set on
            // the prop.
            thisRigidbody.constraints = RigidbodyConstraints.None;
            thisRigidbody.interpolation = RigidbodyInterpolation.Interpolate;
            thisRigidbody.useGravity = true;
            HasTriggered = true;
        }
    }

    void OnBecameVisible()
    {
        Collider localCollider = GetComponent<Collider>();
        Rigidbody thisRigidbody = GetComponent<Rigidbody>();

        // A still-frozen prop gets collisions and dynamic physics back as it comes on screen, so
        // the player can hit it.
        if(!HasTriggered)
        {
            thisRigidbody.detectCollisions = true;
            localCollider.enabled = true;
            thisRigidbody.isKinematic = false;
        }
        else
        {
            thisRigidbody.interpolation = RigidbodyInterpolation.Interpolate;
        }
        
    }

    void OnBecameInvisible()
    {
        Collider localCollider = GetComponent<Collider>();
        Rigidbody thisRigidbody = GetComponent<Rigidbody>();

        if (!HasTriggered)
        {
            thisRigidbody.detectCollisions = false;
            localCollider.enabled = false;
            thisRigidbody.isKinematic = true;
        }
        else
        {
            // Unfrozen props keep simulating off screen; only their interpolation is switched off.
            thisRigidbody.interpolation = RigidbodyInterpolation.None;
        }
        
    }

    public void Hide()
    {
        Renderer[] allRenderers = GetComponentsInChildren<Renderer>();
        for (int i = 0; i < allRenderers.Length; i++)
        {
            allRenderers[i].enabled = false;
            Debug.Log(allRenderers[i].transform.name + " showing");
        }

    }

    public void Show()
    {
        Renderer[] allRenderers = GetComponentsInChildren<Renderer>();
        for (int i = 0; i < allRenderers.Length; i++)
        {
            allRenderers[i].enabled = true;
            Debug.Log(allRenderers[i].transform.name + " showing");
        }
            
    }
}
