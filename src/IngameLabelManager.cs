using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Status labels on the in-game HUD.
/// </summary>
public class IngameLabelManager : MonoBehaviour
{
    public static IngameLabelManager Instance;

    public enum LabelType
    {
        Siren,
    }

    /// <summary>
    /// Indexed by LabelType.
    /// </summary>
    public List<UILabel> Labels = new List<UILabel>();

    private void Awake()
    {
        Instance = Instance == null ? this : Instance;
    }

    public void UpdateLabel(LabelType Type, string Text)
    {
        Labels[(int)Type].text = Text;
    }
}
