using UnityEngine;

public class CargoHandler : MonoBehaviour
{
    #region Variables

    /// <summary>
    /// Timer for the fire itself maintaining how big the fire is
    /// </summary>
    private float FireHealth = 1.0f;
    public float Difficulty = 1.0f;

    public bool IsFireExtinguished { get; set; }

    #endregion

    #region Functions

    private void Awake()
    {
    }

    public void ResetFire()
    {
        // Fire health starts at Difficulty. A difficulty of 2 takes twice as long to put out.
        FireHealth = Difficulty;
        IsFireExtinguished = false;
    }

    void OnParticleCollision(GameObject HitObj)
    {
        // Each particle collision removes deltaTime / 3. So the rate depends on how often
        // collisions arrive, not on elapsed time.
        FireHealth -= Time.deltaTime / 3;
        UpdateFireVisuals();
        // Putting out fire...
        if (FireHealth <= 0.0f)
        {
            ExtinguishFire();
        }
    }

    private void UpdateFireVisuals() { }

    private void ExtinguishFire()
    {
        IsFireExtinguished = true;
    }
    #endregion
}
