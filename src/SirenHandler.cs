using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The flashing lights of a vehicle's siren.
/// </summary>
public class SirenHandler : MonoBehaviour
{
    public List<GameObject> SirenLights = new List<GameObject>();

    public void SetSirenState(bool IsOn)
    {
        for (var i = 0; i < SirenLights.Count; i++)
        {
            SirenLights[i].SetActive(IsOn);
        }
    }
}
