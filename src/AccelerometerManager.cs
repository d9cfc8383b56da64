using UnityEngine;

/// <summary>
/// Steering by tilting the device. The tilt when calibrated counts as level.
/// </summary>
public class AccelerometerManager : MonoBehaviour
{
    public static AccelerometerManager Instance;

    /// <summary>
    /// Steering per unit of sideways tilt, at the lowest and the highest turn sensitivity.
    /// </summary>
    public float MinTiltScale = 1f;
    public float MaxTiltScale = 4f;

    private float CalibratedTilt;

    private void Awake()
    {
        Instance = Instance == null ? this : Instance;
    }

    public void SetCalibrationAngle()
    {
        CalibratedTilt = Input.acceleration.x;
    }

    /// <summary>
    /// From -1 (full left) to 1 (full right).
    /// </summary>
    public float GetSteering()
    {
        float scale = Mathf.Lerp(MinTiltScale, MaxTiltScale, SensitivityBarHandler.Instance.Sensitivity);
        return Mathf.Clamp((Input.acceleration.x - CalibratedTilt) * scale, -1f, 1f);
    }
}
