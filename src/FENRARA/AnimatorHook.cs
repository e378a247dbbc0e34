using UnityEngine;

namespace FENRARA {

	/// <summary>
	/// Added to the character by StatesManager. Plays the weapon recoil: the equipped model is
	/// kicked back and up along its weapon's recoil curves, then set back where it rested.
	/// </summary>
	public class AnimatorHook : MonoBehaviour
	{
		Animator anim;
		StatesManager states;

		AnimationCurve recoilY;
		AnimationCurve recoilZ;
		float recoilSpeed;
		float recoilEnd;
		Transform recoilTarget;
		Vector3 restPosition;
		float recoilTime;
		bool recoilActive;

		public void Init(StatesManager st)
		{
			states = st;
			anim = st.anim;
		}

		/// <summary>
		/// Takes the new weapon's curves; a recoil still playing on the old model is ended first.
		/// </summary>
		public void EquipWeapon(RunTimeWeapons rw)
		{
			StopRecoil();

			Weapon w = rw.weaponActual;
			recoilY = w.recoilY;
			recoilZ = w.recoilZ;
			recoilSpeed = w.recoilSpeed;
			recoilEnd = Mathf.Max(CurveEnd(recoilY), CurveEnd(recoilZ));
			recoilTarget = rw.modelInstance.transform;
			restPosition = recoilTarget.localPosition;
		}

		/// <summary>
		/// Restarts the recoil from the beginning of the curves.
		/// </summary>
		public void RecoilAnim()
		{
			if (recoilTarget == null)
				return;

			recoilTime = 0;
			recoilActive = true;
		}

		/// <summary>
		/// Runs the curves until the later one ends; e.g. curves over 0..1 at recoilSpeed 5 take
		/// 0.2 s.
		/// </summary>
		public void Tick()
		{
			if (!recoilActive)
				return;

			// After death the gun falls free under physics, so it is left alone.
			if (states.states.isDead)
			{
				recoilActive = false;
				return;
			}

			recoilTime += states.delta * recoilSpeed;
			if (recoilTime >= recoilEnd)
			{
				StopRecoil();
				return;
			}

			float up = (recoilY != null) ? recoilY.Evaluate(recoilTime) : 0;
			float back = (recoilZ != null) ? recoilZ.Evaluate(recoilTime) : 0;
			// Offsets follow the gun's own axes: back is against its barrel.
			Vector3 offset = recoilTarget.localRotation * new Vector3(0, up, -back);
			recoilTarget.localPosition = restPosition + offset;
		}

		static float CurveEnd(AnimationCurve curve)
		{
			if (curve == null || curve.length == 0)
				return 0;

			return curve.keys[curve.length - 1].time;
		}

		void StopRecoil()
		{
			if (recoilActive && recoilTarget != null)
				recoilTarget.localPosition = restPosition;

			recoilActive = false;
		}
	}
}
