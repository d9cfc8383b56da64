/*
 * Drives controller navigation over one screen's or popup's buttons. It tints the selected button,
 * moves the selection with wrap-around on navigation input, and sends confirm to that button's
 * event. Update acts only when its screen is topmost and no popup is open, or, for a popup
 * handler, only while the popup container is active. IsSetup records that a highlight pass has
 * been applied. It is cleared when no controller is in use, so the next controller frame starts
 * again from StartingSelection.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScreenOptionHighlightHandler : MonoBehaviour {

    /// <summary>
    /// A value of -1 means no button is selected and every button shows its default color.
    /// </summary>
    private int SelectedID;
    private bool IsSetup;
    public int StartingSelection;
    public bool IsPopupMessage;
    public List<ScreenButtons> Buttons = new List<ScreenButtons>();
    public ScreenManager.ScreenType ScreenType;

    /// <summary>
    /// Stores each button's color before any tint so ChangeSelection can put it back on buttons
    /// that are not selected.
    /// </summary>
    private void Awake ( ) {
        for ( int i = 0; i < Buttons.Count; ++i ) {
            if ( Buttons [ i ].ButtonSprite != null ) {
                Buttons [ i ].DefaultColor = Buttons [ i ].ButtonSprite.color;
            }
            else if ( Buttons [ i ].IASTexture != null ) {
                Buttons [ i ].DefaultColor = Buttons [ i ].IASTexture.color;
            }
        }
    }

    private void OnEnable ( ) {
        IsSetup = false;
        SelectedID = StartingSelection;
        if ( InputManager.Instance.IsControllerAvailable ) {
            ChangeSelection ( );
        }
        else {
            // With -1, ChangeSelection clears all highlights and sets IsSetup to true. IsSetup is
            // then reset so that Update reselects StartingSelection once a controller becomes
            // active.
            SelectedID = -1;
            ChangeSelection ( );
            IsSetup = false;
        }
    }

    // Update is called once per frame
    private void Update ( ) {
        if ( !IsPopupMessage ) {
            if ( MessagePopupManager.Instance.Container.activeSelf ) {
                return;
            }
            else if ( !ScreenManager.Instance.IsScreenTopmost ( ScreenType ) ) {
                return;
            }
        }
        else {
            if ( !MessagePopupManager.Instance.Container.activeSelf ) {
                return;
            }
        }
        if ( InputManager.Instance.IsControllerActive ) {
            if ( !IsSetup ) {
                SelectedID = StartingSelection;
                ChangeSelection ( );
            }
            // ChangeSelection leaves no selection when its only button cannot be shown; it is
            // tried again next frame.
            if ( SelectedID < 0 ) {
                return;
            }

            // On a turn-sensitivity button, any nonzero horizontal turn goes to the sensitivity
            // bar and ends the frame, which skips navigation and confirm.
            if ( Buttons [ SelectedID ].IsTurnSensitivity ) {
                float TurnSensitivity = InputManager.Instance.GetHorizontalTurn ( InputManager.MovementType.Both );
                if ( !Mathf.Approximately ( TurnSensitivity, 0f ) ) {
                    SensitivityBarHandler.Instance.ForceChangeProgressBar ( TurnSensitivity );
                    return;
                }
            }

            float Nav = InputManager.Instance.GetMenuNavigation();
            bool Confirm = InputManager.Instance.GetMenuConfirm();
            if ( Nav > 0 ) {
                SelectedID = ( SelectedID + 1 ) <= Buttons.Count - 1 ? SelectedID + 1 : 0;
                ChangeSelection ( );
            }
            else if ( Nav < 0 ) {
                SelectedID = ( SelectedID - 1 ) >= 0 ? SelectedID - 1 : Buttons.Count - 1;
                ChangeSelection ( );
            }
            else if ( Confirm ) {
                if ( Buttons [ SelectedID ].ButtonEvent != null ) {
                    Buttons [ SelectedID ].ButtonEvent.OnControllerSelect ( );
                }
            }
        } else {
            // Clears the highlight once when the controller stops being active. IsSetup then stays
            // false, so this does not repeat every frame.
            if ( IsSetup ) {
                SelectedID = -1;
                ChangeSelection ( );
            }
            IsSetup = false;
        }
    }

    public void ChangeSelection ( ) {
        // On Android TV builds, a button that has no sprite and has a texture widget with no
        // mainTexture is skipped to the next index. The loop keeps going, so a run of such buttons
        // is skipped, but a wrap to index 0 is not checked again in this pass.
        if ( SelectedID >= 0 && GameManager.Instance.IsAndroidTVBuild ) {
            for ( int i = 0; i < Buttons.Count; ++i ) {
                if ( i == SelectedID ) {
                    if ( Buttons [ i ].ButtonSprite == null && Buttons [ i ].IASTexture != null && Buttons [ i ].IASTexture.mainTexture == null ) {
                        int SkippedID = SelectedID;
                        SelectedID = ( SelectedID + 1 ) <= Buttons.Count - 1 ? SelectedID + 1 : 0;
                        // Only a one-button list wraps back to the skipped index. The highlight is
                        // then cleared and IsSetup stays false.
                        if ( SelectedID == SkippedID ) {
                            SelectedID = -1;
                            ChangeSelection ( );
                            IsSetup = false;
                            return;
                        }
                    }
                }
            }
        }
        // The selected button gets a fixed tint, which differs for sprites and textures. Every
        // other button gets its stored default.
        for ( int i = 0; i < Buttons.Count; ++i ) {
            if ( Buttons [ i ].ButtonSprite != null ) {
                Buttons [ i ].ButtonSprite.color = i != SelectedID ?
                    Buttons [ i ].DefaultColor : new Color ( 0.53f, 0.25f, 0f, 0.59f );
            }
            else if ( Buttons [ i ].IASTexture != null ) {
                Buttons [ i ].IASTexture.color = i != SelectedID ?
                    Buttons [ i ].DefaultColor : new Color ( 0.89f, 0.6f, 0.24f, 1f );
            }
        }
        // This is set even when SelectedID is -1, so IsSetup marks that a pass was applied, not
        // that a button is selected.
        IsSetup = true;
    }

}
