/*
 * Controls one vehicle. Awake caches its physics and EVP components and records the spawn pose,
 * and Start resets the vehicle to that pose. Each frame it passes touch input to the controller
 * while it is the active, driven vehicle, and on map 0 it wraps the world once the vehicle crosses
 * half the map size. A hit from an AI-tagged object makes the trailer joint unbreakable for a few
 * physics steps. FixedUpdate then restores a break force chosen by the active vehicle id, and
 * OnJointBreak passes real breaks on to the trailer.
 */
using UnityEngine;

public class VehicleHandler : MonoBehaviour {

    public Rigidbody SelfRigidbody { get; set; }
    public EVP.VehicleController SelfVehicleController { get; set; }
    public EVP.VehicleDamage SelfVehicleDamage { get; set; }
    public WaterCollisionHandler SelfWaterCollisionHandler { get; set; }
    public EVP.VehicleAudio SelfVehicleAudio { get; set; }
    public EVP.VehicleTireEffects SelfVehicleTireEffects { get; set; }

    public float CurrentSpeed { get; private set; }

    public ConfigurableJoint SelfJoint { get; set; }

    private Vector3 SpawnPosition;
    private Quaternion SpawnRotation;

    public GameObject LinkedTrailer;
    /// <summary>
    /// Counts down the physics steps left before the joint's break force is restored; it only
    /// matters while IsTrailerUnbreakable is true.
    /// </summary>
    private int FixedUpdatesUntilBreakable;
    
    /// <summary>
    /// Side length of a wrap area centred on the origin. The edges sit at ±MapSize/2, which is 2248
    /// with the default, and a value of 0 or less turns wrapping off.
    /// </summary>
    public float MapSize = 4496f;

    // Use this for initialization
    void Awake () {

        SelfRigidbody = GetComponent<Rigidbody>();
        SelfVehicleController = GetComponent<EVP.VehicleController>();
        SelfVehicleDamage = GetComponent<EVP.VehicleDamage>();        
        SelfWaterCollisionHandler = GetComponent<WaterCollisionHandler>();
        SelfVehicleAudio = GetComponent<EVP.VehicleAudio>();
        SelfVehicleTireEffects = GetComponent<EVP.VehicleTireEffects>();
        // Captured in Awake, before Start calls ResetVehicle, so the reset returns the vehicle to
        // its pose as the scene loaded.
        SpawnPosition = transform.position;
        SpawnRotation = transform.rotation;
        SelfJoint = GetComponent<ConfigurableJoint>();
    }

    private void Start()
    {
        ResetVehicle();
    }

    // Update is called once per frame
    void Update()
    {
        // The touch pedals and steering reach the vehicle only while it is driven.
        bool isDriven = VehicleManager.Instance.GetActiveVehicle().CarScript == this && GameManager.Instance.IsInVehicleMode;
        if (SelfVehicleController != null)
        {
            SelfVehicleController.throttleInput = isDriven ? InputManager.Instance.GetAcceleration(InputManager.MovementType.Movement) : 0;
            SelfVehicleController.steerInput = isDriven ? InputManager.Instance.GetHorizontalTurn(InputManager.MovementType.Movement) : 0;
        }

        if (GameManager.Instance.ActiveMapID == 0)
        {
            Vector3 vehiclePos = transform.position;
            if (MapSize > 0)
            {
                if (vehiclePos.x >= MapSize / 2 || vehiclePos.x <= -(MapSize / 2) || vehiclePos.z >= MapSize / 2 || vehiclePos.z <= -(MapSize / 2))
                {
                    // newPos is a shift of one map width for each axis crossed, not a position.
                    // For example, x = 2300 is above 2248, so newPos becomes (-4496, 0, 0). How
                    // the shift is applied is up to SeamlessTeleport.
                    Vector3 newPos = Vector3.zero;
                    if (vehiclePos.x > MapSize / 2)
                    {
                        newPos.x -= MapSize;
                    }
                    else if (vehiclePos.x < -(MapSize / 2))
                    {
                        newPos.x += MapSize;
                    }

                    // x and z are tested separately, so crossing at a corner shifts both axes in a
                    // single teleport.
                    if (vehiclePos.z > MapSize / 2)
                    {
                        newPos.z -= MapSize;
                    }
                    else if (vehiclePos.z < -(MapSize / 2))
                    {
                        newPos.z += MapSize;
                    }
                    GameManager.Instance.SeamlessTeleport(newPos);
                }
            }
        }
    }

    public bool IsTrailerUnbreakable { get; set; }

    /// <summary>
    /// An infinite breakForce keeps the trailer joint intact during the countdown. The call does
    /// nothing when the vehicle has no ConfigurableJoint.
    /// </summary>
    public void MarkUnbreakableTrailer(int FixedUpdates = 5)
    {
        if(SelfJoint != null)
        {
            IsTrailerUnbreakable = true;
            FixedUpdatesUntilBreakable = FixedUpdates;
            SelfJoint.breakForce = float.PositiveInfinity;
        }
    }

