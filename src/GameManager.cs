/*
 * Holds the game's top-level state and switches between its phases: Start shows the menu, SetMap
 * picks the active map root, and EnterGame spawns the active vehicle at that map's spawn point,
 * applies the saved control method, enters vehicle mode and then opens either the control-select
 * screen (paused) or the in-game screen. Pausing always goes through SetPausedState, which sets
 * Time.timeScale to 0 or 1, and the backscreen, refuel and mission screens call it. SetVehicleMode
 * swaps the on-foot player, the camera mode and the driving or walking controls, and
 * SeamlessTeleport shifts everything that follows the player by one vector.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the game as a whole: the maps, entering and leaving the game, pausing, the control
/// method, getting in and out of the vehicle and the map loop's teleport.
/// </summary>
public class GameManager : MonoBehaviour
{
    public static GameManager Instance;

    public enum ControlMethods
    {
        Joystick,
        Tilt
    }

    [Header("Build flags")]
    public bool IsPremiumBuild = false;
    public bool IsAndroidTVBuild = false;

    /// <summary>
    /// The player on foot.
    /// </summary>
    public PlayerHandler Player;

    /// <summary>
    /// One root and one spawn point per map, indexed by map id.
    /// </summary>
    public List<GameObject> MapRoots = new List<GameObject>();
    public List<Transform> MapSpawnPoints = new List<Transform>();

    [Header("Ingame controls")]
    public GameObject VehicleControls;
    public GameObject WalkingControls;
    public GameObject JoystickControlSet;
    public GameObject TiltControlSet;
    public GameObject LeftControlGroup;
    public GameObject RightControlGroup;
    public GameObject RepairTrailerButtonFlash;
    public GameObject BikeSelectFlash;

    [Header("Links")]
    public string MoreGamesURL;
    public string RateURL;

    public int ActiveMapID { get; set; }
    public bool IsInVehicleMode { get; set; }
    public bool InterstitialWanted { get; set; }
    public float TimeSincePaused { get; set; }
    public ControlMethods ControlMethod { get; private set; }

    private bool WasPausedBeforeBackscreen;

    private void Awake()
    {
        // The first instance to wake keeps the slot; any later one leaves Instance unchanged.
        Instance = Instance == null ? this : Instance;
    }

    private void Start()
    {
        ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Menu);
    }

    /// <summary>
    /// Time.deltaTime is 0 while timeScale is 0, and every SetPausedState call resets the value, so
    /// it measures unpaused time since the last pause or resume.
    /// </summary>
    private void Update()
    {
        // Counts only unpaused time.
        TimeSincePaused += Time.deltaTime;

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape toggles: if the backscreen is on top it closes, otherwise it opens.
            SetBackscreenState(!ScreenManager.Instance.IsScreenTopmost(ScreenManager.ScreenType.Backscreen));
        }
    }

    public void SetMap(int MapID)
    {
        ActiveMapID = MapID;
        // Only the root whose index equals MapID stays active; with MapID 2 of 3 roots, roots 0
        // and 1 are turned off.
        for (var i = 0; i < MapRoots.Count; i++)
        {
            MapRoots[i].SetActive(i == MapID);
        }
    }

    public void EnterGame()
    {
        var vehicle = VehicleManager.Instance.GetActiveVehicle();
        // ActiveMapID must be a valid index into MapSpawnPoints, so SetMap has to have run with a
        // matching id first.
        var spawnPoint = MapSpawnPoints[ActiveMapID];
        VehicleManager.Instance.SpawnVehicle(vehicle, spawnPoint.position, spawnPoint.rotation);

        SetControlMethod(SaveDataManager.Instance.PlayerSettings.ControlMethod);
        // Vehicle mode is set before the initial camera, so the driving camera mode is in place
        // when it is aimed at the vehicle's container.
        SetVehicleMode(true);
        CameraManager.Instance.SetInitialCamera(vehicle.Container.transform);

        // The first time in, the player picks the controls before driving.
        if (!SaveDataManager.Instance.PlayerAnalytics.HasSelectedControls)
        {
            ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.ControlSelect);
            SetPausedState(true);
        }
        else
        {
            ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Ingame);
            SetPausedState(false);
        }
    }

    public void CleanupLevel()
    {
        // An unfinished mission is failed before its cargo and the vehicles are cleared.
        if (CargoMissionManager.Instance.IsInMission)
        {
            CargoMissionManager.Instance.MissionFailed("Level cleanup", true);
        }
        CargoMissionManager.Instance.TempHidePrompt();
        CargoMissionManager.Instance.cleanupAllCargo();
        VehicleManager.Instance.clearCargo();
        VehicleManager.Instance.HideAllVehicles();
    }

    public void SetPausedState(bool IsPaused)
    {
        Time.timeScale = IsPaused ? 0 : 1;
        TimeSincePaused = 0;
    }

    public void SetVehicleMode(bool InVehicle)
    {
        IsInVehicleMode = InVehicle;
        var vehicle = VehicleManager.Instance.GetActiveVehicle();

        if (InVehicle)
        {
            Player.ForceDisableHose();
            Player.gameObject.SetActive(false);
            CameraManager.Instance.SetCameraMode(CameraManager.CameraMode.IngameDriving);
            CameraManager.Instance.SetCameraAngle(CameraManager.Instance.CameraAngle);
        }
        else
        {
            // The player appears at the vehicle's exit point but takes only its yaw, so they stand
            // upright even if the vehicle is tilted.
            Player.transform.position = vehicle.ExitTransform.position;
            Player.transform.rotation = Quaternion.Euler(0, vehicle.ExitTransform.eulerAngles.y, 0);
            Player.gameObject.SetActive(true);
            CameraManager.Instance.SetCameraMode(CameraManager.CameraMode.IngameWalking);
        }

        VehicleControls.SetActive(InVehicle);
        WalkingControls.SetActive(!InVehicle);
    }

    public void SetControlMethod(ControlMethods Method)
    {
        ControlMethod = Method;
        JoystickControlSet.SetActive(Method == ControlMethods.Joystick);
        TiltControlSet.SetActive(Method == ControlMethods.Tilt);
    }

    public void SetBackscreenState(bool Show)
    {
        if (Show)
        {
            // Records whether the game was already paused, for example by the out-of-fuel screen;
            // closing the backscreen then restores that state, so it stays paused rather than
            // resuming.
            WasPausedBeforeBackscreen = Time.timeScale == 0;
            ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Backscreen, false);
            SetPausedState(true);
        }
        else
        {
            ScreenManager.Instance.HideScreen(ScreenManager.ScreenType.Backscreen);
            SetPausedState(WasPausedBeforeBackscreen);
        }
    }

    public void OpenMoreGamesLink()
    {
        Application.OpenURL(MoreGamesURL);
    }

    public void OpenRateLink()
    {
        Application.OpenURL(RateURL);
    }

    public void ToggleHandedMode()
    {
        // Swaps the two control groups' local positions; calling it twice restores the original
        // layout.
        Vector3 leftPosition = LeftControlGroup.transform.localPosition;
        LeftControlGroup.transform.localPosition = RightControlGroup.transform.localPosition;
        RightControlGroup.transform.localPosition = leftPosition;
    }

    public void SetIngameRepairTrailerButtonFlashState(bool IsFlashing)
    {
        RepairTrailerButtonFlash.SetActive(IsFlashing);
    }

    public void SetIngameBikeSelectFlashState()
    {
        BikeSelectFlash.SetActive(true);
    }

    /// <summary>
    /// Moves everything that travels with the player by the same amount, so the map can loop
    /// without the player noticing.
    /// </summary>
    public void SeamlessTeleport(Vector3 Movement)
    {
        // Every monitored transform moves by the same vector, so their positions relative to one
        // another do not change.
        foreach (Transform monitored in TrafficLaneManager.Instance.MonitoredTransforms)
        {
            monitored.position += Movement;
        }
        // The player is moved only on foot; in vehicle mode the player object is inactive and
        // stays where it is.
        if (!IsInVehicleMode)
        {
            Player.transform.position += Movement;
        }
        CameraManager.Instance.SeamlessTeleport(Movement);
    }

    public void continueMission()
    {
        ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Ingame);
        SetPausedState(false);
    }

    public void quitToBikeSelect()
    {
        // The current mission is failed before the bike-select screen opens, and the game stays
        // paused there.
        CargoMissionManager.Instance.MissionFailed("Vehicle change", true);
        ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.BikeSelect, false);
        SetPausedState(true);
    }
}
