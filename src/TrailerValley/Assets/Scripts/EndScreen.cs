/*
 * Singleton holding the end-of-mission panel; ShowEndScreen only switches that panel on, so Panel
 * must be assigned first.
 */
using UnityEngine;

public class EndScreen : MonoBehaviour
{
    public static EndScreen instance;

    public GameObject Panel;

    void OnEnable()
    {
        if (instance != null)
            return;

        instance = this;
    }

    public void ShowEndScreen()
    {
        Panel.SetActive(true);
    }
}
