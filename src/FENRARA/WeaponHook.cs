using UnityEngine;

namespace FENRARA {

	/// <summary>
	/// On the gun prefab: the muzzle the laser and shots leave from, and the hitscan shot itself.
	/// </summary>
	public class WeaponHook : MonoBehaviour
	{
		public Transform laserPoint;
		public LineRenderer laserLine;
		public ParticleSystem muzzleFlash;
		public float damage = 20f;
		public float range = 100f;

		StatesManager owner;

		/// <summary>
		/// Hits the first collider along the muzzle's forward within range; the owner's own layer
		/// is skipped so a shot never hurts its shooter.
		/// </summary>
		public void Shoot()
		{
			if (muzzleFlash != null)
			{
				// Restarting shows the flash on every shot, even during a burst.
				if (muzzleFlash.isPlaying)
					muzzleFlash.Stop();
				muzzleFlash.Play();
			}

			// Found at the first shot: the gun is put under the hand after its Awake has run.
			if (owner == null)
				owner = GetComponentInParent<StatesManager>();
			int mask = Physics.DefaultRaycastLayers;
			if (owner != null)
				mask = owner.ignoreLayers;

			Ray ray = new Ray(laserPoint.position, laserPoint.forward);
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit, range, mask))
			{
				IDamageable target = hit.collider.GetComponentInParent<IDamageable>();
				if (target != null)
				{
					target.TakeDamage(damage);
					Debug.Log("Shot " + name + " hit " + hit.collider.name + " for " + damage);
					return;
				}
				Debug.Log("Shot " + name + " hit " + hit.collider.name);
				return;
			}
			Debug.Log("Shot " + name + " missed");
		}
	}
}
