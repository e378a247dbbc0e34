using UnityEngine;

public static partial class Scenes
{
    public const int LevelCount = 4;

    public static void GamePlay()
    {
    }
}
