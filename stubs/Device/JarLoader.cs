// Stand-in for the Android plug-in (JarLoader): not rebuilt. Toasts and haptic pulses are printed.
using System;

public static class JarLoader
{
    public static void DisplayToastMessage(string message)
    {
        Console.WriteLine("Toast: " + message);
    }

    public static void DoHapticFeedback(int pulses)
    {
        Console.WriteLine("Haptic pulse: " + pulses);
    }
}
