// Plays one game of Trailer Valley as a player would, on the Unity stand-in: dotnet run --project example -- N
using System;
using System.Threading;
using UnityEngine;

// The first argument picks the board slot to play, 3 without one; text that is not an integer
// makes int.Parse throw.
int n = args.Length > 0 ? int.Parse(args[0]) : 3;
Scene.Load();
// Scene.Load has already run Awake and OnEnable, and this frame runs every Start. MenuManager's
// Start fills the board and the dailies that are printed below.
Host.Frame();

Console.WriteLine("Mission board:");
foreach (MissionManager.Mission mission in GameData.instance.CustomMission)
    Print(mission.missionID.ToString(), mission);
Console.WriteLine("Dailies:");
foreach (MissionManager.Mission mission in GameData.instance.GeneratedDailyMissions)
    Print("D", mission);

MissionManager.instance.StartCustomMission(n);
Console.WriteLine($"Started mission {n}: trailer at {GameData.instance.curMission.curTrailer.transform.position}, parking spot at {GameManager.instance.TrailerParkingSpot.transform.position}");
Console.WriteLine($"Sun at {TimeManager.instance.Sun.eulerAngles.z} degrees, light {TimeManager.instance.SunLight.intensity:0.00}, fog {RenderSettings.fogColor} from {RenderSettings.fogStartDistance} to {RenderSettings.fogEndDistance}");

// This runs about three seconds of wall time, one frame roughly every 20 ms, so the day clock has
// real time to move.
DateTime stop = DateTime.Now.AddSeconds(3);
while (DateTime.Now < stop)
{
    Host.Frame();
    Thread.Sleep(20);
}
Console.WriteLine($"After three seconds on the road the clock reads {GameData.instance.Hour:00}:{GameData.instance.Minute:00}");

// Debug.isDebugBuild is false unless something sets it, so this press runs as in a release build.
Host.Frame(KeyCode.M);
Console.WriteLine($"Pressed M in a release build: mission completed {GameData.instance.curMission.Completed}");
MissionManager.instance.CompleteMission();
// Completing slot n sets its flag under n + 1, so slot 3 writes mission_4.
Console.WriteLine($"Delivered: end screen shown {EndScreen.instance.Panel.activeSelf}, last location {Account.instance.LastLocation}, mission_{n + 1} = {PlayerPrefs.GetInt("mission_" + (n + 1))}");
foreach (AchievementManager.AchievementType type in Enum.GetValues<AchievementManager.AchievementType>())
    Console.WriteLine($"  achievement {type}: {PlayerPrefs.GetInt("achievement_" + type)}");

static void Print(string slot, MissionManager.Mission m) =>
    Console.WriteLine($"{slot,2} {m.curCategory,-20} {m.startLocation} -> {m.cargoLocation} -> {m.endLocation}, reward {m.Reward}, XP {m.XPReward}, distance {m.Distance}");
