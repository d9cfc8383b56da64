/*
 * Manages one group of burning cargo and the placeholder trailer spawned for it. SpawnFires
 * instantiates the placeholder prefab under this object, registers it with TrafficLaneManager,
 * resets each cargo fire, keeps one trailer variant chosen from the active vehicle id and fills it
 * through SpawnTrailerItems. IsAllFiresExtinguished reports when every cargo fire is out.
 * DespawnPlaceholder hides the trailer and places a destination beacon once the active vehicle's
 * container is close, and DespawnFires destroys the whole placeholder. SpawnTrailerItems,
 * DespawnPlaceholder and deleteBeacon read the placeholder object, so SpawnFires must run first.
 */
using System.Collections.Generic;
using UnityEngine;

public class CargoGroupHandler : MonoBehaviour
{
    #region Variables

    /// <summary>
    /// The calculated median position of the trailer
    /// </summary>
    public Vector3 MedianPosition { get; set; }

    public GameObject targetLocation;
    public GameObject placeholderTrailersPrefab;
    public GameObject placeholderTrailersPrefabObj;
    public int ItemSpawnerGroupId;
    public int ItemSpawnerItemId;
    public Transform activeLink;
    public GameObject destinationBeacon;

    /// <summary>
    /// The list of cargo in this group
    /// </summary>
    public List<CargoHandler> Cargo = new List<CargoHandler>();

    public Transform forkliftPoint;

    /// <summary>
    /// Index into the placeholder's trailer array for the variant that is kept. It equals the
    /// active vehicle id unless an alternative was picked.
    /// </summary>
    public int trailerInUse;
    /// <summary>
    /// Number of spawners in the group picked by the last refill.
    /// </summary>
    public int itemCount;
    /// <summary>
    /// Running counter that picks each spawner's item and keeps advancing across refills.
    /// </summary>
    public int wantedItem;
    public int startItem;

    public GameObject activeBeacon;

    #endregion

    #region Functions

    #region Core
    private void Awake()
    {
        // Computed only while the value is still the zero vector. With an empty Cargo list the
        // average divides by zero and gives NaN components.
        if (this.MedianPosition == default(Vector3))
        {
            this.MedianPosition = GetMedianPosition();
        }
    }
    #endregion

    /// <summary>
    /// Determines if all the fires have been put out
    /// </summary>
    /// <returns></returns>
    public bool IsAllFiresExtinguished()
    {
        int NumExtinguished = 0;
        foreach (CargoHandler CurrentCargo in Cargo)
        {
            if (CurrentCargo.IsFireExtinguished)
            {
                NumExtinguished += 1;
            }
        }

        // An empty list counts as all extinguished, since 0 >= 0.
        return NumExtinguished >= Cargo.Count;
    }

    public void SpawnFires()
    {
        //spawn the trailer
        placeholderTrailersPrefabObj = Instantiate(placeholderTrailersPrefab, Vector3.zero, Quaternion.identity, transform);
        placeholderTrailersPrefabObj.transform.localPosition = Vector3.zero;
        TrafficLaneManager.Instance.AddMonitoredTransform(placeholderTrailersPrefabObj.transform);

        //Reset the trailer fire stats.
        foreach (CargoHandler cargo in Cargo)
        {
            cargo.ResetFire();
        }
        
        placeholderPrefabs PlaceholderTrailerPrefab = placeholderTrailersPrefabObj.GetComponent<placeholderPrefabs>();
        GameObject SelectedTrailer = PlaceholderTrailerPrefab.placeholderTrailers[VehicleManager.Instance.ActiveVehicleId].placeHolderObject;
        // An alternative is used two times in three, because Random.Range(0, 3) returns 0, 1 or 2.
        // The variant's index is then found by matching objects, and the last match wins.
        if (PlaceholderTrailerPrefab.placeholderTrailers[VehicleManager.Instance.ActiveVehicleId].alternativeTrailer != -1 && Random.Range(0, 3) != 0)
        {
            SelectedTrailer = PlaceholderTrailerPrefab.placeholderTrailers[PlaceholderTrailerPrefab.placeholderTrailers[VehicleManager.Instance.ActiveVehicleId].alternativeTrailer].placeHolderObject;
            for (int v = 0; v < PlaceholderTrailerPrefab.placeholderTrailers.Length; v++)
            {
                if (PlaceholderTrailerPrefab.placeholderTrailers[v].placeHolderObject == SelectedTrailer)
                {
                    trailerInUse = v;
                }
            }
        }
        else
        {
            trailerInUse = VehicleManager.Instance.ActiveVehicleId;
        }

        // Every other variant is destroyed, so only the chosen trailer remains under the
        // placeholder.
        for (int k = 0; k < PlaceholderTrailerPrefab.placeholderTrailers.Length; k++)
        {
            if (k != trailerInUse)
            {
                Destroy(PlaceholderTrailerPrefab.placeholderTrailers[k].placeHolderObject);
            }
        }
        PlaceholderTrailerPrefab.placeholderTrailers[trailerInUse].placeHolderObject.SetActive(true);
        activeLink = PlaceholderTrailerPrefab.placeholderTrailers[trailerInUse].link;

        SpawnTrailerItems();
    }

