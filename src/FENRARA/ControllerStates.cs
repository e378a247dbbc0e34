using UnityEngine;

namespace FENRARA {

	/// <summary>
	/// Flags written by InputHadler and read by StatesManager each tick.
	/// </summary>
	[System.Serializable]
	public class ControllerStates
	{
		public bool onGround;
		public bool isShooting;
		public bool isAiming;
		public bool isCrouching;
		public bool isRunning;
		public bool isDead;
		public bool isOnWater;
		public bool isUnderwater;
	}

	[System.Serializable]
	public class InputVariables
	{
		public float horizontal;
		public float vertical;
		public float moveAmount;
		/// <summary>
		/// Flat, normalized, camera-relative direction; zero when there is no input.
		/// </summary>
		public Vector3 moveDirection;
		public Vector3 rotateDirection;
		public Vector3 aimPosition;
	}

	[System.Serializable]
	public class WeaponManager
	{
		/// <summary>
		/// Ids are looked up through ResourcesManager.GetWeapon.
		/// </summary>
		public string mainWeaponId;
		public string secondaryWeaponID;
		public RunTimeWeapons mainWeapon;
		public RunTimeWeapons secondaryWeapon;
		public RunTimeWeapons curWeapon;
	}

	/// <summary>
	/// Movement tuning read by StatesManager: speeds in units per second, rotateSpeed as the
	/// per-second slerp rate toward the wanted facing.
	/// </summary>
	[System.Serializable]
	public class ControllerStats
	{
		public float moveSpeed = 4f;
		public float runSpeed = 7f;
		public float aimSpeed = 2f;
		public float rotateSpeed = 8f;
	}

	/// <summary>
	/// StatesManager's modes; only normal and swimming do anything yet.
	/// </summary>
	public enum CharStates
	{
		normal,
		onAir,
		cover,
		Vaulting,
		swimming
	}
}
