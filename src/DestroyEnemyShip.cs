/*
 * A tutorial step that counts EnemyKilled events while it is enabled and completes once the count
 * reaches EnemyToDestroy; the count is never reset.
 */
using UnityEngine;

public class DestroyEnemyShip : Tutorial {

    public int EnemyToDestroy;

    int currentEnemies;

    void OnEnable()
    {
        EventManager.StartListening("EnemyKilled", OnEnemyKilled);
    }

    void OnDisable()
    {
        EventManager.StopListening("EnemyKilled", OnEnemyKilled);
    }

    public override void CheckIfHappening()
    {
        if (currentEnemies >= EnemyToDestroy)
            TutorialManager.Instance.CompleteTutorial();
    }

    void OnEnemyKilled()
    {
        currentEnemies++;
    }
}
