using System;

/// <summary>
/// The player's saved progress. SaveDataManager keeps it encrypted in PlayerPrefs.
/// </summary>
[Serializable]
public class AnalyticsStore
{
    /// <summary>
    /// Only a store purchase would set this; the game itself never does.
    /// </summary>
    public bool HasPurchasedAnything;
    public bool HasSelectedControls;
    public int TotalJobsCompleted;
    public int TotalJobsFailed;
    public int LastSelectedVehicleID;
}
