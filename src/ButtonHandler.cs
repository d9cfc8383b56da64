/*
 * Maps input events on the object it is attached to onto one game action, chosen in the Inspector
 * by ButtonActionType. The event handlers below (OnClick, OnPress, OnDoubleClick and the per-frame
 * Update) compare ButtonEventType with the event they represent and only then call CallEvent,
 * while OnControllerSelect calls it regardless. CallEvent switches on ButtonActionType and drives
 * the shared singleton managers (GameManager, ScreenManager, VehicleManager, CargoMissionManager
 * and others). It then triggers haptic feedback when the action was recognised. IsPressDown is the
 * only state shared between methods: OnPress sets it, Update reads it and OnDisable clears it.
 */
#region Using Statements
using UnityEngine;
using System;
#endregion

#region Attach this class to a button, and it will perform a function defined by the ButtonType.

using UnityEngine.UI;
public class ButtonHandler : MonoBehaviour
{
    /// <summary>
    /// Selects which input event fires the action; each handler compares against exactly one value,
    /// so a button reacts to a single kind of event apart from OnControllerSelect.
    /// </summary>
    public enum EventType
    {
        OnClick,
        OnPress,
        OnRelease,
        OnDoubleClick,
        OnUpdateWhilePressed,
    }

    public EventType ButtonEventType = EventType.OnClick;
    /// <summary>
    /// Tracks whether the button is currently held; only Update reads it, for the
    /// OnUpdateWhilePressed mode.
    /// </summary>
    bool IsPressDown = false;

	// do haptic feedback when pressing a button
	public bool DoHapticFeedback = true;
    /// <summary>
    /// These states defines what action the button will perform when it is pressed.
    /// </summary>
    public enum ButtonType
    {
        GoMainMenu,
        MoreGames,
        NextCameraAngle,
        ResetVehiclePosition,
        PauseGame,
        UnPauseGame,
		PopupMessageYesButton,
		PopupMessageNoButton,
		FlipVehicle,
        BackscreenQuit,
        BackscreenResume,
        BackscreenRate,
        ToggleSirenStinger,
        ToggleSirenWail,
        ToggleSirenYelp,
        ToggleSirenOff,
        SelectJoystickControls,
        SelectTiltControls,
        ChangeControls,
        StartGameMap1,
        StartGameMap2,
		GoLevelSelect,
        SelectBike1,
        SelectBike2,
        SelectBike3,
        SelectBike4,
        ShowBikeSelect,
        DoRefuel,
        ShowAboutDialog,
        ToggleHandedMode,
        ToggleSpecialAction,
		RepairTrailer,
		UnlinkTrailer,
		RespawnTrailerItems,
        PremiumUpgrade,
        ExitVehicle,
        EnterVehicle,
        ToggleSiren,
        ToggleHose,
		AcceptMission,
		DeclineMission,
		ToggleTrailer,
        ToggleForklift,
        raiseLowerForklift,
	}

    /// <summary>
    /// The action that this button will perform when it is pressed.
    /// </summary>
    public ButtonType ButtonActionType = ButtonType.GoMainMenu;
	/// <summary>
	/// A press left true here would make Update fire the action every frame again once the object
	/// is re-enabled, until a later OnPress(false) arrived.
	/// </summary>
	void OnDisable()
	{
		IsPressDown = false;
	}
    #region NGUI Event systems
    /// <summary>
    /// This method performs the actual function.
    /// The methods below are called by Unity whenever the user does the appropriate action on the object
    /// it is attached to.
    /// </summary>
    public void OnControllerSelect()
    {
        // Unlike the other entry points, this ignores ButtonEventType, so controller selection
        // triggers the action in every mode.
        CallEvent();
    }

    void OnClick()
    {
        if (ButtonEventType == EventType.OnClick)
        {
            Debug.Log("点击解锁");
            CallEvent();

        }
    }

    void OnPress(bool IsDown)
    {
        // The down edge triggers OnPress buttons and the release triggers OnRelease buttons.
        IsPressDown = IsDown;
        // IsPressDown is updated above for every event type; only the OnPress and OnRelease modes
        // act on the edge itself.
        if (ButtonEventType == EventType.OnPress && IsDown)
        {
            CallEvent();
        }
        else if (ButtonEventType == EventType.OnRelease && !IsDown)
        {
            CallEvent();
        }
    }

