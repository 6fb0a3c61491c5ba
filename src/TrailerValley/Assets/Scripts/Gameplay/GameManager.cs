/*
 * First-enabled holder of the parking spot marker object used by missions.
 */
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public static GameManager instance;

    public GameObject TrailerParkingSpot;

    void OnEnable()
    {
        if (instance != null)
            return;

        instance = this;
    }
}
