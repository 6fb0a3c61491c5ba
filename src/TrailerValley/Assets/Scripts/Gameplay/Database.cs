/*
 * First-enabled registry of trailer prefabs and daily missions; the tests expect daily i's trailer
 * among AllTrailers entries 3i to 3i+2.
 */
using UnityEngine;
using System.Collections.Generic;

public class Database : MonoBehaviour
{
    public static Database instance;

    public List<GameObject> AllTrailers = new List<GameObject>();
    public List<DailyMission> AllDailies = new List<DailyMission>();

    void OnEnable()
    {
        if (instance != null)
            return;

        instance = this;
    }
}
