using System;

/// <summary>
/// The player's saved settings. SaveDataManager keeps them encrypted in PlayerPrefs.
/// </summary>
[Serializable]
public class SettingsStore
{
    public bool SoundOn;
    public bool MusicOn;
    public GameManager.ControlMethods ControlMethod;

    public SettingsStore(bool SoundOn, bool MusicOn, GameManager.ControlMethods ControlMethod)
    {
        this.SoundOn = SoundOn;
        this.MusicOn = MusicOn;
        this.ControlMethod = ControlMethod;
    }
}
