using UnityEngine;

/// <summary>
/// Keeps the level being played and ends it, reporting the outcome.
/// </summary>
public class GameManager
{
    public static GameManager Instance { get; } = new GameManager();

    /// <summary>1-based, like the level list the players see.</summary>
    public int CurrentLevel = 1;
    public bool isAirborne;

    public void TaskComplete()
    {
        Debug.Log("Level " + CurrentLevel + " complete");
    }

    public void GameLoose(int reason)
    {
        Debug.Log("Level " + CurrentLevel + " lost (reason " + reason + ")");
    }
}
