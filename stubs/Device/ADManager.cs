// Stand-in for the ad network's ADManager: not rebuilt. ShowYS asks for an interstitial ad,
// which is printed; no ad is shown.
using System;
using UnityEngine;

public class ADManager : MonoBehaviour
{
    public static ADManager Instance;

    void Awake()
    {
        Instance = Instance == null ? this : Instance;
    }

    public void ShowYS()
    {
        Console.WriteLine("Ad asked for (none shown)");
    }
}
