/*
 * Keeps the player's gold, experience and level in PlayerPrefs, so every read and write goes
 * straight to the stored preferences. Gold and experience default to 0 and level to 1 when nothing
 * is stored. AddXP adds experience, then raises the level from the threshold table and fires
 * OnLevelUp once for each level gained.
 */
using System;
using UnityEngine;

// The player's gold, experience and level, kept in PlayerPrefs.
public static class AchievementsManager
{
    public static event Action<int> OnLevelUp;

    // Experience needed to reach each level (index = level, levels 1..99).
    public static readonly int[] PlayerLevels = new int[100];

    static AchievementsManager()
    {
        // Threshold is 250*i*(i-1): level 2 needs 500, level 3 needs 1500, level 4 needs 3000.
        for (int i = 0; i < PlayerLevels.Length; i++)
            PlayerLevels[i] = 250 * i * (i - 1);
    }

    public static int CurrentGold
    {
        get { return PlayerPrefs.GetInt("Money"); }
        private set { PlayerPrefs.SetInt("Money", value); }
    }

    public static int CurrentXP
    {
        get { return PlayerPrefs.GetInt("Experience"); }
        private set { PlayerPrefs.SetInt("Experience", value); }
    }

    public static int CurrentLvl
    {
        get { return PlayerPrefs.GetInt("Level", 1); }
        private set { PlayerPrefs.SetInt("Level", value); }
    }

    public static void AddGold(int gold)
    {
        CurrentGold += gold;
    }

    public static void RemoveGold(int gold)
    {
        CurrentGold -= gold;
    }

    public static void AddXP(int xp)
    {
        CurrentXP += xp;
        // Several levels can be gained in one call, and the level stops at 99. For example, level
        // 1 plus 1600 XP passes 500 and 1500, ends at level 3 and fires twice.
        while (CurrentLvl < PlayerLevels.Length - 1 && CurrentXP >= PlayerLevels[CurrentLvl + 1])
        {
            CurrentLvl++;
            if (OnLevelUp != null)
                OnLevelUp(CurrentLvl);
        }
    }
}
