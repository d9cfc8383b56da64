using UnityEngine;

/// <summary>
/// The refuel button of the out-of-fuel and out-of-water screens.
/// </summary>
public class RefuelingButton : MonoBehaviour
{
    public static RefuelingButton Instance;

    private void Awake()
    {
        Instance = Instance == null ? this : Instance;
    }

    public void RefuelButtonClick()
    {
        FuelManager.Instance.Refill();
        ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Ingame);
        GameManager.Instance.SetPausedState(false);
    }
}
