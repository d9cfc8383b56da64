using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Joins the touch controls, the keyboard and game pads into the game's inputs. The controller
/// that gave input last is the main controller; touch input makes the controller inactive.
/// </summary>
public class InputManager : MonoBehaviour
{
    public static InputManager Instance;

    public enum InputType
    {
        Key,
        Axis
    }

    /// <summary>
    /// The input groups of a ButtonMapping.
    /// </summary>
    public enum ButtonMapType
    {
        Keyboard,
        Xbox,
        Sony,
        Sony_DS3,
        Amazon,
        Default
    }

    public enum MovementType
    {
        Movement,
        Rotation,
        Both
    }

    /// <summary>
    /// The known controllers: RefName is a fragment of the pad's name ("keyboard" for the
    /// keyboard), Type the group its inputs are read from.
    /// </summary>
    public List<ButtonMapping> Controllers = new List<ButtonMapping>();

    /// <summary>
    /// The actions: RefName is the action's name, read in the main controller's group. A key
    /// input gives +1 for its first key and -1 for its second.
    /// </summary>
    public List<ButtonMapping> Actions = new List<ButtonMapping>();

    public ButtonMapping MainController { get; private set; }
    public bool IsControllerAvailable { get; private set; }
    public bool IsControllerActive { get; private set; }

    private readonly Dictionary<string, float> TouchAxes = new Dictionary<string, float>();

    private float MenuNavigation;
    private float LastMenuNavigationInput;
    private bool MenuConfirm;
    private bool LastMenuConfirmInput;

    private void Awake()
    {
        Instance = Instance == null ? this : Instance;
    }

    private void Update()
    {
        ButtonMapping pad = FindConnectedPad();
        ButtonMapping keyboard = Controllers.Find(c => c.Type == ButtonMapType.Keyboard);

        if (pad != null && HasInput(pad.Type))
        {
            MainController = pad;
            IsControllerActive = true;
        }
        else if (keyboard != null && HasInput(ButtonMapType.Keyboard))
        {
            MainController = keyboard;
            IsControllerActive = true;
        }
        else if (pad == null && MainController != null && MainController.Type != ButtonMapType.Keyboard)
        {
            // The pad was unplugged.
            MainController = null;
            IsControllerActive = false;
        }
        else if (pad != null && MainController == null)
        {
            MainController = pad;
        }
        IsControllerAvailable = MainController != null;

        // Menu input moves one step a press, however long it is held.
        float input = GetControllerInputValue("menu_vertical");
        float navigation = input > 0 ? 1 : input < 0 ? -1 : 0;
        MenuNavigation = navigation != LastMenuNavigationInput ? navigation : 0;
        LastMenuNavigationInput = navigation;

        bool confirm = GetControllerInputValue("menu_confirm") != 0;
        MenuConfirm = confirm && !LastMenuConfirmInput;
        LastMenuConfirmInput = confirm;
    }

    private ButtonMapping FindConnectedPad()
    {
        foreach (string joystick in Input.GetJoystickNames())
        {
            if (string.IsNullOrEmpty(joystick))
            {
                continue;
            }
            foreach (ButtonMapping controller in Controllers)
            {
                if (controller.Type != ButtonMapType.Keyboard && joystick.ToLower().Contains(controller.RefName.ToLower()))
                {
                    return controller;
                }
            }
        }
        return null;
    }

    private bool HasInput(ButtonMapType Group)
    {
        foreach (ButtonMapping action in Actions)
        {
            if (ReadAction(action, Group) != 0)
            {
                return true;
            }
        }
        return false;
    }

