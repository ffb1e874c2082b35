using UnityEngine;

/// <summary>
/// One row of the leaderboard: the player's name with the rank, and the score.
/// </summary>
public class LeaderBoardItem : MonoBehaviour
{
    public UnityEngine.UI.Text playerName;
    public UnityEngine.UI.Text score;
}
