/*
 * Lets a cargo item attach itself to whatever it touches and, depending on that object's layer,
 * register with VehicleManager as cargo and finally freeze in place. OnCollisionEnter picks a
 * parent through SetParent, and OnCollisionExit drops it only when the object left is the recorded
 * parent. FixedUpdate waits out a startup countdown, then snaps items onto locked stacks,
 * completes delayed forced stacking and teleports fallen items home. Once
 * IsplaceholderTrailerParent is true, SetParent and OnCollisionEnter return at once, and addCargo
 * then lockObj leave the body kinematic.
 */
using UnityEngine;

public class ParentOnEnter : MonoBehaviour
{
    /// <summary>
    /// The transform last passed to SetParent; OnCollisionExit only unparents when the collider it
    /// leaves is this one.
    /// </summary>
    Transform ActiveParent;
    bool IsTrailerParent;
    /// <summary>
    /// Once true the item counts as locked: SetParent ignores all calls and collisions are skipped;
    /// addCargo and forced stacking also set it.
    /// </summary>
    public bool IsplaceholderTrailerParent;

    /// <summary>
    /// Layer indices looked up by name once in Awake and compared against collider layers.
    /// </summary>
    int CargoLayer;
    int BikeLayer;
    int placeholderTrailerLayer;
    int missionArea;

    Rigidbody SelfRigidbody;
    public bool beingCarried;
    /// <summary>
    /// Cargo item hit after startup that was already locked; FixedUpdate parents onto it once timer
    /// runs out.
    /// </summary>
    public GameObject forceCargoObj;
    /// <summary>
    /// Size of the downward force added every physics step while on a Bike-layer parent, and once
    /// in addCargo.
    /// </summary>
    public float SimulatedWeight = 800;

    /// <summary>
    /// Home position for resets, taken in Awake and raised 0.5 units.
    /// </summary>
    Vector3 startingPosition;

    /// <summary>
    /// Divided by the parent's local x scale before use, so with (0,1,0) and a parent scale of 2
    /// the local position becomes (0,0.5,0).
    /// </summary>
    public Vector3 stackPos = new Vector3(0, 1, 0);

    float timer = 1;

    float stackTimer = 1;

    /// <summary>
    /// For 1.5 seconds FixedUpdate does nothing else, cargo hits are not forced, and SetParent does
    /// not snap to stacks.
    /// </summary>
    float startupTimer = 1.5f;

    private void Awake()
    {
        CargoLayer = LayerMask.NameToLayer("CargoItems");
        BikeLayer = LayerMask.NameToLayer("Bike");
        placeholderTrailerLayer = LayerMask.NameToLayer("placeholderTrailer");
        missionArea = LayerMask.NameToLayer("missionArea");
        SelfRigidbody = GetComponent<Rigidbody>();
        SelfRigidbody.centerOfMass -= new Vector3(0, 0.15f, 0);
        startingPosition = transform.position + new Vector3(0, 0.5f, 0);
    }

    /// <summary>
    /// Skipped while carried or trailer-parented; unlike the fall reset in FixedUpdate, velocity is
    /// not cleared.
    /// </summary>
    void resetObj()
    {
        if (beingCarried || IsTrailerParent || IsplaceholderTrailerParent)
        {
            return;
        }
        transform.position = startingPosition;
        Debug.Log("Object was reset");
    }

    public void checkDistance()
    {
        if (Vector3.Distance(startingPosition, transform.position) > 50)
        {
            resetObj();
        }
    }

