/*
 * Builds the mission lists the menus offer, sets up the chosen mission in the scene and settles it
 * when it ends. GenerateMissions fills GameData.CustomMission with twenty missions driven by the
 * customMission prefabs, GenerateDailies fills three license-tier dailies, and SetChristmasMission
 * and SetCustomMission store altered copies of existing missions. A Start* call makes a mission
 * GameData's current mission and starts the game, while StartMission spawns the trailer, points
 * the GPS and routes Christmas and custom missions to their own setup. CompleteMission or
 * FailMission set Completed and run EndMission, which settles any rental, destroys the spawned
 * trailer, adds play time measured from startTime and saves the account.
 */
using UnityEngine;
using System.Collections.Generic;

public class MissionManager : MonoBehaviour
{
	/// <summary>
	/// Set by the first enabled instance only; later instances leave it pointing at the first.
	/// </summary>
	public static MissionManager instance;

    /// <summary>
    /// Checked and cleared by endRent; while set, ending a mission resets Account.CurrentTruck to
    /// 0.
    /// </summary>
    public bool truckRented;

    /// <summary>
    /// Shown by endRent only when a mission with a rented truck ends completed.
    /// </summary>
    public GameObject RentPayment;

    public ChristmasMission christmasMission;

    /// <summary>
    /// Wall-clock minutes since midnight (0 to 1439) when a mission started, set by each start path
    /// and read by EndMission for play time.
    /// </summary>
    private int startTime;

    public GameObject vgha;

    /// <summary>
    /// GenerateMissions casts a counter 0 to 3 to this enum, so the declaration order fixes which
    /// mission slots get which category.
    /// </summary>
    public enum MissionCategory
    {
        DeliveryMissionDay,
        DeliveryMissionNight,
        PickUpTrailer,
        Fragile
    }

    [System.Serializable]
    public class Mission
    {
        public Location startLocation;

        public Location endLocation;

        public Location cargoLocation;

        /// <summary>
        /// Holds the trailer prefab until a start path overwrites it with the spawned scene
        /// instance, which EndMission destroys.
        /// </summary>
        public GameObject curTrailer;

        /// <summary>
        /// EndMission records completion under the key "mission_" followed by this value plus one.
        /// </summary>
        public int missionID;

        public MissionCategory curCategory;

        public int CargoClass;

        public float MissionTime;

        public int Reward;

        public int XPReward;

        public int VideoReward;

        public float BreachFee;

        public float StartTime;

        public bool Completed;

        public int Penalty;

        /// <summary>
        /// Route length after the license-dependent scaling in the generators; added to the
        /// DriveDistance achievement on completion.
        /// </summary>
        public int Distance;

        public bool isDaily;

        public DailyMission curDaily;

        public bool isChristmas;
        public bool isCustom;

        /// <summary>
        /// Stays -1 unless set: dailies get 2 to 4 and the Christmas copy gets 6.
        /// </summary>
        public int WithTruck = -1;
    }

    public List<string> MissionDescriptions = new List<string>();
    /// <summary>
    /// Prefabs with a CustomMission component; GenerateMissions reads entries 0 to 19 by slot, so
    /// the list needs at least twenty.
    /// </summary>
    public List<GameObject> customMission = new List<GameObject>();

    void OnEnable()
    {
        if (instance != null)
            return;

        instance = this;
    }

    void Update()
    {
        // Debug builds only: pressing M during a mission completes it at once.
        if (Debug.isDebugBuild && GameData.instance.curMission != null && Input.GetKeyDown(KeyCode.M))
        {
            CompleteMission();
        }
    }

