using UnityEngine;

namespace ValraTix
{
    //This script is attached to our shield gameobject and handles the calculation of on contact impacts.
    public class ForceShieldImpactDetection : MonoBehaviour {

		private float hitTime = 0;
		private Material mat;

		// Use this for initialization
		void Start () {
			mat = GetComponent<Renderer>().material;
		}
		
		// Update is called once per frame
		void Update () {
			if (hitTime > 0f)
			{
				// Counts down in milliseconds, so a hit glow of 500 fades over half a second.
				hitTime -= Time.deltaTime * 1000f;
				
				if (hitTime < 0f)
				{
					hitTime = 0;
				}

				mat.SetFloat("_HitTime", hitTime);
			}
		}

		void OnCollisionEnter(Collision collision)
		{
			foreach (ContactPoint hit in collision.contacts)
			{
				// The shader expects the impact in the shield's local space; with several
				// contacts, the last one wins.
				mat.SetVector("_HitPosition", transform.InverseTransformPoint(hit.point));
				
				hitTime= 500.0f;
				
				mat.SetFloat("_HitTime", hitTime);

			}
		}

    }
}
