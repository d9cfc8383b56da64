/*
 * Runs the game end to end. For each fact, GameTest starts a fresh game on its own save file and
 * drives it through the Host with text commands such as click, press, key, drag and wait. Each
 * test then reads the result from the game's singletons or from the text of shown labels.
 * Positions and distances follow from how long the accelerator is held, roughly 20 units a second,
 * so waits are sized from GameScene's link and drop-off z values and GameScene.TruckSpeed. Restart
 * quits, which saves, and starts again on the same file; that is how every persistence check
 * works.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Screen = ScreenManager.ScreenType;

/// <summary>
/// One test a job of ../shared/JOBS.md, each from the start, through the host's commands.
/// </summary>
public class JobTests : GameTest
{
    [Fact]
    public void Menus_lead_to_either_map_and_back()
    {
        // A fresh start lands on the main menu. The title ends with the colour close tag also seen
        // in the offer texts below.
        Assert.Equal(Screen.Menu, Top);
        Assert.EndsWith("[-]", Label("Title"));
        Assert.DoesNotContain("Pro", Label("Title"));

        Do("click GoLevelSelect");
        Assert.Equal(Screen.LevelSelect, Top);
        // On a save where no controls have been chosen, map 2 first opens the control choice and
        // keeps time stopped. Its map root is already active by then, and the truck already stands
        // at map 2's spawn, (0, 20, -50).
        Do("click StartGameMap2");
        Assert.Equal(Screen.ControlSelect, Top);
        Assert.Equal(0, Time.timeScale);
        Assert.True(GameManager.Instance.MapRoots[1].activeSelf);
        Assert.False(GameManager.Instance.MapRoots[0].activeSelf);
        Assert.Equal(new Vector3(0, 20, -50), TruckPosition);

        Do("click SelectJoystickControls", "click PauseGame", "click GoMainMenu");
        Assert.Equal(Screen.Menu, Top);
        Assert.False(Truck.Container.activeSelf);

        // Joystick was just chosen, so the control screen is skipped. ActiveMapID counts from 0,
        // so map 1 is 0, and its spawn is (0, 20, 0), 50 units ahead of map 2's.
        Do("click GoLevelSelect", "click StartGameMap1");
        Assert.Equal(Screen.Ingame, Top);
        Assert.Equal(0, GameManager.Instance.ActiveMapID);
        Assert.Equal(Vector3.zero, TruckPosition - new Vector3(0, 20, 0));
    }

    [Fact]
    public void Chosen_controls_are_saved_and_applied_on_the_next_start()
    {
        // The tilt of 0.3 is positive, and a second of accelerator then carries the truck past x =
        // 1, so a positive tilt steers toward +x.
        Do("click GoLevelSelect", "click StartGameMap1", "click SelectTiltControls", "tilt 0.3");
        Assert.True(GameManager.Instance.TiltControlSet.activeSelf);
        Assert.False(GameManager.Instance.JoystickControlSet.activeSelf);
        Hold("Accelerator", 1);
        Assert.True(TruckPosition.x > 1, "tilting right steers right");

        // The tilt choice was saved on quit, so map 1 now starts straight in game with the tilt
        // controls shown.
        Restart();
        Do("click GoLevelSelect", "click StartGameMap1");
        Assert.Equal(Screen.Ingame, Top);
        Assert.True(GameManager.Instance.TiltControlSet.activeSelf);

        // From pause, ChangeControls opens the advanced control screen, a different screen type
        // from the first-time ControlSelect.
        Do("click PauseGame", "click ChangeControls");
        Assert.Equal(Screen.ControlSelectAdvanced, Top);
        Do("click SelectJoystickControls");
        Assert.True(GameManager.Instance.JoystickControlSet.activeSelf);
    }

    [Fact]
    public void Controls_change_only_in_touch_mode()
    {
        Drive();
        // After a keyboard key has been used, ChangeControls leaves the pause screen up. It writes
        // the toast to the console, which GameTest captures as Printed, and shows a popup listing
        // the keyboard keys.
        Do("key W", "wait 0.1", "keyup W", "click PauseGame", "click ChangeControls");
        Assert.Equal(Screen.Pause, Top);
        Assert.Contains("Toast: You can only change controls while playing in touch mode!", Printed);
        Assert.Equal("Keyboard Controls", Label("Popup Title"));
        Assert.Contains("vertical: W / S", Label("Popup Text"));
    }

    [Fact]
    public void Pause_and_the_back_screen_stop_the_game_until_resumed()
    {
        Drive();
        Do("click PauseGame");
        Assert.Equal(Screen.Pause, Top);
        Assert.Equal(0, Time.timeScale);
        // Drive chose joystick controls, so steering reads exactly 0 after resuming despite the
        // tilt of 0.4. The -1 passed as default would show that TurnSensitivity was never stored,
        // so 0.5 proves it was.
        Do("tilt 0.4", "click UnPauseGame");
        Assert.Equal(Screen.Ingame, Top);
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(0, AccelerometerManager.Instance.GetSteering());
        Assert.Equal(0.5f, PlayerPrefs.GetFloat("TurnSensitivity", -1));

        // Escape, held for 0.1 s, opens the back screen, which stops time like the pause menu
        // does.
        Do("key Escape", "wait 0.1", "keyup Escape");
        Assert.Equal(Screen.Backscreen, Top);
        Assert.Equal(0, Time.timeScale);
        Do("click BackscreenResume");
        Assert.Equal(Screen.Ingame, Top);
        Assert.Equal(1, Time.timeScale);

        // Rate and More Games only print the link they open. Quit only sets PlayerLoop.HasQuit,
        // since the test runs on after it.
        Do("key Escape", "wait 0.1", "keyup Escape", "click BackscreenRate", "click MoreGames", "click BackscreenQuit");
        Assert.Contains("Opening link: https://example.com/rate", Printed);
        Assert.Contains("Opening link: https://example.com/more-games", Printed);
        Assert.True(PlayerLoop.HasQuit);
    }

    [Fact]
    public void The_pedals_drive_and_the_fuel_runs_out()
    {
        Drive();
        // At about 20 units a second, five seconds from z = 0 ends near 100; the range allows two
        // units either way.
        Hold("Accelerator", 5);
        Assert.InRange(TruckPosition.z, 98, 102);
        // Labels are compared as exact text, so the formats count too: whole mph, and miles with
        // two decimals and no space.
        Do("press Accelerator", "wait 1");
        Assert.Equal("45 mph", Label("Speedometer"));
        Assert.Equal("0.07mi", Label("Total Distance"));
        Do("press LeftTurn", "wait 0.5", "release LeftTurn", "release Accelerator", "wait 0.1");
        Assert.True(TruckPosition.x < -1, "the left button steers left");
        // Half a second of brake leaves the speedometer's inner bar with a relative right anchor
        // of 0.6, compared to two decimal places.
        Do("press Break", "wait 0.5");
        Assert.Equal(0.6f, Vehicles.IngameSpeedometerInnerBar.rightAnchor.relative, 2);
        Do("release Break");
        // Fuel is below 1, the full value that DoRefuel restores further down.
        Assert.True(FuelManager.Instance.Fuel < 1);

        // 165 more seconds of throttle empty the tank. The out-of-fuel screen stops time until
        // DoRefuel brings Fuel back to exactly 1.
        Do("press Accelerator", "wait 165");
        Assert.Equal(Screen.OutOfFuel, Top);
        Assert.Equal(0, Time.timeScale);
        Do("click DoRefuel", "release Accelerator");
        Assert.Equal(Screen.Ingame, Top);
        Assert.Equal(1, FuelManager.Instance.Fuel);

        // Mileage must survive the restart. At 45 mph for the roughly 170 s held in all, about 2.1
        // miles are driven, so more than 2 shows the long run was counted.
        float miles = Vehicles.Vehicles[0].Mileage;
        Restart();
        Assert.Equal(miles, Vehicles.Vehicles[0].Mileage);
        Assert.True(miles > 2);
    }

    [Fact]
    public void A_truck_unlocked_while_driving_is_announced_and_the_choice_is_saved()
    {
        Drive();
        Assert.False(Vehicles.Vehicles[1].IsUnlocked);
        // Nine seconds of driving unlocks vehicle 1. The message label holds two lines, the unlock
        // notice and the truck's name; the newline is flattened to " / " for the comparison.
        Hold("Accelerator", 9);
        Assert.True(Vehicles.Vehicles[1].IsUnlocked);
        Assert.Equal("新卡车解锁了！ / Box Truck", Label("Message").Replace("\n", " / "));
        Assert.True(GameManager.Instance.BikeSelectFlash.activeSelf);

        // The bike-select screen stops time. SelectBike2 picks index 1, because button names count
        // from 1 and vehicle indices from 0; it shows that vehicle's container and hides vehicle
        // 0's.
        Do("click ShowBikeSelect");
        Assert.Equal(Screen.BikeSelect, Top);
        Assert.Equal(0, Time.timeScale);
        Do("click SelectBike2");
        Assert.Equal(Screen.Ingame, Top);
        Assert.Equal(1, Vehicles.ActiveVehicleId);
        Assert.True(Truck.Container.activeSelf);
        Assert.False(Vehicles.Vehicles[0].Container.activeSelf);

        // The vehicle choice is saved, so map 1 starts with vehicle 1 after the restart.
        Restart();
        Do("click GoLevelSelect", "click StartGameMap1");
        Assert.Equal(1, Vehicles.ActiveVehicleId);
    }

    [Fact]
    public void The_camera_cycles_its_angles_and_follows_drags_pinches_and_the_pad()
    {
        Drive();
        var messages = new System.Collections.Generic.List<string>();
        // The message after each press names the new angle. Five presses give the five names in
        // order, and the sixth comes back to the first-person view: near clip 0.01, with the
        // camera at the truck's first-person transform after 0.2 s.
        for (var i = 0; i < 5; i++)
        {
            Do("click NextCameraAngle");
            messages.Add(Label("Message"));
        }
        Assert.Equal(new[] { "第一人称视角", "侧视视角", "远视视角", "电影追逐视角", "全景视角" }, messages);
        Do("click NextCameraAngle", "wait 0.2");
        Assert.Equal(0.01f, CameraManager.Instance.MainCamera.nearClipPlane);
        Assert.Equal(Truck.Camera1stPersonTransform.position, CameraManager.Instance.MainCamera.transform.position);
        // The angle is saved. The session ended on first person, so the first press after the
        // restart gives the second name.
        Restart();
        Drive();
        Do("click NextCameraAngle");
        Assert.Equal("侧视视角", Label("Message"));
        // Three more presses end on the last of the five angles, the one the first session started
        // on.
        Do("click NextCameraAngle", "click NextCameraAngle", "click NextCameraAngle");

        // A drag of -90 on the second axis sets ManualHeightChange to 3, and a pinch of 100 sets
        // ManualZoomChange to -2. A scroll of 3 then leaves zoom at -0.3, and a double click
        // zeroes both.
        Do("drag 0 -90");
        Assert.Equal(3, CameraManager.Instance.ManualHeightChange, 3);
        Do("pinch 100");
        Assert.Equal(-2, CameraManager.Instance.ManualZoomChange);
        Do("scroll 3");
        Assert.Equal(-0.3f, CameraManager.Instance.ManualZoomChange, 3);
        Do("doubleclick");
        Assert.Equal(0, CameraManager.Instance.ManualZoomChange);
        Assert.Equal(0, CameraManager.Instance.ManualHeightChange);

        // Once a pad is named, its right stick also moves the camera. Pushed to +1 for 0.1 s, it
        // makes ManualHeightChange negative, the opposite sign to the drag above.
        Do("controller Xbox Wireless Controller", "axis right_analog_vertical 1", "wait 0.1");
        Assert.True(CameraManager.Instance.ManualHeightChange < 0);
        Do("axis right_analog_vertical 0");

        // On foot the camera goes to the player's camera position. From this spot, one second of
        // MoveLeft is enough to bring up the underwater overlay.
        Do("click ExitVehicle", "wait 0.1");
        Assert.Equal(GameManager.Instance.Player.GetCameraPosition(), CameraManager.Instance.MainCamera.transform.position);
        Assert.False(CameraManager.Instance.UnderwaterUIOverlay.activeSelf);
        Hold("MoveLeft", 1);
        Do("wait 0.1");
        Assert.True(CameraManager.Instance.UnderwaterUIOverlay.activeSelf);
    }

    [Fact]
    public void A_cargo_job_is_offered_taken_and_delivered()
    {
        Drive();
        // The first offer shows between 9.5 and 10.5 s of driving, which is why TakeJob waits
        // 10.5.
        Do("wait 9.5");
        Assert.Null(Label("Offer"));
        Do("wait 1");
        // Two offers are possible, and each text carries colour markup. The test finds which one
        // was drawn by its text, and that index picks every z value used below.
        string[] offers = { "[FFAA11]可供送货：[-] 将货物从凯斯林顿巷运输至霍尔斯滕公寓大楼。", "[FFAA11]可供送货：[-] 将货物从霍尔斯滕公寓大楼运送到市中心海湾。" };
        int job = System.Array.IndexOf(offers, Label("Offer"));
        Do("click AcceptMission", "wait 0.1");
        Assert.Equal(job, Jobs.IndexOf(Missions.ActiveFireGroup));
        // The truck starts at z = 0, so the distance shown is the link's z, with one decimal and
        // "m". Time remaining must read 70 to 79 s.
        Assert.Equal(GameScene.TrailerLinkZ[job].ToString("F1") + "m", Label("Distance"));
        Assert.Equal("按照GPS箭头到达拾取点！", Label("Brief"));
        Assert.Matches("^01:1[0-9]$", Label("Time Remaining"));

        // Stopping 0.5 s short of TrailerLinkZ / TruckSpeed gives the brief to stop in front of
        // the trailer. The remaining 0.5 s reaches the link, where the brief asks to hitch, the
        // first tutorial label appears and the forklift button is shown.
        Hold("Accelerator", GameScene.TrailerLinkZ[job] / GameScene.TruckSpeed - 0.5f);
        Do("wait 0.1");
        Assert.Equal("将卡车停在拖车前面。", Label("Brief"));
        Hold("Accelerator", 0.5f);
        Do("wait 0.1");
        Assert.Equal("连接拖车", Label("Brief"));
        Assert.NotNull(Label("Tutorial 1"));
        Assert.NotNull(Button(ButtonHandler.ButtonType.ToggleForklift));

        LoadWithForklift();
        Assert.Equal("按照GPS箭头到达下车点！", Label("Brief"));

        // Stopping 10 units before DropOffZ, timed from the link, is close enough for the unhitch
        // brief.
        Hold("Accelerator", (GameScene.DropOffZ[job] - GameScene.TrailerLinkZ[job] - 10) / GameScene.TruckSpeed);
        Do("wait 0.1");
        Assert.Equal("拆下拖车。", Label("Brief"));
        // Messages records a message only when it changes, so ten seconds of frames give each one
        // once, in order: trailer detached, Flatbed unlocked, then job done with the trailer
        // delivered.
        Do("click ToggleTrailer");
        Assert.Equal(new[] { "拖车分离！", "新卡车解锁了！\nFlatbed", "工作完成了！\n拖车成功交付！" }, Messages(10));
        Assert.False(Missions.IsInMission);
        Assert.Equal(1, SaveDataManager.Instance.PlayerAnalytics.TotalJobsCompleted);
        // Host.Show's text lists the job panel's close button. Clicking it hides Missions.panl,
        // after which HasCompletedTutorial is true.
        Assert.Contains("Close Job Panel", Host.Show());
        Do("click Close Job Panel");
        Assert.False(Missions.panl.activeSelf);
        Assert.True(Missions.HasCompletedTutorial);
    }

    [Fact]
    public void The_forklift_carries_the_crate_onto_the_trailer_and_the_truck_hitches_it()
    {
        Drive();
        int job = TakeJob();
        DriveToTrailer(job);
        // The forklift becomes active vehicle 4 and stands at the job's forkliftPoint. The truck,
        // vehicle 0, is held by a kinematic body.
        Do("wait 0.2", "click ToggleForklift", "wait 0.1");
        Assert.Equal(4, Vehicles.ActiveVehicleId);
        Assert.True(Vehicles.Vehicles[0].SelfRigidbody.isKinematic);
        Assert.Equal(Missions.ActiveFireGroup.forkliftPoint.position, TruckPosition);
        Assert.Equal("将剩余货物装载到拖车上。", Label("Brief"));
        // Single fails unless exactly one ParentOnEnter exists, and here that is the crate.
        var crate = Object.FindObjectsOfType<ParentOnEnter>().Single();

        // Drive up and raise. After 2 s the crate is a child of the forklift and above y = 21.5,
        // while the truck spawned at y = 20.
        Hold("Accelerator", 1);
        Do("click raiseLowerForklift", "wait 2");
        Assert.Equal(Vehicles.forklift.transform, crate.transform.parent);
        Assert.True(crate.transform.position.y > 21.5f);
        // Drive on and lower. Within 0.6 s the crate's parent is the trailer part named Bed.
        Hold("Accelerator", 1);
        Do("click raiseLowerForklift", "wait 0.6");
        Assert.Equal("Bed", crate.transform.parent.name);

        // A second later, control returns to the truck and the forklift is hidden. A joint holds
        // the trailer 1.9 units behind the truck, and the crate is the one loaded item, two parent
        // levels below the trailer container.
        Do("wait 1");
        Assert.Equal(0, Vehicles.ActiveVehicleId);
        Assert.False(Vehicles.Vehicles[4].Container.activeSelf);
        Assert.NotNull(Truck.CarScript.SelfJoint);
        Assert.Equal(TruckPosition.z - 1.9f, Truck.TrailerContainer.transform.position.z, 2);
        Assert.Single(Vehicles.loadedCargo);
        Assert.Equal(Truck.TrailerContainer.transform, Vehicles.loadedCargo[0].transform.parent.parent);
        // The 1.9 gap still holds after 2 s of driving, so the trailer is towed.
        Hold("Accelerator", 2);
        Assert.Equal(TruckPosition.z - 1.9f, Truck.TrailerContainer.transform.position.z, 2);

        // An item that came to rest on a locked one in its first 1.5 s is locked onto it after them.
        var bottom = new GameObject("Bottom");
        var top = new GameObject("Top");
        bottom.transform.position = top.transform.position = new Vector3(0, 30, 0);
        bottom.AddComponent<Rigidbody>().isKinematic = true;
        // With gravity off, Top stays where it was placed, on Bottom, for the whole window.
        top.AddComponent<Rigidbody>().useGravity = false;
        bottom.AddComponent<ParentOnEnter>().IsplaceholderTrailerParent = true;
        top.AddComponent<ParentOnEnter>();
        top.transform.parent = bottom.transform;
        // Three seconds is twice the 1.5 s window, so the locking has had time to run.
        Do("wait 3");
        Assert.True(top.GetComponent<Rigidbody>().isKinematic);
        Assert.Contains(top, Vehicles.loadedCargo);
    }

    [Fact]
    public void The_trailer_is_repaired_unlinked_reloaded_and_its_special_action_toggled()
    {
        Drive();
        // RepairTrailer brings out a hitched trailer at (0, 21.1, -1.9), 1.1 above and 1.9 behind
        // the spawn point (0, 20, 0).
        Do("click RepairTrailer", "wait 0.1");
        Assert.True(Truck.TrailerContainer.activeSelf);
        Assert.NotNull(Truck.CarScript.SelfJoint);
        Assert.Equal(new Vector3(0, 21.1f, -1.9f), Truck.TrailerContainer.transform.position);

        // Respawning the items loads exactly one within 2 s.
        Do("click RespawnTrailerItems", "wait 2");
        Assert.Equal("货物装上了！", Label("Message"));
        Assert.Single(Vehicles.loadedCargo);

        // The first press shows the trailer's special object and sets the sprite to ramp_down. The
        // second press sets ramp_up.
        Do("click ToggleSpecialAction");
        Assert.True(Truck.TrailerControl.SpecialActionObject.activeSelf);
        Assert.Equal("ramp_down", Vehicles.SpecialActionButton.spriteName);
        Do("click ToggleSpecialAction");
        Assert.Equal("ramp_up", Vehicles.SpecialActionButton.spriteName);

        // No ToggleTrailer button is shown here. UnlinkTrailer removes the joint, marks the
        // trailer broken and flashes the repair button.
        Assert.Null(Button(ButtonHandler.ButtonType.ToggleTrailer));
        Do("click UnlinkTrailer", "wait 0.1");
        Assert.True(Truck.CarScript.SelfJoint == null);
        Assert.True(Truck.TrailerControl.IsTrailerBroken);
        Assert.True(GameManager.Instance.RepairTrailerButtonFlash.activeSelf);
        // The unlinked trailer stays near z = -1.9 while the truck drives on.
        Hold("Accelerator", 1);
        Assert.Equal(-1.9f, Truck.TrailerContainer.transform.position.z, 1);

        // Repair clears the broken state and the flash, and hitches the trailer 1.9 behind the
        // truck's new position.
        Do("click RepairTrailer", "wait 0.1");
        Assert.False(Truck.TrailerControl.IsTrailerBroken);
        Assert.False(GameManager.Instance.RepairTrailerButtonFlash.activeSelf);
        Assert.Equal(TruckPosition.z - 1.9f, Truck.TrailerContainer.transform.position.z, 2);
    }

    [Fact]
    public void Hitting_a_parked_car_protects_the_hitch_and_brings_the_angry_comment()
    {
        Drive();
        // The loop steps at most 120 frames, stopping at the first frame in which
        // IsTrailerUnbreakable is set.
        Do("click RepairTrailer", "wait 33", "press Break");
        bool protectedHitch = false;
        for (var frame = 0; frame < 120 && !protectedHitch; frame++)
        {
            PlayerLoop.Frame();
            protectedHitch = Truck.CarScript.IsTrailerUnbreakable;
        }
        Assert.True(protectedHitch);
        // While the hitch is protected, its joint cannot break. 0.2 s later the protection ends
        // and breakForce is back to 500000.
        Assert.Equal(float.PositiveInfinity, Truck.CarScript.SelfJoint.breakForce);
        Assert.True(Vehicles.AngryComment.activeSelf);
        Do("wait 0.2");
        Assert.False(Truck.CarScript.IsTrailerUnbreakable);
        Assert.Equal(500000, Truck.CarScript.SelfJoint.breakForce);
    }

    [Fact]
    public void Flipping_resets_the_truck_and_in_a_job_asks_first()
    {
        Drive();
        Hold("Accelerator", 2);
        // Outside a job, FlipVehicle puts the truck straight back at (0, 20, 0).
        Do("click FlipVehicle");
        Assert.Equal(new Vector3(0, 20, 0), TruckPosition);

        TakeJob();
        Hold("Accelerator", 2);
        // In a job it first asks, with a popup titled "attention". No closes the popup and keeps
        // the job and the game going; Yes ends the job and resets the truck.
        Do("click FlipVehicle");
        Assert.Equal("注意", Label("Popup Title"));
        Do("click PopupMessageNoButton");
        Assert.Null(Label("Popup Title"));
        Assert.True(Missions.IsInMission);
        Assert.Equal(Screen.Ingame, Top);

        Do("click FlipVehicle", "click PopupMessageYesButton");
        Assert.False(Missions.IsInMission);
        Assert.Equal(new Vector3(0, 20, 0), TruckPosition);
    }

    [Fact]
    public void The_siren_toggles_on_a_truck_that_has_one()
    {
        Drive();
        // The button's alpha shows the siren state: 1 when on, 0.75 when off.
        var button = Button(ButtonHandler.ButtonType.ToggleSiren).GetComponent<UIWidget>();
        Do("click ToggleSiren");
        Assert.Equal(VehicleManager.SirenTypes.Stinger, Truck.ActiveSirenType);
        Assert.True(Truck.CarScript.SelfVehicleAudio.StingerSiren.isPlaying);
        Assert.True(Truck.Siren.SirenLights.All(l => l.activeSelf));
        Assert.Equal(1, button.alpha);
        Do("click ToggleSiren");
        Assert.False(Truck.CarScript.SelfVehicleAudio.StingerSiren.isPlaying);
        Assert.DoesNotContain(Truck.Siren.SirenLights, l => l.activeSelf);
        Assert.Equal(0.75f, button.alpha);

        // SelectBike3 picks vehicle 2, which has no siren. The toggle shows a popup without a No
        // button, and Yes closes it.
        Do("click ShowBikeSelect", "click SelectBike3", "click ToggleSiren");
        Assert.Equal("这辆车没有警报器", Label("Popup Text"));
        Assert.False(MessagePopupManager.Instance.NoButton.activeSelf);
        Do("click PopupMessageYesButton");
        Assert.Null(Label("Popup Text"));
    }

    [Fact]
    public void On_foot_the_player_walks_turns_and_sprays_within_the_hose_length_until_the_water_runs_out()
    {
        Drive();
        Do("click ExitVehicle", "wait 0.1");
        var player = GameManager.Instance.Player;
        Assert.True(player.gameObject.activeSelf);
        Assert.NotNull(Button(ButtonHandler.ButtonType.EnterVehicle));
        // Half a second forward puts the player at z = 2, rounded to whole units, so about 4 units
        // a second.
        Hold("MoveForward", 0.5f);
        Assert.Equal(2, player.transform.position.z, 0);
        Do("drag -360 0");
        Assert.Equal(270, player.transform.eulerAngles.y, 1);

        // The hose button uses the same alpha scheme as the siren. The third toggle leaves the
        // water on for the walk.
        Do("click ToggleHose");
        Assert.True(player.HoseWater.isPlaying);
        Assert.Equal(1, Button(ButtonHandler.ButtonType.ToggleHose).GetComponent<UIWidget>().alpha);
        Do("click ToggleHose");
        Assert.Equal(0.75f, Button(ButtonHandler.ButtonType.ToggleHose).GetComponent<UIWidget>().alpha);
        Do("click ToggleHose");
        // At about 4 units a second, ten seconds would cover some 40 units. The hose stops the
        // player at 30 horizontal units from the truck's connection point, and on the ground
        // height.
        Hold("MoveForward", 10);
        Assert.Equal("30m", Label("Hose Length"));
        Vector3 reach = player.transform.position - Truck.HoseConnectionPoint.position;
        Assert.Equal(30, new Vector3(reach.x, 0, reach.z).magnitude, 2);
        Assert.Equal(GameScene.GroundHeight, player.transform.position.y, 2);

        // After about 32 s of spraying in all, the water runs out. The out-of-water screen opens,
        // the hose switches off, and the same DoRefuel button refills it.
        Do("wait 22");
        Assert.Equal(Screen.OutOfWater, Top);
        Assert.False(player.IsHoseActive);
        Do("click DoRefuel", "click EnterVehicle");
        Assert.True(GameManager.Instance.IsInVehicleMode);
        Assert.False(player.gameObject.activeSelf);
    }

    [Fact]
    public void The_hose_puts_out_a_jobs_fire_and_completes_the_job()
    {
        Drive();
        int job = TakeJob();
        DriveToTrailer(job);
        // Stopped at the link, the player gets out and turns with the same -360 drag as above. The
        // brief then asks to aim the hose at the fire and turn the water on, and once it is on, to
        // put out every fire.
        Do("click ExitVehicle", "drag -360 0", "wait 0.1");
        Assert.Equal("把水管对准火，把水打开！", Label("Brief"));
        Do("click ToggleHose", "wait 0.1");
        Assert.Equal("把所有的火都扑灭！", Label("Brief"));
        // 3.5 s of water puts out the first cargo's fire, and the job ends counted as completed.
        Do("wait 3.5");
        Assert.True(Missions.ActiveFireGroup.Cargo[0].IsFireExtinguished);
        Assert.False(Missions.IsInMission);
        Assert.Equal(1, Missions.TotalJobsCompleted);
    }

    [Fact]
    public void Handed_mode_swaps_the_control_sides()
    {
        Drive();
        Do("click PauseGame", "click ToggleHandedMode");
        // Handed mode mirrors the two control groups across x: the left group moves to (400, -200)
        // and the right group to (-400, -200).
        Assert.Equal(new Vector3(400, -200, 0), GameManager.Instance.LeftControlGroup.transform.localPosition);
        Assert.Equal(new Vector3(-400, -200, 0), GameManager.Instance.RightControlGroup.transform.localPosition);
    }

    [Fact]
    public void A_pad_moves_through_the_menus_and_the_sensitivity_bar()
    {
        var highlighted = new Color(0.53f, 0.25f, 0f, 0.59f);
        // With a pad named, one d-pad step up from the menu highlights MoreGames and leaves
        // GoLevelSelect white. Each step is a push followed by a return to 0, and a second step
        // moves the highlight to GoLevelSelect.
        Do("controller Xbox Wireless Controller", "axis dpad_vertical 1", "wait 0.1");
        Assert.Equal(highlighted, Button(ButtonHandler.ButtonType.MoreGames).GetComponent<UISprite>().color);
        Assert.Equal(Color.white, Button(ButtonHandler.ButtonType.GoLevelSelect).GetComponent<UISprite>().color);
        Do("axis dpad_vertical 0", "wait 0.1", "axis dpad_vertical 1", "wait 0.1", "axis dpad_vertical 0");
        Assert.Equal(highlighted, Button(ButtonHandler.ButtonType.GoLevelSelect).GetComponent<UISprite>().color);
        // JoystickButton0 presses the highlighted button.
        Do("key JoystickButton0", "wait 0.1", "keyup JoystickButton0");
        Assert.Equal(Screen.LevelSelect, Top);
        // Down and the button on level select return to the menu. The button again, with
        // GoLevelSelect still highlighted, reopens level select.
        Do("axis dpad_vertical -1", "wait 0.1", "axis dpad_vertical 0", "key JoystickButton0", "wait 0.1", "keyup JoystickButton0");
        Assert.Equal(Screen.Menu, Top);
        Do("wait 0.1", "key JoystickButton0", "wait 0.1", "keyup JoystickButton0");
        Assert.Equal(Screen.LevelSelect, Top);

        Do("wait 0.1", "key JoystickButton0", "wait 0.1", "keyup JoystickButton0", "click SelectTiltControls", "click PauseGame");
        // On pause, one step up reaches the sensitivity bar, which reads 0.5. Half a second of
        // left stick at -1 lowers it to 0.25, a rate of 0.5 a second, and the inner bar's right
        // anchor follows.
        Do("axis dpad_vertical 1", "wait 0.1", "axis dpad_vertical 0", "tilt 0.2", "wait 0.5");
        Assert.Equal(0.5f, SensitivityBarHandler.Instance.Sensitivity, 2);
        Do("axis left_analog_horizontal -1", "wait 0.5");
        Assert.Equal(0.25f, SensitivityBarHandler.Instance.Sensitivity, 2);
        Assert.Equal(0.25f, SensitivityBarHandler.Instance.ProgressBarInner.rightAnchor.relative, 2);

        // On Android TV a menu whose only button is a texture not yet loaded keeps no selection.
        Do("controller", "wait 0.1");
        // The pad is unnamed, then named again after the pause menu's buttons are swapped for a
        // single texture button. The only check is that no script exception was raised.
        GameManager.Instance.IsAndroidTVBuild = true;
        Shown<ScreenOptionHighlightHandler>(h => h.ScreenType == Screen.Pause).Buttons =
            new System.Collections.Generic.List<ScreenButtons> { new ScreenButtons { IASTexture = new GameObject().AddComponent<UITexture>() } };
        Do("controller Xbox Wireless Controller", "wait 0.1");
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void Settings_and_totals_are_saved_encrypted_and_can_be_deleted()
    {
        Do("click GoLevelSelect", "click StartGameMap1", "click SelectTiltControls");
        // Going back to the main menu during a taken job counts the job as failed.
        TakeJob();
        Do("click PauseGame", "click GoMainMenu");
        Assert.Equal(1, SaveDataManager.Instance.PlayerAnalytics.TotalJobsFailed);
        // The saved analytics string does not contain the field name in plain text.
        Assert.DoesNotContain("TotalJobsFailed", PlayerPrefs.GetString("SavedData_Analytics"));

        // After the restart, both the saved analytics and the mission manager read one failed job,
        // and the tilt choice is loaded.
        Restart();
        Assert.Equal(1, SaveDataManager.Instance.PlayerAnalytics.TotalJobsFailed);
        Assert.Equal(1, Missions.TotalJobsFailed);
        Assert.Equal(GameManager.ControlMethods.Tilt, SaveDataManager.Instance.PlayerSettings.ControlMethod);

        // A start with clearSaveData resets the totals and the controls-chosen flag, and removes
        // the DriveDistance key.
        Restart(clearSaveData: true);
        Assert.Equal(0, SaveDataManager.Instance.PlayerAnalytics.TotalJobsFailed);
        Assert.False(SaveDataManager.Instance.PlayerAnalytics.HasSelectedControls);
        Assert.False(PlayerPrefs.HasKey("DriveDistance"));
    }

    [Fact]
    public void On_map_1_the_truck_its_trailer_and_the_camera_wrap_at_the_edge()
    {
        Drive();
        // At about 20 units a second, 112 s from z = 0 gives some 2240, past 2200. Three more
        // seconds would add only about 60, so ending below -2100 means the truck jumped back over
        // 4300 units.
        Do("click RepairTrailer", "press Accelerator", "wait 112");
        Assert.True(TruckPosition.z > 2200);
        Vector3 camera = CameraManager.Instance.MainCamera.transform.position;
        Do("wait 3");
        Assert.True(TruckPosition.z < -2100);
        // The trailer wraps with the truck, still 1.9 behind. The camera also jumps by more than
        // 4000 and ends within 40 units of the truck.
        Assert.Equal(TruckPosition.z - 1.9f, Truck.TrailerContainer.transform.position.z, 1);
        Assert.True(Vector3.Distance(CameraManager.Instance.MainCamera.transform.position, TruckPosition) < 40);
        Assert.True(CameraManager.Instance.MainCamera.transform.position.z < camera.z - 4000);
    }

    [Fact]
    public void Props_are_freed_by_the_player_shown_together_and_rest_off_screen()
    {
        Drive();
        // Single fails unless UnfreezeManager holds exactly one prop besides the barrel.
        var barrel = Host.Scene.Barrel;
        var cone = UnfreezeManager.Instance.UnfreezeRigidbodies.Single(p => p != barrel);
        // Props start with all constraints frozen. Walking forward for 1.5 s frees the barrel
        // completely and turns its gravity on.
        Assert.Equal(RigidbodyConstraints.FreezeAll, barrel.GetComponent<Rigidbody>().constraints);
        Do("click ExitVehicle");
        Hold("MoveForward", 1.5f);
        Assert.Equal(RigidbodyConstraints.None, barrel.GetComponent<Rigidbody>().constraints);
        Assert.True(barrel.GetComponent<Rigidbody>().useGravity);

        // HideAllPhysicalObjects and ShowAllPhysicalObjects switch the renderers of both props
        // together.
        UnfreezeManager.Instance.HideAllPhysicalObjects();
        Assert.False(barrel.GetComponent<Renderer>().enabled || cone.GetComponent<Renderer>().enabled);
        UnfreezeManager.Instance.ShowAllPhysicalObjects();
        Assert.True(barrel.GetComponent<Renderer>().enabled && cone.GetComponent<Renderer>().enabled);

        Do("click EnterVehicle");
        Assert.False(cone.GetComponent<Rigidbody>().isKinematic);
        // The cone was never touched. After 17 s of driving, about 340 units, it has been put to
        // rest: kinematic, collider off. The barrel's interpolation is None by then.
        Hold("Accelerator", 17);
        Assert.True(cone.GetComponent<Rigidbody>().isKinematic);
        Assert.False(cone.GetComponent<Collider>().enabled);
        Assert.Equal(RigidbodyInterpolation.None, barrel.GetComponent<Rigidbody>().interpolation);
    }

    [Fact]
    public void The_overlay_shows_the_frame_rate_and_the_log_and_the_sign_faces_the_camera()
    {
        Drive();
        // After 3 s, the overlay text ends with the frame-rate line and holds the log line written
        // when vehicle 0 was activated.
        Do("wait 3");
        Assert.EndsWith("\n30 fps", GUILayout.FrameText);
        Assert.Contains("[Log] : Changing to vehicle: 0 from 0", GUILayout.FrameText);
        // Zeroing y makes the check count only turning about the vertical axis. The sign must face
        // the camera to within 1 degree.
        var sign = Object.FindObjectsOfType<CameraFacingBillboard>().Single().transform;
        Vector3 toCamera = CameraManager.Instance.MainCamera.transform.position - sign.position;
        toCamera.y = 0;
        Assert.True(Vector3.Angle(sign.forward, toCamera) < 1);
    }

    [Fact]
    public void Glyph_kerning_is_set_and_read_and_trim_clips_the_glyph()
    {
        var glyph = new BMGlyph { x = 2, y = 0, width = 10, height = 10 };
        // The kerning data is a flat list of (character, amount) pairs. Setting 65 a second time
        // replaces its amount in place, so the list is 65, -3, 66, 1. Unset characters such as 67
        // and 0 read 0.
        glyph.SetKerning(65, -2);
        glyph.SetKerning(66, 1);
        glyph.SetKerning(65, -3);
        Assert.Equal(new[] { 65, -3, 66, 1 }, glyph.kerning);
        Assert.Equal(-3, glyph.GetKerning(65));
        Assert.Equal(0, glyph.GetKerning(67));
        Assert.Equal(0, glyph.GetKerning(0));

        // The glyph covers x 2 to 12 and y 0 to 10. Clipped to x 5 to 10 and y 2 to 8, it gets x
        // 5, offsetX 3, width 5, y 2, height 6 and offsetY 2.
        glyph.Trim(5, 2, 10, 8);
        Assert.Equal(new[] { 5, 3, 5, 2, 6, 2 }, new[] { glyph.x, glyph.offsetX, glyph.width, glyph.y, glyph.height, glyph.offsetY });
    }
}
