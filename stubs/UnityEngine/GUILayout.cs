// Stand-in for Unity's immediate-mode GUILayout: labels drawn in OnGUI are kept for the frame,
// for the host to show.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUILayout
    {
        static readonly List<string> labels = new List<string>();

        /// <summary>The text of the labels drawn in the last frame's OnGUI.</summary>
        public static string FrameText => string.Join("\n", labels);

        public static void Label(string text) => labels.Add(text);

        internal static void BeginFrame() => labels.Clear();
    }
}
