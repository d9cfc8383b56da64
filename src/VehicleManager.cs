/*
 * Keeps the list of player vehicles and which one is active, along with driving mileage and the
 * vehicle unlocks that depend on it, and uses that state to drive the in-game speed, hose and
 * distance readouts. Awake loads saved mileage from PlayerPrefs. Update adds the active vehicle's
 * speed each frame, and about every tenth frame turns the sum into miles, drains fuel and water,
 * unlocks vehicles and times the angry comment; SaveDriveDistance writes the totals back.
 * OnVehicleChanged swaps the active vehicle and places the new one where the old one stood, with
 * index 4 going through the forklift path. Trailer attach, detach and reset add or remove a
 * ConfigurableJoint between truck and trailer, with offsets chosen by the active vehicle id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Most methods act on GetActiveVehicle, so ActiveVehicleId must be a valid index into Vehicles
/// before they run.
/// </summary>
public class VehicleManager : MonoBehaviour
{
    /// <summary>
    /// Shared access point; Update and the trailer methods also read speed and ActiveVehicleId
    /// through it rather than through this.
    /// </summary>
    public static VehicleManager Instance;

    /// <summary>
    /// The speedometer, distance and hose widgets may be left unassigned, because each matching
    /// Update method returns without doing anything when its widget is null.
    /// </summary>
    public UILabel IngameSpeedometerLabel;
    public UILabel IngameTotalDriveDistanceLabel;
    public UISprite SpecialActionButton;
    public GameObject RepairTrailerButton;
    public GameObject UnlinkTrailerButton;
    public GameObject ToggleForkliftButton;
    public GameObject raiseLowerForkliftButton;
    public UIWidget IngameSpeedometerInnerBar;

    public UILabel IngameHoseLengthLabel;
    public UIWidget IngameHoseLengthInnerBar;

    /// <summary>
    /// Shown by PlayerCollisionRegistered and hidden by Update once it has been on screen for about
    /// five seconds.
    /// </summary>
    public GameObject AngryComment;

    /// <summary>
    /// OnVehicleChanged calls toggleForklift(true) on it at the end of every call, including calls
    /// where the id was rejected.
    /// </summary>
    public Forklift forklift;

    /// <summary>
    /// Indexed by vehicle id. The index is also the suffix of the PlayerPrefs mileage key and the
    /// id tested in the per-vehicle switches, and id 4 is spawned as the forklift.
    /// </summary>
    public List<VehicleData> Vehicles = new List<VehicleData>();

    /// <summary>
    /// Only OnVehicleChanged validates a new value against the list; GetActiveVehicle indexes with
    /// it unchecked.
    /// </summary>
    public int ActiveVehicleId { get; set; }
    /// <summary>
    /// Miles over all vehicles, saved under "DriveDistance". Unlocks compare this lifetime total,
    /// not a vehicle's own Mileage, against MilageNeededToUse.
    /// </summary>
    public float TotalDriveDistance { get; set; }
    /// <summary>
    /// Gets the same increments as the lifetime total but is not saved here.
    /// </summary>
    public float TotalDriveDistanceSession { get; set; }

    private string LastDriveDistance;

    /// <summary>
    /// Copied from the active rigidbody on every FixedUpdate while in game, so
    /// RestoreLastPlayerVelocities can put back the motion from the last physics step.
    /// </summary>
    private Vector3 LastVelocity;
    private Vector3 LastAngularVelocity;

    /// <summary>
    /// Holds a sum of per-frame speeds in mph, not a distance, until the flush in Update converts
    /// it to miles.
    /// </summary>
    private float DriveDistanceSinceLastFlush;
    /// <summary>
    /// Grows by 0.05 per second of hose use and is passed to FuelManager.DrainWater at each flush.
    /// </summary>
    private float WaterAmountSinceLastFlush;
    /// <summary>
    /// Frame counter that paces the readout refresh (even values) and the flush (10 or more). It
    /// also serves as the frame count when estimating elapsed time for the angry comment.
    /// </summary>
    private int FramesSinceLastFlush;

    /// <summary>
    /// Seconds the angry comment has been showing, estimated at each flush.
    /// </summary>
    private float AngryOnScreenTime;
    private bool IsAngryOnScreen;

    /// <summary>
    /// Starts at -10, and PlayerCollisionRegistered needs 20, so the first angry comment needs
    /// about 30 seconds of counted in-game time.
    /// </summary>
    private float TimeSinceAngryOnScreen = -10;

    int LastSpeed = -1;

    /// <summary>
    /// Converts metres per second to miles per hour: 10 m/s times 2.23694 gives 22.37 mph.
    /// </summary>
    private const float MphPerMetrePerSecond = 2.23694f;

    /// <summary>
    /// The id that was active before the last OnVehicleChanged call. It is set even when the new id
    /// is rejected.
    /// </summary>
    public int PrevVehicleId;

    private void Awake()
    {
        // Keeps an existing Instance, so only the first manager to wake becomes the shared one.
        Instance = (Instance != null) ? Instance : this;

        // Get total drive distance.
        TotalDriveDistance = PlayerPrefs.GetFloat("DriveDistance", 0);

        // Load each vehicle mileage.
        for (var i = 0; i < Vehicles.Count; i++)
        {
            // Mileage is keyed by list position, so reordering Vehicles moves saved mileage onto
            // different vehicles. A missing key reads as 0.
            Vehicles[i].Mileage = PlayerPrefs.GetFloat("DriveDistance_" + i, 0);
        }
    }

    /// <summary>
    /// Runs after this object's Awake, so the loaded totals are in place when CanUseVehicle is
    /// checked.
    /// </summary>
    private void Start()
    {
        // Unlock all usable vehicles.
        for (var i = 0; i < Vehicles.Count; i++)
        {
            // Unlocks here are silent; only the unlock loop in Update shows a message.
            if (!Vehicles[i].IsUnlocked && CanUseVehicle(i))
            {
                // Set vehicle to unlocked immediately.
                Vehicles[i].IsUnlocked = true;
            }
        }
    }

    private void OnApplicationQuit()
    {
        SaveDriveDistance();
    }

    /// <summary>
    /// Saving on pause as well as on quit covers apps that are closed while paused without a quit
    /// callback.
    /// </summary>
    private void OnApplicationPause(bool isPaused)
    {
        if (TotalDriveDistance > 0)
        {
            SaveDriveDistance();
        }
    }

    /// <summary>
    /// Writes the total and each vehicle's Mileage under the same keys Awake reads, then
    /// PlayerPrefs.Save writes them to storage. OnVehicleChanged also calls this first on every
    /// switch.
    /// </summary>
    public void SaveDriveDistance()
    {
        // Dont save if no mileage has been driven.
        if (TotalDriveDistance <= 0)
        {
            // With a total of zero nothing is written, not even per-vehicle mileage.
            return;
        }

        // Save total mileage driven.
        PlayerPrefs.SetFloat("DriveDistance", TotalDriveDistance);

        // Save each vehicle mileage.
        for (var i = 0; i < Vehicles.Count; i++)
        {
            PlayerPrefs.SetFloat("DriveDistance_" + i, Vehicles[i].Mileage);
        }

        PlayerPrefs.Save();
    }

    /// <summary>
    /// SpecialActionButton must be assigned, since there is no null guard here as there is in the
    /// readout setters.
    /// </summary>
    public void SetSpecialActionButtonSprite(string SpriteName)
    {
        SpecialActionButton.spriteName = SpriteName;
    }

    public void updateTrailerButtons()
    {
        return;
    }

    public void SetTrailerRepairButton(bool Active)
    {
        return;
    }

    /// <summary>
    /// Speed arrives already formatted. For example, Update passes "37" and the label shows "37
    /// mph".
    /// </summary>
    public void UpdateSpeedLabel(string Speed)
    {
        if (IngameSpeedometerLabel == null)
        {
            return;
        }

        // Set Current Speed Label
        IngameSpeedometerLabel.text = Speed + " mph";
    }

    /// <summary>
    /// Stretches the bar by setting its right anchor to the fraction Speed/MaxSpeed of its parent,
    /// clamped to 0..1, so any speed above the maximum simply fills the bar.
    /// </summary>
    public void UpdateSpeedBar(float Speed, float MaxSpeed)
    {
        if (IngameSpeedometerInnerBar == null)
        {
            return;
        }

        IngameSpeedometerInnerBar.rightAnchor.Set(Mathf.Clamp01(Speed / (MaxSpeed)), 0);
        // Recomputes the widget's rect from the changed anchor.
        IngameSpeedometerInnerBar.ResetAndUpdateAnchors();
    }

    public void UpdateHoseLengthLabel(string Length)
    {
        if (IngameHoseLengthLabel == null)
        {
            return;
        }

        // Update passes the rope distance rounded to whole metres, so "12" is shown as "12m".
        IngameHoseLengthLabel.text = Length + "m";
    }

    public void UpdateHoseLengthBar(float Length, float MaxLength)
    {
        if (IngameHoseLengthInnerBar == null)
        {
            return;
        }

        // Uses the same anchor scheme as the speed bar: 12 of a 30 maximum puts the right edge at
        // 0.4.
        IngameHoseLengthInnerBar.rightAnchor.Set(Mathf.Clamp01(Length / (MaxLength)), 0);
        IngameHoseLengthInnerBar.ResetAndUpdateAnchors();
    }

    /// <summary>
    /// Update passes the total with two decimals, so "12.35" is shown as "12.35mi".
    /// </summary>
    public void UpdateDriveDistanceLabel(string Distance)
    {
        if (IngameTotalDriveDistanceLabel == null)
        {
            return;
        }

        // Set Total Drive Distance Label
        IngameTotalDriveDistanceLabel.text = Distance + "mi";
    }

    /// <summary>
    /// Applies the velocities that FixedUpdate last cached, which belong to whichever vehicle was
    /// active at that step. Called right after a switch, it carries the old vehicle's motion onto
    /// the new one.
    /// </summary>
    public void RestoreLastPlayerVelocities()
    {
        var player = GetActiveVehicle().SelfRigidbody;
        player.velocity = LastVelocity;
        player.angularVelocity = LastAngularVelocity;
    }

    /// <summary>
    /// Hands off to the trailer's own saved velocities, and does nothing for a vehicle without
    /// TrailerControl.
    /// </summary>
    public void RestoreLastPlayerTrailerVelocities()
    {
        var playerTrailer = GetActiveVehicle().TrailerControl;
        if (playerTrailer != null)
        {
            playerTrailer.RestoreLastVelocities();
        }
    }

    /// <summary>
    /// Caches only while in game, and skips the copy when the active vehicle has no SelfRigidbody.
    /// </summary>
    void FixedUpdate()
    {
        if (!ScreenManager.Instance.IsIngame())
            return;

        var player = GetActiveVehicle().SelfRigidbody;
        if (player != null)
        {
            LastVelocity = player.velocity;
            LastAngularVelocity = player.angularVelocity;
        }
    }

    /// <summary>
    /// Per-frame bookkeeping while in game. Speed is summed every frame, readouts refresh every
    /// second frame, and distance, fuel, unlocks and the angry-comment timer are settled at each
    /// flush.
    /// </summary>
    private void Update()
    {
        if (!ScreenManager.Instance.IsIngame())
            return;

        var playVeh = GetActiveVehicle();
        // Taking the absolute value means reversing also adds distance.
        var speed = Mathf.Abs(Instance.GetSpeed());

        // A vehicle without CarScript adds no distance and refreshes nothing, but the frame
        // counter at the end still advances.
        if (playVeh.CarScript != null)
        {
            // drive Distance
            DriveDistanceSinceLastFlush += speed;
            // Water use depends on time, not speed: four seconds of hose add 0.2.
            if (GameManager.Instance.Player.IsHoseActive)
            {
                WaterAmountSinceLastFlush += Time.deltaTime * 0.05f;
            }

            // camera follow tire drifts.
            if (playVeh.CarScript.SelfVehicleTireEffects.IsTiresSkidding())
            {
                // While the tires skid, the camera's override direction becomes the vehicle's
                // third-person camera forward.
                CameraManager.Instance.EnableOverrideVelocity(playVeh.Camera3rdPersonTransform.forward, true);
            }
            else
            {
                CameraManager.Instance.DisableOverrideVelocity(true);
            }


            // The counter is even on every second frame, so the readouts refresh at half the frame
            // rate.
            if (FramesSinceLastFlush % 2 == 0)
            {
                // update speed.
                if (GameManager.Instance.IsInVehicleMode)
                {
                    // GetSpeed is in mph; the max speed is in m/s.
                    var maxSpeed = playVeh.CarScript.GetMaxSpeed() * MphPerMetrePerSecond;

                    UpdateSpeedLabel(speed.ToString("F0"));
                    UpdateSpeedBar(speed, maxSpeed);
                }
                else
                {
                    // Outside vehicle mode the same readouts show hose length from RopeHandler
                    // instead of speed.
                    UpdateHoseLengthLabel(RopeHandler.Instance.CurRopeDistance.ToString("F0"));

                    UpdateHoseLengthBar(RopeHandler.Instance.CurRopeDistance, RopeHandler.Instance.MaxRopeDistance);
                }
            }

            // The counter is reset to 0 here and incremented at the end of the frame. After the
            // first flush, each flush therefore covers 10 frames of speeds; the first one covers
            // 11.
            if (FramesSinceLastFlush >= 10)
            {
                // convert accumulated mph into miles travelled
                DriveDistanceSinceLastFlush = DriveDistanceSinceLastFlush / 60 / 60 * Time.deltaTime;

                // save value
                TotalDriveDistance += DriveDistanceSinceLastFlush;
                // The same increment goes into the lifetime total, the session total and the
                // active vehicle's mileage.
                TotalDriveDistanceSession += DriveDistanceSinceLastFlush;
                playVeh.Mileage += DriveDistanceSinceLastFlush;

                // display value
                UpdateDriveDistanceLabel(TotalDriveDistance.ToString("F2"));

                // Fuel and water are drained only in builds that are neither Android TV nor
                // premium, and only for players with no purchase.
                if (!GameManager.Instance.IsAndroidTVBuild && !SaveDataManager.Instance.PlayerAnalytics.HasPurchasedAnything && !GameManager.Instance.IsPremiumBuild)
                {
                    FuelManager.Instance.DrainFuel(DriveDistanceSinceLastFlush);
                    FuelManager.Instance.DrainWater(WaterAmountSinceLastFlush);
                }

                // unlock vehicles
                if (!SaveDataManager.Instance.PlayerAnalytics.HasPurchasedAnything)
                {
                    // Checked at every flush, so a vehicle unlocks within about ten frames of the
                    // mileage or job count reaching its requirement. The unlock also shows a
                    // message naming the vehicle and flashes the garage selector.
                    for (var i = 0; i < Vehicles.Count; i++)
                    {
                        if (!Vehicles[i].IsUnlocked && CanUseVehicle(i))
                        {
                            // Set vehicle to unlocked immediately.
                            Vehicles[i].IsUnlocked = true;

                            // Let user know a new truck was unlocked.
                            IngameMessageManager.Instance.ShowMessage("新卡车解锁了！\n" + Vehicles[i].BikeName, 5, 1, true);

                            // Kick the garage to notify them that they have a newly unlocked vehicle.
                            GameManager.Instance.SetIngameBikeSelectFlashState();
                        }
                    }
                }

                // Deactivate AngryComment if it expires.
                if (IsAngryOnScreen)
                {
                    // Elapsed time is estimated as this frame's deltaTime times the frames since
                    // the last flush: 10 frames at 0.02 s add 0.2 s.
                    AngryOnScreenTime += Time.deltaTime * FramesSinceLastFlush;
                    // After 5 s the comment hides, and the 20 s cooldown checked by
                    // PlayerCollisionRegistered starts again from zero.
                    if (AngryOnScreenTime >= 5.0f)
                    {
                        AngryComment.SetActive(false);

                        IsAngryOnScreen = false;

                        TimeSinceAngryOnScreen = 0;
                        AngryOnScreenTime = 0;
                    }
                }
                else
                {
                    // The cooldown advances only while no comment is showing.
                    TimeSinceAngryOnScreen += Time.deltaTime * FramesSinceLastFlush;
                }

                // reset values
                DriveDistanceSinceLastFlush = 0.0f;
                WaterAmountSinceLastFlush = 0.0f;
                FramesSinceLastFlush = 0;
            }
        }

        // increment
        FramesSinceLastFlush++;
    }

    /// <summary>
    /// A collision shows the comment only after 20 s of cooldown and only when none is showing.
    /// Collisions at other times are ignored, not queued.
    /// </summary>
    public void PlayerCollisionRegistered()
    {
        // Show angry comment if it has been awhile since the last one, and one isnt on screen already.
        if (TimeSinceAngryOnScreen >= 20 && !IsAngryOnScreen)
        {
            IsAngryOnScreen = true;

            AngryOnScreenTime = 0;
            TimeSinceAngryOnScreen = 0;

            AngryComment.SetActive(true);
        }
    }

    /// <summary>
    /// True when the mileage, job and pro requirements are all met, and true in any case after a
    /// purchase or in a premium build. VehicleId must be a valid index, because HasEnoughMiles is
    /// evaluated first and indexes Vehicles.
    /// </summary>
    public bool CanUseVehicle(int VehicleId)
    {
        return ((HasEnoughMiles(VehicleId)) && (HasEnoughJobs(VehicleId)) && (HasNeededProStatus(VehicleId))) ||
            (SaveDataManager.Instance.PlayerAnalytics.HasPurchasedAnything) || GameManager.Instance.IsPremiumBuild;
    }

    public bool HasEnoughMiles(int VehicleId)
    {
        return (TotalDriveDistance >= Vehicles[VehicleId].MilageNeededToUse);

    }

    public bool HasEnoughJobs(int VehicleId)
    {
        return (CargoMissionManager.Instance.TotalJobsCompleted >= Vehicles[VehicleId].JobsNeededToUse);
    }

    public bool HasNeededProStatus(int VehicleId)
    {
        // A pro requirement is waived by any purchase or a premium build, the same conditions that
        // already make CanUseVehicle true.
        return (!Vehicles[VehicleId].ProNeededToUse || SaveDataManager.Instance.PlayerAnalytics.HasPurchasedAnything || GameManager.Instance.IsPremiumBuild);
    }

    public float MilesNeededVehicle(int VehicleId)
    {
        // Goes negative once the requirement is passed: 120 needed with 150 driven returns -30.
        return Vehicles[VehicleId].MilageNeededToUse - TotalDriveDistance;
    }

    public int JobsNeededVehicle(int VehicleId)
    {
        // Also goes negative once enough jobs have been completed.
        return Vehicles[VehicleId].JobsNeededToUse - CargoMissionManager.Instance.TotalJobsCompleted;
    }

    /// <summary>
    /// Cargo objects currently counted as loaded; addCargo keeps duplicates out.
    /// </summary>
    public List<GameObject> loadedCargo = new List<GameObject>();

    /// <summary>
    /// Re-selects the saved vehicle with ChangePos false, so nothing is moved or spawned. An
    /// out-of-range saved id only logs a warning in OnVehicleChanged.
    /// </summary>
    public void LoadSavedVehicleSelection()
    {
        var lastSelection = SaveDataManager.Instance.PlayerAnalytics.LastSelectedVehicleID;

        OnVehicleChanged(lastSelection, false);
    }

    /// <summary>
    /// Deactivates every truck and trailer container; SpawnVehicle calls this first so only the
    /// spawned vehicle ends up visible.
    /// </summary>
    public void HideAllVehicles()
    {
        for (var i = 0; i < Vehicles.Count; i++)
        {
            Vehicles[i].Container.SetActive(false);

            if (Vehicles[i].TrailerContainer != null)
            {
                Vehicles[i].TrailerContainer.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Teleports one vehicle and shows it, hiding all the others; a null Vehicle means the active
    /// one. The rigidbody is kinematic while its container is moved and activated, then released
    /// with zero velocity, so it starts at rest in the new pose.
    /// </summary>
    public void SpawnVehicle(VehicleData Vehicle, Vector3 Position, Quaternion Rotation)
    {
        HideAllVehicles();

        if (Vehicle == null)
        {
            Vehicle = GetActiveVehicle();
        }

        // Set vehicle parent gameobject transform to loading position and show it.
        Vehicle.SelfRigidbody.velocity = Vector3.zero;
        Vehicle.SelfRigidbody.angularVelocity = Vector3.zero;
        Vehicle.SelfRigidbody.isKinematic = true;
        Vehicle.Container.transform.position = Position;
        Vehicle.Container.transform.rotation = Rotation;
        Vehicle.Container.SetActive(true);
        Vehicle.SelfRigidbody.isKinematic = false;

        // clear traffic Monitored transfoms.
        TrafficLaneManager.Instance.ClearMonitoredTransforms();
        // Add the car to the traffic monitored transforms.
        TrafficLaneManager.Instance.AddMonitoredTransform(Vehicle.Container.transform);
        // Traffic monitoring is reset to just this truck and its trailer, if it has one.
        if (Vehicle.TrailerContainer != null)
        {
            TrafficLaneManager.Instance.AddMonitoredTransform(Vehicle.TrailerContainer.transform);
        }
        // Set camera target.
        CameraManager.Instance.SetFollowTarget(Vehicle.SelfRigidbody);
    }

    /// <summary>
    /// Places the vehicle the same way as SpawnVehicle, but hides no other vehicle and keeps the
    /// existing monitored traffic transforms. The previous vehicle therefore stays visible and
    /// monitored alongside the forklift.
    /// </summary>
    public void SpawnForklift(VehicleData Vehicle, Vector3 Position, Quaternion Rotation)
    {

        if (Vehicle == null)
        {
            Vehicle = GetActiveVehicle();
        }

        // Set vehicle parent gameobject transform to loading position and show it.
        Vehicle.SelfRigidbody.velocity = Vector3.zero;
        Vehicle.SelfRigidbody.angularVelocity = Vector3.zero;
        Vehicle.SelfRigidbody.isKinematic = true;
        Vehicle.Container.transform.position = Position;
        Vehicle.Container.transform.rotation = Rotation;
        Vehicle.Container.SetActive(true);
        Vehicle.SelfRigidbody.isKinematic = false;

        // Add the car to the traffic monitored transforms.
        TrafficLaneManager.Instance.AddMonitoredTransform(Vehicle.Container.transform);
        if (Vehicle.TrailerContainer != null)
        {
            TrafficLaneManager.Instance.AddMonitoredTransform(Vehicle.TrailerContainer.transform);
        }
        // Set camera target.
        CameraManager.Instance.SetFollowTarget(Vehicle.SelfRigidbody);
    }

    /// <summary>
    /// Shows the active vehicle's trailer and holds it kinematic with zero velocity while
    /// ResetTrailer moves it behind the truck. It then releases the trailer and zeroes both the
    /// truck's and the trailer's velocities. If the vehicle has no trailer container, ResetTrailer
    /// does nothing.
    /// </summary>
    public void spawnTrailer()
    {
        VehicleData Vehicle = GetActiveVehicle();
        TrailerController TrailerScript = Vehicle.TrailerControl;

        if (Vehicle.TrailerContainer != null)
        {
            // Show trailer object
            Vehicle.TrailerContainer.SetActive(true);

            // Remove trailer velocity.
            TrailerScript.SelfRigidbody.velocity = Vector3.zero;
            TrailerScript.SelfRigidbody.angularVelocity = Vector3.zero;

            // Disable physics
            TrailerScript.SelfRigidbody.isKinematic = true;
        }

        // Reset trailer behind the vehicle.
        Instance.ResetTrailer();

        // Physics is turned back on only after the trailer has been repositioned.
        if (TrailerScript != null)
        {
            // Re-enable physics.
            TrailerScript.SelfRigidbody.isKinematic = false;
        }

        // Clear player car velocity.
        Vehicle.SelfRigidbody.velocity = Vector3.zero;
        Vehicle.SelfRigidbody.angularVelocity = Vector3.zero;

        if (TrailerScript != null)
        {
            // Clear player trailer velocity.
            TrailerScript.SelfRigidbody.velocity = Vector3.zero;
            TrailerScript.SelfRigidbody.angularVelocity = Vector3.zero;
        }
    }

    /// <summary>
    /// Saves mileage, then switches the active vehicle. A valid id becomes active, is stored and
    /// saved as LastSelectedVehicleID, and becomes the camera target; with ChangePos the new
    /// vehicle is spawned at the old one's pose. An invalid id leaves ActiveVehicleId unchanged and
    /// only logs a warning.
    /// </summary>
    public void OnVehicleChanged(int NewVehicleId, bool ChangePos = true)
    {
        SaveDriveDistance();
        // Recorded before validation, so it equals ActiveVehicleId when NewVehicleId is rejected.
        PrevVehicleId = ActiveVehicleId;

        if (NewVehicleId >= 0 && Vehicles.Count > NewVehicleId)
        {
            ActiveVehicleId = NewVehicleId;

            Debug.Log("Changing to vehicle: " + NewVehicleId + " from " + PrevVehicleId);

            if (PrevVehicleId >= 0)
            {
                var NewVeh = GetActiveVehicle();
                var OldVeh = Vehicles[PrevVehicleId];

                // For id 4 the previous vehicle stays active; for any other id it and its trailer
                // are hidden.
                if (NewVehicleId != 4)
                {
                    OldVeh.Container.SetActive(false);

                    if (OldVeh.TrailerControl != null)
                    {
                        OldVeh.TrailerContainer.SetActive(false);
                    }
                }

                if (ChangePos)
                {
                    if (NewVehicleId != 4)
                    {
                        // The old container's pose is read as arguments before SpawnVehicle hides
                        // it, so the new truck appears exactly where the old one stood.
                        SpawnVehicle(NewVeh, OldVeh.Container.transform.position, OldVeh.Container.transform.rotation);
                    }
                    else
                    {
                        // The forklift is placed 1 unit up and 2.5 units along world -X from the
                        // old vehicle, keeping its rotation. These are world axes, not the truck's
                        // own left.
                        SpawnForklift(NewVeh, OldVeh.Container.transform.position + Vector3.up + (Vector3.left * 2.5f), OldVeh.Container.transform.rotation);
                    }
                }
            }

            // Runs even when ChangePos is false, so loading a saved selection still saves the id
            // and retargets the camera.
            SaveDataManager.Instance.PlayerAnalytics.LastSelectedVehicleID = NewVehicleId;
            SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
            CameraManager.Instance.SetFollowTarget(GetActiveVehicle().SelfRigidbody);
        }
        else
        {
            Debug.LogWarning("Selected player vehicle does not exist in the PlayerVehicles list!");
        }
        // Runs for rejected ids too.
        forklift.toggleForklift(true);


        // PrevVehicleId is the id from before this switch; velocities are restored only when
        // coming from ids above 4.
        if (PrevVehicleId >4)
        {
            RestoreLastPlayerVelocities();
        }
    }

    /// <summary>
    /// Indexes Vehicles directly, so an ActiveVehicleId outside the list throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public VehicleData GetActiveVehicle()
    {
        return Vehicles[ActiveVehicleId];
    }

    /// <summary>
    /// Cycles None, Stinger, Wail, Yelp, then back to None. On a vehicle without a stinger sound,
    /// ChangeSirenType forces None, so the cycle stays at None there.
    /// </summary>
    public void NextSiren()
    {
        switch (GetActiveVehicle().ActiveSirenType)
        {
            case SirenTypes.None:
                ChangeSirenType(SirenTypes.Stinger);
                break;
            case SirenTypes.Stinger:
                ChangeSirenType(SirenTypes.Wail);
                break;
            case SirenTypes.Wail:
                ChangeSirenType(SirenTypes.Yelp);
                break;
            case SirenTypes.Yelp:
                ChangeSirenType(SirenTypes.None);
                break;
        }
    }

    public void ToggleSpecialAction()
    {
        GetActiveVehicle().TrailerControl.ToggleSpecialAction();
    }

    public bool IsActiveVehicleSirenOn()
    {
        return GetActiveVehicle().ActiveSirenType != SirenTypes.None;
    }

    /// <summary>
    /// A vehicle counts as having a siren only if its stinger sound is assigned, the same test
    /// ChangeSirenType uses; a wail or yelp sound alone does not count.
    /// </summary>
    public bool HasActiveVehicleGotSiren()
    {
        var vehicle = GetActiveVehicle();
        return (vehicle.CarScript.SelfVehicleAudio.StingerSiren != null);
    }

    /// <summary>
    /// Stores the type on the active vehicle and stops every siren on every vehicle. It then plays
    /// the chosen sound and turns the siren state on, or turns the state off for None.
    /// </summary>
    public void ChangeSirenType(SirenTypes Type)
    {
        var vehicle = GetActiveVehicle();

        // dont allow sirens on vehicle that dont have the siren sound.
        if (vehicle.CarScript.SelfVehicleAudio.StingerSiren == null)
        {
            Type = SirenTypes.None;
        }

        // set type
        vehicle.ActiveSirenType = Type;

        // get new siren sound if any
        var NewSiren = SoundManager.SoundList.SirenStinger;
        // For None the switch leaves NewSiren as it was, and the None branch below does not read
        // it.
        switch (Type)
        {
            case SirenTypes.None:
                break;
            case SirenTypes.Stinger:
                NewSiren = SoundManager.SoundList.SirenStinger;
                break;
            case SirenTypes.Wail:
                NewSiren = SoundManager.SoundList.SirenWail;
                break;
            case SirenTypes.Yelp:
                NewSiren = SoundManager.SoundList.SirenYelp;
                break;
        }

        if (IngameLabelManager.Instance != null)
        {
            IngameLabelManager.Instance.UpdateLabel(IngameLabelManager.LabelType.Siren, String.Empty);
        }

        // Stopping the sirens of all vehicles, not only the active one, silences a siren left
        // playing on a vehicle driven earlier.
        for (int i = 0; i < Vehicles.Count; i++)
        {
            if (Vehicles[i].CarScript != null)
            {
                var vehicleScript = Vehicles[i].CarScript;
                if (vehicleScript.SelfVehicleAudio != null)
                {
                    if (vehicleScript.SelfVehicleAudio.StingerSiren != null)
                    {
                        vehicleScript.SelfVehicleAudio.StingerSiren.Stop();
                    }
                    if (vehicleScript.SelfVehicleAudio.WailSiren != null)
                    {
                        vehicleScript.SelfVehicleAudio.WailSiren.Stop();
                    }
                    if (vehicleScript.SelfVehicleAudio.YelpSiren != null)
                    {
                        vehicleScript.SelfVehicleAudio.YelpSiren.Stop();
                    }
                }
            }
        }
        // Each branch checks its own audio source. A vehicle lacking the chosen wail or yelp sound
        // plays nothing, and its siren state is not changed.
        if (Type != SirenTypes.None)
        {
            switch (NewSiren)
            {
                case SoundManager.SoundList.SirenStinger:
                    if (vehicle.CarScript.SelfVehicleAudio.StingerSiren != null)
                    {
                        vehicle.CarScript.SelfVehicleAudio.StingerSiren.Play();
                        vehicle.Siren.SetSirenState(true);
                    }
                    break;
                case SoundManager.SoundList.SirenWail:
                    if (vehicle.CarScript.SelfVehicleAudio.WailSiren != null)
                    {
                        vehicle.CarScript.SelfVehicleAudio.WailSiren.Play();
                        vehicle.Siren.SetSirenState(true);
                    }
                    break;
                case SoundManager.SoundList.SirenYelp:
                    if (vehicle.CarScript.SelfVehicleAudio.YelpSiren != null)
                    {
                        vehicle.CarScript.SelfVehicleAudio.YelpSiren.Play();
                        vehicle.Siren.SetSirenState(true);
                    }
                    break;
            }
        }
        else
        {
            vehicle.Siren.SetSirenState(false);
        }
    }

    /// <summary>
    /// Speed of the active vehicle in mph, from CarScript's value in m/s: 10 m/s gives 22.37.
    /// Returns 0 when CarScript is absent. Any sign from CarScript is kept, and Update takes the
    /// absolute value.
    /// </summary>
    public float GetSpeed()
    {
        var vehicle = GetActiveVehicle();
        var speed = 0.0f;

        if (vehicle.CarScript != null)
        {
            // m/s to mph
            speed = vehicle.CarScript.GetSpeed() * MphPerMetrePerSecond;
        }

        return speed;
    }

    public enum SirenTypes
    {
        None,
        Stinger,
        Wail,
        Yelp
    }

    /// <summary>
    /// Handles the trailer button. Mission step 3 blocks it. In step 0 it needs an active fire
    /// group and a successful pickupTrailer, and marks items to spawn. In other steps the truck
    /// must be within 7.5 units of its trailer. After that, a jointed trailer is unlinked, an
    /// active trailer with no joint is reset and rejoined, and an inactive one is spawned.
    /// </summary>
    public void ToggleTrailer(bool PlayerCalled = false, VehicleData Vehicle = null)
    {
        if (CargoMissionManager.Instance.missionStep == 3)
        {
            return;
        }

        if (Vehicle == null)
        {
            Vehicle = GetActiveVehicle();
        }
        if (CargoMissionManager.Instance.missionStep == 0)
        {
            if (CargoMissionManager.Instance.ActiveFireGroup == null)
            {
                return;
            }
            if (!CargoMissionManager.Instance.pickupTrailer())
            {
                return;
            }
            // Read at the end of this call to schedule spawning the fire group's items.
            spawnItem = true;
        }
        else
        {
            // Outside step 0 the truck must be within 7.5 units of its trailer; a vehicle without
            // a trailer container goes on to the null check below.
            if (GetActiveVehicle().TrailerContainer != null && Vector3.Distance(GetActiveVehicle().Container.transform.position, GetActiveVehicle().TrailerContainer.transform.position) > 7.5f)
            {
                Debug.Log("Distance Check 1 Failed");
                return;
            }
        }

        if (Vehicle.TrailerContainer != null)
        {
            // trailer is active
            if (Vehicle.TrailerControl.gameObject.activeInHierarchy)
            {

                // if trailer has joint, then we're fixed onto it so this touch will do the unlink
                if (Vehicle.CarScript.SelfJoint != null)
                {
                    UnlinkTrailer();
                    if (CargoMissionManager.Instance.ActiveFireGroup != null)
                    {
                        // The mission is told about the drop only while a fire group is active.
                        CargoMissionManager.Instance.droppedTrailer();
                    }
                    return;
                }
                else
                {
                    // remove items, reset trailer like normal.
                    RemoveTrailerItems(Vehicle);
                    DestroyJoint(Vehicle);
                    // hide button
                    updateTrailerButtons();

                    var trailer = Vehicle.TrailerControl;
                    trailer.ResetTrailer(PlayerCalled);

                    // Set Position/Rotation
                    switch (VehicleManager.Instance.ActiveVehicleId)
                    {
                        // Places the trailer relative to the truck's local position along the
                        // truck's up and forward axes; for id 0 that is 1.1 up and 1.9 back. The
                        // case follows ActiveVehicleId, not the Vehicle argument. Ids without a
                        // case, such as 4, leave the position unchanged here.
                        case 0:
                            Vehicle.TrailerContainer.transform.localPosition = Vehicle.Container.transform.localPosition + (Vehicle.Container.transform.up * 1.1f + Vehicle.Container.transform.forward * -1.9f);
                            break;
                        case 1:
                            Vehicle.TrailerContainer.transform.localPosition = Vehicle.Container.transform.localPosition + (Vehicle.Container.transform.up * 0.85f + Vehicle.Container.transform.forward * -2.25f);
                            break;
                        case 2:
                            Vehicle.TrailerContainer.transform.localPosition = Vehicle.Container.transform.localPosition + (Vehicle.Container.transform.up * 0.6f + Vehicle.Container.transform.forward * -3.5f);
                            break;
                        case 3:
                            Vehicle.TrailerContainer.transform.localPosition = Vehicle.Container.transform.localPosition + (Vehicle.Container.transform.up * 0.85f + Vehicle.Container.transform.forward * -0.8f);
                            break;
                        case 5:
                            Vehicle.TrailerContainer.transform.localPosition = Vehicle.Container.transform.localPosition + (Vehicle.Container.transform.up * 0.6f + Vehicle.Container.transform.forward * -3.5f);
                            break;
                        case 6:
                            Vehicle.TrailerContainer.transform.localPosition = Vehicle.Container.transform.localPosition + (Vehicle.Container.transform.up * 0.6f + Vehicle.Container.transform.forward * -3.5f);
                            break;
                    }
                    // The trailer takes the truck's local rotation so it is lined up before
                    // RebuildJoint runs.
                    Vehicle.TrailerContainer.transform.localEulerAngles = Vehicle.Container.transform.localEulerAngles;

                    // rebuild joint.
                    RebuildJoint(Vehicle);
                }
            }
            else
            {
                // An inactive trailer is shown and positioned through spawnTrailer, which runs
                // ResetTrailer.
                spawnTrailer();
                IngameMessageManager.Instance.ShowMessage("拖车连接！", 2, 0.1f, true);
            }
        }
        if (spawnItem)
        {
            // Invoke finds the method by name after 0.1 s, so renaming RespawnSpecificTrailerItems
            // breaks this call without any compile error.
            Invoke("RespawnSpecificTrailerItems", 0.1f);
            spawnItem = false;
        }
    }
    /// <summary>
    /// Set in step 0 of ToggleTrailer and cleared once the item spawn has been scheduled.
    /// </summary>
    private bool spawnItem;

    /// <summary>
    /// If the trailer is active, removes its items and joint, resets it, repositions it behind the
    /// truck and rejoins it; otherwise it spawns the trailer. Either way, any vehicle with a
    /// trailer container gets the attach message. A null Vehicle means the active one.
    /// </summary>
    public void ResetTrailer(bool PlayerCalled = false, VehicleData Vehicle = null)
    {
        if (Vehicle == null)
        {
            Vehicle = GetActiveVehicle();
        }

        if (Vehicle.TrailerContainer != null)
        {
            // Trailer is active
            if (Vehicle.TrailerControl.gameObject.activeInHierarchy)
            {
                RemoveTrailerItems(Vehicle);

                DestroyJoint(Vehicle);

                updateTrailerButtons();

                var trailer = Vehicle.TrailerControl;
                trailer.ResetTrailer(PlayerCalled);

                switch (Instance.ActiveVehicleId)
                {
                    // Same offsets as ToggleTrailer for ids 0 to 3; ids 5 and 6 here use 0.85 up
                    // and 2.25 back.
                    case 0:
                        Vehicle.TrailerContainer.transform.localPosition = Vehicle.Container.transform.localPosition + (Vehicle.Container.transform.up * 1.1f + Vehicle.Container.transform.forward * -1.9f);
                        break;
                    case 1:
                        Vehicle.TrailerContainer.transform.localPosition = Vehicle.Container.transform.localPosition + (Vehicle.Container.transform.up * 0.85f + Vehicle.Container.transform.forward * -2.25f);
                        break;
                    case 2:
                        Vehicle.TrailerContainer.transform.localPosition = Vehicle.Container.transform.localPosition + (Vehicle.Container.transform.up * 0.6f + Vehicle.Container.transform.forward * -3.5f);
                        break;
                    case 3:
                        Vehicle.TrailerContainer.transform.localPosition = Vehicle.Container.transform.localPosition + (Vehicle.Container.transform.up * 0.85f + Vehicle.Container.transform.forward * -0.8f);
                        break;
                    case 5:
                        Vehicle.TrailerContainer.transform.localPosition = Vehicle.Container.transform.localPosition + (Vehicle.Container.transform.up * 0.85f + Vehicle.Container.transform.forward * -2.25f);
                        break;
                    case 6:
                        Vehicle.TrailerContainer.transform.localPosition = Vehicle.Container.transform.localPosition + (Vehicle.Container.transform.up * 0.85f + Vehicle.Container.transform.forward * -2.25f);
                        break;
                }
                Vehicle.TrailerContainer.transform.localEulerAngles = Vehicle.Container.transform.localEulerAngles;

                RebuildJoint(Vehicle);
            }
            else
            {
                Debug.Log("Spawning Trailer");
                spawnTrailer();
            }
            IngameMessageManager.Instance.ShowMessage("拖车连接！", 2, 0.1f, true);
        }
    }

    /// <summary>
    /// A null Vehicle means the active one, and a vehicle without a trailer container is skipped.
    /// </summary>
    public void RemoveTrailerItems(VehicleData Vehicle = null)
    {
        if (Vehicle == null)
        {
            Vehicle = GetActiveVehicle();
        }

        if (Vehicle.TrailerContainer != null)
        {
            var trailer = Vehicle.TrailerControl;

            trailer.CleanupTrailerItems();
        }
    }

    /// <summary>
    /// Spawns item group 0, whereas RespawnSpecificTrailerItems uses the spawner id of the active
    /// fire group.
    /// </summary>
    public void RespawnTrailerItems(VehicleData Vehicle = null)
    {
        if (Vehicle == null)
        {
            Vehicle = GetActiveVehicle();
        }

        if (Vehicle.TrailerContainer != null)
        {
            var trailer = Vehicle.TrailerControl;

            trailer.SpawnTrailerItems(0);
        }
    }

    /// <summary>
    /// Called through Invoke from ToggleTrailer. It reads ActiveFireGroup when it fires 0.1 s
    /// later, so a fire group must still be active at that point.
    /// </summary>
    public void RespawnSpecificTrailerItems()
    {
        var group = CargoMissionManager.Instance.ActiveFireGroup.ItemSpawnerGroupId;
        VehicleData Vehicle = GetActiveVehicle();
        if (Vehicle.TrailerContainer != null)
        {
            var trailer = Vehicle.TrailerControl;

            trailer.SpawnTrailerItems(group);
        }
    }

    /// <summary>
    /// Removes the truck's ConfigurableJoint and clears CarScript.SelfJoint, which is the field
    /// ToggleTrailer tests to tell an attached trailer from a detached one. Unity's Destroy takes
    /// effect later in the frame, but the reference is cleared immediately.
    /// </summary>
    public void DestroyJoint(VehicleData Vehicle = null)
    {
        if (Vehicle == null)
        {
            Vehicle = GetActiveVehicle();
        }

        if (Vehicle.CarScript.SelfJoint != null)
        {
            // Only the first ConfigurableJoint found on the container is removed.
            var joint = Vehicle.Container.GetComponent<ConfigurableJoint>();
            if (joint != null)
            {
                Destroy(joint);
            }

            Vehicle.CarScript.SelfJoint = null;
        }
    }

    /// <summary>
    /// Adds a joint from the truck container to the trailer's Rigidbody unless SelfJoint is already
    /// set; ForceAddJoint adds one regardless. Place the trailer first, because the connected
    /// anchor is configured automatically from the current positions.
    /// </summary>
    public void RebuildJoint(VehicleData Vehicle = null, bool ForceAddJoint = false)
    {
        if (Vehicle == null)
        {
            Vehicle = GetActiveVehicle();
        }

        if (Vehicle.CarScript.SelfJoint == null || ForceAddJoint)
        {
            var joint = Vehicle.Container.AddComponent<ConfigurableJoint>();
            joint.connectedBody = Vehicle.TrailerContainer.GetComponent<Rigidbody>();
            switch (Instance.ActiveVehicleId)
            {
                // The anchor is in the truck's local space and follows ActiveVehicleId. Id 0
                // hitches 1.1 up and 1.9 back, the same offset ToggleTrailer and ResetTrailer
                // place the trailer at. Ids without a case keep the default zero anchor.
                case 0:
                    joint.anchor = new Vector3(0, 1.1f, -1.9f);
                    break;
                case 1:
                    joint.anchor = new Vector3(0, 0.85f, -2.25f);
                    break;
                case 2:
                    joint.anchor = new Vector3(0, 0.6f, -3.5f);
                    break;
                case 3:
                    joint.anchor = new Vector3(0, 0.0f, -0.8f);
                    break;
                case 5:
                    joint.anchor = new Vector3(0, 0.85f, -2.25f);
                    break;
                case 6:
                    joint.anchor = new Vector3(0, 0.85f, -2.25f);
                    break;
            }


                // Angular X turns about this axis, which is world up because
                // configuredInWorldSpace is set.
                joint.axis = Vector3.up;
            joint.autoConfigureConnectedAnchor = true;
            // Locking linear motion keeps the hitch point from separating.
            joint.xMotion = ConfigurableJointMotion.Locked;
            joint.yMotion = ConfigurableJointMotion.Locked;
            joint.zMotion = ConfigurableJointMotion.Locked;
            // Swing about the main axis is limited to 80 degrees each way and the secondary axis
            // to 15 degrees; the third axis is locked.
            joint.angularXMotion = ConfigurableJointMotion.Limited;
            joint.angularYMotion = ConfigurableJointMotion.Limited;
            joint.angularZMotion = ConfigurableJointMotion.Locked;
            // Projection pulls the trailer back when the solver lets it drift past the
            // constraints.
            joint.projectionMode = JointProjectionMode.PositionAndRotation;
            joint.configuredInWorldSpace = true;

            SoftJointLimit joint_angle_x_neg = new SoftJointLimit();
            joint_angle_x_neg.limit = -80;

            SoftJointLimit joint_angle_x_pos = new SoftJointLimit();
            joint_angle_x_pos.limit = 80;

            SoftJointLimit joint_angle_y = new SoftJointLimit();
            joint_angle_y.limit = 15;

            joint.lowAngularXLimit = joint_angle_x_neg;
            joint.highAngularXLimit = joint_angle_x_pos;
            joint.angularYLimit = joint_angle_y;

            switch (Instance.ActiveVehicleId)
            {
                // connectedMassScale makes the trailer count as 10 or 12 times heavier in this
                // joint's solve; ids without a case keep the default of 1.
                case 0:
                    joint.connectedMassScale = 10f;
                    break;
                case 1:
                    joint.connectedMassScale = 12f;
                    break;
                case 2:
                    joint.connectedMassScale = 10f;
                    break;
                case 3:
                    joint.connectedMassScale = 12f;
                    break;
                case 5:
                    joint.connectedMassScale = 12f;
                    break;
                case 6:
                    joint.connectedMassScale = 12f;
                    break;
            }

            joint.enablePreprocessing = false;
            // With an infinite break force the physics engine never breaks the joint, so detaching
            // goes through UnlinkTrailer or DestroyJoint.
            joint.breakForce = Mathf.Infinity;

            // Setting SelfJoint makes ToggleTrailer's next press unlink the trailer.
            Vehicle.CarScript.SelfJoint = joint;

            Vehicle.CarScript.MarkUnbreakableTrailer();
        }
    }

    public void UnlinkTrailer(bool showMessage = true)
    {
        // Detaches by calling CarScript.OnJointBreak directly with a force of 0, rather than
        // waiting for a physics break.
        GetActiveVehicle().CarScript.OnJointBreak(0);
        if (showMessage)
        {
            IngameMessageManager.Instance.ShowMessage("拖车分离！", 2, 0.1f, true);
        }
    }

    /// <summary>
    /// The vehicle is flipped by cleaning up and re-entering the level, not by rotating it; this
    /// only happens when the active vehicle has a CarScript.
    /// </summary>
    public void FlipVehicle()
    {
        var vehicle = GetActiveVehicle();
        if (vehicle.CarScript != null)
        {
            // Need to properly cleanup the level here to fix trailer issue.
            GameManager.Instance.CleanupLevel();
            GameManager.Instance.EnterGame();
        }
    }

    public void RepairVehicle()
    {
        var vehicle = GetActiveVehicle();
        if (vehicle.CarScript != null)
        {
            GetActiveVehicle().CarScript.RepairVehicle();
        }
    }

    /// <summary>
    /// Duplicates are ignored, so each cargo object is counted once.
    /// </summary>
    public void addCargo(GameObject cargo)
    {
        if (loadedCargo.Contains(cargo))
        {
            return;
        }

        loadedCargo.Add(cargo);
    }

    public void removeCargo(GameObject cargo)
    {
        if (!loadedCargo.Contains(cargo))
        {
            return;
        }
        // Starts the 3 s cooldown only when none is running (timer below zero), so repeated
        // removals do not extend it.
        if (CargoMissionManager.Instance.coolDownTimer < 0)
        {
            CargoMissionManager.Instance.coolDownTimer = 3f;
        }
        loadedCargo.Remove(cargo);
    }

    /// <summary>
    /// Empties the list without touching the cargo objects or the cooldown.
    /// </summary>
    public void clearCargo()
    {
        loadedCargo.Clear();
    }
}
