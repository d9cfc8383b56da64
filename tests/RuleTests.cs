/*
 * Drives the game through scripted clicks, waits and held buttons to pin down the rules behind the
 * jobs: truck unlocks, save encryption, when job offers appear, the time allowance, failure paths,
 * the screen stack, angle folding and camera field of view. Each fact then reads back the
 * managers' public state, on-screen labels and messages. Inside a test the steps depend on each
 * other, because later assertions rely on timers and counters left by earlier steps, so the steps
 * can't be reordered without redoing the timing.
 */
using UnityEngine;
using Xunit;
using Screen = ScreenManager.ScreenType;

/// <summary>
/// The rules, branches and error paths that the jobs rest on.
/// </summary>
public class RuleTests : GameTest
{
    [Fact]
    public void Trucks_unlock_by_miles_jobs_and_pro_and_a_purchase_unlocks_all_and_stops_the_fuel_drain()
    {
        Drive();
        Assert.True(Vehicles.CanUseVehicle(0));
        Assert.False(Vehicles.CanUseVehicle(1));
        // Any positive distance, here 0.1, opens truck 1, while truck 2 stays locked.
        Vehicles.TotalDriveDistance = 0.1f;
        Assert.True(Vehicles.CanUseVehicle(1));
        Assert.False(Vehicles.CanUseVehicle(2));
        // One completed job opens truck 2; without a purchase, truck 3 stays locked.
        Missions.TotalJobsCompleted = 1;
        Assert.True(Vehicles.CanUseVehicle(2));
        Assert.False(Vehicles.CanUseVehicle(3));

        // Only a store purchase would set this; no purchase can be made here.
        SaveDataManager.Instance.PlayerAnalytics.HasPurchasedAnything = true;
        // Distance and jobs are zeroed so that only the purchase flag can explain trucks 1 to 3
        // being open.
        Vehicles.TotalDriveDistance = 0;
        Missions.TotalJobsCompleted = 0;
        Assert.True(Vehicles.CanUseVehicle(1) && Vehicles.CanUseVehicle(2) && Vehicles.CanUseVehicle(3));
        // After 10 s on the accelerator the fuel still reads 1, so with a purchase, driving
        // doesn't drain it.
        Hold("Accelerator", 10);
        Assert.Equal(1, FuelManager.Instance.Fuel);
        Do("click PauseGame", "click GoMainMenu");
        Assert.EndsWith("[-] [FFCC00]Pro[-]", Label("Title"));
    }

    [Fact]
    public void Save_data_survives_its_encryption_and_an_empty_save_gives_the_defaults()
    {
        var save = SaveDataManager.Instance;
        var store = new AnalyticsStore { TotalJobsCompleted = 3, TotalJobsFailed = 2, LastSelectedVehicleID = 1, HasSelectedControls = true };
        string encrypted = save.EncryptData(store);
        // Even after URL-unescaping, the stored text isn't valid Base64, so plain decoding can't
        // read it back.
        Assert.ThrowsAny<System.FormatException>(() => System.Convert.FromBase64String(WWW.UnEscapeURL(encrypted)));
        // The second argument is the fallback; the round trip must restore the ints and the bool
        // alike.
        var back = (AnalyticsStore)save.DecryptString(encrypted, null);
        Assert.Equal(new[] { 3, 2, 1 }, new[] { back.TotalJobsCompleted, back.TotalJobsFailed, back.LastSelectedVehicleID });
        Assert.True(back.HasSelectedControls);

        var defaults = new AnalyticsStore();
        // An empty string gives back the very fallback instance passed in.
        Assert.Same(defaults, save.DecryptString("", defaults));
    }

