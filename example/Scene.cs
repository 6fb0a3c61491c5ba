// Plays Unity's part in loading the game's scene: builds its objects in code, with the values that Unity
// keeps in the scene and its prefabs, then activates them. No art: the objects are bare.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Load is the only public entry. The helpers register behaviours in toActivate, and Load switches
/// them on in creation order once every field is filled.
/// </summary>
public static class Scene
{
    /// <summary>
    /// Holds the objects made by Add with active true, in creation order. Load clears it first so
    /// that a second load does not reactivate the previous scene's objects.
    /// </summary>
    static readonly List<GameObject> toActivate = new List<GameObject>();

    // An object with its behaviour, held inactive until the scene is built, so that its values are in before Awake.
    static T Add<T>(string name, bool active = true) where T : Component
    {
        var gameObject = new GameObject(name);
        gameObject.SetActive(false);
        // Objects left out, such as the blocks, stay inactive after Load, and their behaviours get
        // no Awake or OnEnable until something switches them on.
        if (active)
            toActivate.Add(gameObject);
        return gameObject.AddComponent<T>();
    }

    static GameObject Child(string name, Component parent, Vector3 offset)
    {
        var child = new GameObject(name);
        // The position is set before parenting, and the parent setter keeps the world position, so
        // the child lands at parent plus offset; location 1's CargoSpawn, for example, ends up at
        // (250, 0, 20).
        child.transform.position = parent.transform.position + offset;
        child.transform.parent = parent.transform;
        return child;
    }

    static GameObject Inactive(string name)
    {
        // The object is switched off at once and never added to toActivate, so it stays hidden
        // until game code shows it; no behaviour is attached.
        var gameObject = new GameObject(name);
        gameObject.SetActive(false);
        return gameObject;
    }

    static GameObject TrailerPrefab(string name)
    {
        Trailer trailer = Add<Trailer>(name);
        // Instantiate repoints this field to the copy's own child, so a trailer spawned at (0, 0,
        // 20) has its parking spot at (0, 0, 5).
        trailer.ParkingSpotLocation = Child("ParkingSpotLocation", trailer, new Vector3(0, 0, -15)).transform;
        return trailer.gameObject;
    }

