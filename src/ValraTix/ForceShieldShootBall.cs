using UnityEngine;

namespace ValraTix
{
    //This script is attached to our shield gameobject and handles the shooting/materializing of a sort of ball that we use to interact with our shield.
    public class ForceShieldShootBall : MonoBehaviour {

		public Rigidbody bullet;
		public Transform origshoot;
		public float speed = 1000;
		private float distance = 10f;

		//Handles the shooting of the bullet
		void Update () 
		{ 
			if (Input.GetButtonDown("Fire1"))
			{ 
				// Aims at a point 10 units in front of the camera under the cursor.
				Vector3 clickPos = new Vector3(Input.mousePosition.x, Input.mousePosition.y, distance); 
				Vector3 mousePos = Camera.main.ScreenToWorldPoint(clickPos); 

				Rigidbody BulletInstance = Instantiate(bullet, transform.position, Quaternion.identity); 
				BulletInstance.transform.LookAt(mousePos); 

				// Default force mode, so the effect of speed depends on the bullet's mass.
				BulletInstance.AddForce(BulletInstance.transform.forward * speed); 
			} 
		}

    }
}
