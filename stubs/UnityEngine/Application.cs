// Stand-in for Unity's Application: quitting (scripts get OnApplicationQuit and PlayerPrefs are
// written), opening links (printed) and the log message event.
using System;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        /// <summary>
        /// This is always true in this stub, while Unity's is false in the editor outside play
        /// mode.
        /// </summary>
        public static bool isPlaying => true;

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            LogCallback handlers = logMessageReceived;
            if (handlers == null) return;
            try { handlers(condition, stackTrace, type); }
            catch (Exception e) { Console.WriteLine("Exception in a log handler: " + e.Message); }
        }

        public static void Quit()
        {
            Console.WriteLine("Application.Quit");
            PlayerLoop.Quit();
        }

        public static void OpenURL(string url)
        {
            Console.WriteLine("Opening link: " + url);
        }

        internal static void Reset() => logMessageReceived = null;
    }
}
