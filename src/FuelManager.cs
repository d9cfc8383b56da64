using UnityEngine;

/// <summary>
/// The truck's fuel and the hose's water, each from 0 (empty) to 1 (full), with their HUD bars.
/// Running out stops the game on its screen until the player refuels.
/// </summary>
public class FuelManager : MonoBehaviour
{
    public static FuelManager Instance;

    /// <summary>
    /// The share of a full tank burnt per mile driven.
    /// </summary>
    public float FuelPerMile = 0.5f;

    public UIWidget FuelInnerBar;
    public UIWidget WaterInnerBar;

    public float Fuel { get; private set; }
    public float Water { get; private set; }

    private void Awake()
    {
        Instance = Instance == null ? this : Instance;
        Refill();
    }

    public void Refill()
    {
        Fuel = 1;
        Water = 1;
        UpdateBars();
    }

    public void DrainFuel(float Miles)
    {
        if (Fuel <= 0 || Miles <= 0)
        {
            return;
        }

        Fuel = Mathf.Max(0, Fuel - Miles * FuelPerMile);
        UpdateBars();

        if (Fuel <= 0)
        {
            ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.OutOfFuel);
            GameManager.Instance.SetPausedState(true);
        }
    }

    public void DrainWater(float Amount)
    {
        if (Water <= 0 || Amount <= 0)
        {
            return;
        }

        // A bigger tank empties more slowly.
        Water = Mathf.Max(0, Water - Amount / VehicleManager.Instance.GetActiveVehicle().WaterCapacity);
        UpdateBars();

        if (Water <= 0)
        {
            GameManager.Instance.Player.ForceDisableHose();
            ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.OutOfWater);
            GameManager.Instance.SetPausedState(true);
        }
    }

    private void UpdateBars()
    {
        FuelInnerBar.rightAnchor.Set(Fuel, 0);
        FuelInnerBar.ResetAndUpdateAnchors();
        WaterInnerBar.rightAnchor.Set(Water, 0);
        WaterInnerBar.ResetAndUpdateAnchors();
    }
}
