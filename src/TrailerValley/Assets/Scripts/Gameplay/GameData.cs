/*
 * Shared game state held by the first GameData enabled: the board, the dailies, the Christmas and
 * current missions, the started flag, the clock, the truck and the GPS endpoints. Its Update
 * methods only assign, with no checks or events, so callers decide their order.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameData : MonoBehaviour
{
    public static GameData instance;

    public List<MissionManager.Mission> GeneratedDailyMissions = new List<MissionManager.Mission>();
    public List<MissionManager.Mission> CustomMission = new List<MissionManager.Mission>();
    public MissionManager.Mission ChristmasMission;
    public MissionManager.Mission curMission;

    public bool GameStarted;
    public int Hour;
    public int Minute;
    public Player curPlayer;

    // The two blocks that the GPS routes between.
    public Block GPSFrom;
    public Block GPSTo;

    void OnEnable()
    {
        if (instance != null)
            return;

        instance = this;
    }

    public void UpdateTime(int hour, int minute)
    {
        Hour = hour;
        Minute = minute;
    }

    public void UpdateMission(MissionManager.Mission m)
    {
        curMission = m;
    }

    public void UpdateGPSBlocks(Block from, Block to)
    {
        GPSFrom = from;
        GPSTo = to;
    }

    // The next dailies start where the last mission ended.
    public void UpdateLastLocation(Location location)
    {
        // IndexOf gives -1 for a location that is not in LocationManager's list, and that -1 is
        // stored. Account.instance and LocationManager.instance must both exist.
        Account.instance.LastLocation = LocationManager.instance.Locations.IndexOf(location);
    }
}
