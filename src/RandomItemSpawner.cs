/*
 * Spawns one prefab at a time, picked at random or by index from PossibleSpawns, at this object's
 * position and facing, and keeps every spawned instance in ActiveItems. CleanupItems destroys
 * everything in that list, and RespawnItems runs cleanup and then a single random spawn. Any child
 * objects placed under the spawner are removed on Start.
 */
using UnityEngine;
using System.Collections.Generic;

public class RandomItemSpawner : MonoBehaviour
{
    #region Variables and Properties
    public List<GameObject> PossibleSpawns = new List<GameObject>();
    public List<GameObject> ActiveItems = new List<GameObject>();
    #endregion
    #region Public Functions
    void Start()
    {
        // GetComponentInChildren<Transform>() returns this object's own transform, and enumerating
        // a Transform yields only its direct children.
        foreach (Transform ChildObject in gameObject.GetComponentInChildren<Transform>())
        {
            Destroy(ChildObject.gameObject);
        }
    }

    public void SpawnItems(Vector3 Velocity = default(Vector3), Vector3 AngularVelocity = default(Vector3), int itemWanted = -1)
    {
        if(PossibleSpawns.Count > 0)
        {
            //Select random item
            int randomIndex;
            // An index outside the list, such as 5 with 3 prefabs or the default -1, falls back to
            // Random.Range(0, 3), which picks 0, 1 or 2.
            if (itemWanted >= PossibleSpawns.Count || itemWanted < 0)
            {
				randomIndex = Random.Range (0, PossibleSpawns.Count);
            }
			else
			{
				randomIndex = itemWanted;
			}

            //Instantiate and setup item
            GameObject newItem = Instantiate(PossibleSpawns[randomIndex], transform.position, Quaternion.LookRotation(transform.forward));
            // The prefab's own scale is multiplied by the spawner's scale axis by axis, so a
            // spawner scaled (2,1,1) doubles the item's x.
            if (transform.localScale != Vector3.one)
            {
                Vector3 tempScale = newItem.transform.localScale;
                tempScale.x *= transform.localScale.x;
                tempScale.y *= transform.localScale.y;
                tempScale.z *= transform.localScale.z;
                newItem.transform.localScale = tempScale;
            }
            // Each prefab must carry a Rigidbody, because the result is used without a null check.
            Rigidbody tempRB = newItem.GetComponent<Rigidbody>();
            tempRB.velocity = Velocity;
            tempRB.angularVelocity = AngularVelocity;
            ActiveItems.Add(newItem);
        }
    }

    public void CleanupItems()
    {
        foreach(GameObject toRemove in ActiveItems)
        {
            Destroy(toRemove);
        }
        ActiveItems.Clear();
    }

    public void RespawnItems(Vector3 Velocity = default(Vector3), Vector3 AngularVelocity = default(Vector3))
    {
        CleanupItems();
        SpawnItems(Velocity, AngularVelocity);
    }
    #endregion


}
