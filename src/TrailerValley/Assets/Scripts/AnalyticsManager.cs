using UnityEngine;

// Stand-in for the game's analytics: it only logs its events; no analytics service is reached.
public class AnalyticsManager : MonoBehaviour
{
    public static AnalyticsManager instance;

    void OnEnable()
    {
        // Only the first enabled instance becomes the singleton; later ones leave it in place.
        if (instance != null)
            return;

        instance = this;
    }

    public void CreateEvent(string category, string action)
    {
        Debug.Log("Analytics: " + category + ", " + action);
    }
}
