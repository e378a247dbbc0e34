/*
 * Looks up weapon data and holds the runtime weapon instances for a session. ResourcesManager.Init
 * clears the runtime list and indexes all_Weapons by id, and GetWeapon must be called after it.
 * RunTimeReferences turns a Weapon asset into a RunTimeWeapons record and keeps every record it
 * creates until it is removed.
 */
using UnityEngine;
using System.Collections.Generic;

namespace FENRARA {

	[CreateAssetMenu(menuName = "Single Instances/Resources")]
	public class ResourcesManager : ScriptableObject
	{
		public RunTimeReferences runTime;
		public Weapon[] all_Weapons;
		public Dictionary<string, int> w_dict = new Dictionary<string, int>();

		public void Init()
		{
			runTime.Init();
			for (int i = 0; i < all_Weapons.Length; i++)
			{
				// Duplicate ids keep the first index, so later entries with the same id are never
				// returned.
				if (w_dict.ContainsKey(all_Weapons[i].id))
					continue;

				w_dict.Add(all_Weapons[i].id, i);
			}
		}

		public Weapon GetWeapon(string id)
		{
			Weapon w = null;
			int windex = -1;
			// Unknown ids leave w null.
			if (w_dict.TryGetValue(id, out windex))
			{
				w = all_Weapons[windex];
			}

			return w;
		}
	}
	[CreateAssetMenu(menuName = "Single Instances/Runtime References")]
	public class RunTimeReferences : ScriptableObject
	{
		public List<RunTimeWeapons> runtime_weapons = new List<RunTimeWeapons>();

		public void Init()
		{
			runtime_weapons.Clear();
		}

		public RunTimeWeapons WeaponToRunTimeWeapons(Weapon w)
		{
			RunTimeWeapons r = new RunTimeWeapons();
			r.weaponActual = w;
			// A new record starts with a full magazine and maxAmmo in reserve, for example 30 and
			// 60 with the defaults.
			r.curAmmo = w.magazineAmmo;
			r.curCarrying = w.maxAmmo;
			runtime_weapons.Add(r);
			return r;
		}

		public void RemoveRuntimeWeapon(RunTimeWeapons rw)
		{
			if (rw.modelInstance)
				GameObject.Destroy(rw.modelInstance);

			if (runtime_weapons.Contains(rw))
				runtime_weapons.Remove(rw);
		}
	}

	[System.Serializable]
	public class RunTimeWeapons
	{
		public GameObject modelInstance;
		public int curAmmo;
		public int curCarrying;
		public WeaponHook wHook;
		public Weapon weaponActual;
	}
}
