/*
 * Keeps the player's license, level, last location and truck on the first Account enabled. Save
 * writes each one to PlayerPrefs under its field name, with the license stored as its index.
 */
using UnityEngine;

// The three license classes, 0..2.
public enum License
{
    B,
    C,
    CE
}

public class Account : MonoBehaviour
{
    public static Account instance;

    public License License;
    public int PlayerLevel;
    public int LastLocation;
    public int CurrentTruck;

    void OnEnable()
    {
        if (instance != null)
            return;

        instance = this;
    }

    public void Save()
    {
        PlayerPrefs.SetInt("License", (int)License);
        PlayerPrefs.SetInt("PlayerLevel", PlayerLevel);
        PlayerPrefs.SetInt("LastLocation", LastLocation);
        PlayerPrefs.SetInt("CurrentTruck", CurrentTruck);
        PlayerPrefs.Save();
    }
}
