/*
 * Serializable daily mission: rewards indexed by CurrentDay, plus the license it needs.
 */
using System.Collections.Generic;

[System.Serializable]
public class DailyMission
{
    public List<int> Rewards = new List<int>();
    public int CurrentDay;
    public License licenseRequired;
}
