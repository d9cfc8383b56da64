using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the game's music, radio calls and sirens, one AudioSource per sound.
/// </summary>
public class SoundManager : MonoBehaviour
{
    public static SoundManager Instance;

    public enum SoundList
    {
        MenuMusic,
        Radio_PromptJob1,
        Radio_PromptJob2,
        Radio_PromptJob3,
        Radio_PromptJob4,
        Radio_AcceptJob1,
        Radio_AcceptJob2,
        Radio_OnScene1,
        Radio_OnScene2,
        SirenStinger,
        SirenWail,
        SirenYelp,
    }

    /// <summary>
    /// Indexed by SoundList, so the entries must be in the same order.
    /// </summary>
    public List<AudioSource> Sounds = new List<AudioSource>();

    private void Awake()
    {
        Instance = Instance == null ? this : Instance;
    }

    public void PlaySound(SoundList Sound, Vector3 Position)
    {
        var source = Sounds[(int)Sound];
        source.transform.position = Position;
        source.Play();
    }

    public void PlaySound(SoundList Sound, float Volume, float Pitch, bool Loop)
    {
        var source = Sounds[(int)Sound];
        source.volume = Volume;
        source.pitch = Pitch;
        source.loop = Loop;
        source.Play();
    }

    public void PauseSound(SoundList Sound)
    {
        Sounds[(int)Sound].Pause();
    }

    public void UnPauseSound(SoundList Sound)
    {
        Sounds[(int)Sound].UnPause();
    }
}
