using UnityEngine;

// A slot of the mission board: where its mission starts and, with useEndLocation, where it ends.
public class CustomMission : MonoBehaviour
{
    /// <summary>
    /// Indexes LocationManager.Locations, so 0 to 5 in this scene.
    /// </summary>
    public int StartLocation;
    public int EndLocation;
    public bool useEndLocation;
}
