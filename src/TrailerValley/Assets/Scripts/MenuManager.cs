/*
 * Its Start, run on the first frame, builds the board and then the dailies. StartGame flags the
 * game as started, sets the sun, then starts GameData.curMission, which must already be set.
 */
using UnityEngine;

public class MenuManager : MonoBehaviour
{
    public static MenuManager instance;

    void OnEnable()
    {
        if (instance != null)
            return;

        instance = this;
    }

    void Start()
    {
        MissionManager.instance.GenerateMissions();
        MissionManager.instance.GenerateDailies();
    }

    // Starts the chosen mission, as the game scene does once loaded.
    public void StartGame()
    {
        GameData.instance.GameStarted = true;
        TimeManager.instance.InitSun();
        MissionManager.instance.StartMission(GameData.instance.curMission);
    }
}
