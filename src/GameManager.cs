/*
 * A plain C# singleton, created on first access, that holds the level number, session flag and
 * game status across scene loads because it belongs to no scene object.
 */
using UnityEngine;

public class GameManager
{
    private static GameManager instance;
    public static GameManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GameManager();
            }
            return instance;
        }
    }

    private GameManager()
    {
    }

    public int CurrentLevel = 1;
    public string GameStatus;
    public int SessionStatus;
    public string leaderBoardID;
    public bool IsGameStart;
    public bool gameover;
    public bool isGamePause;
}
