/*
 * Plays the example scene through xunit facts. The constructor wipes PlayerPrefs, builds the scene
 * and runs one frame, so each fact starts with every Start done and a board and dailies already
 * made. Facts drive the managers directly, or through Host.Frame with keys, then read back the
 * singletons, the PlayerPrefs counters and the object states. Statics that outlive a scene, such
 * as Debug.isDebugBuild and Console.Error, are set back within the fact that changes them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;
using Achievement = AchievementManager.AchievementType;

// Each test loads the example's scene and plays it as the game does. The managers are singletons,
// so all tests stand in this one class, which xunit runs one test at a time.
public class GameTests
{
    public GameTests()
    {
        // PlayerPrefs are cleared first so that mission flags and achievement counts from an
        // earlier fact do not leak in.
        PlayerPrefs.DeleteAll();
        Scene.Load();
        Host.Frame();
    }

    static int Count(Achievement type) => PlayerPrefs.GetInt("achievement_" + type);

    [Fact]
    public void BoardOffersTwentyMissionsByItsRules()
    {
        List<MissionManager.Mission> board = GameData.instance.CustomMission;
        Constants constants = Constants.instance;
        int license = (int)Account.instance.License;
        // Each visit to the menu makes a new board of 20.
        for (int round = 0; round < 20; round++)
        {
            // Round 0 checks the board that MenuManager's Start built; later rounds regenerate it
            // and read the list captured above.
            if (round > 0)
                MissionManager.instance.GenerateMissions();
            Assert.Equal(20, board.Count);
            for (int i = 0; i < 20; i++)
            {
                MissionManager.Mission mission = board[i];
                CustomMission slot = MissionManager.instance.customMission[i].GetComponent<CustomMission>();
                // Categories cycle with the slot, so slot 6, for example, has category 2.
                Assert.Equal((MissionManager.MissionCategory)(i % 4), mission.curCategory);
                Assert.Same(LocationManager.instance.Locations[slot.StartLocation], mission.startLocation);
                // Slot 0 at level 3 gives 50 × 1.1³ = 66.55, which rounds to 67.
                Assert.Equal(Mathf.RoundToInt(constants.BaseXPReward * Mathf.Pow(constants.XpModifier[i], Account.instance.PlayerLevel)), mission.XPReward);
                Assert.True(mission.Reward > 0);
                if (slot.useEndLocation)
                {
                    int reward = constants.BaseRewards[i] * (license + 1);
                    Assert.Same(LocationManager.instance.Locations[slot.EndLocation], mission.endLocation);
                    // This is integer arithmetic with CE (2). Slot 4 gives 500 × 3 = 1500, then
                    // 1500 / 3 × 2 = 1000, so the reward is 2500.
                    Assert.Equal(reward + reward / 3 * license, mission.Reward);
                }
                if (mission.curCategory == MissionManager.MissionCategory.PickUpTrailer)
                {
                    // The cargo lies within the license's reach or the reach of the class below.
                    // Index license - 1 needs a license above B, which the scene's CE meets.
                    Assert.Contains(mission.cargoLocation, mission.startLocation.Connections[license].Connections.Concat(mission.startLocation.Connections[license - 1].Connections));
                    if (!slot.useEndLocation)
                        Assert.NotSame(mission.cargoLocation, mission.endLocation);
                }
                else
                    Assert.Same(mission.startLocation, mission.cargoLocation);
            }
        }
    }

    [Fact]
    public void DailiesStartAtTheLastLocation()
    {
        List<MissionManager.Mission> dailies = GameData.instance.GeneratedDailyMissions;
        Location start = LocationManager.instance.Locations[Account.instance.LastLocation];
        Assert.Equal(3, dailies.Count);
        for (int i = 0; i < 3; i++)
        {
            DailyMission daily = Database.instance.AllDailies[i];
            // Daily i starts at location 2, the scene's last location, and ends within class i's
            // reach, so daily 0 ends at 1 or 3.
            Assert.Same(start, dailies[i].startLocation);
            Assert.Contains(dailies[i].endLocation, start.Connections[i].Connections);
            // Before any mission starts, curTrailer is still a Database prefab; daily 1, for
            // example, takes one of prefabs 3 to 5.
            Assert.InRange(Database.instance.AllTrailers.IndexOf(dailies[i].curTrailer), 3 * i, 3 * i + 2);
            Assert.Equal(daily.Rewards[daily.CurrentDay], dailies[i].Reward);
        }
    }

    [Fact]
    public void StartingABoardMissionPlacesItsTrailer()
    {
        MissionManager.Mission mission = GameData.instance.CustomMission[2];
        GameObject prefab = mission.curTrailer;
        MissionManager.instance.StartCustomMission(2);
        // Starting the mission swaps the prefab for a copy with the same name.
        GameObject trailer = mission.curTrailer;
        GameObject spot = GameManager.instance.TrailerParkingSpot;
        Assert.True(GameData.instance.GameStarted);
        Assert.NotSame(prefab, trailer);
        Assert.Equal(prefab.name, trailer.name);
        Assert.Equal(mission.cargoLocation.CargoSpawn.position, trailer.transform.position);
        Assert.True(spot.activeSelf);
        // Instantiate points the copy's ParkingSpotLocation at the copy's own child, so the spot
        // sits 15 behind the cargo spawn.
        Assert.Equal(trailer.GetComponent<Trailer>().ParkingSpotLocation.position, spot.transform.position);
        // Blocks start inactive, so this shows that the start block was switched on.
        Assert.True(mission.startLocation.myBlock.gameObject.activeSelf);
        Assert.All(LocationManager.instance.Locations, location => Assert.False(location.DropOff.activeSelf));
        Assert.Same(mission.startLocation.myBlock, GameData.instance.GPSFrom);
        Assert.Same(mission.cargoLocation.myBlock, GameData.instance.GPSTo);
    }

    [Fact]
    public void CustomMissionSpawnsItsTrailerAndSetsItsOwnFlag()
    {
        MissionManager.Mission source = GameData.instance.CustomMission[2];
        // Index 20 is one past the board's slots 0 to 19, and its completion flag is mission_21.
        MissionManager.instance.SetCustomMission(source, 20);
        MissionManager.instance.StartCustomMission(20);
        GameObject trailer = GameData.instance.curMission.curTrailer;
        Assert.Equal(source.curTrailer.name, trailer.name);
        Assert.Equal(source.cargoLocation.CargoSpawn.position, trailer.transform.position);
        MissionManager.instance.CompleteMission();
        Assert.Equal(1, PlayerPrefs.GetInt("mission_21"));
    }

    [Fact]
    public void ChristmasMissionPaysDoubleWithTheChristmasTrailer()
    {
        MissionManager.Mission source = GameData.instance.CustomMission[0];
        MissionManager.instance.SetChristmasMission(source);
        MissionManager.Mission christmas = GameData.instance.ChristmasMission;
        Assert.Equal(source.Reward * 2, christmas.Reward);
        Assert.Equal(6, christmas.WithTruck);
        MissionManager.instance.StartChristmasMission();
        // Once started, it uses a copy of SpawnManager's ChristmasTrailer instead of the source's
        // trailer, placed at the cargo spawn.
        Assert.Equal(SpawnManager.instance.ChristmasTrailer.name, christmas.curTrailer.name);
        Assert.Equal(christmas.cargoLocation.CargoSpawn.position, christmas.curTrailer.transform.position);
    }

    [Fact]
    public void CompletingEndsTheMissionWhileKeyMDoesNothingInAReleaseBuild()
    {
        // This press happens in a debug build before any mission has started. The flag is cleared
        // again at once, because it is static and the press below must run as a release build.
        Debug.isDebugBuild = true;
        Host.Frame(KeyCode.M);
        Debug.isDebugBuild = false;
        MissionManager.instance.StartCustomMission(3);
        MissionManager.Mission mission = GameData.instance.curMission;
        GameObject trailer = mission.curTrailer;
        Host.Frame(KeyCode.M);
        Assert.False(mission.Completed);
        MissionManager.instance.CompleteMission();
        Assert.True(mission.Completed);
        Assert.Equal(1, PlayerPrefs.GetInt("mission_4"));
        Assert.Equal(LocationManager.instance.Locations.IndexOf(mission.endLocation), Account.instance.LastLocation);
        // Destroy acts at once here, so the copy already compares equal to null.
        Assert.True(trailer == null);
        Assert.True(EndScreen.instance.Panel.activeSelf);
        // Each count starts at 0 after the constructor: CompleteMission reaches 1, DailyMission
        // stays at 0, and DriveDistance grows by the mission's distance.
        Assert.Equal((1, 0, mission.Distance), (Count(Achievement.CompleteMission), Count(Achievement.DailyMission), Count(Achievement.DriveDistance)));
        Assert.False(MissionManager.instance.RentPayment.activeSelf);
    }

    [Fact]
    public void CompletedDailyWithARentedTruckCountsAsDailyAndAsksForTheRent()
    {
        Account.instance.CurrentTruck = 3;
        MissionManager.instance.truckRented = true;
        // StartGame needs curMission to be set, so daily 1 is stored before the call.
        GameData.instance.UpdateMission(GameData.instance.GeneratedDailyMissions[1]);
        MenuManager.instance.StartGame();
        MissionManager.instance.CompleteMission();
        // A daily counts under DailyMission, not CompleteMission; the rented truck 3 goes back to
        // 0, and the rent prompt shows.
        Assert.Equal((1, 0), (Count(Achievement.DailyMission), Count(Achievement.CompleteMission)));
        Assert.Equal(0, Account.instance.CurrentTruck);
        Assert.True(MissionManager.instance.RentPayment.activeSelf);
    }

    [Fact]
    public void FailedMissionReturnsTheRentedTruckUnpaid()
    {
        Account.instance.CurrentTruck = 3;
        MissionManager.instance.truckRented = true;
        MissionManager.instance.StartCustomMission(1);
        // Failing returns the rented truck without asking for rent or counting a completion.
        MissionManager.instance.FailMission();
        Assert.False(GameData.instance.curMission.Completed);
        Assert.Equal(0, Account.instance.CurrentTruck);
        Assert.False(MissionManager.instance.RentPayment.activeSelf);
        Assert.Equal(0, Count(Achievement.CompleteMission));
    }

    [Fact]
    public void DayClockSetsSunLightAndFogAndRunsOnRealSeconds()
    {
        TimeManager time = TimeManager.instance;
        TimeManager.TimePeriod morning = time.TimeLine[1];
        MissionManager.instance.StartCustomMission(0);
        // With hour 8 from the scene, the expected angle is 8 × 15 - 180 + 360 = 300 degrees.
        Assert.Equal(8 * 15 - 180 + 360, time.Sun.eulerAngles.z, 3);
        Assert.Equal(time.minIntensity + (time.maxIntensity - time.minIntensity) / 3, time.SunLight.intensity, 3);
        // The fog stays between the start and end values of period 1 (6:00–12:00): start distance
        // 80 to 200, end distance 400 to 1000.
        Assert.InRange(RenderSettings.fogStartDistance, morning.FogLinearStart.x, morning.FogLinearEnd.x);
        Assert.InRange(RenderSettings.fogEndDistance, morning.FogLinearStart.y, morning.FogLinearEnd.y);

        GameData.instance.UpdateTime(8, 59);
        // Waits until the wall clock is within the first 200 ms of a second, so that the
        // one-second sleep between the two frames crosses one whole-second boundary.
        while (DateTime.Now.Millisecond > 200)
            Thread.Sleep(10);
        Host.Frame();
        Thread.Sleep(1000);
        Host.Frame();
        // One real second is 60 / SecondsToHoursRatio game minutes; with a ratio of 10 that is 6
        // minutes, so 8:59 becomes 9:05.
        Assert.Equal((9, 60 / time.SecondsToHoursRatio - 1), (GameData.instance.Hour, GameData.instance.Minute));

        TextWriter console = Console.Error;
        var errors = new StringWriter();
        // LogError writes to Console.Error, so swapping it captures the message; the original is
        // restored before any assert runs.
        Console.SetError(errors);
        // Removing the 0:00–6:00 period leaves 3:00 in no period, which is the case InitSun is
        // expected to report.
        time.TimeLine.RemoveAt(0);
        GameData.instance.UpdateTime(3, 0);
        time.InitSun();
        Console.SetError(console);
        Assert.Contains("went horribly wrong", errors.ToString());
    }

    [Fact]
    public void TrafficReusesAParkedCarElseSpawnsANewOne()
    {
        SpawnManager spawn = SpawnManager.instance;
        var parked = new List<GameObject>();
        foreach (SpawnManager.TrafficCar kind in spawn.NPCs)
        {
            var car = new GameObject("Parked car");
            car.SetActive(false);
            // Each traffic kind gets one inactive parked car, so a parked one is free whichever
            // kind SpawnNPC picks.
            kind.Pool.Add(car);
            parked.Add(car);
        }
        Assert.Contains(spawn.SpawnNPC(), parked);
        // With every pooled car active, none is free, so a new car is expected, parented to
        // SpawnManager.
        parked.ForEach(car => car.SetActive(true));
        GameObject fresh = spawn.SpawnNPC();
        Assert.DoesNotContain(fresh, parked);
        Assert.Same(spawn.transform, fresh.transform.parent);
        spawn.DespawnNPC(fresh);
        Assert.True(fresh == null);
        spawn.DespawnNPC(null);
    }

    [Fact]
    public void ASecondTransitionManagerIsDestroyed()
    {
        TransitionManager first = TransitionManager.instance;
        // AddComponent on an active object runs Awake and OnEnable inside the call, so the
        // duplicate is already destroyed when the call returns.
        TransitionManager second = new GameObject("TransitionManager").AddComponent<TransitionManager>();
        Assert.True(second == null);
        Assert.True(first != null);
        Assert.Same(first, TransitionManager.instance);
    }
}
