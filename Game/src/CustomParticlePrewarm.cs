/*
 * Prewarms a particle system each time it is enabled. It sets the listed modules on or off as
 * configured, simulates the system for its start lifetime, then restores each module's earlier
 * state and plays. The first pass of SetupModuleConfig stores every module's previous state in
 * wasEnabled, and the second pass reads it back, so the two passes must run in the same order over
 * the same list.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class CustomParticlePrewarm : MonoBehaviour
{
    /// <summary>
    /// Each value has exactly one case in SetupModuleConfig. A new value without a case would be
    /// silently ignored, because the switch has no default.
    /// </summary>
    public enum ParticleModule
    {
        Emission,
        Shape,
        VelocityOverLifeTime,
        LimitVelocityOverLifeTime,
        InheritVelocity,
        ForceOverLifetime,
        ColorOverLifeTime,
        ColorBySpeed,
        SizeOverLifetime,
        SizeBySpeed,
        RotationOverLifetime,
        RotationBySpeed,
        ExternalForces,
        Noise,
        Collision,
        Triggers,
        SubEmitters,
        TextureSheetAnimation,
        Lights,
        Trails,
        CustomData
    }

    [System.Serializable]
    public class ParticleModuleConfig
    {
        public ParticleModule module;

        public bool enabled;
        /// <summary>
        /// This is runtime scratch space holding the module's state before the current pass, so it
        /// is hidden from the inspector.
        /// </summary>
        [HideInInspector] public bool wasEnabled;
    }

    public List<ParticleModuleConfig> modulesConfigOnPrewarm;

    private ParticleSystem system;

    /// <summary>
    /// OnEnable runs on every enable, so the prewarm repeats each time the object is re-enabled.
    /// </summary>
    private void OnEnable()
    {
        if (system == null)
        {
            system = GetComponent<ParticleSystem>();
        }

        foreach (ParticleModuleConfig config in modulesConfigOnPrewarm)
        {
            SetupModuleConfig(config, false);
        }

        // The system is advanced by startLifetimeMultiplier seconds, e.g. 2 seconds for a value of
        // 2, with the modules in their prewarm state. By default Simulate restarts the system
        // first.
        system.Simulate(system.main.startLifetimeMultiplier);

        foreach (ParticleModuleConfig config in modulesConfigOnPrewarm)
        {
            SetupModuleConfig(config, true);
        }

        system.Play();
    }

    private void SetupModuleConfig(ParticleModuleConfig config, bool reset)
    {
        // setEnable is read before the switch overwrites wasEnabled. On the reset pass the stored
        // state is restored: a module that was on and configured off is turned off, then back on.
        // If the same module is listed twice, it ends in the first entry's configured state rather
        // than its original one.
        bool setEnable = reset ? config.wasEnabled : config.enabled;

        switch (config.module)
        {
            case ParticleModule.Emission:
                // Module structs act as handles to the system, so setting enabled on this local
                // copy changes the live particle system.
                ParticleSystem.EmissionModule emission = system.emission;
                config.wasEnabled = emission.enabled;
                emission.enabled = setEnable;
                break;
            case ParticleModule.Shape:
                ParticleSystem.ShapeModule shape = system.shape;
                config.wasEnabled = shape.enabled;
                shape.enabled = setEnable;
                break;
            case ParticleModule.VelocityOverLifeTime:
                ParticleSystem.VelocityOverLifetimeModule vol = system.velocityOverLifetime;
                config.wasEnabled = vol.enabled;
                vol.enabled = setEnable;
                break;
            case ParticleModule.LimitVelocityOverLifeTime:
                ParticleSystem.LimitVelocityOverLifetimeModule lvol = system.limitVelocityOverLifetime;
                config.wasEnabled = lvol.enabled;
                lvol.enabled = setEnable;
                break;
            case ParticleModule.InheritVelocity:
                ParticleSystem.InheritVelocityModule iv = system.inheritVelocity;
                config.wasEnabled = iv.enabled;
                iv.enabled = setEnable;
                break;
            case ParticleModule.ForceOverLifetime:
                ParticleSystem.ForceOverLifetimeModule fol = system.forceOverLifetime;
                config.wasEnabled = fol.enabled;
                fol.enabled = setEnable;
                break;
            case ParticleModule.ColorOverLifeTime:
                ParticleSystem.ColorOverLifetimeModule col = system.colorOverLifetime;
                config.wasEnabled = col.enabled;
                col.enabled = setEnable;
                break;
            case ParticleModule.ColorBySpeed:
                ParticleSystem.ColorBySpeedModule cos = system.colorBySpeed;
                config.wasEnabled = cos.enabled;
                cos.enabled = setEnable;
                break;
            case ParticleModule.SizeOverLifetime:
                ParticleSystem.SizeOverLifetimeModule sol = system.sizeOverLifetime;
                config.wasEnabled = sol.enabled;
                sol.enabled = setEnable;
                break;
            case ParticleModule.SizeBySpeed:
                ParticleSystem.SizeBySpeedModule daltetec = system.sizeBySpeed;
                config.wasEnabled = daltetec.enabled;
                daltetec.enabled = setEnable;
                break;
            case ParticleModule.RotationOverLifetime:
                ParticleSystem.RotationOverLifetimeModule rol = system.rotationOverLifetime;
                config.wasEnabled = rol.enabled;
                rol.enabled = setEnable;
                break;
            case ParticleModule.RotationBySpeed:
                ParticleSystem.RotationBySpeedModule rbs = system.rotationBySpeed;
                config.wasEnabled = rbs.enabled;
                rbs.enabled = setEnable;
                break;
            case ParticleModule.ExternalForces:
                ParticleSystem.ExternalForcesModule ef = system.externalForces;
                config.wasEnabled = ef.enabled;
                ef.enabled = setEnable;
                break;
            case ParticleModule.Noise:
                ParticleSystem.NoiseModule noise = system.noise;
                config.wasEnabled = noise.enabled;
                noise.enabled = setEnable;
                break;
            case ParticleModule.Collision:
                ParticleSystem.CollisionModule coll = system.collision;
                config.wasEnabled = coll.enabled;
                coll.enabled = setEnable;
                break;
            case ParticleModule.Triggers:
                ParticleSystem.TriggerModule trigger = system.trigger;
                config.wasEnabled = trigger.enabled;
                trigger.enabled = setEnable;
                break;
            case ParticleModule.SubEmitters:
                ParticleSystem.SubEmittersModule subEmitters = system.subEmitters;
                config.wasEnabled = subEmitters.enabled;
                subEmitters.enabled = setEnable;
                break;
            case ParticleModule.TextureSheetAnimation:
                ParticleSystem.TextureSheetAnimationModule tsa = system.textureSheetAnimation;
                config.wasEnabled = tsa.enabled;
                tsa.enabled = setEnable;
                break;
            case ParticleModule.Lights:
                ParticleSystem.LightsModule lights = system.lights;
                config.wasEnabled = lights.enabled;
                lights.enabled = setEnable;
                break;
            case ParticleModule.Trails:
                ParticleSystem.TrailModule trails = system.trails;
                config.wasEnabled = trails.enabled;
                trails.enabled = setEnable;
                break;
            case ParticleModule.CustomData:
                ParticleSystem.CustomDataModule cdata = system.customData;
                config.wasEnabled = cdata.enabled;
                cdata.enabled = setEnable;
                break;
        }
    }
}
