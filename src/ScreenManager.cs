/*
 * Shows and hides UI screens by using each ScreenType value as an index into ScreenObj, and keeps
 * ActiveScreens as an ordered stack whose last entry is the topmost screen. SetScreen activates a
 * screen object and passes it to LogScreen. LogScreen moves that type to the top of the stack and
 * picks the banner arguments for it. HideScreen deactivates a screen, drops its entry and logs the
 * new top again. ScreenObj must be filled in enum order. Closing other screens in SetScreen does
 * not touch ActiveScreens, so the stack follows the order of logging, not which objects are
 * active.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScreenManager : MonoBehaviour {

    public enum ScreenType {
        Loading,
        Menu,
        Ingame,
        Pause,
        Backscreen,
        ControlSelect,
        OutOfFuel,
        LevelSelect,
        BikeSelect,
        ControlSelectAdvanced,
        OutOfWater,
        Unknown,
    }

    /// <summary>
    /// The first ScreenManager to run Awake sets this, and later instances leave it unchanged.
    /// </summary>
    public static ScreenManager Instance;
    public List<GameObject> ScreenObj = new List<GameObject>();
    /// <summary>
    /// The last entry is the topmost screen. Entries are added only through
    /// AddScreenToActiveOrBringToFront, which removes any existing entry first, so each type
    /// appears at most once.
    /// </summary>
    private List<ScreenType> ActiveScreens = new List<ScreenType>();

    private void Awake ( ) {
        Instance = Instance == null ? this : Instance;
    }

    public void SetScreen ( ScreenType RequestedScreen, bool CloseOthers = true ) {
        if ( CloseOthers ) {
            foreach ( GameObject obj in ScreenObj ) {
                obj.SetActive ( false );
            }
        }
        // The enum value is the list index. For example, Pause (3) uses ScreenObj[3], so a list
        // shorter than the enum throws here.
        ScreenObj [ ( int ) RequestedScreen ].SetActive ( true );
        LogScreen ( RequestedScreen );
    }

    public void HideScreen ( ScreenType RequestedScreen ) {
        // Hiding a screen whose object is already inactive does nothing, and its ActiveScreens
        // entry stays in place.
        if ( ScreenObj [ ( int ) RequestedScreen ].activeSelf ) {
            ScreenObj [ ( int ) RequestedScreen ].SetActive ( false );
            // This drops the hidden screen's entry. The screen now on top, if any, is logged
            // again, which reapplies its banner setting.
            ActiveScreens.Remove ( RequestedScreen );
            if ( ActiveScreens.Count > 0 ) {
                LogScreen ( ActiveScreens [ ActiveScreens.Count - 1 ] );
            }
        }
    }

    public void AddScreenToActiveOrBringToFront ( ScreenType RequestedScreen ) {
        // The type appears at most once, so the loop removes a single entry and the later Add
        // moves it to the end.
        if ( ActiveScreens.Contains ( RequestedScreen ) ) {
            for ( int i = 0; i < ActiveScreens.Count; ++i ) {
                if ( ActiveScreens [ i ] == RequestedScreen ) {
                    ActiveScreens.RemoveAt ( i );
                }
            }
        }
        ActiveScreens.Add ( RequestedScreen );
    }

    public bool IsIngame ( ) {
        return IsScreenTopmost ( ScreenType.Ingame );
    }

    public bool IsScreenActive ( ScreenType RequestedScreen ) {
        // Unlike SetScreen, this returns false instead of throwing when the enum value is past the
        // end of ScreenObj.
        for ( int i = 0; i < ScreenObj.Count; ++i ) {
            if ( i == ( int ) RequestedScreen ) {
                return ScreenObj [ i ].activeSelf;
            }
        }
        return false;
    }

    public bool IsScreenTopmost ( ScreenType RequestedScreen ) {
        // With no active screen, GetTopmostScreen gives Unknown.
        return RequestedScreen == GetTopmostScreen ( );
    }

    public ScreenType GetTopmostScreen ( ) {
        if ( ActiveScreens.Count > 0 ) {
            return ActiveScreens [ ActiveScreens.Count - 1 ];
        }
        return ScreenType.Unknown;
    }

    /// <summary>
    /// Moves the screen to the top of the stack and then picks banner arguments. Ingame, OutOfFuel
    /// and OutOfWater make no banner call, so whatever setting was applied last stays. Unknown
    /// falls to the default, which hides the banner.
    /// </summary>
    private void LogScreen ( ScreenType RequestedScreen ) {
        AddScreenToActiveOrBringToFront ( RequestedScreen );
        switch ( RequestedScreen ) {
            case ScreenType.Loading: {
                SetShowSmartBanner ( true );
                break;
            }
            case ScreenType.Menu: {
                SetShowSmartBanner ( true );
                break;
            }
            case ScreenType.Ingame: {
                break;
            }
            case ScreenType.Pause: {
                SetShowSmartBanner ( true, true );
                break;
            }
            case ScreenType.Backscreen: {
                SetShowSmartBanner ( false, true, true );
                break;
            }
            case ScreenType.ControlSelect: {
                SetShowSmartBanner ( false, true );
                break;
            }
            case ScreenType.OutOfFuel: {
                break;
            }
            case ScreenType.LevelSelect: {
                SetShowSmartBanner ( true );
                break;
            }
            case ScreenType.BikeSelect: {
                SetShowSmartBanner ( false, true );
                break;
            }
            case ScreenType.ControlSelectAdvanced: {
                SetShowSmartBanner ( false, true );
                break;
            }
            case ScreenType.OutOfWater: {
                break;
            }
            default: {
                SetShowSmartBanner ( false );
                break;
            }
        }
    }

    public void SetShowSmartBanner ( bool DoShow, bool IsOverlay = false, bool Destroy = false ) {
    }

}
