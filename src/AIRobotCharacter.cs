/*
 * Empty behaviour component whose Start and Update hooks do nothing.
 */
using UnityEngine;

public class AIRobotCharacter : MonoBehaviour {
  
	void Start () {
	
	}
	
	void Update () {
	
	}
}