    public void CleanupTrailerItems()
    {
        if (placeholderTrailersPrefabObj == null)
        {
            return;
        }

        placeholderPrefabs PlaceholderTrailerPrefab = placeholderTrailersPrefabObj.GetComponent<placeholderPrefabs>();

        for (int i = 0; i < PlaceholderTrailerPrefab.placeholderTrailers[trailerInUse].ItemSpawnerGroups.Count; i++)
        {
            for (int j = 0; j < PlaceholderTrailerPrefab.placeholderTrailers[trailerInUse].ItemSpawnerGroups[i].ItemSpawners.Count; j++)
            {
                PlaceholderTrailerPrefab.placeholderTrailers[trailerInUse].ItemSpawnerGroups[i].ItemSpawners[j].CleanupItems();
            }
        }

        VehicleManager.Instance.clearCargo();
    }

    public void SpawnTrailerItems()
    {
        // Saves the counter as it stood before this refill.
        startItem = wantedItem;
        placeholderPrefabs PlaceholderTrailerPrefab = placeholderTrailersPrefabObj.GetComponent<placeholderPrefabs>();

        // Clears items from every spawner group of the chosen trailer, and the vehicle's cargo,
        // before a new group is picked.
        CleanupTrailerItems();

        if (PlaceholderTrailerPrefab.placeholderTrailers[trailerInUse].ItemSpawnerGroups.Count == 0)
        {
            return;
        }

        ItemSpawnerGroupId = Random.Range(0, PlaceholderTrailerPrefab.placeholderTrailers[trailerInUse].ItemSpawnerGroups.Count);
        itemCount = 0;

        for (int i = 0; i < PlaceholderTrailerPrefab.placeholderTrailers[trailerInUse].ItemSpawnerGroups[ItemSpawnerGroupId].ItemSpawners.Count; i++)
        {
            RandomItemSpawner CurrentItemSpawner = PlaceholderTrailerPrefab.placeholderTrailers[trailerInUse].ItemSpawnerGroups[ItemSpawnerGroupId].ItemSpawners[i];
            // Each spawner gets the next counter value modulo its number of choices. With
            // wantedItem at 3 and two spawners of 2 choices each, they get 1 and 0, and the
            // counter ends at 5.
            CurrentItemSpawner.SpawnItems(Vector3.zero, Vector3.zero, wantedItem % CurrentItemSpawner.PossibleSpawns.Count); 
            itemCount++;
            wantedItem++;
        }
    }

    /// <summary>
    /// Remove the trailer from the game
    /// </summary>
    public void DespawnFires()
    {
        // Returns without doing anything when no placeholder was spawned.
        if (placeholderTrailersPrefabObj == null)
        {
            return;
        }

        TrafficLaneManager.Instance.RemoveMonitoredTransform(placeholderTrailersPrefabObj.transform);
        Destroy(placeholderTrailersPrefabObj);
    }

    public bool DespawnPlaceholder()
    {
        placeholderPrefabs PlaceholderTrailerPrefab = placeholderTrailersPrefabObj.GetComponent<placeholderPrefabs>();
        // Succeeds only within 7.5 units of the active vehicle's container; otherwise nothing
        // changes.
        if(Vector3.Distance(PlaceholderTrailerPrefab.placeholderTrailers[trailerInUse].placeHolderObject.transform.position, VehicleManager.Instance.GetActiveVehicle().Container.transform.position) > 7.5f)
        {
            return false;
        }

        // The trailer leaves traffic monitoring only once the distance check has passed.
        TrafficLaneManager.Instance.RemoveMonitoredTransform(placeholderTrailersPrefabObj.transform);
        placeholderTrailersPrefabObj.SetActive(false);
        // The beacon is made a child of targetLocation, centred on it and scaled by 25.
        activeBeacon = Instantiate(destinationBeacon, targetLocation.transform);
        activeBeacon.transform.localPosition = Vector3.zero;
        activeBeacon.transform.rotation = new Quaternion(0, 0, 180, 0);
        activeBeacon.transform.localScale = new Vector3(25, 25, 25);

        return true;
    }

    /// <summary>
    /// Calculates and returns the average position between all of the cargo objects
    /// </summary>
    /// <returns></returns>
    private Vector3 GetMedianPosition()
    {
        Vector3 AveragePosition = Vector3.zero;
        
        //Go through each cargo object and combine their positions
        for (int i = 0; i < Cargo.Count; i++)
        {
            AveragePosition += Cargo[i].transform.position;
        }

        //Divide the total amount of position offsets to find the average
        return AveragePosition / Cargo.Count;
    }

    public void deleteBeacon()
    {
        placeholderPrefabs PlaceholderTrailerPrefab = placeholderTrailersPrefabObj.GetComponent<placeholderPrefabs>();
        // Destroys the beacon object that belongs to the chosen trailer variant.
        Destroy(PlaceholderTrailerPrefab.placeholderTrailers[trailerInUse].beacon);
    }
    #endregion
}
