using UnityEngine;

// Stand-in for the game's achievements: it only counts them in PlayerPrefs; no achievement service is reached.
public class AchievementManager : MonoBehaviour
{
    public static AchievementManager instance;

    public enum AchievementType
    {
        DailyMission,
        CompleteMission,
        DriveDistance,
        PlayTime
    }

    void OnEnable()
    {
        if (instance != null)
            return;

        instance = this;
    }

    public void IncrementAchievement(AchievementType type, int amount)
    {
        // Counts are kept under achievement_ plus the type's name, such as
        // achievement_CompleteMission; an unset count starts at 0.
        PlayerPrefs.SetInt("achievement_" + type, PlayerPrefs.GetInt("achievement_" + type) + amount);
    }
}
