/*
 * Steers a NavMesh agent toward LastPos each frame until killed; touching an END trigger records a
 * loss, and dying shows smoke, stops the agent and lowers the level's remaining objectives.
 */
using UnityEngine;
using UnityEngine.AI;


public class ChaseCarAI : MonoBehaviour, IKillable
{
    NavMeshAgent agent;
    public GameObject LastPos;
    public GameObject smoke;
    bool IsDead;

    // Use this for initialization
    void Start () {
        agent = GetComponent<NavMeshAgent>();
		agent.destination = LastPos.transform.position;
    }

    // Update is called once per frame
    void Update () {
        if (IsDead != true)
        {
            agent.destination = LastPos.transform.position;
        }
    }
    void OnTriggerEnter(Collider col)
    {
        if (col.tag == "END")
        {
            GameManager.Instance.GameStatus = "Loose";
            LevelManager.Instance.OnLevelCheck();
        }
    }

    public void Die()
    {
        IsDead = true;
        print("Car is dead");
        smoke.SetActive(true);
        agent.enabled = false;
        // The decrement comes before OnLevelCheck so the check sees the updated count.
        LevelManager.Instance.Objectives -= 1;
        LevelManager.Instance.OnLevelCheck();
    }

    public void Revive()
    {
        
    }


}
