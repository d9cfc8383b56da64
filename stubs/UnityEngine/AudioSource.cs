// Stand-in for Unity's AudioSource: no sound is made; Play prints what plays.
using System;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public float volume = 1;
        public float pitch = 1;
        public bool loop;
        bool playing;
        bool paused;

        /// <summary>
        /// In this stub it stays true until Stop, while Unity clears it when a non-looping clip
        /// ends.
        /// </summary>
        public bool isPlaying => playing && !paused;

        public void Play()
        {
            playing = true;
            paused = false;
            Console.WriteLine("Sound: " + name + (loop ? " (loop)" : ""));
        }

        public void Stop()
        {
            playing = false;
            paused = false;
        }

        public void Pause() => paused = true;
        public void UnPause() => paused = false;
    }
}