    void OnDoubleClick()
    {
        if (ButtonEventType == EventType.OnDoubleClick)
        {
            CallEvent();
        }
    }

    /// <summary>
    /// Repeats the action once per frame while held, so the number of calls depends on frame rate
    /// and hold time.
    /// </summary>
    void Update()
    {
        if (ButtonEventType == EventType.OnUpdateWhilePressed && IsPressDown)
        {
            CallEvent();
        }
    }

    /// <summary>
    /// Runs the action for ButtonActionType; it is public so that code can trigger a button's
    /// action directly, not only through input events.
    /// </summary>
    public void CallEvent()
    {
        // Only the default branch clears this, and it decides whether haptic feedback is given at
        // the end.
        bool successfulPress = true;

        switch (ButtonActionType)
        {
            // The level is cleaned up before the camera and screen switch to the menu, and the
            // player's hose is forced off.
            case ButtonType.GoMainMenu:
                GameManager.Instance.CleanupLevel();
                CameraManager.Instance.SetCameraMode(CameraManager.CameraMode.Menu);
                ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Menu);
                GameManager.Instance.Player.ForceDisableHose();
                break;
            case ButtonType.MoreGames:
                GameManager.Instance.OpenMoreGamesLink();
                break;
            case ButtonType.NextCameraAngle:
                CameraManager.Instance.NextCameraAngle();
                break;
            case ButtonType.PauseGame:
                ADManager.Instance.ShowYS();
				ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Pause);
                GameManager.Instance.SetPausedState(true);
                break;
            // The accelerometer is recalibrated to the current device angle before play resumes,
            // so tilt is measured from how the device is held at that moment.
            case ButtonType.UnPauseGame:
                ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Ingame);
                AccelerometerManager.Instance.SetCalibrationAngle();
                SensitivityBarHandler.Instance.OnProgressBarFinished();
                GameManager.Instance.SetPausedState(false);
                break;
            case ButtonType.PopupMessageYesButton:
                MessagePopupManager.Instance.OnYesClick();
                break;
            case ButtonType.PopupMessageNoButton:
                MessagePopupManager.Instance.OnNoClick();
                break;
			 
			// During a cargo mission, a confirmation popup warns that resetting the vehicle leaves
			// the current job, with CargoMissionManager.missionFlipVehicle and
			// GameManager.continueMission passed as its callbacks; otherwise the vehicle is
			// flipped and repaired at once.
			case ButtonType.FlipVehicle:
				ADManager.Instance.ShowYS();
				if(CargoMissionManager.Instance.IsInMission){
					MessagePopupManager.Instance.ShowMessage("注意", "重置车辆将退出当前工作，是否确实要继续？",CargoMissionManager.Instance.missionFlipVehicle,GameManager.Instance.continueMission);
				}else{
					VehicleManager.Instance.FlipVehicle();
					VehicleManager.Instance.RepairVehicle();
				}
                break;
            case ButtonType.BackscreenQuit:
                Application.Quit();
                break;
            case ButtonType.BackscreenResume:
                GameManager.Instance.SetBackscreenState(false);
                break;
            case ButtonType.BackscreenRate:
                GameManager.Instance.OpenRateLink();
                break;
            // Sets the control method, saves it along with the HasSelectedControls flag, then
            // enters the game unpaused. The tilt case below follows the same steps.
            case ButtonType.SelectJoystickControls:
                GameManager.Instance.SetControlMethod(GameManager.ControlMethods.Joystick);
                SaveDataManager.Instance.PlayerAnalytics.HasSelectedControls = true;
                SaveDataManager.Instance.PlayerSettings.ControlMethod = GameManager.ControlMethods.Joystick;
                SaveDataManager.Instance.SaveData();

                ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Ingame);
                AccelerometerManager.Instance.SetCalibrationAngle();
                GameManager.Instance.SetPausedState(false);
                break;
            case ButtonType.SelectTiltControls:
                GameManager.Instance.SetControlMethod(GameManager.ControlMethods.Tilt);
                SaveDataManager.Instance.PlayerAnalytics.HasSelectedControls = true;
                SaveDataManager.Instance.PlayerSettings.ControlMethod = GameManager.ControlMethods.Tilt;
                SaveDataManager.Instance.SaveData();

                ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Ingame);
                AccelerometerManager.Instance.SetCalibrationAngle();
                GameManager.Instance.SetPausedState(false);
                break;
            // The advanced control screen opens only when no controller is active. With a
            // controller, a toast is shown, and the keyboard help popup appears as well when the
            // main controller's RefName contains "keyboard" (a case-sensitive match).
            case ButtonType.ChangeControls:
				ADManager.Instance.ShowYS();
                if (!InputManager.Instance.IsControllerActive)
                {
                    ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.ControlSelectAdvanced);
                }
                else
                {
                    JarLoader.DisplayToastMessage("You can only change controls while playing in touch mode!");
                    if (InputManager.Instance.MainController.RefName.Contains("keyboard"))
                    {
                        InputManager.Instance.ShowKeyboardControlHelpPopup();
                    }
                }
                break;
            // Map buttons set map index 0 or 1 and load the saved vehicle selection before
            // EnterGame. Only the Map1 case also calls ShowYS.
            case ButtonType.StartGameMap1:
				ADManager.Instance.ShowYS();
				GameManager.Instance.InterstitialWanted = true;
                GameManager.Instance.SetMap(0);
                VehicleManager.Instance.LoadSavedVehicleSelection();
                GameManager.Instance.EnterGame();
                break;
            case ButtonType.StartGameMap2:
				GameManager.Instance.InterstitialWanted = true;
                GameManager.Instance.SetMap(1);
                VehicleManager.Instance.LoadSavedVehicleSelection();
                GameManager.Instance.EnterGame();
                break;
			case ButtonType.GoLevelSelect:
                ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.LevelSelect);
                break;
            // Bike buttons 1 to 4 use vehicle indices 0 to 3. In each case the vehicle at that
            // index is selected, the in-game screen is shown and the game is unpaused.
            case ButtonType.SelectBike1:
				if(VehicleManager.Instance.CanUseVehicle(0)){ 
                VehicleManager.Instance.OnVehicleChanged(0);
                ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Ingame);
                GameManager.Instance.SetPausedState(false);
				}else{
				VehicleManager.Instance.OnVehicleChanged(0);
                ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Ingame);
                GameManager.Instance.SetPausedState(false);
				}
                break;
            case ButtonType.SelectBike2:
				if(VehicleManager.Instance.CanUseVehicle(1)){
				Debug.Log("解锁车辆");
                VehicleManager.Instance.OnVehicleChanged(1);
                ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Ingame);
                GameManager.Instance.SetPausedState(false);
				}else{
				VehicleManager.Instance.OnVehicleChanged(1);
                ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Ingame);
                GameManager.Instance.SetPausedState(false);
				Debug.Log("解锁车辆1");
				}
                break;
            case ButtonType.SelectBike3:
				if(VehicleManager.Instance.CanUseVehicle(2)){ 
                VehicleManager.Instance.OnVehicleChanged(2);
                ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Ingame);
                GameManager.Instance.SetPausedState(false);
				}else{
				VehicleManager.Instance.OnVehicleChanged(2);
                ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Ingame);
                GameManager.Instance.SetPausedState(false);
				}
                break;
            case ButtonType.SelectBike4:
				if(VehicleManager.Instance.CanUseVehicle(3)){ 
                VehicleManager.Instance.OnVehicleChanged(3);
                ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Ingame);
                GameManager.Instance.SetPausedState(false);
				}else{
				VehicleManager.Instance.OnVehicleChanged(3);
                ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Ingame);
                GameManager.Instance.SetPausedState(false);
				}
                break;

            // Outside a mission this opens bike selection, with false as SetScreen's second
            // argument, and pauses the game. Inside a mission it asks for confirmation first, with
            // quitToBikeSelect and continueMission as the popup callbacks.
            case ButtonType.ShowBikeSelect:
				ADManager.Instance.ShowYS();
				if(!CargoMissionManager.Instance.IsInMission){
                ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.BikeSelect, false);
                GameManager.Instance.SetPausedState(true);
				}else{
					MessagePopupManager.Instance.ShowMessage("注意", "更换车辆将退出当前工作，是否确实要继续？",GameManager.Instance.quitToBikeSelect,GameManager.Instance.continueMission);
				}
                break;
            case ButtonType.DoRefuel:
                RefuelingButton.Instance.RefuelButtonClick();
                break;
            case ButtonType.ShowAboutDialog:
                
                break;
            case ButtonType.ToggleHandedMode:
                GameManager.Instance.ToggleHandedMode();
                break;
            case ButtonType.ToggleSpecialAction:
                VehicleManager.Instance.ToggleSpecialAction();
                break;
			// The flashing hint on the repair-trailer button is switched off before the trailer is
			// reset.
			case ButtonType.RepairTrailer:
				GameManager.Instance.SetIngameRepairTrailerButtonFlashState(false);
				VehicleManager.Instance.ResetTrailer();
				break;
			case ButtonType.UnlinkTrailer:
				VehicleManager.Instance.UnlinkTrailer();
				break;
			case ButtonType.RespawnTrailerItems:
				VehicleManager.Instance.RespawnTrailerItems();
				IngameMessageManager.Instance.ShowMessage("货物装上了！");
				break;
            case ButtonType.PremiumUpgrade:
                
                break;
            case ButtonType.ExitVehicle:
                GameManager.Instance.SetVehicleMode(false);
                break;
            case ButtonType.EnterVehicle:
                GameManager.Instance.SetVehicleMode(true);
                break;
            // Only the Stinger siren type is toggled here: on if the siren is off, otherwise None.
            // A vehicle without a siren is forced to None and a popup is shown.
            case ButtonType.ToggleSiren:
                if (VehicleManager.Instance.HasActiveVehicleGotSiren())
                {
                    if (!VehicleManager.Instance.IsActiveVehicleSirenOn())
                        VehicleManager.Instance.ChangeSirenType(VehicleManager.SirenTypes.Stinger);
                    else
                        VehicleManager.Instance.ChangeSirenType(VehicleManager.SirenTypes.None);
                }
                else
                {
                    VehicleManager.Instance.ChangeSirenType(VehicleManager.SirenTypes.None);
                    MessagePopupManager.Instance.ShowMessage("车辆未连接警报器","这辆车没有警报器");
                }

                // The siren state is read after the change, so the widget shows the new state:
                // alpha 0.75 when the siren is off, 1 when it is on. When no UIWidget is on this
                // object, the alpha step is skipped.
                UIWidget widget = GetComponent<UIWidget>();
                if (widget != null)
                {
                    widget.alpha = !VehicleManager.Instance.IsActiveVehicleSirenOn() ? 0.75f : 1f;
                }

                break;
            case ButtonType.ToggleHose:
                GameManager.Instance.Player.ToggleHose();

                // The alpha follows the same rule as the siren button, using the hose state after
                // the toggle.
                UIWidget widget2 = GetComponent<UIWidget>();
                if (widget2 != null)
                {
                    widget2.alpha = !GameManager.Instance.Player.IsHoseActive ? 0.75f : 1f;
                }

                break;
			case ButtonType.AcceptMission:
				CargoMissionManager.Instance.AcceptMission();
				break;
			case ButtonType.DeclineMission:
				CargoMissionManager.Instance.DeclineMission();
				break;
			case ButtonType.ToggleTrailer:
				VehicleManager.Instance.ToggleTrailer();
				break;
			
			// This forklift action goes through CargoMissionManager, while raising and lowering
			// goes straight to the forklift held by VehicleManager.
			case ButtonType.ToggleForklift:
				CargoMissionManager.Instance.goToForklift();
				break;
			case ButtonType.raiseLowerForklift:
				VehicleManager.Instance.forklift.toggleForklift();
				break;
			// Reached by enum values that have no case of their own (ResetVehiclePosition and the
			// four ToggleSiren variants), as well as by any out-of-range value. Those presses only
			// log a message and give no haptic feedback.
			default:
                successfulPress = false;
                Debug.Log("Unknown button action!");
                break;
        }

		// Feedback is skipped when the action was not recognised or when DoHapticFeedback is
		// turned off for this button.
		if(successfulPress && DoHapticFeedback){
			JarLoader.DoHapticFeedback(1);//haptic feedback
		}
    }
    #endregion
}
#endregion