    public static void Load()
    {
        Host.Clear();
        toActivate.Clear();
        // Every singleton keeps an existing instance in OnEnable, and Host.Clear drops the old
        // objects from the frames. Together these let this scene's managers take over when Load
        // runs again, as each test does.
        GameData.instance = null;
        Account.instance = null;
        Database.instance = null;
        LocationManager.instance = null;
        Constants.instance = null;
        GameManager.instance = null;
        MenuManager.instance = null;
        EndScreen.instance = null;
        AnalyticsManager.instance = null;
        AchievementManager.instance = null;
        MissionManager.instance = null;
        SpawnManager.instance = null;
        TimeManager.instance = null;
        TransitionManager.instance = null;

        // Six locations along a road, 250 apart; license class c reaches those up to c + 1 places away.
        List<Location> locations = Add<LocationManager>("LocationManager").Locations;
        for (int i = 0; i < 6; i++)
        {
            Location location = Add<Location>("Location " + i);
            // The locations sit at x = 0, 250, ..., 1250 in list order, so a location's index is
            // its place on the road.
            location.transform.position = new Vector3(250 * i, 0, 0);
            location.CargoSpawn = Child("CargoSpawn", location, new Vector3(0, 0, 20)).transform;
            location.DropOff = Child("DropOff", location, new Vector3(0, 0, -20));
            location.myBlock = Add<Block>("Block " + i, false);
            locations.Add(location);
        }
        for (int i = 0; i < 6; i++)
            for (int license = 0; license < 3; license++)
            {
                var reach = new Location.LicenseConnections();
                // Connections[c] holds the other locations at most c + 1 indices away: from
                // location 0, class B reaches only 1, and CE reaches 1, 2 and 3. Each class's list
                // contains the list of the class below.
                reach.Connections = locations.FindAll(other => other != locations[i] && Mathf.Abs(locations.IndexOf(other) - i) <= license + 1);
                locations[i].Connections.Add(reach);
            }

        // The board's 20 slots; every fifth ends at a set location.
        MissionManager missionManager = Add<MissionManager>("MissionManager");
        Constants constants = Add<Constants>("Constants");
        for (int i = 0; i < 20; i++)
        {
            CustomMission slot = Add<CustomMission>("Mission " + i);
            // Each slot ends three places on from its start; slot 4, for example, starts at 4 and
            // ends at 1. Slots 4, 9, 14 and 19 use that end.
            slot.StartLocation = i % 6;
            slot.EndLocation = (i + 3) % 6;
            slot.useEndLocation = i % 5 == 4;
            missionManager.customMission.Add(slot.gameObject);
            constants.BaseRewards.Add(400 + 25 * i);
            constants.XpModifier.Add(1.1f + 0.01f * i);
        }
        constants.BaseXPReward = 50;
        missionManager.RentPayment = Inactive("RentPayment");
        missionManager.christmasMission = Add<ChristmasMission>("ChristmasMission");

        Database database = Add<Database>("Database");
        for (int i = 0; i < 9; i++)
            database.AllTrailers.Add(TrailerPrefab("Trailer " + i));
        for (int i = 0; i < 3; i++)
            database.AllDailies.Add(new DailyMission { Rewards = new List<int> { 1000 + 500 * i, 1200 + 500 * i, 1500 + 500 * i }, CurrentDay = 1, licenseRequired = (License)i });

        SpawnManager spawnManager = Add<SpawnManager>("SpawnManager");
        spawnManager.ChristmasTrailer = TrailerPrefab("Christmas trailer");
        spawnManager.NPCs.Add(new SpawnManager.TrafficCar { Car = new GameObject("Car") });
        spawnManager.NPCs.Add(new SpawnManager.TrafficCar { Car = new GameObject("Van") });

        Account account = Add<Account>("Account");
        // CE is license class 2, the highest. Level 3 and last location 2 are the values the tests
        // read back.
        account.License = License.CE;
        account.PlayerLevel = 3;
        account.LastLocation = 2;

        GameData gameData = Add<GameData>("GameData");
        gameData.Hour = 8;
        gameData.curPlayer = Add<Player>("Truck");

        // The periods of the day, each with the fog at its start and end.
        TimeManager time = Add<TimeManager>("TimeManager");
        time.Sun = new GameObject("Sun").transform;
        time.SunLight = Add<Light>("SunLight");
        time.skyboxMaterial = new Material();
        time.minIntensity = 0.1f;
        // Five points make four periods as (hour, minute): 0:00–6:00, 6:00–12:00, 12:00–18:00 and
        // 18:00–23:59. Each period ends on the fog the next one starts with, and the night ends as
        // it began.
        Vector2[] hours = { new Vector2(0, 0), new Vector2(6, 0), new Vector2(12, 0), new Vector2(18, 0), new Vector2(23, 59) };
        Vector2[] fog = { new Vector2(40, 250), new Vector2(80, 400), new Vector2(200, 1000), new Vector2(150, 800), new Vector2(40, 250) };
        Color[] fogColors = { new Color(0.05f, 0.05f, 0.2f), new Color(0.8f, 0.6f, 0.5f), new Color(0.8f, 0.9f, 1), new Color(0.9f, 0.5f, 0.3f), new Color(0.05f, 0.05f, 0.2f) };
        for (int i = 0; i < 4; i++)
            time.TimeLine.Add(new TimeManager.TimePeriod { TimeStart = hours[i], TimeEnd = hours[i + 1], FogLinearStart = fog[i], FogLinearEnd = fog[i + 1], FogColorStart = fogColors[i], FogColorEnd = fogColors[i + 1] });

        Add<GameManager>("GameManager").TrailerParkingSpot = Inactive("TrailerParkingSpot");
        Add<EndScreen>("EndScreen").Panel = Inactive("EndScreen panel");
        Add<AnalyticsManager>("AnalyticsManager");
        Add<AchievementManager>("AchievementManager");
        Add<MenuManager>("MenuManager");
        Add<TransitionManager>("TransitionManager");

        // Activation runs Awake and then OnEnable for each behaviour, in creation order with
        // LocationManager first; Start waits for the next Host.Frame.
        foreach (GameObject gameObject in toActivate)
            gameObject.SetActive(true);
    }
}
