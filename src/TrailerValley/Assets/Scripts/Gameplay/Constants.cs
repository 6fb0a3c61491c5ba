/*
 * Reward tuning held by the first Constants enabled. Board slot i reads BaseRewards[i] and
 * XpModifier[i], and every slot uses BaseXPReward.
 */
using UnityEngine;
using System.Collections.Generic;

public class Constants : MonoBehaviour
{
    public static Constants instance;

    // One per board slot.
    public List<int> BaseRewards = new List<int>();
    public List<float> XpModifier = new List<float>();

    public int BaseXPReward;

    void OnEnable()
    {
        if (instance != null)
            return;

        instance = this;
    }
}
