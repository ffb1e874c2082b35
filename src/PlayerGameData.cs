/*
 * Holds one player's saved progress and totals as settable properties, with a one-line summary
 * from ToString.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class PlayerGameData
{
    /// <summary>
    /// Every collection starts empty, so a new instance can be counted and added to without null
    /// checks; ToString relies on unlockedShips being non-null.
    /// </summary>
    public PlayerGameData()
    {
        unlockedShips = new List<int>();
        shipPlayCount = new Dictionary<int, int>();
        purchasedProducts = new List<string>();
    }

    public override string ToString()
    {
        return string.Format("PlayerData: {0} Score: {1} Best: {2} Unlocked: {3}", name, lastScore, bestScore, unlockedShips.Count);
    }

    public string name { get; set; }
    public int sessions { get; set; }

    public int bestScore { get; set; }
    public int bestScoreFlips { get; set; }
    public int bestScoreMiss { get; set; }
    public int bestScoreTime { get; set; }

    public int lastScore { get; set; }

    public int selectedShip { get; set; }
    public int currency { get; set; }

    public List<int> unlockedShips { get; set; }
    public Dictionary<int, int> shipPlayCount { get; set; }

    public List<string> purchasedProducts { get; set; }

	public int version { get; set; }
}
