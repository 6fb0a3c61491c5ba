/*
 * Spawns trailers from the current mission's prefab or a fixed Christmas prefab, and hands out
 * traffic cars, reusing an inactive car from a random type's pool before instantiating a new one.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpawnManager : MonoBehaviour
{
	public static SpawnManager instance;

    public GameObject ChristmasTrailer;

	public List<TrafficCar> NPCs = new List<TrafficCar>();
	
	[System.Serializable]
	public class TrafficCar
	{
		public GameObject Car;
		public List<GameObject> Pool = new List<GameObject>();
	}
	
	void OnEnable()
	{
		if(instance != null)return;
		
		instance = this;
	}

    public GameObject SpawnChristmasTruck()
    {
        return Instantiate(ChristmasTrailer, Vector3.zero, Quaternion.identity);
    }
    public GameObject SpawnTrailer()
    {
        // Instantiates the prefab held in curMission.curTrailer, so callers use it before
        // overwriting that field.
        return Instantiate(GameData.instance.curMission.curTrailer, Vector3.zero, Quaternion.identity);
    }


    public GameObject SpawnNPC()
    {
        int rand = Random.Range(0, NPCs.Count);
        GameObject car = null;

        // Returns the first inactive pooled car as it is; a newly made car is parented here but
        // not added to a pool.
        foreach (GameObject c in NPCs[rand].Pool)
        {
            if (!c.activeSelf)
            {
                return c;
            }
        }
        if (car == null)
        {
            car = Instantiate(NPCs[rand].Car, Vector3.zero, Quaternion.identity);
            car.transform.parent = transform;
        }

        return car;
    }

    public void DespawnNPC(GameObject carToDelete)
    {
        if (carToDelete != null)
        {
            Destroy(carToDelete);
        }
    }
}
