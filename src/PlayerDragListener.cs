/*
 * Turns NGUI drag, scroll and double-click events on this object, plus controller input in Update,
 * into camera moves or player rotation. In vehicle mode one-touch drags orbit the camera and a
 * two-touch pinch zooms; outside it, drags rotate the player. The pinch fields at the end carry
 * the last distance between drag events.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerDragListener : MonoBehaviour
{
    private void OnDrag(Vector2 Delta)
    {
        if (GameManager.Instance.IsInVehicleMode)
        {
            List<UICamera.MouseOrTouch> touches = UICamera.activeTouches;

            int NumPinches = 0;
            List<Vector2> PinchPositions = new List<Vector2>();
            // Counts only touches that have started dragging on this object.
            for (int i = 0; i < touches.Count; i++)
            {
                UICamera.MouseOrTouch touch = touches[i];
                if (touch.dragStarted && touch.current == gameObject)
                {
                    ++NumPinches;
                    PinchPositions.Add(touch.pos);
                }
            }

            // Any count but two, a mouse drag included, orbits: a delta of (36, 18) gives an angle
            // step of -0.1 and a height step of 0.05.
            if (NumPinches != 2)
            {
                CameraManager.Instance.MoveAngleDelta(-Delta.x / 360.0f);
                CameraManager.Instance.MoveHeightDelta(Delta.y / 180.0f);

                LastFramePinch = false;
            }
            else
            {
                float NewPinchDistance = Vector2.Distance(PinchPositions[0], PinchPositions[1]);
                // The first pinch event only stores the distance; spreading from 200 to 250 pixels
                // then zooms by -0.5.
                if (LastFramePinch)
                {
                    CameraManager.Instance.MoveZoomDelta((LastPinchDistance - NewPinchDistance) / 100.0f);
                }
                LastPinchDistance = NewPinchDistance;
                LastFramePinch = true;
            }
        }
        else
        {
            GameManager.Instance.Player.SetWantedRotationPlayer(Delta);
        }
	}

    void OnDoubleClick()
    {
        CameraManager.Instance.ResetManualCameraMovement(true);
    }

    void OnScroll(float Delta)
    {
        CameraManager.Instance.MoveZoomDelta(Delta / 10.0f);
    }

    void OnDragEnd()
    {
        // Clearing this stops the next pinch from zooming against a stale distance.
        LastFramePinch = false;
    }

	void Update()
	{
		if(InputManager.Instance.IsControllerActive)
		{
			if(ScreenManager.Instance.IsIngame())
			{
				Vector2 RightStickAxis = Vector2.zero;

				// Out of a vehicle with a keyboard mapping, the rotation axes turn the player at
				// 25 times their value; otherwise the right stick moves the camera.
				if(!GameManager.Instance.IsInVehicleMode && InputManager.Instance.MainController.Type == InputManager.ButtonMapType.Keyboard)
				{
					RightStickAxis.y = InputManager.Instance.GetAcceleration(InputManager.MovementType.Rotation);
					RightStickAxis.x = InputManager.Instance.GetHorizontalTurn(InputManager.MovementType.Rotation);
					
					GameManager.Instance.Player.SetWantedRotationPlayer(RightStickAxis * 25);
				}
				else
				{
					RightStickAxis.y = InputManager.Instance.GetControllerInputValue("right_analog_vertical");
					RightStickAxis.x = InputManager.Instance.GetControllerInputValue("right_analog_horizontal");
					CameraManager.Instance.MoveAngleDelta(-RightStickAxis.x / 25.0f);
					CameraManager.Instance.MoveHeightDelta(RightStickAxis.y / 60.0f);
				}
			}
		}
	}

    float LastPinchDistance;
    bool LastFramePinch = false;
}
