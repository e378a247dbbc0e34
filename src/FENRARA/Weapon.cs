/*
 * Weapon data assets made by designers. Weapon holds the id, animation type, ammo, fire rate,
 * prefab, IK targets and recoil curves, which the runtime weapon code reads.
 */
using UnityEngine;

namespace FENRARA {
	[CreateAssetMenu(menuName = "Weapons/IKPositions")]
	public class IKPositions : ScriptableObject
	{
		public Vector3 pos;
		public Vector3 rot;
	}

	[CreateAssetMenu(menuName = "Weapons/Weapon Data")]
	public class Weapon : ScriptableObject
	{
        public string id;
        public int weaponType;
		public float recoilSpeed;

		public GameObject gunPrefab;

		/// <summary>
		/// Seconds between shots, compared against StatesManager.attackTimer.
		/// </summary>
		public float fireRate = 0.1f;
		public int magazineAmmo = 30;
		public int maxAmmo = 60;

		public IKPositions m_h_IK;
		public IKPositions o_h_IK;

		public Vector3 startRot_atHand;

		public AnimationCurve recoilY;
		public AnimationCurve recoilZ;
	}
}