    void OnCollisionEnter(Collision ColData)
    {
        // Player-tagged and mission-area colliders are ignored, as is every collision once this
        // item is locked.
        if (ColData.gameObject.tag == "Player" || ColData.gameObject.layer == missionArea || IsplaceholderTrailerParent) { return; }

        // Touching ground layers deregisters the cargo, but the method carries on, so the ground
        // object may still become the parent.
        if (ColData.gameObject.layer == LayerMask.NameToLayer("Default") || ColData.gameObject.layer == LayerMask.NameToLayer("Road") || ColData.gameObject.layer == LayerMask.NameToLayer("Terrain"))
        {
            VehicleManager.Instance.removeCargo(this.gameObject);
        }

        // Only colliders with a world scale of exactly one or two in every axis can become
        // parents.
        if (ColData.transform.lossyScale != Vector3.one && ColData.transform.lossyScale != Vector3.one * 2)
        {
            return;
        }

        // A forklift blocks resetObj and removes drag so the item moves with the forks.
        if (ColData.gameObject.layer == LayerMask.NameToLayer("Forklift"))
        {
            beingCarried = true;
            SelfRigidbody.drag = 0;
            SelfRigidbody.angularDrag = 0;
            if (GetComponent<ParticleSystem>())
            {
                GetComponent<ParticleSystem>().enableEmission = false;
            }
        }
        else if (GetComponent<ParticleSystem>())
        {
            GetComponent<ParticleSystem>().enableEmission = false;
        }


        bool forceCargoObject = false;


        // Touching another cargo item only counts when that item is locked; otherwise nothing is
        // parented.
        if (ColData.gameObject.layer == CargoLayer && startupTimer < 0)
        {
            if (!ColData.gameObject.GetComponent<ParentOnEnter>().IsplaceholderTrailerParent)
            {
                return;
            }
            forceCargoObject = true;
            forceCargoObj = ColData.gameObject;
        }

        // Any collider reaching here, including ground, forklift or bike, becomes the parent.
        SetParent(ColData.transform,forceCargoObject);
    }

    void addDrag()
    {
        SelfRigidbody.drag = 10;
        SelfRigidbody.angularDrag = 10;
    }

    void OnCollisionExit(Collision ColData)
    {
        if (ColData.gameObject.tag == "Player")
        {
            return;
        }
        if (ColData.gameObject.layer == LayerMask.NameToLayer("Forklift"))
        {
            beingCarried = false;
        }


        if (ColData.gameObject == forceCargoObj)
        {
            forceCargoObj = null;
        }

        // Losing contact with stacked cargo or a mission area keeps the current parent.
        if (ColData.gameObject.layer == CargoLayer || ColData.gameObject.layer == missionArea)
        {
            return;
        }


        if (ColData.transform == ActiveParent)
        {
            SetParent(null);
        }
    }

    void FixedUpdate()
    {
        // In FixedUpdate Time.deltaTime is the fixed step, so at 0.02 s the 1.5 s countdown lasts
        // about 75 steps.
        if (startupTimer > 0)
        {
            startupTimer -= Time.deltaTime;
            return;
        }

        if (IsTrailerParent)
        {
            SelfRigidbody.AddForce(Vector3.down * SimulatedWeight);
            SelfRigidbody.drag = 0;
        }
        if (transform.parent != null)
        {
            if (transform.parent.GetComponent<ParentOnEnter>())
            {
                if (transform.parent.GetComponent<ParentOnEnter>().IsplaceholderTrailerParent && !IsplaceholderTrailerParent)
                {
                    // An item parented here during startup is snapped and locked once, with a
                    // timer of its own that the forceCargoObj countdown below does not reset.
                    if (stackTimer > 0)
                    {
                        stackTimer -= Time.deltaTime;
                    }
                    else
                    {
                        // addCargo sets IsplaceholderTrailerParent, so on the next step the
                        // condition above fails and this snap happens once.
                        transform.localPosition = stackPos / transform.parent.localScale.x;
                        transform.localEulerAngles = Vector3.zero;
                        addCargo();
                    }
                }
                else
                {
                    stackTimer = 1;
                }
            }
            else
            {
                stackTimer = 1;
            }
        }

        //"I need a timer so the position is updated after physics is done"
        if (forceCargoObj != null)
        {
            if (timer > 0)
            {
                timer -= Time.deltaTime;
            }
            else
            {
                // Passing true makes SetParent lock the item and call addCargo before the snap
                // below uses the new parent's scale.
                SetParent(forceCargoObj.transform, true);
                transform.localPosition = stackPos / transform.parent.localScale.x;
                transform.localEulerAngles = Vector3.zero;
                forceCargoObj = null;
            }
        }
        else
        {
            timer = 1;
        }


        // Applies whatever the parent or carried state, zeroing both velocities so the item does
        // not keep falling.
        if (this.transform.position.y < 10)
        {
            Debug.Log("pos under 10, resetting");
            transform.position = startingPosition;
            transform.localEulerAngles = Vector3.zero;
            SelfRigidbody.velocity = Vector3.zero;
            SelfRigidbody.angularVelocity = Vector3.zero;
        }
    }

