/*
 * Drives the built scene from text commands. The constructor resets the player loop, builds the
 * scene and runs one frame. Execute then splits each line and sends NGUI-style messages (OnClick,
 * OnPress, OnDrag) to controls it finds among active objects, or feeds keys, axes, pads and tilt
 * to Input. Show reports the top screen, non-empty labels, the active controls and the last
 * overlay lines.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// The host's part: runs the player loop and turns typed commands into the input that Unity and
/// NGUI deliver (clicks, presses, drags, keys, pads and tilt), and shows what a player would see.
/// </summary>
public sealed class Host
{
    public GameScene Scene { get; private set; }

    public Host(bool clearSaveData = false)
    {
        // The loop is reset before building, so no state from an earlier host carries into the new
        // scene.
        PlayerLoop.Reset();
        Scene = GameScene.Build(clearSaveData);
        // One frame runs before the first command, so the freshly activated scene has already
        // updated once.
        PlayerLoop.Frame();
    }

    public const string Help =
        "click <ButtonType or button name> | press/release <control> | wait <seconds> | drag <dx> <dy> | pinch <dx> | scroll <d> | doubleclick\n" +
        "key/keyup <KeyCode> | controller [name] | axis <name> <value> | tilt <x> | show | quit";

    /// <summary>Runs one command line and returns what it prints.</summary>
    public string Execute(string line)
    {
        // A null separator splits on any whitespace, and RemoveEmptyEntries collapses runs of it.
        string[] words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        // Blank lines and lines starting with # do nothing and print nothing.
        if (words.Length == 0 || words[0].StartsWith("#")) return "";
        // Everything after the command, re-joined with single spaces, so names with spaces such as
        // "Close Job Panel" still match.
        string argument = words.Length > 1 ? string.Join(" ", words.Skip(1)) : "";
        switch (words[0].ToLowerInvariant())
        {
            case "click": return Click(argument);
            case "press": return Press(argument, true);
            case "release": return Press(argument, false);
            case "wait": PlayerLoop.Run(Number(words, 1)); return "";
            case "drag": Drag(new Vector2(Number(words, 1), Number(words, 2))); return "";
            case "pinch": Pinch(Number(words, 1)); return "";
            case "scroll": Scene.CameraPanel.SendMessage("OnScroll", Number(words, 1)); return "";
            case "doubleclick": Scene.CameraPanel.SendMessage("OnDoubleClick"); return "";
            case "key": Input.Press(Key(argument)); return "";
            case "keyup": Input.Release(Key(argument)); return "";
            case "controller":
                if (argument.Length == 0) Input.SetJoystickNames(); else Input.SetJoystickNames(argument);
                return "";
            case "axis": Input.SetAxis(words[1], Number(words, 2)); return "";
            // Tilt sets only x; y is 0 and z fixed at -1.
            case "tilt": Input.SetAcceleration(new Vector3(Number(words, 1), 0, -1)); return "";
            case "show": return Show();
            case "quit": Application.Quit(); return "";
            default: return "Unknown command: " + words[0] + "\n" + Help;
        }
    }

    /// <summary>
    /// The invariant culture makes "0.5" parse the same on any system locale. A missing word throws
    /// IndexOutOfRangeException and a non-number throws FormatException; Execute catches neither.
    /// </summary>
    static float Number(string[] words, int index)
    {
        return float.Parse(words[index], CultureInfo.InvariantCulture);
    }

    static KeyCode Key(string name)
    {
        // Case-insensitive, so "return" gives KeyCode.Return. An unknown name throws
        // ArgumentException.
        return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
    }

    /// <summary>NGUI's OnClick on the shown button of that action, or else on the shown button of that name.</summary>
    string Click(string name)
    {
        GameObject target = null;
        // A button-type name is tried first, case-insensitively. Otherwise the exact object name
        // of a UIButton is used.
        if (Enum.TryParse(name, true, out ButtonHandler.ButtonType type))
        {
            target = UnityEngine.Object.FindObjectsOfType<ButtonHandler>().FirstOrDefault(b => b.ButtonActionType == type)?.gameObject;
        }
        target = target ?? UnityEngine.Object.FindObjectsOfType<UIButton>().FirstOrDefault(b => b.name == name)?.gameObject;
        if (target == null) return "No button shown for " + name;
        target.SendMessage("OnClick");
        return "";
    }

    /// <summary>NGUI's OnPress on a shown touch control or button.</summary>
    string Press(string name, bool isDown)
    {
        // Searched in order: driving controls, walking controls, then action buttons, matching the
        // enum name exactly, case included. FindObjectsOfType skips inactive objects, so hidden
        // controls can't be pressed.
        GameObject target = UnityEngine.Object.FindObjectsOfType<VehicleAccelButtonHandler>().FirstOrDefault(b => b.ButtonType.ToString() == name)?.gameObject
            ?? UnityEngine.Object.FindObjectsOfType<PlayerMovementButtonHandler>().FirstOrDefault(b => b.ButtonType.ToString() == name)?.gameObject
            ?? UnityEngine.Object.FindObjectsOfType<ButtonHandler>().FirstOrDefault(b => b.ButtonActionType.ToString() == name)?.gameObject;
        if (target == null) return "No control shown for " + name;
        target.SendMessage("OnPress", isDown);
        return "";
    }

    void Drag(Vector2 delta)
    {
        // A single drag step, followed at once by its end.
        Scene.CameraPanel.SendMessage("OnDrag", delta);
        Scene.CameraPanel.SendMessage("OnDragEnd");
    }

    /// <summary>Two touches on the camera panel moving apart by dx.</summary>
    void Pinch(float dx)
    {
        // Two touches 200 units apart are added to activeTouches, so the listener sees two
        // fingers.
        var first = new UICamera.MouseOrTouch { current = Scene.CameraPanel, dragStarted = true, pos = new Vector2(400, 300) };
        var second = new UICamera.MouseOrTouch { current = Scene.CameraPanel, dragStarted = true, pos = new Vector2(600, 300) };
        UICamera.activeTouches.AddRange(new[] { first, second });
        Scene.CameraPanel.SendMessage("OnDrag", Vector2.zero);
        // MouseOrTouch is a class, so moving these moves the list entries. With dx 100 the touches
        // go to 350 and 650, and the gap grows from 200 to 300.
        first.pos.x -= dx / 2;
        second.pos.x += dx / 2;
        Scene.CameraPanel.SendMessage("OnDrag", new Vector2(dx / 2, 0));
        Scene.CameraPanel.SendMessage("OnDragEnd");
        // Cleared after the pinch, so later drags see no touches.
        UICamera.activeTouches.Clear();
    }

    /// <summary>The topmost screen, every label shown, the buttons and controls shown, the popup and the overlay text.</summary>
    public string Show()
    {
        var text = new StringBuilder();
        text.AppendLine("Screen: " + ScreenManager.Instance.GetTopmostScreen() + (Time.timeScale == 0 ? " (paused)" : ""));
        foreach (UILabel label in UnityEngine.Object.FindObjectsOfType<UILabel>())
        {
            // Labels with empty text are skipped, and newlines print as " / ".
            if (label.text.Length > 0) text.AppendLine("  " + label.name + ": " + label.text.Replace("\n", " / "));
        }
        var shown = new List<string>();
        shown.AddRange(UnityEngine.Object.FindObjectsOfType<ButtonHandler>().Select(b => b.ButtonActionType.ToString()));
        shown.AddRange(UnityEngine.Object.FindObjectsOfType<UIButton>().Select(b => b.name));
        shown.AddRange(UnityEngine.Object.FindObjectsOfType<VehicleAccelButtonHandler>().Select(b => b.ButtonType.ToString()));
        shown.AddRange(UnityEngine.Object.FindObjectsOfType<PlayerMovementButtonHandler>().Select(b => b.ButtonType.ToString()));
        text.AppendLine("Buttons: " + string.Join(", ", shown));
        string[] overlay = GUILayout.FrameText.Split('\n');
        // Keeps at most the last four overlay lines, dropping blank ones. Math.Max stops Skip
        // going negative when there are fewer; for 2 lines it skips 0.
        text.Append("Overlay: " + string.Join(" | ", overlay.Skip(Math.Max(0, overlay.Length - 4)).Where(s => s.Trim().Length > 0).Select(s => s.Trim())));
        return text.ToString();
    }
}
