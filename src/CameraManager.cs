/*
 * Drives the single scene camera for menu, cutscene, driving and walking modes. SetCameraMode
 * resets the clip plane and field of view and pauses or resumes the menu music. In driving mode,
 * FixedUpdate calls UpdateIngameCam for the chase angles; it takes a heading from the follow
 * target's frame-to-frame movement or from an override velocity, then eases position, height and
 * pitch toward per-vehicle goals, while angle 1 copies the vehicle's cockpit transform. LateUpdate
 * copies the player's camera pose in walking mode. Manual zoom, height and yaw offsets run on a
 * real-time timer, and the chosen angle is stored in PlayerPrefs and restored in Start.
 */
using System.Collections;
using UnityEngine;

public class CameraManager : MonoBehaviour
{
    #region Variables

#region Singleton
    /// <summary>
    /// Set in Awake to the first instance that wakes; later instances leave it unchanged and are
    /// not destroyed. Unity's object truth test treats a destroyed instance as absent, so a new one
    /// can take over.
    /// </summary>
    public static CameraManager Instance;
#endregion

#region Camera Setup / Variable Declarations
    public Camera MainCamera;
    /// <summary>
    /// Cached from MainCamera in Awake, so MainCamera must be assigned before then; read on every
    /// ingame Update to switch the underwater overlay.
    /// </summary>
    public WaterDetectionHandler MainCameraWaterDetectionHandler { get; set; }
    public GameObject UnderwaterUIOverlay;

    public enum CameraMode
    {
        Menu,
        Cutscene,
        IngameDriving,
        IngameWalking
    }
    public CameraMode CurrentCameraMode { get; set; }

    /// <summary>
    /// Index of the driving view. FixedUpdate handles 0 to 6, but SetCameraAngle wraps any value
    /// outside 0 to 4 back to 0 and saves the result to PlayerPrefs. Start restores the saved value
    /// without that check.
    /// </summary>
    public int CameraAngle = 0;
    /// <summary>
    /// Heading in degrees about the vertical axis, from Atan2(x, z) of the smoothed velocity. It is
    /// kept while the target moves slower than 1 unit per second, so a stopped vehicle keeps its
    /// view.
    /// </summary>
    private float LastTargetAngle;
    private bool UnderwaterEffectActive = false;

    /// <summary>
    /// True while only half of the field of view above 60 is applied; see UpdateFOV.
    /// </summary>
    private bool IsHalfFOVMode = false;
    private Rigidbody ActiveFollowTarget;
    #endregion

    #region Skybox Setup
    public Transform SkyboxTransform;
    #endregion

    #region Camera Manual Control Declarations
    /// <summary>
    /// Added to the backward follow distance and clamped to -2..20. This offset and
    /// ManualHeightChange are kept when the auto-control timer runs out.
    /// </summary>
    public float ManualZoomChange = 0f;
    public float ManualHeightChange = 0f;
    /// <summary>
    /// Yaw offset in degrees. It is added to the heading only while ManualControlTimer is above
    /// zero, is not clamped, and is cleared when the timer expires.
    /// </summary>
    private float ManualAngleChange = 0f;

    /// <summary>
    /// Counts down in unscaled seconds in Update. Each manual move call resets it to
    /// WaitTimeForAutoControl.
    /// </summary>
    private float ManualControlTimer = 0f;
    public float WaitTimeForAutoControl = 5f;
    #endregion

    #region Dynamic Velocity Variables
    /// <summary>
    /// Treated as a per-frame displacement. UpdateIngameCam divides it by the unscaled frame time,
    /// so a unit forward vector at 0.02 s becomes a speed of 50, well above the 1 unit per second
    /// needed to turn the heading.
    /// </summary>
    private Vector3 VelocityOverride;
    private bool UseVelocityOverride = false;
    /// <summary>
    /// Target position plus offset from the previous UpdateIngameCam call; velocity is measured as
    /// the change from this value.
    /// </summary>
    private Vector3 LastPosition = Vector3.zero;
    private Vector3 LastVelocity = Vector3.zero;
    /// <summary>
    /// Set by SeamlessTeleport. While it is set, UpdateIngameCam skips frames in which the target
    /// is still 50 or more units from LastPosition.
    /// </summary>
    private bool HasBeenTeleported = false;
    #endregion

