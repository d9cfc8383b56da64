using System;
using System.Collections.Generic;

/// <summary>
/// A set of item spawners that load one trailer together.
/// </summary>
[Serializable]
public class ItemSpawnerGroups
{
    public List<RandomItemSpawner> ItemSpawners = new List<RandomItemSpawner>();
}
