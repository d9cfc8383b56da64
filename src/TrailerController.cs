/*
 * Tracks a trailer's rigidbody motion and broken state, loads and clears its cargo through groups
 * of item spawners, and toggles an optional special-action object. FixedUpdate records the body's
 * velocities every physics step, so RestoreLastVelocities can put back the values from the last
 * step. SpawnTrailerItems first clears every group and the VehicleManager cargo, then fills only
 * the chosen group. ToggleSpecialAction keeps VehicleManager's button sprite in step with the
 * object's new active state.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sits on a vehicle's trailer container: its break state, its cargo spawners and its special
/// action.
/// </summary>
public class TrailerController : MonoBehaviour
{
    public Rigidbody SelfRigidbody { get; private set; }
    public bool IsTrailerBroken { get; private set; }

    public List<ItemSpawnerGroups> ItemSpawnerGroups = new List<ItemSpawnerGroups>();

    public GameObject SpecialActionObject;
    public string SpecialActionOnSprite;
    public string SpecialActionOffSprite;

    private Vector3 LastVelocity;
    private Vector3 LastAngularVelocity;

    private void Awake()
    {
        SelfRigidbody = GetComponent<Rigidbody>();
    }

    /// <summary>
    /// This runs once per physics step, so the stored velocities are never more than one step old
    /// when RestoreLastVelocities uses them.
    /// </summary>
    private void FixedUpdate()
    {
        LastVelocity = SelfRigidbody.velocity;
        LastAngularVelocity = SelfRigidbody.angularVelocity;
    }

    public void RestoreLastVelocities()
    {
        SelfRigidbody.velocity = LastVelocity;
        SelfRigidbody.angularVelocity = LastAngularVelocity;
    }

    public void OnTrailerBreak(float BreakForce)
    {
        IsTrailerBroken = true;

        // Point the player at the repair button.
        GameManager.Instance.SetIngameRepairTrailerButtonFlashState(true);
    }

    /// <summary>
    /// Only the broken flag and the body's motion are reset here; the cargo and the repair button's
    /// flash state are left as they are.
    /// </summary>
    public void ResetTrailer(bool PlayerCalled)
    {
        IsTrailerBroken = false;
        SelfRigidbody.velocity = Vector3.zero;
        SelfRigidbody.angularVelocity = Vector3.zero;
    }

    public void SpawnTrailerItems(int Group)
    {
        // Items left by an earlier spawn are removed first, so the trailer never carries two loads.
        CleanupTrailerItems();

        // An out-of-range group, such as -1 or Count, leaves the trailer empty, because the
        // cleanup above has already run.
        if (Group < 0 || Group >= ItemSpawnerGroups.Count)
        {
            return;
        }

        for (var i = 0; i < ItemSpawnerGroups[Group].ItemSpawners.Count; i++)
        {
            ItemSpawnerGroups[Group].ItemSpawners[i].SpawnItems();
        }
    }

    public void CleanupTrailerItems()
    {
        for (var i = 0; i < ItemSpawnerGroups.Count; i++)
        {
            for (var j = 0; j < ItemSpawnerGroups[i].ItemSpawners.Count; j++)
            {
                ItemSpawnerGroups[i].ItemSpawners[j].CleanupItems();
            }
        }

        VehicleManager.Instance.clearCargo();
    }

    public void ToggleSpecialAction()
    {
        if (SpecialActionObject == null)
        {
            return;
        }

        SpecialActionObject.SetActive(!SpecialActionObject.activeSelf);
        // This reads activeSelf after the toggle, so an object that was just switched on shows
        // SpecialActionOnSprite.
        VehicleManager.Instance.SetSpecialActionButtonSprite(SpecialActionObject.activeSelf ? SpecialActionOnSprite : SpecialActionOffSprite);
    }
}
