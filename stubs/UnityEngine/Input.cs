// Stand-in for Unity's Input: keys, axes, connected pads and the device tilt hold the values
// that the host sets (Press, Release, SetAxis, SetJoystickNames, SetAcceleration).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> pressedThisFrame = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static string[] joystickNames = new string[0];

        public static Vector3 acceleration { get; private set; } = new Vector3(0, 0, -1);

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => pressedThisFrame.Contains(key);
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float value) ? value : 0;
        public static string[] GetJoystickNames() => (string[])joystickNames.Clone();

        /// <summary>Host: a key or pad button goes down.</summary>
        public static void Press(KeyCode key)
        {
            if (held.Add(key)) pressedThisFrame.Add(key);
        }

        /// <summary>Host: a key or pad button comes up.</summary>
        public static void Release(KeyCode key)
        {
            held.Remove(key);
        }

        /// <summary>Host: a pad axis moves.</summary>
        public static void SetAxis(string axisName, float value) => axes[axisName] = value;

        /// <summary>Host: the pads that are connected.</summary>
        public static void SetJoystickNames(params string[] names) => joystickNames = names ?? new string[0];

        /// <summary>Host: the device's tilt.</summary>
        public static void SetAcceleration(Vector3 value) => acceleration = value;

        internal static void EndFrame()
        {
            pressedThisFrame.Clear();
        }

        internal static void Reset()
        {
            held.Clear();
            EndFrame();
            axes.Clear();
            joystickNames = new string[0];
            acceleration = new Vector3(0, 0, -1);
        }
    }
}