    #region Camera Lerping Values
    public float LerpSpeed = 10f;
    #endregion

    #region Misc
    /// <summary>
    /// Pitch bias from -1 to 0.3, driven by the target's pitch. It raises the camera 3 units and
    /// tilts the view 10 degrees per whole unit.
    /// </summary>
    private float LookChangePercent;
    /// <summary>
    /// Records whether the current override was set for a tire skid. DisableOverrideVelocity(true)
    /// clears the override only when this is set.
    /// </summary>
    private bool VeloFromTireSkid = false;

    /// <summary>
    /// Last height offset and follow distance from UpdateIngameCam. Angle 0 eases from these values
    /// on each call, and SetCameraAngle seeds them so a change of angle starts from fixed values.
    /// </summary>
    private float LastWantedHeightAdjustment;
    private float LastFPDistance;

    private bool HasCameraAngleBeenChangedThisSession = false;
    private float TimeSinceLastCameraAnalyticsLog = 0;

    /// <summary>
    /// Base field of view that UpdateFOV scales around 60.
    /// </summary>
    private float ActiveFOVFull = 60f;
    #endregion

    #endregion

    #region Functions

    #region Core

    private void Awake()
    {
        Instance = !Instance ? this : Instance;

        //Cache the camera specific water detection handler of the camera
        MainCameraWaterDetectionHandler = MainCamera.GetComponent<WaterDetectionHandler>();
        // Starting in menu mode also resets the near plane and the field of view to 60.
        SetCameraMode(CameraMode.Menu);
    }

    private void Start()
    {
        if (SoundManager.Instance != null)
        {
            // Start the ambient music on start of game.
            SoundManager.Instance.PlaySound(SoundManager.SoundList.MenuMusic, 1, 1, true);
        }

        // Restores the angle saved by SetCameraAngle. It is used unchanged until SetCameraAngle
        // runs again.
        if (PlayerPrefs.HasKey("CameraAngle"))
        {
            CameraAngle = PlayerPrefs.GetInt("CameraAngle");
        }
    }
    #endregion

    #region Camera Appearance / View
    public void SetCameraFarViewDistance(float WantedDistance)
    {
        MainCamera.farClipPlane = WantedDistance;
    }

    public void SetSkyboxScale(Vector3 WantedScale)
    {
        SkyboxTransform.localScale = WantedScale;
    }

    /// <summary>
    /// Stores the base value and reapplies the current half mode, so the value written to the
    /// camera on the line before is replaced at once.
    /// </summary>
    public void SetCameraFOV(float Amount)
    {
        ActiveFOVFull = Amount;
        MainCamera.fieldOfView = Amount;
        UpdateFOV(IsHalfFOVMode);
    }

    public void UpdateFOV(bool UseHalfed)
    {
        // Only the part above 60 is scaled. With ActiveFOVFull at 80 the increase is 20, giving 70
        // in half mode and 80 otherwise. With 40 the increase is -20, giving 50 in half mode.
        float Increase = ActiveFOVFull - 60;

        IsHalfFOVMode = UseHalfed;
        MainCamera.fieldOfView = 60 + (Increase * (UseHalfed ? 0.5f : 1f));
    }