    private float ReadAction(ButtonMapping Action, ButtonMapType Group)
    {
        InputType type;
        KeyCode[] keys;
        string[] axes;
        switch (Group)
        {
            case ButtonMapType.Keyboard:
                type = Action.KeyboardInputType;
                keys = Action.KeyboardKeyName;
                axes = Action.KeyboardAxisName;
                break;
            case ButtonMapType.Xbox:
                type = Action.XboxInputType;
                keys = Action.XboxKeyName;
                axes = Action.XboxAxisName;
                break;
            case ButtonMapType.Sony:
                type = Action.SonyInputType;
                keys = Action.SonyKeyName;
                axes = Action.SonyAxisName;
                break;
            case ButtonMapType.Sony_DS3:
                type = Action.Sony_DS3InputType;
                keys = Action.Sony_DS3KeyName;
                axes = Action.Sony_DS3AxisName;
                break;
            case ButtonMapType.Amazon:
                type = Action.AmazonInputType;
                keys = Action.AmazonKeyName;
                axes = Action.AmazonAxisName;
                break;
            default:
                type = Action.DefaultInputType;
                keys = Action.DefaultKeyName;
                axes = Action.DefaultAxisName;
                break;
        }

        if (type == InputType.Key)
        {
            if (keys != null && keys.Length > 0 && Input.GetKey(keys[0]))
            {
                return 1;
            }
            if (keys != null && keys.Length > 1 && Input.GetKey(keys[1]))
            {
                return -1;
            }
            return 0;
        }

        float value = 0;
        if (axes != null)
        {
            foreach (string axis in axes)
            {
                float axisValue = Input.GetAxis(axis);
                if (Mathf.Abs(axisValue) > Mathf.Abs(value))
                {
                    value = axisValue;
                }
            }
        }
        // Small stick drift counts as no input.
        return Mathf.Abs(value) > 0.1f ? value : 0;
    }

    /// <summary>
    /// Holds the value of a touch control's axis.
    /// </summary>
    public void SetAxis(string Name, float Value)
    {
        TouchAxes[Name] = Value;
        if (Value != 0)
        {
            IsControllerActive = false;
        }
    }

    private float GetTouchAxis(string Name)
    {
        float value;
        return TouchAxes.TryGetValue(Name, out value) ? value : 0;
    }

    public float GetControllerInputValue(string RefName)
    {
        if (MainController == null)
        {
            return 0;
        }
        ButtonMapping action = Actions.Find(a => a.RefName == RefName);
        return action != null ? ReadAction(action, MainController.Type) : 0;
    }

    public float GetAcceleration(MovementType Type)
    {
        float value = 0;
        if (Type != MovementType.Rotation)
        {
            value += GetTouchAxis("Vertical_TouchInput") + GetControllerInputValue("vertical");
        }
        if (Type != MovementType.Movement)
        {
            value += GetControllerInputValue("rotate_vertical");
        }
        return Mathf.Clamp(value, -1, 1);
    }

    public float GetHorizontalTurn(MovementType Type)
    {
        float value = 0;
        if (Type != MovementType.Rotation)
        {
            // In tilt mode the vehicle steers by the device's tilt instead of the touch buttons; the
            // menus' sensitivity bar (Both) does not move with the tilt.
            bool isTilt = Type == MovementType.Movement && GameManager.Instance.ControlMethod == GameManager.ControlMethods.Tilt && GameManager.Instance.IsInVehicleMode;
            value += (isTilt ? AccelerometerManager.Instance.GetSteering() : GetTouchAxis("Horizontal_TouchInput")) + GetControllerInputValue("horizontal");
        }
        if (Type != MovementType.Movement)
        {
            value += GetControllerInputValue("rotate_horizontal");
        }
        return Mathf.Clamp(value, -1, 1);
    }

    /// <summary>
    /// +1 for the next menu entry, -1 for the previous, on the frame the input is pressed.
    /// </summary>
    public float GetMenuNavigation()
    {
        return MenuNavigation;
    }

    /// <summary>
    /// True on the frame the confirm input is pressed, for the first reader only: the screen or
    /// popup that the press opens does not read it again.
    /// </summary>
    public bool GetMenuConfirm()
    {
        bool confirm = MenuConfirm;
        MenuConfirm = false;
        return confirm;
    }

    public void ShowKeyboardControlHelpPopup()
    {
        string text = "";
        foreach (ButtonMapping action in Actions)
        {
            if (action.KeyboardInputType == InputType.Key && action.KeyboardKeyName != null && action.KeyboardKeyName.Length > 0)
            {
                text += action.RefName + ": " + string.Join(" / ", action.KeyboardKeyName) + "\n";
            }
        }
        MessagePopupManager.Instance.ShowMessage("Keyboard Controls", text.TrimEnd('\n'));
    }
}
