/*
 * First-enabled list of every location; a location's index here is how accounts and board slots
 * name it.
 */
using UnityEngine;
using System.Collections.Generic;

public class LocationManager : MonoBehaviour
{
    public static LocationManager instance;

    public List<Location> Locations = new List<Location>();

    void OnEnable()
    {
        if (instance != null)
            return;

        instance = this;
    }
}