    public void SetCameraMode(CameraMode RequestedMode)
    {
        CurrentCameraMode = RequestedMode;
        MainCamera.nearClipPlane = 0.1f;
        // Half mode is cleared before SetCameraFOV(60), so that call applies the full value and
        // every mode change leaves a plain 60 degree view.
        UpdateFOV(false);
        SetCameraFOV(60);

        // Menu resumes the menu music and both ingame modes pause it; Cutscene leaves it as it is.
        switch (RequestedMode)
        {
            case CameraMode.Menu:
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.UnPauseSound(SoundManager.SoundList.MenuMusic);
                }
                break;
            case CameraMode.IngameDriving:
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.PauseSound(SoundManager.SoundList.MenuMusic);
                }
                break;
            case CameraMode.IngameWalking:
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.PauseSound(SoundManager.SoundList.MenuMusic);
                }
                break;
        }
    }
    #endregion

    #region Camera Updates
    private void Update()
    {
        //Camera does not need to update ingame logic while the screen is not ingame
        if (!ScreenManager.Instance.IsIngame())
        {
            return;
        }

        // Restarts every 60 seconds of scaled time; NextCameraAngle also sets it back to zero.
        TimeSinceLastCameraAnalyticsLog += Time.deltaTime;
        if (TimeSinceLastCameraAnalyticsLog >= 60f)
        {
            TimeSinceLastCameraAnalyticsLog = 0f;

            if (HasCameraAngleBeenChangedThisSession)
            {                
            }
        }

        //Camera position updates
        switch (CurrentCameraMode)
        {
            case CameraMode.IngameDriving:
                // Angle 1 is also set in FixedUpdate. Setting it here keeps the cockpit view on
                // the vehicle's first-person transform on every rendered frame. The rotation eases
                // at 8 times the frame time, about 0.13 per frame at 60 fps.
                switch (CameraAngle)
                {
                    case 1:
                        MainCamera.transform.position = VehicleManager.Instance.GetActiveVehicle().Camera1stPersonTransform.position;
                        MainCamera.transform.rotation = Quaternion.Lerp(MainCamera.transform.rotation, VehicleManager.Instance.GetActiveVehicle().Camera1stPersonTransform.rotation, 4F * 2f * Time.deltaTime);
                        break;
                }
                break;
        }

        //underwater checking
        if (MainCameraWaterDetectionHandler.IsInWater)
        {
            SetUnderwaterEffects(true);
        }
        else
        {
            SetUnderwaterEffects(false);
        }

        if (ManualControlTimer > 0)
        {
            // Unscaled time lets the timer run out while the game is paused or slowed.
            ManualControlTimer -= Time.unscaledDeltaTime;

            if (ManualControlTimer <= 0)
            {
                // Expiry clears only the yaw offset; zoom and height offsets stay until a
                // user-controlled reset.
                ResetManualCameraMovement();
            }
        }
    }

    private void FixedUpdate()
    {
        // Chase angles run in the physics step so they move with the follow rigidbody.
        // ActiveFollowTarget must be set through SetFollowTarget first, or UpdateIngameCam logs an
        // error and returns. Most angles pass LerpValue 1, so the rotation snaps to its goal.
        switch (CurrentCameraMode)
        {
            case CameraMode.IngameDriving:
                switch (CameraAngle)
                {
                    case 0:
                        UpdateIngameCam(MainCamera.transform, ActiveFollowTarget, new Vector3(0, 1.5f, 0), 1, true);
                        break;
                    case 1:
                        MainCamera.transform.position = VehicleManager.Instance.GetActiveVehicle().Camera1stPersonTransform.position;
                        MainCamera.transform.rotation = Quaternion.Lerp(MainCamera.transform.rotation, VehicleManager.Instance.GetActiveVehicle().Camera1stPersonTransform.rotation, 4F * 2f * Time.deltaTime);
                        break;
                    case 2:
                        UpdateIngameCam(MainCamera.transform, ActiveFollowTarget, new Vector3(0, 1.5f, 0), 1, true);
                        break;
                    case 3:
                        UpdateIngameCam(MainCamera.transform, ActiveFollowTarget, new Vector3(0, 1.5f, 0), 1, true);
                        break;
                    case 4:
                        // Angle 4 passes the frame time as LerpValue and uses no offset, so
                        // position and rotation trail far behind. With both times at 0.02 s, the
                        // position factor is 0.02 × 0.02 × 30 = 0.012.
                        UpdateIngameCam(MainCamera.transform, ActiveFollowTarget, Vector3.zero, Time.deltaTime, true);
                        break;
                    case 5:
                        UpdateIngameCam(MainCamera.transform, ActiveFollowTarget, new Vector3(0, 1.5f, 0), 1, true);
                        break;
                    case 6:
                        UpdateIngameCam(MainCamera.transform, ActiveFollowTarget, new Vector3(0, 1.5f, 0), 1, true);
                        break;
                }
                break;
        }
    }
    #endregion

    #region Camera Manual Controls
    public void MoveAngleDelta(float Delta)
    {
        // Scaled by 2850 degrees per second of input, so a delta of 1 at 0.016 s subtracts 45.6
        // degrees. Each call restarts the timer that keeps the offset applied.
        ManualAngleChange -= Delta * 2850 * Time.deltaTime;
        ManualControlTimer = WaitTimeForAutoControl;
    }

    public void MoveZoomDelta(float Delta)
    {
        // Zoom is added to the follow distance, so positive input moves the camera back. At 170
        // per second, a delta of 1 held for 0.1 s adds 17 before the clamp.
        ManualZoomChange += Delta * 170 * Time.deltaTime;
        ManualZoomChange = Mathf.Clamp(ManualZoomChange, -2, 20);
        ManualControlTimer = WaitTimeForAutoControl;
    }

    public void MoveHeightDelta(float Delta)
    {
        ManualHeightChange -= Delta * 180 * Time.deltaTime;
        // The height offset is added to HeightAdjust and clamped to -2..5. Negative input raises
        // the camera, because the delta is subtracted.
        ManualHeightChange = Mathf.Clamp(ManualHeightChange, -2, 5);
        ManualControlTimer = WaitTimeForAutoControl;
    }

    /// <summary>
    /// With UserControlled false, as when the timer expires in Update, the zoom and height offsets
    /// are kept.
    /// </summary>
    public void ResetManualCameraMovement(bool UserControlled = false)
    {
        ManualControlTimer = 0;
        ManualAngleChange = 0;

        if (UserControlled)
        {
            ManualZoomChange = 0;
            ManualHeightChange = 0;
        }
    }
    #endregion

    #region Late Camera Updates to dodge shakiness
    void LateUpdate()
    {
        switch (CurrentCameraMode)
        {
            case CameraMode.IngameWalking:
                // LateUpdate runs after every Update, so the pose read from the player is the one
                // set this frame.
                MainCamera.transform.position = GameManager.Instance.Player.GetCameraPosition();
                MainCamera.transform.rotation = GameManager.Instance.Player.GetCameraRotation();
                break;
        }
    }
    #endregion

    #region Underwater
    public void SetUnderwaterEffects(bool Active)
    {
        // The overlay changes only when the state changes, so Update can call this every frame.
        // The flag starts false, so a first call with true turns the overlay on and a first call
        // with false does nothing.
        if (UnderwaterEffectActive != Active)
        {
            UnderwaterUIOverlay.SetActive(Active);
            UnderwaterEffectActive = Active;
        }
    }
    #endregion

    #region Teleporting Camera
    public void SeamlessTeleport(Vector3 Movement)
    {
        // LastPosition moves with the camera, so the next velocity reading does not count the jump
        // as speed.
        LastPosition += Movement;
        MainCamera.transform.position += Movement;
        // UpdateIngameCam then holds the camera until the target is within 50 units of the shifted
        // LastPosition.
        HasBeenTeleported = true;
    }
    #endregion

    #region New Velocity
    public void SetInitialCamera(Transform VehicleTransform)
    {
        // The vehicle's forward vector becomes the heading, so the first view looks along the
        // vehicle and not along a velocity taken from the previous LastPosition.
        EnableOverrideVelocity(VehicleTransform.forward);
        StartCoroutine(WaitToDisableVelocityOverride());
        // DoLerp false snaps position, heading and rotation at once. This call uses
        // ActiveFollowTarget, so SetFollowTarget has to come first.
        UpdateIngameCam(MainCamera.transform, ActiveFollowTarget, new Vector3(0, 1.5f, 0), 1, false);
    }

    IEnumerator WaitToDisableVelocityOverride()
    {
        // Waits one frame before the two seconds, so the override lasts at least one frame beyond
        // this start.
        yield return null;

        yield return new WaitForSeconds(2);

        DisableOverrideVelocity();
    }

    public void EnableOverrideVelocity(Vector3 WantedVelocity, bool TireSkid = false)
    {
        UseVelocityOverride = true;
        VelocityOverride = WantedVelocity;
        VeloFromTireSkid = TireSkid;
    }

    public void DisableOverrideVelocity(bool TireSkid = false)
    {
        // A skid call (TireSkid true) clears only an override that a skid set, so it cannot cancel
        // the one from SetInitialCamera; a plain call always clears.
        if (!TireSkid || VeloFromTireSkid)
        {
            UseVelocityOverride = false;
        }
    }

    /// <summary>
    /// Takes a heading from the target's motion, adds height and distance set per angle and per
    /// vehicle plus the manual offsets, then aims at the target with a pitch bias. With DoLerp
    /// false, every stage jumps straight to its goal.
    /// </summary>
    public void UpdateIngameCam(Transform self, Rigidbody target, Vector3 targetOffset, float LerpValue = 1, bool DoLerp = true)
    {
        if(target == null)
        {
            Debug.LogError("CAM TARGET NULL");
            return;
        }

        Vector3 Velocity = Vector3.zero;
        VehicleData ActiveVehicleData = VehicleManager.Instance.GetActiveVehicle();

        if (!UseVelocityOverride)
        {
            // Speed of the target point since the last call, in units per unscaled second.
            Velocity = (target.position + targetOffset - LastPosition) / Time.unscaledDeltaTime;
        }
        else
        {
            Velocity = VelocityOverride / Time.unscaledDeltaTime;
        }

        // Returning here leaves LastPosition unchanged, so later frames keep comparing against the
        // value SeamlessTeleport shifted.
        if (HasBeenTeleported)
        {
            if (Vector3.Distance(target.position, LastPosition) >= 50)
            {
                return;
            }
            else
            {
                HasBeenTeleported = false;
            }
        }

        LastPosition = target.position + targetOffset;
        // Only horizontal motion sets the heading.
        Velocity.y = 0;
        if (Velocity.magnitude > 1f)
        {
            // Velocity from an override eases in five times faster than normal velocity: 25
            // against 5 per unscaled second.
            LastVelocity = DoLerp ? Vector3.Lerp(LastVelocity, Velocity, (UseVelocityOverride ? 25 : 5) * Time.unscaledDeltaTime) : Velocity;
            // Atan2(x, z) gives 0 for +Z and 90 for +X.
            LastTargetAngle = Mathf.Atan2(LastVelocity.x, LastVelocity.z) * Mathf.Rad2Deg;
        }

        bool IsTowingTrailer = false;
        if (ActiveVehicleData.TrailerControl != null && ActiveVehicleData.TrailerContainer.activeSelf)
        {
            // True when an active trailer is not broken. It is what doubles the height and pushes
            // the camera further back.
            IsTowingTrailer = !ActiveVehicleData.TrailerControl.IsTrailerBroken;
        }
        float WantedHeight = target.position.y + targetOffset.y;
        float HeightAdjust = 0;
        // Height above the target by angle. Angle 0 uses 5 for most vehicles and 2.5 for vehicle
        // 4, doubled while towing, and 0 for vehicle ids outside 0 to 6. Angle 2 uses 6.5, angles
        // 3 and 4 use 9, and other angles add only the manual offset.
        switch (CameraAngle)
        {
            case 0:
                switch (VehicleManager.Instance.ActiveVehicleId)
                {
                    case 0: 
                        HeightAdjust = 5f;
                        break;
                    case 1:
                        HeightAdjust = 5f;
                        break;
                    case 2:
                        HeightAdjust = 5;
                        break;
                    case 3:
                        HeightAdjust = 5;
                        break;
                    case 4:
                        HeightAdjust = 2.5f;
                        break;
                    case 5:
                        HeightAdjust = 5;
                        break;
                    case 6:
                        HeightAdjust = 5;
                        break;
                }
                if(IsTowingTrailer)
                {
                    HeightAdjust *= 2;
                }
                break;
            case 2:
                HeightAdjust = 6.5f;
                break;
            case 3:
            case 4:
                HeightAdjust = 9;
                break;
        }
        HeightAdjust += ManualHeightChange;
        
        if(CameraAngle == 0)
        {
            // Angle 0 eases from the last value at the frame-time rate, about 0.02 per step at
            // 0.02 s, so starting to tow raises the height gradually from 5 toward 10.
            HeightAdjust = DoLerp ? Mathf.Lerp(LastWantedHeightAdjustment, HeightAdjust, Time.deltaTime) : HeightAdjust;
        }
        LastWantedHeightAdjustment = HeightAdjust;

        WantedHeight += HeightAdjust;
        float WantedRotation = self.eulerAngles.y;
        // Turns toward the heading, plus the manual yaw while its timer runs, at 3 times the
        // unscaled frame time. Without lerp it snaps to the heading alone.
        WantedRotation = DoLerp ? Mathf.LerpAngle(WantedRotation, LastTargetAngle + (ManualControlTimer <= 0 ? 0 : ManualAngleChange), 2f * 1.5f * Time.unscaledDeltaTime) : LastTargetAngle;

        Quaternion CurrentRotation = Quaternion.Euler(0, WantedRotation, 0);

        Vector3 WantedPosition = target.position;
        
        // 20 stays for vehicle ids outside 0 to 6. Listed vehicles use 12, or 25 while towing, and
        // vehicle 4 uses about half of that.
        float BackwardOffsetAmount = 20;
        switch (VehicleManager.Instance.ActiveVehicleId)
        {
            case 0: //Police
                BackwardOffsetAmount = IsTowingTrailer ? 25 : 12;
                break;
            case 1: //FireTruck
                BackwardOffsetAmount = IsTowingTrailer ? 25 : 12;
                break;
            case 2: //Ambulance
                BackwardOffsetAmount = IsTowingTrailer ? 25 : 12;
                break;
            case 3: //Towtruck
                BackwardOffsetAmount = IsTowingTrailer ? 25 : 12;
                break;
            case 4: //BatterySwapper
                BackwardOffsetAmount = IsTowingTrailer ? 12.5f : 6;
                break;
            case 5: //K9
                BackwardOffsetAmount = IsTowingTrailer ? 25 : 12;
                break;
            case 6: //Rescue
                BackwardOffsetAmount = IsTowingTrailer ? 25 : 12;
                break;
        }
        BackwardOffsetAmount += ManualZoomChange;

        if (CameraAngle == 0)
        {
            // Eased the same way as the height, starting from LastFPDistance, which SetCameraAngle
            // seeds.
            BackwardOffsetAmount = Mathf.Lerp(LastFPDistance, BackwardOffsetAmount, Time.deltaTime);
        }
        LastFPDistance = BackwardOffsetAmount;

        // Angle 0 sits behind along the heading at the eased distance. Angle 2 sits 4.5 units to
        // the left and 6.5 back relative to the vehicle's third-person transform. Angles 3 to 6
        // sit a fixed 15 units behind and ignore zoom. Any other angle keeps the target's
        // horizontal position.
        switch (CameraAngle)
        {
            case 0:
                WantedPosition -= CurrentRotation * (Vector3.forward * BackwardOffsetAmount); //Move the camera backwards to match the velocity angle
                break;
            case 2:
                Transform Cam = ActiveVehicleData.Camera3rdPersonTransform;
                WantedPosition += -Cam.right * (4.5f) + -Cam.forward * 6.5f;
                break;
            case 3:
            case 4:
                WantedPosition -= CurrentRotation * (Vector3.forward * 15);
                break;
            case 5:
                WantedPosition -= CurrentRotation * (Vector3.forward * 15);
                break;
            case 6:
                WantedPosition -= CurrentRotation * (Vector3.forward * 15);
                break;
        }
        WantedPosition.y = WantedHeight;
        // The bias shifts the height by -3 to +0.9 units.
        WantedPosition.y += LookChangePercent * 3;
        // With LerpValue 1 and smoothDeltaTime at 1/60, the factor is 0.5 per call.
        self.position = DoLerp ? Vector3.Lerp(self.position, WantedPosition, LerpValue * Time.smoothDeltaTime * 30f) : WantedPosition;

        // Aims 1.5 units above the target point, or 0.75 units for the side view of angle 2.
        Quaternion WantedDirection = Quaternion.LookRotation(target.position + targetOffset + (Vector3.up * (CameraAngle != 2 ? 1.5f : 0.75f)) - self.position);
        float TargetXRotation = target.rotation.eulerAngles.x;
        // Yaw gap between the vehicle and the camera. Above 90 degrees the vehicle faces the
        // camera, so the pitch response below is reversed.
        float TargetYRotation = Mathf.Abs(Mathf.DeltaAngle(target.rotation.eulerAngles.y, WantedRotation));
        float AmountPerSecond = 2f * Time.unscaledDeltaTime;
        // This gives hysteresis: a pitch must pass 15 degrees to start the bias and can drop to 5
        // degrees before the bias starts to fade.
        float WantedDivider = LookChangePercent != 0 ? 5f : 15f;
        // eulerAngles.x runs from 0 to 360, so one pitch direction falls between WantedDivider and
        // 180 and the other between 180 and 360 minus WantedDivider. The bias moves by 2 per
        // unscaled second, is capped at 0.3 one way and -1 the other, and returns toward 0 at the
        // same rate when the pitch is small.
        if (TargetYRotation <= 90f)
        {

            if (TargetXRotation >= WantedDivider && TargetXRotation <= 180)
            {
                LookChangePercent = LookChangePercent + AmountPerSecond < 0.3f ? LookChangePercent + AmountPerSecond : 0.3f;
            }
            else if (TargetXRotation <= 360 - WantedDivider && TargetXRotation > 180)
            {
                LookChangePercent = LookChangePercent - AmountPerSecond > -1 ? LookChangePercent - AmountPerSecond : -1;
            }
            else
            {
                if (LookChangePercent > 0)
                {
                    LookChangePercent = LookChangePercent - AmountPerSecond > 0 ? LookChangePercent - AmountPerSecond : 0;
                }
                else if (LookChangePercent < 0)
                {
                    LookChangePercent = LookChangePercent + AmountPerSecond < 0 ? LookChangePercent + AmountPerSecond : 0;
                }
            }
        }
        else
        {
            if (TargetXRotation >= WantedDivider && TargetXRotation <= 180)
            {
                LookChangePercent = LookChangePercent - AmountPerSecond > -1 ? LookChangePercent - AmountPerSecond : -1;
            }
            else if (TargetXRotation <= 360 - WantedDivider && TargetXRotation > 180)
            {
                LookChangePercent = LookChangePercent + AmountPerSecond < 0.3f ? LookChangePercent + AmountPerSecond : 0.3f;
            }
            else
            {
                if (LookChangePercent > 0)
                {
                    LookChangePercent = LookChangePercent - AmountPerSecond > 0 ? LookChangePercent - AmountPerSecond : 0;
                }
                else if (LookChangePercent < 0)
                {
                    LookChangePercent = LookChangePercent + AmountPerSecond < 0 ? LookChangePercent + AmountPerSecond : 0;
                }
            }
        }
        // Tilts the view by between -10 and +3 degrees.
        WantedDirection *= Quaternion.Euler(new Vector3(LookChangePercent * 10, 0, 0));
        // LerpValue 1 snaps to the goal; angle 4's small value lets the rotation trail behind.
        self.rotation = DoLerp ? Quaternion.Lerp(self.rotation, WantedDirection, LerpValue) : WantedDirection;
    }

    public void SetFollowTarget(Rigidbody Target)
    {
        ActiveFollowTarget = Target;
    }
    #endregion

    #region Camera Control
    public void SetCameraAngle(int AngleID, bool IsUserSet = false)
    {
        // Wraps CameraAngle back to 0 when it is outside 0 to 4, so NextCameraAngle cycles from 4
        // to 5 and then to 0.
        if (CameraAngle < 0 || CameraAngle >= 5)
        {
            CameraAngle = 0;
        }

        bool IsTowingTrailer = false;
        // Here towing needs only a trailer control whose trailer is not broken.
        if (VehicleManager.Instance.GetActiveVehicle().TrailerControl != null)
        {
            IsTowingTrailer = !VehicleManager.Instance.GetActiveVehicle().TrailerControl.IsTrailerBroken;
        }

        switch (CurrentCameraMode)
        {
            case CameraMode.IngameDriving:
                // Each angle sets the near plane and half FOV mode, and seeds the distance and
                // height that angle 0 eases from. A change made by the user also shows a short
                // message naming the angle.
                switch (CameraAngle)
                {
                    case 0: //normal
                        MainCamera.nearClipPlane = 0.1f;
                        UpdateFOV(false);
                        LastFPDistance = IsTowingTrailer ? 22 : 9;
                        LastWantedHeightAdjustment = IsTowingTrailer ? 11 : 5;

                        if (IsUserSet)
                        {
                            IngameMessageManager.Instance.ShowMessage("全景视角", 1, 0.20f, true);
                        }
                        break;
                    case 1: //inside
                        // A 0.01 near plane keeps geometry very close to the camera visible; only
                        // this angle halves the FOV increase.
                        MainCamera.nearClipPlane = 0.01f;
                        UpdateFOV(true);
                        LastFPDistance = IsTowingTrailer ? 28 : 9.5f;
                        LastWantedHeightAdjustment = 0;
                        if (IsUserSet)
                        {
                            IngameMessageManager.Instance.ShowMessage("第一人称视角", 1, 0.20f, true);
                        }
                        break;
                    case 2:  //hood
                        MainCamera.nearClipPlane = 0.1f;
                        UpdateFOV(false);
                        LastFPDistance = IsTowingTrailer ? 28 : 9.5f;
                        LastWantedHeightAdjustment = 6.5f;
                        if (IsUserSet)
                        {
                            IngameMessageManager.Instance.ShowMessage("侧视视角", 1, 0.20f, true);
                        }
                        break;
                    case 3: //back
                        MainCamera.nearClipPlane = 0.1f;
                        UpdateFOV(false);
                        LastFPDistance = IsTowingTrailer ? 28 : 9;
                        LastWantedHeightAdjustment = 9;
                        if (IsUserSet)
                        {
                            IngameMessageManager.Instance.ShowMessage("远视视角", 1, 0.20f, true);
                        }
                        break;
                    case 4: //FlightChase
                        MainCamera.nearClipPlane = 0.1f;
                        UpdateFOV(false);
                        LastFPDistance = 0;
                        LastWantedHeightAdjustment = 9;
                        if (IsUserSet)
                        {
                            IngameMessageManager.Instance.ShowMessage("电影追逐视角", 1, 0.20f, true);
                        }
                        break;
                }
                break;
        }

        // Start reads the stored value back.
        PlayerPrefs.SetInt("CameraAngle", CameraAngle);
    }

    public void NextCameraAngle()
    {
        // Marks the session for the analytics timer and restarts its 60 second count.
        HasCameraAngleBeenChangedThisSession = true;
        TimeSinceLastCameraAnalyticsLog = 0;

        this.CameraAngle++;
        SetCameraAngle(CameraAngle, true);
    }
    #endregion

    #endregion
}