    public void GenerateMissions()
    {
        // Clearing first makes each generated mission's missionID equal to its index in the list,
        // which StartCustomMission uses to look missions up; any stored Christmas mission is
        // dropped too.
        GameData.instance.CustomMission.Clear();
        GameData.instance.ChristmasMission = null;

        Location startLocation;
        int playerLicense = (int)Account.instance.License;
        // One random trailer prefab from AllTrailers entries 0 to 7 (the int Random.Range excludes
        // 8) is shared by all twenty missions.
        GameObject trailer = Database.instance.AllTrailers[Random.Range(0, 8)];
        int missionAmount = 20;
        int missionCategoryPoolSize = 4;
        // Cycles 0,1,2,3, so slots 0, 4, 8… are day deliveries, 1, 5, 9… night deliveries, 2, 6,
        // 10… pick-ups and 3, 7, 11… fragile.
        int currentCategory = 0;

        for (int i = 0; i < missionAmount; i++)
        {
            // Both branches end in a break, so this loop runs once per slot.
            while (true)
            {
                GameObject curmission = customMission[i];
                // The slot's prefab fixes the start location, its enum value used as an index into
                // LocationManager.Locations.
                int index = (int)curmission.GetComponent<CustomMission>().StartLocation;
                startLocation = LocationManager.instance.Locations[index];
                if (currentCategory < missionCategoryPoolSize)
                {
                    MissionCategory curCategory = (MissionCategory)currentCategory;

                    Mission mission = new Mission();
                    mission.startLocation = startLocation;

                    mission.missionID = i;

                    // Deliveries load cargo at the start location; only pick-ups move it.
                    Location cargoLocation = startLocation;

                    if (curCategory == MissionCategory.PickUpTrailer)
                    {
                        // The pool is the start's connections at the player's license tier plus
                        // the tier below, clamped to 0..2; at license 0 the clamp gives tier 0
                        // again, so each tier-0 neighbour appears twice, and a location listed in
                        // both tiers is drawn twice as often.
                        List<Location> list = new List<Location>(startLocation.Connections[playerLicense].Connections);
                        list.AddRange(startLocation.Connections[Mathf.Clamp(playerLicense - 1, 0, 2)].Connections);

                        cargoLocation = list[Random.Range(0, list.Count)];
                    }

                    float missionDistanceCheck = 0;
                    float startDistance = 0;
                    float endDistance = 0;

                    // A prefab with useEndLocation fixes the destination, and the reward below is
                    // then not distance-scaled.
                    if (curmission.GetComponent<CustomMission>().useEndLocation)
                    {
                        mission.endLocation = LocationManager.instance.Locations[(int)curmission.GetComponent<CustomMission>().EndLocation];
                    }else
                    {
                        
                        List<Location> list = new List<Location>(startLocation.Connections[playerLicense].Connections);
                        list.AddRange(startLocation.Connections[Mathf.Clamp(playerLicense - 1, 0, 2)].Connections);
                        // Removes every copy of the cargo location, since the pool can hold
                        // duplicates, so the destination differs from where cargo is loaded.
                        while (list.Contains(cargoLocation))
                        {
                            list.Remove(cargoLocation);
                        }
                        // If the cargo location was the only candidate, the pool is rebuilt from
                        // the cargo location's own connections, which are not filtered the same
                        // way.
                        if (list.Count == 0)
                        {
                            list = new List<Location>(cargoLocation.Connections[playerLicense].Connections);
                            list.AddRange(cargoLocation.Connections[Mathf.Clamp(playerLicense - 1, 0, 2)].Connections);
                        }
                        // A level-0 player always gets the first candidate; other players get a
                        // random one.
                        int endLocation = Account.instance.PlayerLevel == 0 ? 0 : Random.Range(0, list.Count);
                       

                        // missionDistanceCheck is a reference length: the mean distance from the
                        // start to its license-tier neighbours plus the mean distance from the
                        // cargo location to the candidate destinations, each scaled below.
                        foreach (Location loc in startLocation.Connections[playerLicense].Connections)
                        {
                            startDistance += (startLocation.transform.position - loc.transform.position).magnitude;
                        }
                        foreach (Location loc in list)
                        {
                            endDistance += (cargoLocation.transform.position - loc.transform.position).magnitude;
                        }
                        startDistance /= startLocation.Connections[playerLicense].Connections.Count;
                        endDistance /= list.Count;

                        // Division binds first, then the subtraction: a mean of 76 at license 1
                        // gives 76 / 7.6 - 2.4 = 7.6.
                        missionDistanceCheck += startDistance / 7.6f - playerLicense * 2.4f;
                        missionDistanceCheck += endDistance / 7.6f - playerLicense * 2.4f;


                        mission.endLocation = list[endLocation];
                    }
                    mission.cargoLocation = cargoLocation;

                    mission.curTrailer = trailer;

                    float distanceToExpress = 0;

                    // Pick-ups add two legs, start to cargo and cargo to end, each as distance /
                    // 7.6 - 2.4 * license; at license 0, legs of 76 and 152 give 10 + 20 = 30.
                    if (curCategory == MissionCategory.PickUpTrailer)
                    {
                        float startToCargo = (mission.startLocation.transform.position - mission.cargoLocation.transform.position).magnitude;
                        float cargoToEnd = (mission.cargoLocation.transform.position - mission.endLocation.transform.position).magnitude;

                        distanceToExpress += startToCargo / 7.6f - playerLicense * 2.4f;
                        distanceToExpress += cargoToEnd / 7.6f - playerLicense * 2.4f;
                    }
                    else
                    {
                        distanceToExpress = (mission.startLocation.transform.position - mission.endLocation.transform.position).magnitude;
                        // Deliveries divide the straight start-to-end distance by (7.6 - 2.4 *
                        // license): 5.2 at license 1, so 520 units become 100, and 2.8 at license
                        // 2.
                        distanceToExpress /= 7.6f - playerLicense * 2.4f;
                    }

                    mission.Distance = Mathf.RoundToInt(distanceToExpress);

                    // Slot base reward times (license + 1), then plus a third of that per license
                    // level in integer math: base 100 at license 1 gives 200 + 66 = 266.
                    int reward = Constants.instance.BaseRewards[i] * (playerLicense + 1);


                    reward += (reward / 3) * playerLicense;

                    if (!curmission.GetComponent<CustomMission>().useEndLocation)
                    {
                        // Scales the reward by this route's length over the reference length, so
                        // routes longer than the local average pay more.
                        reward = Mathf.RoundToInt(reward * (distanceToExpress / missionDistanceCheck));
                    }

                    mission.Reward = reward;
                    // Half the reward, rounded down by integer division.
                    mission.VideoReward = reward / 2;
                    // XP grows geometrically with level: BaseXPReward times the slot's modifier to
                    // the power PlayerLevel, e.g. 10 * 1.1^2 = 12.1, rounded to 12.
                    mission.XPReward = Mathf.RoundToInt(Constants.instance.BaseXPReward * Mathf.Pow(Constants.instance.XpModifier[i], Account.instance.PlayerLevel));
                    mission.BreachFee = 25;
                    mission.curCategory = curCategory;
                    mission.CargoClass = playerLicense;

                    GameData.instance.CustomMission.Add(mission);
                    currentCategory++;
                    // Wraps the category counter back to 0 after fragile.
                    if (currentCategory == missionCategoryPoolSize)
                    {
                        currentCategory = 0;
                    }
                    break;
                }
                else
                {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Copies routing, class, time and payouts from m but not curTrailer or missionID; the copy
    /// pays double and is flagged isChristmas so StartMission takes the Christmas path. It replaces
    /// any earlier Christmas mission.
    /// </summary>
    public void SetChristmasMission(Mission m)
    {
        Mission mission = new Mission();
        mission.startLocation = m.startLocation;
        mission.endLocation = m.endLocation;
        mission.cargoLocation = m.cargoLocation;
        mission.curCategory = m.curCategory;
        mission.CargoClass = m.CargoClass;
        mission.MissionTime = m.MissionTime;

        mission.Reward = m.Reward * 2;
        mission.XPReward = m.XPReward;
        mission.VideoReward = m.VideoReward;
        mission.BreachFee = m.BreachFee;
        mission.WithTruck = 6;
        mission.isDaily = false;
        mission.curDaily = null;
        mission.isChristmas = true;

        GameData.instance.ChristmasMission = mission;
    }
    /// <summary>
    /// Appends a copy of m under the given missionID and flagged isCustom so StartMission takes the
    /// custom path; StartCustomMission later uses that ID as a list index.
    /// </summary>
    public void SetCustomMission(Mission m, int missionID)
    {
        Mission mission = new Mission();
        mission.startLocation = m.startLocation;
        mission.endLocation = m.endLocation;
        mission.cargoLocation = m.cargoLocation;
        mission.curTrailer = m.curTrailer;
        mission.missionID = missionID;
        mission.curCategory = m.curCategory;
        mission.CargoClass = m.CargoClass;
        mission.MissionTime = m.MissionTime;

        mission.Reward = m.Reward * 1;
        mission.XPReward = m.XPReward;
        mission.VideoReward = m.VideoReward;
        mission.BreachFee = m.BreachFee;
        mission.isDaily = false;
        mission.curDaily = null;
        mission.isCustom = true;

        GameData.instance.CustomMission.Add(mission);
    }

    /// <summary>
    /// Builds three dailies, one per license tier 0 to 2, all starting at the account's last
    /// location; list index equals tier.
    /// </summary>
    public void GenerateDailies()
    {
        GameData.instance.GeneratedDailyMissions.Clear();
        Location startLocation = LocationManager.instance.Locations[Account.instance.LastLocation];
        // Cargo is loaded at the start, so every daily is a plain delivery.
        Location cargoLocation = startLocation;

        for (int i = 0; i < 3; i++)
        {
            DailyMission curMission = Database.instance.AllDailies[i];
            int license = i;
            // Tier i draws its trailer from AllTrailers entries 3i to 3i + 2.
            GameObject trailer = Database.instance.AllTrailers[Random.Range(i * 3, (i * 3) + 3)];

            Mission mission = new Mission();
            mission.startLocation = startLocation;


            // Only the tier's own connections are candidates, so the same destination can come up
            // for more than one daily.
            List<Location> list = new List<Location>(startLocation.Connections[license].Connections);

            mission.endLocation = list[Random.Range(0, list.Count)];

            mission.cargoLocation = cargoLocation;

            mission.curTrailer = trailer;

            // Reward comes from the daily's Rewards table at its CurrentDay, not from distance.
            int reward = curMission.Rewards[curMission.CurrentDay];
           

            float distanceToExpress = (mission.startLocation.transform.position - mission.endLocation.transform.position).magnitude;
            // Same scaling as generated deliveries: distance divided by 7.6, 5.2 or 2.8 for tiers
            // 0, 1 and 2.
            distanceToExpress /= 7.6f - license * 2.4f;

            mission.Distance = Mathf.RoundToInt(distanceToExpress);

            mission.Reward = reward;
            mission.VideoReward = reward / 2;
            mission.XPReward = 0;
            mission.BreachFee = 25;
            mission.curCategory = MissionCategory.DeliveryMissionDay;
            mission.CargoClass = license;
            mission.isDaily = true;
            mission.curDaily = curMission;
            // A random int from 2 to 4; the upper bound 5 is excluded.
            mission.WithTruck = Random.Range(2, 5);


            GameData.instance.GeneratedDailyMissions.Add(mission);
        }
    }

    /// <summary>
    /// Makes the stored Christmas mission current and starts the game; StartMission later passes it
    /// on to StartChristmasMissionAfterLoading.
    /// </summary>
    public void StartChristmasMission()
    {
        Mission mission = GameData.instance.ChristmasMission;
        GameData.instance.UpdateMission(mission);
        MenuManager.instance.StartGame();
    }
    public void StartChristmasMissionAfterLoading(Mission mission)
    {
        mission.startLocation.myBlock.gameObject.SetActive(true);

        // The spawned Christmas truck replaces curTrailer, so EndMission destroys this scene
        // instance.
        GameObject obj = SpawnManager.instance.SpawnChristmasTruck();
        obj.transform.position = mission.cargoLocation.CargoSpawn.position;
        obj.transform.rotation = mission.cargoLocation.CargoSpawn.rotation;

        GameData.instance.curMission.curTrailer = obj;

        // Moves the parking spot marker to the trailer's own ParkingSpotLocation and shows it.
        GameManager.instance.TrailerParkingSpot.transform.position = obj.GetComponent<Trailer>().ParkingSpotLocation.position;
        GameManager.instance.TrailerParkingSpot.transform.rotation = obj.GetComponent<Trailer>().ParkingSpotLocation.rotation;
        GameManager.instance.TrailerParkingSpot.SetActive(true);

        // GPS is pointed from the start location's block to the cargo location's block.
        GameData.instance.UpdateGPSBlocks(mission.startLocation.myBlock, mission.cargoLocation.myBlock);

        // Wall-clock minutes since midnight; 14:05 gives 845.
        startTime = System.DateTime.Now.Hour * 60 + System.DateTime.Now.Minute;

        AnalyticsManager.instance.CreateEvent("Mission", "Start: ChristmasMission");
    }
    /// <summary>
    /// missionID is used as an index into GameData.CustomMission, so it has to match the mission's
    /// position there.
    /// </summary>
    public void StartCustomMission(int missionID)
    {
        Mission mission = GameData.instance.CustomMission[missionID];
        GameData.instance.UpdateMission(mission);
        MenuManager.instance.StartGame();
    }

    public void StartCustomMissionAfterLoading(Mission mission)
    {
        // Drop-off state on every location is reset before the new mission is set up.
        foreach (Location loc in LocationManager.instance.Locations)
        {
            loc.SetDropOff(false);
        }

        mission.startLocation.myBlock.gameObject.SetActive(true);

        // SpawnTrailer instantiates curMission.curTrailer, so it has to run before that field is
        // overwritten with the spawned object.
        GameObject obj = SpawnManager.instance.SpawnTrailer();
        obj.transform.position = mission.cargoLocation.CargoSpawn.position;
        obj.transform.rotation = mission.cargoLocation.CargoSpawn.rotation;

        GameData.instance.curMission.curTrailer = obj;

        GameManager.instance.TrailerParkingSpot.transform.position = obj.GetComponent<Trailer>().ParkingSpotLocation.position;
        GameManager.instance.TrailerParkingSpot.transform.rotation = obj.GetComponent<Trailer>().ParkingSpotLocation.rotation;
        GameManager.instance.TrailerParkingSpot.SetActive(true);

        GameData.instance.UpdateGPSBlocks(mission.startLocation.myBlock, mission.cargoLocation.myBlock);

        startTime = System.DateTime.Now.Hour * 60 + System.DateTime.Now.Minute;

        AnalyticsManager.instance.CreateEvent("Mission", "Start: CustomMission");
    }

    /// <summary>
    /// Checks isChristmas before isCustom; every other mission, including those from
    /// GenerateMissions and GenerateDailies, uses the shared setup below.
    /// </summary>
    public void StartMission(Mission mission)
    {
        if (mission.isChristmas)
        {
            StartChristmasMissionAfterLoading(mission);
            return;
        }
        if (mission.isCustom)
        {
            StartCustomMissionAfterLoading(mission);
            return;
        }
        foreach (Location loc in LocationManager.instance.Locations)
        {
            loc.SetDropOff(false);
        }

        mission.startLocation.myBlock.gameObject.SetActive(true);

        // The prefab in curTrailer is instantiated first and only then replaced by the instance.
        GameObject obj = SpawnManager.instance.SpawnTrailer();
        obj.transform.position = mission.cargoLocation.CargoSpawn.position;
        obj.transform.rotation = mission.cargoLocation.CargoSpawn.rotation;

        GameData.instance.curMission.curTrailer = obj;

        GameManager.instance.TrailerParkingSpot.transform.position = obj.GetComponent<Trailer>().ParkingSpotLocation.position;
        GameManager.instance.TrailerParkingSpot.transform.rotation = obj.GetComponent<Trailer>().ParkingSpotLocation.rotation;
        GameManager.instance.TrailerParkingSpot.SetActive(true);

        GameData.instance.UpdateGPSBlocks(mission.startLocation.myBlock, mission.cargoLocation.myBlock);

        startTime = System.DateTime.Now.Hour * 60 + System.DateTime.Now.Minute;


        // Dailies log their day and required license; other missions log their category name.
        AnalyticsManager.instance.CreateEvent("Mission", "Start: " + (mission.isDaily ? "Daily: " + mission.curDaily.CurrentDay + ", Class: " + mission.curDaily.licenseRequired.ToString() : mission.curCategory.ToString()));
    }

    public void CompleteMission()
    {
        // Completed is set before EndMission because endRent shows the rent payment only for
        // completed missions.
        GameData.instance.curMission.Completed = true;
        EndMission();

        if (GameData.instance.curMission.isDaily)
        {
            // These counters are incremented after EndMission has already called Account.Save.
            AchievementManager.instance.IncrementAchievement(AchievementManager.AchievementType.DailyMission, 1);
        }
        else
        {
            AchievementManager.instance.IncrementAchievement(AchievementManager.AchievementType.CompleteMission, 1);
        }
        // Adds the scaled route value set at generation, not the distance actually driven.
        AchievementManager.instance.IncrementAchievement(AchievementManager.AchievementType.DriveDistance, GameData.instance.curMission.Distance);
    }

    public void FailMission()
    {
        // Failure runs the same teardown; endRent then ends a rental without showing the payment.
        GameData.instance.curMission.Completed = false;
        EndMission();
    }

    /// <summary>
    /// Acts only while a truck is rented: resets the current truck to index 0 and clears the flag,
    /// so a second call does nothing.
    /// </summary>
    public void endRent()
    {
        if (this.truckRented)
        {
            Account.instance.CurrentTruck = 0;
            this.truckRented = false;
            if (GameData.instance.curMission.Completed)
            {
                this.RentPayment.SetActive(true);
            }
        }
    }

    public void EndMission()
    {
        // Offset by one: mission 0 is stored as "mission_1".
        int missionID = GameData.instance.curMission.missionID + 1;
       
        PlayerPrefs.SetInt("mission_" + missionID, 1);

        // Rental settlement reads curMission.Completed, which the caller has already set.
        this.endRent();
        // The trailer is unhooked before it is destroyed below.
        GameData.instance.curPlayer.UnhookTrailer();

       

        // The mission's end location becomes the player's last location.
        GameData.instance.UpdateLastLocation(GameData.instance.curMission.endLocation);

        Destroy(GameData.instance.curMission.curTrailer);

        EndScreen.instance.ShowEndScreen();

        int endTime = System.DateTime.Now.Hour * 60 + System.DateTime.Now.Minute;

        // Wall-clock minutes played, wrapped past midnight: from 23:50 (1430) to 00:10 (10) gives
        // (10 - 1430 + 1440) % 1440 = 20; a session of a day or more wraps.
        AchievementManager.instance.IncrementAchievement(AchievementManager.AchievementType.PlayTime, (endTime - startTime + 24 * 60) % (24 * 60));

		Account.instance.Save();
    }
}
