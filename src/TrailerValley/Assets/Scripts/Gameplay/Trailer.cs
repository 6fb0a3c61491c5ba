/*
 * Trailer behaviour carrying the transform where its parking spot belongs.
 */
using UnityEngine;

public class Trailer : MonoBehaviour
{
    public Transform ParkingSpotLocation;
}
