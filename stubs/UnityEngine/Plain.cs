// Stands in for UnityEngine's renderers, materials, animation, audio, particles, camera and quality settings: they hold what the code sets and draw or play nothing.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Texture : Object { }

    public class Sprite : Object { }

    public class Material : Object
    {
        public Texture mainTexture { get; set; }
    }

    public class Renderer : Component
    {
        // Runtime state, kept off the component's fields so that a copy made by Instantiate starts without it, as in Unity.
        static readonly ConditionalWeakTable<Renderer, Material> instances = new ConditionalWeakTable<Renderer, Material>();

        public bool enabled { get; set; } = true;
        public bool receiveShadows { get; set; } = true;
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;

        // Reading it gives this renderer a material of its own.
        public Material material
        {
            // The first read makes a blank Material, not a copy of a shared one as in Unity, so
            // mainTexture starts null.
            get { return instances.GetValue(this, r => new Material()); }
            set { instances.AddOrUpdate(this, value); }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public class TrailRenderer : Renderer { }

    public class RuntimeAnimatorController : Object { }

    public struct AnimatorStateInfo
    {
        int hash;

        internal AnimatorStateInfo(int hash) { this.hash = hash; }

        public bool IsName(string name) { return Animator.StringToHash(name) == hash; }
    }

    public class Animator : Behaviour
    {
        // Layer -> hash of the state last played there; runtime state, not copied by Instantiate.
        static readonly ConditionalWeakTable<Animator, Dictionary<int, int>> states = new ConditionalWeakTable<Animator, Dictionary<int, int>>();

        public bool applyRootMotion { get; set; }
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        // A stable hash (FNV-1a) of the state name.
        public static int StringToHash(string name)
        {
            uint h = 2166136261;
            foreach (char c in name) { h = (h ^ c) * 16777619; }
            return (int)h;
        }

        public void Play(string stateName) { Play(StringToHash(stateName)); }

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            states.GetOrCreateValue(this)[layer < 0 ? 0 : layer] = stateNameHash;
        }

        public void StopPlayback() { }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            int hash;
            // Reports a state as soon as Play is called, where Unity switches only at the
            // animator's next update; a layer never played gives hash 0.
            states.GetOrCreateValue(this).TryGetValue(layerIndex, out hash);
            return new AnimatorStateInfo(hash);
        }
    }

    public class AnimationState
    {
        public float speed { get; set; } = 1f;
    }

    // The legacy animation component.
    public class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> clips = new Dictionary<string, AnimationState>();

        public AnimationState this[string name]
        {
            // Any name gives a state, made on first use, where Unity gives null for a clip the
            // component lacks.
            get
            {
                AnimationState s;
                if (!clips.TryGetValue(name, out s)) { s = new AnimationState(); clips[name] = s; }
                return s;
            }
        }

        /// <summary>
        /// Always true and plays nothing, where Unity returns false when the clip cannot be played.
        /// </summary>
        public bool Play(string animation) { return true; }

        public void Stop() { }
    }

    public class AudioClip : Object
    {
        public float length { get; set; }
        public int samples { get; set; }
        public int frequency { get; set; }
    }

    public class AudioSource : Behaviour
    {
        bool playing;
        bool paused;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public int timeSamples { get; set; }

        // True from Play (with a clip) until Stop; a paused source does not play.
        public bool isPlaying { get { return playing && !paused; } }

        /// <summary>
        /// Nothing advances here, so a clip that does not loop never ends: isPlaying stays true
        /// past its length, unlike Unity.
        /// </summary>
        public void Play() { playing = clip != null; paused = false; }
        public void Stop() { playing = false; paused = false; }
        public void Pause() { paused = true; }
        public void UnPause() { paused = false; }
    }

    public class ParticleSystem : Component
    {
        /// <summary>
        /// Empty: nothing is emitted and no state is kept for Play or Stop.
        /// </summary>
        public void Play() { }
        public void Play(bool withChildren) { }
        public void Stop() { }
        public void Stop(bool withChildren) { }
    }

    public class Camera : Behaviour
    {
        static readonly List<Camera> all = new List<Camera>();

        public Camera() { all.Add(this); }

        // The first enabled camera on an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                all.RemoveAll(c => !c);
                return all.Find(c => c.enabled && c.gameObject.activeInHierarchy && c.gameObject.CompareTag("MainCamera"));
            }
        }

        public float aspect { get { return (float)Screen.width / Screen.height; } }
    }

    public enum ShadowQuality { Disable = 0, HardOnly = 1, All = 2 }

    public enum ShadowResolution { Low = 0, Medium = 1, High = 2, VeryHigh = 3 }

    public enum ShadowProjection { CloseFit = 0, StableFit = 1 }

    public enum AnisotropicFiltering { Disable = 0, Enable = 1, ForceEnable = 2 }

    public enum BlendWeights { OneBone = 1, TwoBones = 2, FourBones = 4 }

    public static class QualitySettings
    {
        public static int pixelLightCount { get; set; }
        public static int masterTextureLimit { get; set; }
        public static AnisotropicFiltering anisotropicFiltering { get; set; }
        public static int antiAliasing { get; set; }
        public static bool softParticles { get; set; }
        public static bool realtimeReflectionProbes { get; set; }
        public static bool billboardsFaceCameraPosition { get; set; }
        public static ShadowQuality shadows { get; set; }
        public static ShadowResolution shadowResolution { get; set; }
        public static ShadowProjection shadowProjection { get; set; }
        public static float shadowDistance { get; set; }
        public static float shadowNearPlaneOffset { get; set; }
        public static int shadowCascades { get; set; }
        public static Vector3 shadowCascade4Split { get; set; }
        public static float shadowCascade2Split { get; set; }
        public static BlendWeights blendWeights { get; set; }
        public static int vSyncCount { get; set; }
        public static float lodBias { get; set; }
        public static int maximumLODLevel { get; set; }
        public static int particleRaycastBudget { get; set; }
        public static int asyncUploadTimeSlice { get; set; }
        public static int asyncUploadBufferSize { get; set; }
    }
}
