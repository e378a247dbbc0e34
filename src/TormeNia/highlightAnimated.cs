using UnityEngine;

namespace TormeNia
{
    //This script is attached to the GUItext gameobjects in our "Our projects"-menu and handles their "highlight" animation.
    public class highlightAnimated : MonoBehaviour {

		private Material mat;

		// Use this for initialization
		void Start () {
			// Accessing material makes a per-object copy, so highlighting one text does not affect
			// others sharing the material.
			mat = GetComponent<Renderer>().material;
		}

		//Listens for Cursor event - Enable highlight:
		void OnMouseEnter()
		{ 
			switchhighlighted(true);
		}

		//Listens for Cursor event - Disable highlight:
		void OnMouseExit()
		{
			switchhighlighted(false);
		}

		//Handles what happens when the cursor event is fired.
		void switchhighlighted(bool highlighted)
		{
			// The shader takes a float flag, 1 for on and 0 for off.
			mat.SetFloat("_Highlighted", highlighted ? 1f : 0f);
		}
	}
}
