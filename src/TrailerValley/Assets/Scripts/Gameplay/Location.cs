/*
 * A place on the road: its block, cargo spawn point and drop-off marker, plus the places it
 * reaches for each license class. SetDropOff only toggles the marker.
 */
using UnityEngine;
using System.Collections.Generic;

public class Location : MonoBehaviour
{
    // The locations that one license class reaches from here.
    [System.Serializable]
    public class LicenseConnections
    {
        public List<Location> Connections = new List<Location>();
    }

    /// <summary>
    /// Indexed by the license's int value, so it needs one entry per License value.
    /// </summary>
    public List<LicenseConnections> Connections = new List<LicenseConnections>();

    public Block myBlock;
    public Transform CargoSpawn;
    public GameObject DropOff;

    public void SetDropOff(bool show)
    {
        DropOff.SetActive(show);
    }
}
