using FENRARA;
using WeaponData = FENRARA.Weapon;
using UnityEngine;
using Xunit;

/// <summary>
/// Exercises the combat data through the host: a Health whose damage calls Die once on an IKillable
/// on its object and whose repairs land over frames, and a ResourcesManager whose Init maps weapon
/// ids to data and whose RunTimeReferences list the weapons made at run time.
/// </summary>
public class CombatTests
{
    /// <summary>
    /// Counts Die calls, so the test can tell that death is reported only once however far health
    /// falls.
    /// </summary>
    class Wreck : MonoBehaviour, IKillable
    {
        public int deaths;
        public void Die() { deaths++; }
        public void Revive() { }
    }

    [Fact]
    public void HealthTakesDamageDiesOnceThroughIKillableAndRepairsOverFrames()
    {
        Host.Setup();
        GameObject target = new GameObject("Target");
        Health health = target.AddComponent<Health>();
        Wreck wreck = Scenes.Add<Wreck>("Hull", target);
        health.StartingHealth = 100;
        Engine.Step(Host.Frame);

        // After one frame the health is expected at 100, so 60 damage leaves 40, two hits of 50
        // leave −10, and Die has still run only once.
        health.TakeDamage(60);
        Assert.Equal(40, health.CurrentHealth);
        health.TakeDamage(50, Vector3.zero);
        health.TakeDamage(50);
        Assert.True(health.IsDead);
        Assert.Equal(1, wreck.deaths);
        Assert.Equal(-10, health.CurrentHealth);

        // Repair(30) from 10 is expected to give 40 at once, 70 after one more frame and 100
        // within a tenth of a second.
        health.CurrentHealth = 10;
        health.Repair(30);
        Assert.Equal(40, health.CurrentHealth);
        Engine.Step(Host.Frame);
        Assert.Equal(70, health.CurrentHealth);
        Engine.Run(0.1f);
        Assert.Equal(100, health.CurrentHealth);
    }

    [Fact]
    public void WeaponIdsMapToDataAndRuntimeWeaponsAreTrackedUntilRemoved()
    {
        Host.Setup();
        ResourcesManager resources = ScriptableObject.CreateInstance<ResourcesManager>();
        resources.runTime = ScriptableObject.CreateInstance<RunTimeReferences>();
        WeaponData rifle = ScriptableObject.CreateInstance<WeaponData>();
        rifle.id = "rifle";
        WeaponData copy = ScriptableObject.CreateInstance<WeaponData>();
        copy.id = "rifle";
        WeaponData pistol = ScriptableObject.CreateInstance<WeaponData>();
        pistol.id = "pistol";
        pistol.magazineAmmo = 12;
        // Two assets share the id rifle: the first one is expected back from GetWeapon, even
        // though Init runs twice.
        resources.all_Weapons = new[] { rifle, copy, pistol };
        resources.Init();
        resources.Init();

        Assert.Same(rifle, resources.GetWeapon("rifle"));
        Assert.Same(pistol, resources.GetWeapon("pistol"));
        Assert.Null(resources.GetWeapon("laser"));

        // The runtime copy of the pistol is expected to start with its magazine of 12, with 60
        // carried, and to be listed.
        RunTimeWeapons runtime = resources.runTime.WeaponToRunTimeWeapons(pistol);
        Assert.Equal(12, runtime.curAmmo);
        Assert.Equal(60, runtime.curCarrying);
        Assert.Contains(runtime, resources.runTime.runtime_weapons);
        runtime.modelInstance = new GameObject("Pistol");
        resources.runTime.RemoveRuntimeWeapon(runtime);
        // The removal is checked after a frame, when the list should be empty and the model
        // destroyed.
        Engine.Step(Host.Frame);
        Assert.Empty(resources.runTime.runtime_weapons);
        Assert.True(runtime.modelInstance == null);

        resources.runTime.WeaponToRunTimeWeapons(rifle);
        // Init again is expected to clear the runtime list.
        resources.Init();
        Assert.Empty(resources.runTime.runtime_weapons);
    }
}
