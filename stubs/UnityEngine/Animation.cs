// Stand-in for the engine's animation, particles and audio components: plain state (what is set reads back;
// nothing is animated, emitted or played), but for an Animator with a controller, which follows its states.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>A plain controller of one layer: a state for each clip, named as it is (the first is the default
    /// state), and the transitions between them.</summary>
    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
        internal readonly List<Transition> transitions = new List<Transition>();

        internal class Transition
        {
            public string From, To, Parameter;
            public bool Value;
        }

        /// <summary>A transition taken on the first frame the bool parameter has the value (a trigger: is set,
        /// and it is used up); with no parameter, once the state's clip has played to its end.</summary>
        public void AddTransition(string from, string to, string parameter = null, bool value = true)
        {
            transitions.Add(new Transition { From = from, To = to, Parameter = parameter, Value = value });
        }
    }

    /// <summary>
    /// Its own animationClips and transitions start empty rather than coming from the wrapped
    /// controller. In Unity, animationClips lists the base controller's clips with overrides
    /// applied.
    /// </summary>
    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        readonly Dictionary<string, AnimationClip> overrides = new Dictionary<string, AnimationClip>();
        public AnimatorOverrideController() { }
        public AnimatorOverrideController(RuntimeAnimatorController controller) { runtimeAnimatorController = controller; }
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public AnimationClip this[string name] { get { return overrides.TryGetValue(name, out var c) ? c : null; } set { overrides[name] = value; } }
    }

    public struct AnimatorStateInfo
    {
        internal int nameHash;
        internal int pathHash;
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
        public float speed { get; internal set; }
        public int shortNameHash { get { return nameHash; } }
        public int fullPathHash { get { return pathHash; } }
        public bool IsName(string name) { var h = Animator.StringToHash(name); return h == nameHash || h == pathHash; }
        /// <summary>
        /// IsTag always gives false in this stub, unlike Unity, which compares the current state's
        /// tag.
        /// </summary>
        public bool IsTag(string tag) { return false; }
    }

    public enum AnimatorCullingMode { AlwaysAnimate, CullUpdateTransforms, CullCompletely }
    public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }

    public class Animator : Behaviour
    {
        readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        readonly Dictionary<int, int> ints = new Dictionary<int, int>();
        readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
        readonly HashSet<int> triggers = new HashSet<int>();
        readonly Dictionary<int, KeyValuePair<int, int>> layerStates = new Dictionary<int, KeyValuePair<int, int>>();
        readonly Dictionary<int, float> layerWeights = new Dictionary<int, float>();
        RuntimeAnimatorController controller;
        AnimationClip clip;
        float stateTime;

        /// <summary>With a controller the animator starts in its default state and follows it each frame.</summary>
        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return controller; }
            set
            {
                controller = value;
                if (value == null) return;
                EngineLoop.Register(this);
                if (value.animationClips.Length > 0) Play(value.animationClips[0].name);
            }
        }
        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get; set; }
        public AnimatorCullingMode cullingMode { get; set; }
        public AnimatorUpdateMode updateMode { get; set; }
        /// <summary>
        /// Always true here; Unity's Animator reports false while it is not yet initialized.
        /// </summary>
        public bool isInitialized { get { return true; } }
        /// <summary>
        /// Always one layer here, whatever the controller holds; Unity gives the controller's layer
        /// count.
        /// </summary>
        public int layerCount { get { return 1; } }
        public Avatar avatar { get; set; }

        /// <summary>
        /// Unlike Unity's StringToHash, this is a simple polynomial hash of the characters. An id
        /// taken from the engine or hard-coded from a Unity build will not match one made here. A
        /// null name hashes as the empty string.
        /// </summary>
        public static int StringToHash(string name) { unchecked { var h = 17; foreach (var c in name ?? "") h = h * 31 + c; return h; } }

        public void SetFloat(string name, float value) { floats[StringToHash(name)] = value; }
        public void SetFloat(int id, float value) { floats[id] = value; }
        /// <summary>
        /// The damping arguments are ignored and the value is set at once, unlike Unity, which
        /// moves the parameter toward the value over dampTime.
        /// </summary>
        public void SetFloat(string name, float value, float dampTime, float deltaTime) { SetFloat(name, value); }
        public float GetFloat(string name) { return floats.TryGetValue(StringToHash(name), out var v) ? v : 0f; }
        public float GetFloat(int id) { return floats.TryGetValue(id, out var v) ? v : 0f; }
        public void SetInteger(string name, int value) { ints[StringToHash(name)] = value; }
        public void SetInteger(int id, int value) { ints[id] = value; }
        public int GetInteger(string name) { return ints.TryGetValue(StringToHash(name), out var v) ? v : 0; }
        public void SetBool(string name, bool value) { bools[StringToHash(name)] = value; }
        public void SetBool(int id, bool value) { bools[id] = value; }
        public bool GetBool(string name) { return bools.TryGetValue(StringToHash(name), out var v) && v; }
        public bool GetBool(int id) { return bools.TryGetValue(id, out var v) && v; }
        public void SetTrigger(string name) { triggers.Add(StringToHash(name)); }
        public void SetTrigger(int id) { triggers.Add(id); }
        public void ResetTrigger(string name) { triggers.Remove(StringToHash(name)); }
        public void ResetTrigger(int id) { triggers.Remove(id); }
        public bool IsTriggerSet(string name) { return triggers.Contains(StringToHash(name)); }

        public void Play(string stateName) { Play(stateName, -1, 0f); }
        public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }
        /// <summary>A state named without its layer ("PopupStart") reads back with the full path of the base
        /// layer ("Base Layer.PopupStart"), as the engine reports it.</summary>
        public void Play(string stateName, int layer, float normalizedTime)
        {
            stateName = stateName ?? "";
            var dot = stateName.LastIndexOf('.');
            var shortName = dot < 0 ? stateName : stateName.Substring(dot + 1);
            var fullPath = dot < 0 ? "Base Layer." + stateName : stateName;
            layerStates[Math.Max(layer, 0)] = new KeyValuePair<int, int>(StringToHash(shortName), StringToHash(fullPath));
            clip = controller?.animationClips.FirstOrDefault(c => c.name == shortName);
            stateTime = clip != null ? normalizedTime * clip.length : 0f;
        }
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0f) { layerStates[Math.Max(layer, 0)] = new KeyValuePair<int, int>(stateNameHash, stateNameHash); }
        /// <summary>
        /// CrossFade here switches to the state at once, ignoring the duration. So IsInTransition
        /// stays false and GetNextAnimatorStateInfo gives a default value, unlike Unity, which
        /// blends over the transition.
        /// </summary>
        public void CrossFade(string stateName, float transitionDuration) { Play(stateName); }
        public void CrossFade(string stateName, float transitionDuration, int layer) { Play(stateName, layer); }
        public void CrossFade(string stateName, float transitionDuration, int layer, float normalizedTime) { Play(stateName, layer, normalizedTime); }
        public void CrossFadeInFixedTime(string stateName, float transitionDuration) { Play(stateName); }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            layerStates.TryGetValue(layerIndex, out var h);
            if (clip != null && layerIndex == 0)
                return new AnimatorStateInfo { nameHash = h.Key, pathHash = h.Value, normalizedTime = stateTime / clip.length, length = clip.length, speed = speed };
            // With no clip being followed, or for any layer but 0, the state reads as finished
            // (normalizedTime 1, length 1), whereas Unity reports the state's real time.
            return new AnimatorStateInfo { nameHash = h.Key, pathHash = h.Value, normalizedTime = 1f, length = 1f, speed = speed };
        }

        /// <summary>The frame's step of the controller: the state's clip plays on, then the first transition out
        /// of the state whose condition holds is taken.</summary>
        internal void Step(float deltaTime)
        {
            if (clip == null || !isActiveAndEnabled) return;
            stateTime += deltaTime * speed;
            foreach (var t in controller.transitions)
            {
                if (t.From != clip.name) continue;
                var hash = StringToHash(t.Parameter);
                var set = triggers.Contains(hash) || GetBool(hash);
                if (t.Parameter == null ? stateTime < clip.length : set != t.Value) continue;
                triggers.Remove(hash);
                Play(t.To);
                return;
            }
        }
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
        public bool IsInTransition(int layerIndex) { return false; }
        /// <summary>
        /// Always true here; Unity's HasState is true only when the layer has a state with that id.
        /// </summary>
        public bool HasState(int layerIndex, int stateID) { return true; }
        public void SetLayerWeight(int layerIndex, float weight) { layerWeights[layerIndex] = weight; }
        public float GetLayerWeight(int layerIndex) { return layerWeights.TryGetValue(layerIndex, out var w) ? w : layerIndex == 0 ? 1f : 0f; }
        /// <summary>
        /// Always 0 for any name here; Unity gives the named layer's index, or -1 when there is
        /// none.
        /// </summary>
        public int GetLayerIndex(string layerName) { return 0; }
        /// <summary>
        /// Update and Rebind do nothing in this stub, unlike Unity, where Update evaluates the
        /// animator by deltaTime and Rebind rebinds its animated properties.
        /// </summary>
        public void Update(float deltaTime) { }
        public void Rebind() { }
        /// <summary>
        /// Always null here; Unity returns the bone's transform on a humanoid rig.
        /// </summary>
        public Transform GetBoneTransform(HumanBodyBones humanBoneId) { return null; }
    }

    public class Avatar : Object { }
    public enum HumanBodyBones { Hips, LeftUpperLeg, RightUpperLeg, Head = 10, LeftHand = 17, RightHand = 18 }

    public class AnimationClip : Object
    {
        public float length { get; set; } = 1f;
        public float frameRate { get; set; } = 30f;
        public WrapMode wrapMode { get; set; }
        public bool legacy { get; set; }
        public AnimationEvent[] events { get; set; } = new AnimationEvent[0];
        public void AddEvent(AnimationEvent evt) { events = events.Concat(new[] { evt }).ToArray(); }
        /// <summary>
        /// Does nothing in this stub, unlike Unity, which poses the object as the clip is at that
        /// time.
        /// </summary>
        public void SampleAnimation(GameObject go, float time) { }
    }

    public class AnimationEvent
    {
        public string functionName { get; set; }
        public float time { get; set; }
        public float floatParameter { get; set; }
        public int intParameter { get; set; }
        public string stringParameter { get; set; }
    }

    public class AnimationState : TrackedReference
    {
        public string name { get; set; }
        public AnimationClip clip { get; set; }
        public float time { get; set; }
        public float normalizedTime { get; set; }
        public float speed { get; set; } = 1f;
        public float length { get { return clip != null ? clip.length : 1f; } }
        public float weight { get; set; } = 1f;
        public bool enabled { get; set; }
        public WrapMode wrapMode { get; set; }
        public int layer { get; set; }
    }

    public class TrackedReference { }

    public enum PlayMode { StopSameLayer, StopAll = 4 }

    public class Animation : Behaviour, IEnumerable
    {
        readonly List<AnimationState> states = new List<AnimationState>();
        AnimationState playing;

        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }
        public bool isPlaying { get { return playing != null; } }
        public AnimationState this[string name] { get { return State(name); } }

        AnimationState State(string name)
        {
            var s = states.FirstOrDefault(x => x.name == name);
            if (s == null && (name == null || clip != null && clip.name == name)) s = AddState(clip, clip != null ? clip.name : "");
            // A scene's Animation holds the clips the game names; a scene object's answers with a blank state.
            if (s == null && EngineLoop.IsSceneObject(gameObject)) s = AddState(null, name);
            return s;
        }
        AnimationState AddState(AnimationClip c, string name)
        {
            var s = new AnimationState { name = name, clip = c };
            states.Add(s);
            return s;
        }
        public void AddClip(AnimationClip c, string newName) { AddState(c, newName); }
        public void RemoveClip(string clipName) { states.RemoveAll(s => s.name == clipName); }
        public int GetClipCount() { return states.Count; }
        public AnimationClip GetClip(string name) { return states.FirstOrDefault(s => s.name == name)?.clip; }
        public bool Play() { return Play(clip != null ? clip.name : null); }
        public bool Play(PlayMode mode) { return Play(); }
        /// <summary>
        /// Always succeeds, making a clipless state for an unknown name, while Unity returns false
        /// when no animation of that name can be played.
        /// </summary>
        public bool Play(string animation) { playing = State(animation) ?? AddState(null, animation); playing.enabled = true; playing.time = 0f; return true; }
        public bool Play(string animation, PlayMode mode) { return Play(animation); }
        public void CrossFade(string animation) { Play(animation); }
        public void CrossFade(string animation, float fadeLength) { Play(animation); }
        public void CrossFade(string animation, float fadeLength, PlayMode mode) { Play(animation); }
        /// <summary>
        /// Queued calls play at once here instead of waiting for the current animation to end, as
        /// Unity's do.
        /// </summary>
        public AnimationState PlayQueued(string animation) { Play(animation); return playing; }
        public AnimationState CrossFadeQueued(string animation) { Play(animation); return playing; }
        /// <summary>
        /// Blend and Sample do nothing here; Unity blends the state's weight toward the target and
        /// samples the current state.
        /// </summary>
        public void Blend(string animation, float targetWeight = 1f, float fadeLength = 0.3f) { }
        public void Stop() { if (playing != null) playing.enabled = false; playing = null; }
        public void Stop(string name) { if (playing != null && playing.name == name) Stop(); }
        public void Rewind() { if (playing != null) playing.time = 0f; }
        /// <summary>
        /// The name is ignored and whatever state is playing is rewound, while Unity rewinds the
        /// named state.
        /// </summary>
        public void Rewind(string name) { Rewind(); }
        public void Sample() { }
        public bool IsPlaying(string name) { return playing != null && playing.name == name; }
        public IEnumerator GetEnumerator() { return states.ToList().GetEnumerator(); }
    }

    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }
    public enum ParticleSystemSimulationSpace { Local, World, Custom }
    public enum ParticleSystemScalingMode { Hierarchy, Local, Shape }

    public struct ParticleSystemMinMaxCurve
    {
        public float constant, constantMin, constantMax;
        public ParticleSystemMinMaxCurve(float constant) { this.constant = constantMin = constantMax = constant; }
        public static implicit operator ParticleSystemMinMaxCurve(float constant) { return new ParticleSystemMinMaxCurve(constant); }
    }

    public struct ParticleSystemMinMaxGradient
    {
        public Color color;
        public Gradient gradient;
        public ParticleSystemMinMaxGradient(Color color) { this.color = color; gradient = null; }
        public ParticleSystemMinMaxGradient(Gradient gradient) { color = gradient != null ? gradient.Evaluate(0f) : Color.white; this.gradient = gradient; }
        public static implicit operator ParticleSystemMinMaxGradient(Color color) { return new ParticleSystemMinMaxGradient(color); }
        public static implicit operator ParticleSystemMinMaxGradient(Gradient gradient) { return new ParticleSystemMinMaxGradient(gradient); }
    }

    public class ParticleSystemRenderer : Renderer { }

    public class ParticleSystem : Component
    {
        public class MainModule
        {
            public float duration { get; set; } = 5f;
            public bool loop { get; set; } = true;
            public bool prewarm { get; set; }
            public ParticleSystemMinMaxCurve startDelay { get; set; }
            public ParticleSystemMinMaxCurve startLifetime { get; set; } = 5f;
            public float startLifetimeMultiplier { get { return startLifetime.constant; } set { startLifetime = value; } }
            public ParticleSystemMinMaxCurve startSpeed { get; set; } = 5f;
            public ParticleSystemMinMaxCurve startSize { get; set; } = 1f;
            public ParticleSystemMinMaxCurve startRotation { get; set; }
            public ParticleSystemMinMaxGradient startColor { get; set; } = Color.white;
            public float simulationSpeed { get; set; } = 1f;
            public bool playOnAwake { get; set; } = true;
            public int maxParticles { get; set; } = 1000;
            public ParticleSystemSimulationSpace simulationSpace { get; set; }
            public ParticleSystemScalingMode scalingMode { get; set; }
        }

        /// <summary>A module of the system; the engine's modules write through to it, as these references do.</summary>
        public class Module
        {
            public bool enabled { get; set; }
        }

        public class ShapeModule : Module
        {
            public Vector3 box { get; set; } = Vector3.one;
        }
        public class VelocityOverLifetimeModule : Module { }
        public class LimitVelocityOverLifetimeModule : Module { }
        public class InheritVelocityModule : Module { }
        public class ForceOverLifetimeModule : Module { }
        public class ColorOverLifetimeModule : Module { }
        public class ColorBySpeedModule : Module { }
        public class SizeOverLifetimeModule : Module { }
        public class SizeBySpeedModule : Module { }
        public class RotationOverLifetimeModule : Module { }
        public class RotationBySpeedModule : Module { }
        public class ExternalForcesModule : Module { }
        public class NoiseModule : Module { }
        public class CollisionModule : Module { }
        public class TriggerModule : Module { }
        public class SubEmittersModule : Module { }
        public class TextureSheetAnimationModule : Module { }
        public class LightsModule : Module { }
        public class TrailModule : Module { }
        public class CustomDataModule : Module { }

        public class EmissionModule
        {
            public bool enabled { get; set; } = true;
            public ParticleSystemMinMaxCurve rateOverTime { get; set; } = 10f;
        }

        bool playing;
        public MainModule main { get; } = new MainModule();
        public EmissionModule emission { get; } = new EmissionModule();
        public ShapeModule shape { get; } = new ShapeModule();
        public VelocityOverLifetimeModule velocityOverLifetime { get; } = new VelocityOverLifetimeModule();
        public LimitVelocityOverLifetimeModule limitVelocityOverLifetime { get; } = new LimitVelocityOverLifetimeModule();
        public InheritVelocityModule inheritVelocity { get; } = new InheritVelocityModule();
        public ForceOverLifetimeModule forceOverLifetime { get; } = new ForceOverLifetimeModule();
        public ColorOverLifetimeModule colorOverLifetime { get; } = new ColorOverLifetimeModule();
        public ColorBySpeedModule colorBySpeed { get; } = new ColorBySpeedModule();
        public SizeOverLifetimeModule sizeOverLifetime { get; } = new SizeOverLifetimeModule();
        public SizeBySpeedModule sizeBySpeed { get; } = new SizeBySpeedModule();
        public RotationOverLifetimeModule rotationOverLifetime { get; } = new RotationOverLifetimeModule();
        public RotationBySpeedModule rotationBySpeed { get; } = new RotationBySpeedModule();
        public ExternalForcesModule externalForces { get; } = new ExternalForcesModule();
        public NoiseModule noise { get; } = new NoiseModule();
        public CollisionModule collision { get; } = new CollisionModule();
        public TriggerModule trigger { get; } = new TriggerModule();
        public SubEmittersModule subEmitters { get; } = new SubEmittersModule();
        public TextureSheetAnimationModule textureSheetAnimation { get; } = new TextureSheetAnimationModule();
        public LightsModule lights { get; } = new LightsModule();
        public TrailModule trails { get; } = new TrailModule();
        public CustomDataModule customData { get; } = new CustomDataModule();
        public bool isPlaying { get { return playing; } }
        public bool isStopped { get { return !playing; } }
        public bool isPaused { get; private set; }
        public bool isEmitting { get { return playing; } }
        public float time { get; set; }
        public int particleCount { get; private set; }
        public bool useAutoRandomSeed { get; set; } = true;

        public void Play() { Play(true); }
        public void Play(bool withChildren) { playing = true; isPaused = false; if (withChildren) foreach (var p in Children()) p.Play(false); }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { Stop(withChildren, ParticleSystemStopBehavior.StopEmitting); }
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior) { playing = false; if (withChildren) foreach (var p in Children()) p.Stop(false, stopBehavior); }
        public void Pause() { Pause(true); }
        /// <summary>
        /// Pause, Clear and IsAlive act on this system alone whatever withChildren says, unlike
        /// Unity, where true includes the child systems.
        /// </summary>
        public void Pause(bool withChildren) { isPaused = true; }
        public void Clear() { Clear(true); }
        public void Clear(bool withChildren) { particleCount = 0; }
        public void Simulate(float t) { Simulate(t, true, true); }
        public void Simulate(float t, bool withChildren) { Simulate(t, withChildren, true); }
        public void Simulate(float t, bool withChildren, bool restart) { time = restart ? t : time + t; }
        public void Simulate(float t, bool withChildren, bool restart, bool fixedTimeStep) { Simulate(t, withChildren, restart); }
        /// <summary>
        /// Emitted particles are only counted and never expire, so IsAlive stays true until Clear,
        /// unlike Unity, where particles die after their lifetime.
        /// </summary>
        public void Emit(int count) { particleCount += count; }
        public bool IsAlive() { return IsAlive(true); }
        public bool IsAlive(bool withChildren) { return playing || particleCount > 0; }
        IEnumerable<ParticleSystem> Children() { return GetComponentsInChildren<ParticleSystem>(true).Where(p => p != this); }
    }

    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

    public class AudioClip : Object
    {
        public float length { get; set; } = 1f;
        public int samples { get; set; }
        public int frequency { get; set; } = 44100;
        public int channels { get; set; } = 2;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float time { get; set; }
        public float spatialBlend { get; set; }
        public bool isPlaying { get; private set; }
        /// <summary>
        /// PlayedClips is not part of Unity's AudioSource; it records each clip started through
        /// Play or PlayOneShot.
        /// </summary>
        public readonly List<AudioClip> PlayedClips = new List<AudioClip>();
        public void Play() { isPlaying = true; if (clip != null) PlayedClips.Add(clip); }
        /// <summary>
        /// The delay is ignored and the clip starts at once, unlike Unity.
        /// </summary>
        public void PlayDelayed(float delay) { Play(); }
        public void PlayOneShot(AudioClip c) { PlayedClips.Add(c); }
        public void PlayOneShot(AudioClip c, float volumeScale) { PlayedClips.Add(c); }
        public void Stop() { isPlaying = false; }
        public void Pause() { isPlaying = false; }
        public void UnPause() { isPlaying = true; }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }
}