    [Fact]
    public void Offers_come_after_10_s_then_45_s_or_70_s_after_a_decline_and_not_within_5_s_of_unpausing()
    {
        Drive();
        // By the end the truck has driven 8 + 4 = 12 s, past 10 s, yet no offer shows because 5 s
        // haven't passed since unpausing; one appears at 5.2 s.
        Do("wait 8", "click PauseGame", "click UnPauseGame", "wait 4");
        Assert.False(Missions.IsMissionPrompted);
        Do("wait 1.2");
        Assert.True(Missions.IsMissionPrompted);

        // After a decline the next offer waits 70 s: there is none at 69 s and one by 70.2 s.
        Do("click DeclineMission", "wait 69");
        Assert.False(Missions.IsMissionPrompted);
        Do("wait 1.2");
        Assert.True(Missions.IsMissionPrompted);

        // After the job ends through the flip popup the gap is 45 s: none at 44 s, one by 45.2 s.
        Do("click AcceptMission", "click FlipVehicle", "click PopupMessageYesButton", "wait 44");
        Assert.False(Missions.IsMissionPrompted);
        Do("wait 1.2");
        Assert.True(Missions.IsMissionPrompted);

        // Declining the one job not just played still leaves a job to offer.
        Do("click DeclineMission", "wait 70.2");
        Assert.True(Missions.MissionPromptContainer.activeSelf);
    }

    [Fact]
    public void The_time_allowance_grows_with_distance_cargo_and_forklift_and_shows_as_minutes_and_seconds()
    {
        Drive();
        Assert.Equal(0, TakeJob());
        // 100.04 m to job 1's link: 60 s + 60 s x 100.04 / 2000 = 63.00 s, and 10 s for its crate.
        Assert.Equal(73.00, Missions.MissionTotalTime, 2);
        Do("wait 0.1");
        // 0.1 s after the start, 73.00 s becomes 72.9 s and shows as 01:12, so the seconds are
        // cut, not rounded.
        Assert.Equal("01:12", Label("Time Remaining"));

        PickUp(0);
        // 200 m on to the drop-off: 30 s + 90 s x 200 / 2000 = 39 s, and 120 s for the forklift.
        Assert.Equal(73.00 + 39 + 120, Missions.MissionTotalTime, 2);
    }

    [Fact]
    public void A_job_fails_when_its_time_runs_out_or_its_cargo_is_lost()
    {
        Drive();
        TakeJob();
        Do("wait 72");
        // Running out of time shows the trailer-detach and failure messages, prints the reason and
        // ends the job.
        Assert.Equal(new[] { "拖车分离！", "任务失败了！\n你没时间了！" }, Messages(8));
        Assert.Contains("Mission Failed, Reason: 你没时间了！", Printed);
        Assert.False(Missions.IsInMission);

        Do("wait 39", "click AcceptMission");
        // The next job need not be job 0, so its index is looked up from the active group.
        int job = Jobs.IndexOf(Missions.ActiveFireGroup);
        PickUp(job);
        Hold("Accelerator", 3.2f);
        Assert.True(Missions.IsInMission);
        // Repairing the trailer while the job runs counts as losing the cargo.
        Do("click RepairTrailer", "wait 0.1");
        Assert.Contains("Mission Failed, Reason: 你的货物都丢了！", Printed);
        // The two failures in this test give a count of 2.
        Assert.Equal(2, SaveDataManager.Instance.PlayerAnalytics.TotalJobsFailed);

        // Out of time in the forklift: the truck is back before its trailer is unlinked and held.
        Do("click FlipVehicle", "wait 46", "click AcceptMission");
        DriveToTrailer(Jobs.IndexOf(Missions.ActiveFireGroup));
        Do("wait 0.2", "click ToggleForklift");
        // Waits 0.1 s past the remaining allowance, formatted with the invariant culture so the
        // decimal point parses the same in every locale.
        Do("wait " + (Missions.MissionTotalTime - Missions.TimeInMission + 0.1f).ToString(System.Globalization.CultureInfo.InvariantCulture));
        Assert.False(Missions.IsInMission);
        Assert.Equal(0, Vehicles.ActiveVehicleId);
        Assert.NotEqual(1000, Vehicles.Vehicles[4].TrailerContainer.GetComponent<Rigidbody>().drag);
    }

