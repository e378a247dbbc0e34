using UnityEngine;

namespace ValraTix
{
    //This script handles the destruction of a script we can shoot out at the force shield after a specified time.
    public class ForceShieldDestroyBall : MonoBehaviour {

		public float lifetime = 5f;

		// Use this for initialization
		void Start () {
			Destroy(gameObject, lifetime);
		}

    }
}
