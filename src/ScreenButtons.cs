using System;
using UnityEngine;

/// <summary>
/// One selectable button of a menu, for ScreenOptionHighlightHandler.
/// </summary>
[Serializable]
public class ScreenButtons
{
    public UISprite ButtonSprite;
    public UITexture IASTexture;
    public Color DefaultColor;
    /// <summary>
    /// Sideways input on this button moves the turn sensitivity bar instead of the selection.
    /// </summary>
    public bool IsTurnSensitivity;
    public ButtonHandler ButtonEvent;
}