    /// <summary>
    /// Recomputes both flags from the current parent; with a parent it can clear
    /// IsplaceholderTrailerParent, with none only IsTrailerParent is cleared.
    /// </summary>
    public void checkParent()
    {
        if (transform.parent == null)
        {
            IsTrailerParent = false;
        }
        else
        {
            GameObject NewParent = transform.parent.gameObject;

            IsTrailerParent = NewParent.layer == BikeLayer;
            IsplaceholderTrailerParent = NewParent.layer == placeholderTrailerLayer;
        }

        if (IsTrailerParent)
        {
            VehicleManager.Instance.addCargo(this.gameObject);
        }
    }

    /// <summary>
    /// A null parent only detaches and keeps the flags. Locked items go through addCargo and
    /// bike-parented items register directly; both lose their ParticleSystem.
    /// </summary>
    void SetParent(Transform ParentTransform, bool forceCargo = false)
    {
        if (IsplaceholderTrailerParent)
        {
            return;
        }
        ActiveParent = ParentTransform;
        transform.parent = ParentTransform;

        if (ParentTransform != null)
        {
            IsTrailerParent = ParentTransform.gameObject.layer == BikeLayer;
            IsplaceholderTrailerParent = ParentTransform.gameObject.layer == placeholderTrailerLayer;

            if (ParentTransform.GetComponent<ParentOnEnter>())
            {
                if (ParentTransform.GetComponent<ParentOnEnter>().IsplaceholderTrailerParent)
                {
                    if (startupTimer < 0)//so that they get position before addcargo, weird bug with item position otherwise after loading.
                    {
                        transform.localPosition = stackPos / transform.parent.localScale.x;
                        transform.localEulerAngles = Vector3.zero;
                        IsplaceholderTrailerParent = true;
                    }
                }
            }
            // Forced stacking locks the item even during startup or when the parent is not on the
            // placeholder trailer layer.
            if (forceCargo)
            {
                IsplaceholderTrailerParent = true;
            }
            if (IsplaceholderTrailerParent)
            {

                addCargo();

                if (GetComponent<ParticleSystem>())
                {
                    Destroy(GetComponent<ParticleSystem>());
                }
            }
            else if (IsTrailerParent)
            {
                VehicleManager.Instance.addCargo(this.gameObject);
                if (GetComponent<ParticleSystem>())
                {
                    Destroy(GetComponent<ParticleSystem>());
                }
            }
        }
    }
    private void addCargo()
    {
        IsplaceholderTrailerParent = true;
        VehicleManager.Instance.addCargo(this.gameObject);
        // Rotation and horizontal position are frozen but Y stays free, so the downward push can
        // settle the item before lockObj runs 0.25 s later.
        GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ;
        SelfRigidbody.AddForce(Vector3.down * SimulatedWeight);

        // Moves the item and its direct children, not deeper descendants, to layer 0.
        gameObject.layer = 0;
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.layer = 0;
        }

        Invoke("lockObj", 0.25f);
    }

    void lockObj()
    {
        // After this the item no longer moves under physics, only with its parent.
        GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotation;
        GetComponent<Rigidbody>().isKinematic = true;
        GetComponent<Rigidbody>().useGravity = false;
    }

    /// <summary>
    /// Resetting local scale to one first makes lossyScale equal the parent's world scale; a parent
    /// at 2 and a target of 1 gives a local scale of 0.5.
    /// </summary>
    void SetGlobalScale(Transform scaleObj, Vector3 globalScale)
    {
        scaleObj.localScale = Vector3.one;
        scaleObj.localScale = new Vector3(globalScale.x / scaleObj.lossyScale.x, globalScale.y / scaleObj.lossyScale.y, globalScale.z / scaleObj.lossyScale.z);
    }
}
