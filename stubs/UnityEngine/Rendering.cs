// Stand-in for the Unity engine's camera, renderers, animation, particles, audio and lights.
// Nothing is drawn or played: the camera projects orthographically for real, the Animator keeps
// its parameters and states, AnimationCurve evaluates its keys; the rest is plain state.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public bool orthographic = true;

        public static Camera main
        {
            get
            {
                foreach (var go in Engine.AllGameObjects())
                {
                    if (go.CompareTag("MainCamera") && go.activeInHierarchy)
                    {
                        var camera = go.GetComponent<Camera>();
                        if (camera != null && camera.enabled) return camera;
                    }
                }
                return null;
            }
        }

        public float aspect { get { return (float)Screen.width / Screen.height; } }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }

        /// <summary>
        /// The orthographic flag is never read, so the camera always projects orthographically,
        /// unlike Unity, which projects in perspective when it is off.
        /// </summary>
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector3 local = new Vector3((position.x - 0.5f) * 2f * orthographicSize * aspect, (position.y - 0.5f) * 2f * orthographicSize, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3(local.x / (2f * orthographicSize * aspect) + 0.5f, local.y / (2f * orthographicSize) + 0.5f, local.z);
        }
    }

    /// <summary>Blank art: a sprite has a name and nothing to draw.</summary>
    public class Sprite : Object
    {
        public Sprite() { }

        public Sprite(string spriteName) { name = spriteName; }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Unity returns null for a name that matches no shader; this stub always returns a new
        /// shader.
        /// </summary>
        public static Shader Find(string shaderName) { return new Shader { name = shaderName }; }
    }

    public class Material : Object
    {
        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : string.Empty; }

        public Shader shader { get; set; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public struct AnimatorStateInfo
    {
        internal string _name;
        internal float _normalizedTime;

        public float normalizedTime { get { return _normalizedTime; } }
        /// <summary>
        /// Unity gives the state's clip length here; this stub always gives 1.
        /// </summary>
        public float length { get { return 1f; } }

        public bool IsName(string stateName) { return _name == stateName; }
    }

    /// <summary>Parameters are stored; a trigger (or Play) enters the state of that name, whose
    /// normalizedTime grows by 1 per second of animator time.</summary>
    public class Animator : Behaviour
    {
        [NonSerialized] private readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();
        [NonSerialized] private string _state = "Entry";
        [NonSerialized] private float _stateTime;

        public float speed = 1f;

        /// <summary>
        /// Unity uses its own hash, not string.GetHashCode, so these ids differ from Unity's.
        /// </summary>
        public static int StringToHash(string name) { return name.GetHashCode(); }

        /// <summary>
        /// Always false, since this stub has no transitions.
        /// </summary>
        public bool IsInTransition(int layerIndex) { return false; }

        /// <summary>
        /// An id is stored under its own key, so SetBool by id and by name set different entries,
        /// unlike Unity, where a hash and its name address the same parameter.
        /// </summary>
        public void SetBool(int id, bool value) { _parameters["#" + id] = value; }

        public void SetTrigger(string triggerName)
        {
            _parameters[triggerName] = true;
            // Unity follows the controller's transitions; this stub jumps straight to the state
            // named by the trigger.
            Play(triggerName);
        }

        public void SetBool(string paramName, bool value) { _parameters[paramName] = value; }

        public void SetFloat(string paramName, float value) { _parameters[paramName] = value; }

        public float GetFloat(string paramName)
        {
            object value;
            return _parameters.TryGetValue(paramName, out value) && value is float f ? f : 0f;
        }

        public void Play(string stateName)
        {
            _state = stateName;
            _stateTime = 0f;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { _name = _state, _normalizedTime = _stateTime };
        }

        internal void Tick(float deltaTime)
        {
            if (enabled) _stateTime += deltaTime * speed;
        }
    }

    public enum WrapMode
    {
        Once = 1,
        Loop = 2,
        PingPong = 4,
        Default = 0,
        ClampForever = 8
    }

    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    /// <summary>Evaluates linearly between its keys; outside them, by its wrap modes.</summary>
    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;
        public WrapMode preWrapMode = WrapMode.ClampForever;
        public WrapMode postWrapMode = WrapMode.ClampForever;

        public AnimationCurve() : this(new Keyframe[0]) { }

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }

        public float Evaluate(float time)
        {
            if (keys == null || keys.Length == 0) return 0f;
            Keyframe[] sorted = keys.OrderBy(k => k.time).ToArray();
            float start = sorted[0].time, end = sorted[sorted.Length - 1].time, length = end - start;
            if (length > 0f)
            {
                WrapMode mode = time > end ? postWrapMode : time < start ? preWrapMode : WrapMode.ClampForever;
                if (mode == WrapMode.Loop) time = start + Mathf.Repeat(time - start, length);
                else if (mode == WrapMode.PingPong) time = start + Mathf.PingPong(time - start, length);
            }
            if (time <= start) return sorted[0].value;
            if (time >= end) return sorted[sorted.Length - 1].value;
            for (int i = 1; i < sorted.Length; i++)
            {
                if (time <= sorted[i].time)
                {
                    Keyframe a = sorted[i - 1], b = sorted[i];
                    float t = b.time > a.time ? (time - a.time) / (b.time - a.time) : 1f;
                    // Keys join by straight lines with their tangents ignored, unlike Unity, which
                    // interpolates a curve shaped by the tangents.
                    return a.value + (b.value - a.value) * t;
                }
            }
            return sorted[sorted.Length - 1].value;
        }
    }

    /// <summary>Particles are not simulated: Play starts a burst that lasts the main module's
    /// duration, then the system is no longer alive.</summary>
    public class ParticleSystem : Component
    {
        private float _startedAt = float.NegativeInfinity;
        private MainModule _main;

        public ParticleSystem()
        {
            _main = new MainModule(this);
        }

        /// <summary>
        /// loop is never read, so a looping system stops playing after one duration, unlike Unity.
        /// </summary>
        public bool isPlaying { get { return Time.time - _startedAt < main.duration; } }

        public MainModule main { get { return _main; } }

        public void Play() { Play(true); }

        public void Play(bool withChildren)
        {
            _startedAt = Time.time;
            if (withChildren) foreach (var child in ChildSystems()) child.Play(false);
        }

        public void Stop() { Stop(true); }

        public void Stop(bool withChildren)
        {
            _startedAt = float.NegativeInfinity;
            if (withChildren) foreach (var child in ChildSystems()) child.Stop(false);
        }

        /// <summary>
        /// Does nothing, unlike Unity, which removes all live particles.
        /// </summary>
        public void Clear() { }

        public bool IsAlive() { return IsAlive(true); }

        public bool IsAlive(bool withChildren)
        {
            return isPlaying || (withChildren && ChildSystems().Any(c => c.isPlaying));
        }

        private IEnumerable<ParticleSystem> ChildSystems()
        {
            return GetComponentsInChildren<ParticleSystem>(true).Where(p => p != this);
        }

        public struct MinMaxCurve
        {
            public float constant;

            public MinMaxCurve(float constant) { this.constant = constant; }

            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem _system;

            internal EmissionModule(ParticleSystem system) { _system = system; }

            public bool enabled { get { return _system._emissionEnabled; } set { _system._emissionEnabled = value; } }
        }

        public struct SizeOverLifetimeModule
        {
            private readonly ParticleSystem _system;

            internal SizeOverLifetimeModule(ParticleSystem system) { _system = system; }

            public float xMultiplier { get { return _system._sizeXMultiplier; } set { _system._sizeXMultiplier = value; } }
        }

        public struct ShapeModule
        {
            private readonly ParticleSystem _system;

            internal ShapeModule(ParticleSystem system) { _system = system; }

            public float radius { get { return _system._shapeRadius; } set { _system._shapeRadius = value; } }
        }

        public EmissionModule emission { get { return new EmissionModule(this); } }
        public SizeOverLifetimeModule sizeOverLifetime { get { return new SizeOverLifetimeModule(this); } }
        public ShapeModule shape { get { return new ShapeModule(this); } }

        public struct MainModule
        {
            private readonly ParticleSystem _system;

            internal MainModule(ParticleSystem system) { _system = system; }

            public float duration { get { return _system._duration; } set { _system._duration = value; } }
            public MinMaxCurve startLifetime { get { return _system._startLifetime; } set { _system._startLifetime = value; } }
            public float startSpeedMultiplier { get { return _system._startSpeedMultiplier; } set { _system._startSpeedMultiplier = value; } }
            public float simulationSpeed { get { return _system._simulationSpeed; } set { _system._simulationSpeed = value; } }
            public bool loop { get { return _system._loop; } set { _system._loop = value; } }
        }

        public float _duration = 1f;
        public MinMaxCurve _startLifetime = 1f;
        public float _startSpeedMultiplier = 1f;
        public float _simulationSpeed = 1f;
        public bool _loop;
        public bool _emissionEnabled = true;
        public float _sizeXMultiplier = 1f;
        public float _shapeRadius = 1f;
    }

    public class AudioClip : Object
    {
        public float length = 1f;
    }

    public class AudioSource : Behaviour
    {
        private float _startedAt = float.NegativeInfinity;

        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool mute;

        public bool isPlaying
        {
            // pitch is ignored, unlike Unity, where pitch changes how long a clip plays.
            get { return clip != null && (loop ? _startedAt > float.NegativeInfinity : Time.time - _startedAt < clip.length); }
        }

        public void Play() { _startedAt = Time.time; }

        public void Stop() { _startedAt = float.NegativeInfinity; }

        /// <summary>
        /// Plays nothing and does not change isPlaying.
        /// </summary>
        public void PlayOneShot(AudioClip oneShot) { }
    }

    public class Light : Behaviour
    {
        public float intensity = 1f;
        public float range = 10f;
        public Color color = Color.white;
    }

    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawLine(Vector3 from, Vector3 to) { }
    }
}
