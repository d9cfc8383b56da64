/*
 * Maps presses and releases of on-screen movement buttons to the touch input axes. Forward and
 * right give 1, backward and left give -1.
 */
using UnityEngine;

public class PlayerMovementButtonHandler : MonoBehaviour
{
    public enum Type
    {
        MoveForward,
        MoveBackward,
        MoveLeft,
        MoveRight
    }
    public Type ButtonType = Type.MoveForward;

    void OnPress(bool IsDown)
    {
        switch (ButtonType)
        {
            case Type.MoveForward:
            case Type.MoveBackward:
                // Releasing sets the shared axis to 0, even if the opposite button is still held.
                InputManager.Instance.SetAxis("Vertical_TouchInput", (IsDown == false) ? 0.0f : (ButtonType == Type.MoveForward ? 1.0f : -1.0f));
                break;
            case Type.MoveLeft:
            case Type.MoveRight:
                InputManager.Instance.SetAxis("Horizontal_TouchInput", (IsDown == false) ? 0.0f : (ButtonType == Type.MoveRight ? 1.0f : -1.0f));
                break;
        }
    }
}