    private void FixedUpdate()
    {
        if(SelfJoint != null)
        {
            if(IsTrailerUnbreakable)
            {
                // Decremented once per physics step; with the default of 5, the force is restored
                // on the fifth FixedUpdate after marking.
                FixedUpdatesUntilBreakable--;
                if(FixedUpdatesUntilBreakable <= 0)
                {
                    // Chooses by the active vehicle's id, not this vehicle's. An id with no case,
                    // such as 4, assigns nothing, so breakForce stays infinite after the flag
                    // clears.
                    switch (VehicleManager.Instance.ActiveVehicleId)
                    {
                        case 0:
                            SelfJoint.breakForce = 500000;
                            break;
                        case 1:
                            SelfJoint.breakForce = 500000;
                            break;
                        case 2:
                            SelfJoint.breakForce = 500000;
                            break;
                        case 3:
                            SelfJoint.breakForce = 750000;
                            break;
                        case 5:
                            SelfJoint.breakForce = 500000;
                            break;
                        case 6:
                            SelfJoint.breakForce = 500000;
                            break;
                    }
                    
                    FixedUpdatesUntilBreakable = 0;
                    IsTrailerUnbreakable = false;
                }
            }
            
        }
    }
    public void OnCollisionEnter(Collision CollisionData)
    {
        if(CollisionData.collider.CompareTag("AI"))
        {
            // Each AI contact restarts the five-step window, so repeated hits keep the joint
            // protected for as long as they continue.
            MarkUnbreakableTrailer(5);
            VehicleManager.Instance.PlayerCollisionRegistered();
        }
    }

    public void OnJointBreak(float breakForce)
    {
        // Gated by the active vehicle's trailer container, whichever vehicle's joint reported the
        // break.
        if(VehicleManager.Instance.GetActiveVehicle().TrailerContainer.activeInHierarchy)
        {
            if (LinkedTrailer != null)
            {
                if (SelfJoint != null)
                {
                    // While breakForce is still infinite, VehicleManager rebuilds the joint and
                    // the trailer is not told it broke.
                    if (SelfJoint.breakForce != float.PositiveInfinity)
                    {
                        // A zero force removes the ConfigurableJoint here before the trailer is
                        // notified.
                        if (breakForce == 0)
                        {
                            Destroy(GetComponent<ConfigurableJoint>());
                        }
                        LinkedTrailer.GetComponent<TrailerController>().OnTrailerBreak(breakForce);
                    }
                    else
                    {
                        VehicleManager.Instance.RebuildJoint(null, true);
                    }
                }

            }
        }
    }

    /// <summary>
    /// Stops all motion and keeps only the yaw, setting the vehicle upright on its current heading
    /// in place. For example, euler (170, 90, 180) becomes (0, 90, 0).
    /// </summary>
    public void FlipVehicle()
    {
        if(SelfRigidbody != null)
        {
            SelfRigidbody.velocity = Vector3.zero;
            SelfRigidbody.angularVelocity = Vector3.zero;
        }
        

        float heading = GetFixedDegrees(transform.rotation.eulerAngles.y);

        transform.rotation = Quaternion.Euler(new Vector3(0f, heading, 0f));
    }

    public void ResetVehicle()
    {
        // The pose is restored only when a Rigidbody exists, but damage is repaired in either
        // case.
        if(SelfRigidbody != null)
        {
            SelfRigidbody.velocity = Vector3.zero;
            SelfRigidbody.angularVelocity = Vector3.zero;

            transform.position = SpawnPosition;
            transform.rotation = SpawnRotation;
        }

        RepairVehicle();
    }

    public void RepairVehicle()
    {
        if (SelfVehicleDamage != null) SelfVehicleDamage.Repair();
    }

    public float GetSpeed()
    {
        if (SelfVehicleController != null)
        {
            return SelfVehicleController.speed;
        }
        
        return 0f;
    }

    public float GetMaxSpeed()
    {
        if (SelfVehicleController != null)
        {
            return SelfVehicleController.maxSpeedForward;
        }

        return 0f;
    }

    public float GetAccel()
    {
        if (SelfVehicleController != null)
        {
            // Reports drive force relative to 12500; for example, a maxDriveForce of 25000 gives
            // 2.
            return SelfVehicleController.maxDriveForce / 12500f;
        }

        return 0f;
    }

    public float GetRollDegrees()
    {
        if (SelfRigidbody != null)
        {
            // Local Euler angles come back in 0..360; normalising turns a slight roll of 350 into
            // -10.
            return GetFixedDegrees(SelfRigidbody.transform.localEulerAngles.z);
        }

        return 0f;
    }

    public float GetPitchDegrees()
    {
        if (SelfRigidbody != null)
        {
            return GetFixedDegrees(SelfRigidbody.transform.localEulerAngles.x);
        }

        return 0f;
    }

    /// <summary>
    /// Wraps any angle into (-180, 180]. For example, -30 becomes 330 and then -30, and 725 becomes
    /// 5. Exactly 360 passes both loops and ends as 0.
    /// </summary>
    public float GetFixedDegrees(float Angle)
    {
        while (Angle < 0f)
        {
            Angle += 360f;
        }

        while (Angle > 360f)
        {
            Angle -= 360f;
        }

        //turn from 0-360 to -180 to 180
        if (Angle > 180f)
        {
            Angle -= 360f;
        }

        return Angle;
    }
}
