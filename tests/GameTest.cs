using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine's state is global, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the start does, on a save file of its own, and drives it by the host's
/// commands. A script exception fails the test.
/// </summary>
public abstract class GameTest : IDisposable
{
    readonly string saveFile = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".txt");
    readonly TextWriter console = Console.Out;
    readonly StringWriter printed = new StringWriter();
    protected Host Host;

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", saveFile);
        Console.SetOut(printed);
        Start();
    }

    public void Dispose()
    {
        Console.SetOut(console);
        File.Delete(saveFile);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    protected void Start(bool clearSaveData = false)
    {
        Host = new Host(clearSaveData);
        UnityEngine.Random.InitState(7);
    }

    /// <summary>Quits, which saves, and starts again.</summary>
    protected void Restart(bool clearSaveData = false)
    {
        Do("quit");
        Assert.Empty(PlayerLoop.Exceptions);
        Start(clearSaveData);
    }

    protected string Printed => printed.ToString();

    protected void Do(params string[] commands)
    {
        foreach (string command in commands)
        {
            string output = Host.Execute(command);
            Assert.False(output.StartsWith("No ") || output.StartsWith("Unknown"), command + ": " + output);
        }
    }

    /// <summary>From the menu into map 1, choosing the joystick the first time.</summary>
    protected void Drive()
    {
        Do("click GoLevelSelect", "click StartGameMap1");
        if (Top == ScreenManager.ScreenType.ControlSelect) Do("click SelectJoystickControls");
    }

    protected void Hold(string control, float seconds)
    {
        Do("press " + control, "wait " + seconds.ToString(System.Globalization.CultureInfo.InvariantCulture), "release " + control);
    }

    /// <summary>Waits for the first offer and takes it; returns the job's index.</summary>
    protected int TakeJob()
    {
        Do("wait 10.5", "click AcceptMission");
        return Jobs.IndexOf(Missions.ActiveFireGroup);
    }

    /// <summary>From the spawn to the job's trailer link.</summary>
    protected void DriveToTrailer(int job)
    {
        Hold("Accelerator", GameScene.TrailerLinkZ[job] / GameScene.TruckSpeed);
    }

    /// <summary>At the trailer: loads its crate with the forklift, after which the truck hitches the trailer.</summary>
    protected void LoadWithForklift()
    {
        Do("wait 0.2", "click ToggleForklift");
        Hold("Accelerator", 1);
        Do("click raiseLowerForklift", "wait 2");
        Hold("Accelerator", 1);
        Do("click raiseLowerForklift", "wait 2");
    }

    protected void PickUp(int job)
    {
        DriveToTrailer(job);
        LoadWithForklift();
    }

    /// <summary>The in-game messages shown, in turn, over that many seconds.</summary>
    protected static System.Collections.Generic.List<string> Messages(float seconds)
    {
        var shown = new System.Collections.Generic.List<string>();
        for (var frame = 0; frame < seconds / PlayerLoop.FrameTime; frame++)
        {
            PlayerLoop.Frame();
            string message = Label("Message");
            if (message != null && (shown.Count == 0 || shown[shown.Count - 1] != message)) shown.Add(message);
        }
        return shown;
    }

    protected static ScreenManager.ScreenType Top => ScreenManager.Instance.GetTopmostScreen();
    protected static CargoMissionManager Missions => CargoMissionManager.Instance;
    protected static VehicleManager Vehicles => VehicleManager.Instance;
    protected static VehicleData Truck => Vehicles.GetActiveVehicle();
    protected static Vector3 TruckPosition => Truck.Container.transform.position;
    protected System.Collections.Generic.List<CargoGroupHandler> Jobs => Host.Scene.Jobs;

    /// <summary>The text of the shown label of that name, or null.</summary>
    protected static string Label(string name)
    {
        return UnityEngine.Object.FindObjectsOfType<UILabel>().FirstOrDefault(l => l.name == name)?.text;
    }

    protected static T Shown<T>(Func<T, bool> match) where T : Component
    {
        return UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(match);
    }

    protected static ButtonHandler Button(ButtonHandler.ButtonType type) => Shown<ButtonHandler>(b => b.ButtonActionType == type);
}