    [Fact]
    public void The_trailer_must_be_dropped_within_40_m_and_picked_up_within_7_5_m()
    {
        Drive();
        int job = TakeJob();
        // While the job is on its first step, the placeholder isn't despawned.
        Assert.False(Missions.ActiveFireGroup.DespawnPlaceholder());
        Assert.Equal(0, Missions.missionStep);

        PickUp(job);
        Assert.Equal(1, Missions.missionStep);
        // Time is distance over speed: the link-to-drop-off distance plus 50 m overshoots the 40 m
        // drop radius.
        Hold("Accelerator", (GameScene.DropOffZ[job] - GameScene.TrailerLinkZ[job] + 50) / GameScene.TruckSpeed);
        Do("click ToggleTrailer");
        Assert.Contains("任务失败了！\n拖车被拆开了!", Messages(3));
        Assert.Equal(0, Missions.TotalJobsCompleted);
    }

    [Fact]
    public void Screens_stack_and_hiding_the_top_one_returns_to_the_one_below()
    {
        var screens = ScreenManager.Instance;
        screens.HideScreen(Screen.Menu);
        Do("wait 0.1");
        // Hiding the only screen empties the stack, so the top reads Unknown.
        Assert.Equal(Screen.Unknown, Top);
        screens.SetScreen(Screen.Menu);
        Drive();
        // Passing false keeps the screens below, so Ingame stays active under Pause but the game
        // no longer counts as ingame.
        screens.SetScreen(Screen.Pause, false);
        Assert.Equal(Screen.Pause, Top);
        Assert.True(screens.IsScreenActive(Screen.Ingame));
        Assert.False(screens.IsIngame());
        screens.HideScreen(Screen.Pause);
        Assert.True(screens.IsIngame());
        // Hiding a screen that isn't on the stack changes nothing.
        screens.HideScreen(Screen.Pause);
        Assert.True(screens.IsIngame());
        screens.SetScreen(Screen.Pause, false);
        screens.SetScreen(Screen.BikeSelect, false);
        // Pause lies under BikeSelect, and removing it leaves BikeSelect on top.
        screens.HideScreen(Screen.Pause);
        Assert.Equal(Screen.BikeSelect, Top);
        screens.AddScreenToActiveOrBringToFront(Screen.Menu);
        Assert.Equal(Screen.Menu, Top);
        screens.AddScreenToActiveOrBringToFront(Screen.Ingame);
        Assert.True(screens.IsIngame());
        Assert.False(screens.IsScreenActive(Screen.Unknown));
    }

    [Fact]
    public void Angles_fold_into_plus_or_minus_180()
    {
        var truck = Truck.CarScript;
        // 370 folds to 10, 270 to -90 and 360 to 0, while -180 comes out as +180, so 180 is kept
        // and -180 isn't.
        Assert.Equal(new[] { 10f, -90f, 0f, -30f, 180f }, new[] { truck.GetFixedDegrees(370), truck.GetFixedDegrees(270), truck.GetFixedDegrees(360), truck.GetFixedDegrees(-30), truck.GetFixedDegrees(-180) });
    }

    [Fact]
    public void Half_field_of_view_halves_only_the_part_above_60()
    {
        var cameras = CameraManager.Instance;
        cameras.SetCameraFOV(80);
        Assert.Equal(80, cameras.MainCamera.fieldOfView);
        // With half FOV on, 80 becomes 60 + (80 - 60) / 2 = 70; turning it off restores 80.
        cameras.UpdateFOV(true);
        Assert.Equal(70, cameras.MainCamera.fieldOfView);
        cameras.UpdateFOV(false);
        Assert.Equal(80, cameras.MainCamera.fieldOfView);
        // Menu mode sets 60 whatever the earlier 80 was.
        cameras.SetCameraMode(CameraManager.CameraMode.Menu);
        Assert.Equal(60, cameras.MainCamera.fieldOfView);
    }
}
