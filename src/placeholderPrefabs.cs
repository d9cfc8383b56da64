/*
 * Serializes a list of placeholderTruck entries for the scene; Start and Update are empty.
 */
using UnityEngine;

public class placeholderPrefabs : MonoBehaviour
{
    public placeholderTruck[] placeholderTrailers;

    void Start()
    {

    }

    void Update()
    {

    }
}

[System.Serializable]
public class placeholderTruck
{
    public GameObject placeHolderObject;
    public GameObject beacon;
    public Transform link;

   public  System.Collections.Generic.List<ItemSpawnerGroups> ItemSpawnerGroups = new System.Collections.Generic.List<ItemSpawnerGroups>();

   public int alternativeTrailer = -1;


}
