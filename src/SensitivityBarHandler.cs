using UnityEngine;

/// <summary>
/// The turn sensitivity setting, from 0 to 1, with its bar on the pause screen. It is saved in
/// PlayerPrefs when the player is done with it.
/// </summary>
public class SensitivityBarHandler : MonoBehaviour
{
    public static SensitivityBarHandler Instance;

    public UIWidget ProgressBarInner;

    /// <summary>
    /// How far a full push moves the bar per second.
    /// </summary>
    public float ChangePerSecond = 0.5f;

    public float Sensitivity { get; private set; }

    private void Awake()
    {
        Instance = Instance == null ? this : Instance;
        Sensitivity = PlayerPrefs.GetFloat("TurnSensitivity", 0.5f);
        UpdateBar();
    }

    public void ForceChangeProgressBar(float Delta)
    {
        // The pause screen stops game time, so the bar moves by real time.
        Sensitivity = Mathf.Clamp01(Sensitivity + Delta * ChangePerSecond * Time.unscaledDeltaTime);
        UpdateBar();
    }

    public void OnProgressBarFinished()
    {
        PlayerPrefs.SetFloat("TurnSensitivity", Sensitivity);
        PlayerPrefs.Save();
    }

    private void UpdateBar()
    {
        ProgressBarInner.rightAnchor.Set(Sensitivity, 0);
        ProgressBarInner.ResetAndUpdateAnchors();
    }
}
