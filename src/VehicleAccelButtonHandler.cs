/*
 * Maps each on-screen button's press and release onto a signed value for one of three touch axes
 * in InputManager. The axis and sign depend on the button's configured type.
 */
using UnityEngine.EventSystems;
using UnityEngine;

public class VehicleAccelButtonHandler : MonoBehaviour {

    public enum Type
    {
        Accelerator,
        Break,
        LeftTurn,
        RightTurn,
        LeanForward,
        LeanBackward
    }
    public Type ButtonType;

    /// <summary>
    /// Gets true on press and false on release. Release always writes 0, so lifting either of two
    /// buttons that share an axis, such as accelerator and brake, zeroes that axis even while the
    /// other is held.
    /// </summary>
    void OnPress(bool IsDown)
    {
        switch(ButtonType)
        {
            case Type.Accelerator:
                InputManager.Instance.SetAxis("Vertical_TouchInput", IsDown ? 1 : 0);
                break;
            case Type.Break:
                // Brake drives the same vertical axis negative instead of using a separate axis.
                InputManager.Instance.SetAxis("Vertical_TouchInput", IsDown ? -1 : 0);
                break;
            case Type.LeftTurn:
                InputManager.Instance.SetAxis("Horizontal_TouchInput", IsDown ? -1 : 0);
                break;
            case Type.RightTurn:
                InputManager.Instance.SetAxis("Horizontal_TouchInput", IsDown ? 1 : 0);
                break;
            case Type.LeanForward:
                // Lean forward is -1 and lean backward is +1, the reverse of the left/right turn
                // signs.
                InputManager.Instance.SetAxis("Lean_TouchInput", IsDown ? -1 : 0);
                break;
            case Type.LeanBackward:
                InputManager.Instance.SetAxis("Lean_TouchInput", IsDown ? 1 : 0);
                break;
        }
    }
}
