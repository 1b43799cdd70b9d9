// Stand-in for the Unity engine's player loop: the host's part that the start (host/) and the
// tests drive. Step() plays one frame of simulated time: FixedUpdate and 2D physics, Start,
// Update, Invoke, coroutines, animators, LateUpdate, end-of-frame coroutines, then the deferred
// destroys and scene loads. LoadScene runs the scene builder registered under a name, then fills
// the serialized references left null and calls Awake/OnEnable in creation order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Each frame advances simulated time by exactly 1/60 s, however much wall time passes,
        /// unlike Unity, whose frame time follows the real clock.
        /// </summary>
        public const float FrameTime = 1f / 60f;
        /// <summary>
        /// Filling of nested references and plain classes stops at four levels, below the depth of
        /// ten that Unity's serializer allows for plain classes.
        /// </summary>
        private const int FillDepth = 4;

        private static readonly List<GameObject> _objects = new List<GameObject>();
        private static readonly Dictionary<string, Action> _sceneBuilders = new Dictionary<string, Action>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<PendingInvoke> _invokes = new List<PendingInvoke>();
        private static readonly List<KeyValuePair<Object, float>> _destroys = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> _methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        private static readonly List<KeyValuePair<string, AsyncOperation>> _pendingLoads = new List<KeyValuePair<string, AsyncOperation>>();
        private static Transform _templates;
        private static int _hold;
        private static int _order;
        private static float _fixedAccumulator;
        private static bool _inFrame;

        /// <summary>Name of the scene last loaded.</summary>
        public static string activeScene { get; private set; }

        /// <summary>Where the blank children that fill a component's references go; by default
        /// under the component's own object. The start may place them elsewhere, as its scenes
        /// are laid out.</summary>
        public static Func<Component, Transform> blankChildParent = c => c.transform;

        /// <summary>Whether a scene leaves a component's reference empty (None) rather than set.</summary>
        public static Func<Component, string, bool> leaveEmpty = (c, field) => false;

        /// <summary>Set by Application.Quit: the start ends its run.</summary>
        public static bool quitRequested { get; internal set; }

        public static void RegisterScene(string sceneName, Action builder)
        {
            _sceneBuilders[sceneName] = builder;
        }

        /// <summary>Every live GameObject, in creation order.</summary>
        public static IEnumerable<GameObject> AllGameObjects()
        {
            return _objects.Where(g => !g._destroyed).ToArray();
        }

        public static IEnumerable<GameObject> RootGameObjects()
        {
            return AllGameObjects().Where(g => g.transform.parent == null);
        }

        internal static void Register(GameObject go)
        {
            go._order = ++_order;
            _objects.Add(go);
        }

        internal static IDisposable HoldActivation()
        {
            _hold++;
            return new Release();
        }

        private sealed class Release : IDisposable
        {
            public void Dispose() { _hold--; }
        }

        internal static object CreateInstance(Type type)
        {
            var ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (ctor != null) return ctor.Invoke(null);
            foreach (var c in type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                var parameters = c.GetParameters();
                if (parameters.All(p => p.HasDefaultValue)) return c.Invoke(parameters.Select(p => p.DefaultValue).ToArray());
            }
            var obj = RuntimeHelpers.GetUninitializedObject(type);
            if (obj is Object o) o.GetInstanceID();
            if (obj is Behaviour b) b._enabled = true;
            return obj;
        }

        // ---- scenes ----

        /// <summary>Loads a scene now when called outside a frame, else at the end of this frame.</summary>
        public static void LoadScene(string sceneName)
        {
            // Outside a frame the scene is built before this call returns, whereas Unity's
            // SceneManager.LoadScene always finishes loading on a later frame.
            if (_inFrame) _pendingLoads.Add(new KeyValuePair<string, AsyncOperation>(sceneName, null));
            else LoadSceneNow(sceneName);
        }

        internal static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            _pendingLoads.Add(new KeyValuePair<string, AsyncOperation>(sceneName, op));
            return op;
        }

        private static void LoadSceneNow(string sceneName)
        {
            Action builder;
            if (!_sceneBuilders.TryGetValue(sceneName, out builder))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            foreach (var root in RootGameObjects().Where(g => !g._dontDestroyOnLoad).ToList())
            {
                DestroyNow(root);
            }
            int firstOrder = _order;
            using (HoldActivation())
            {
                builder();
                foreach (var go in _objects.Where(g => g._order > firstOrder).ToList())
                {
                    foreach (var component in go._components.ToList())
                    {
                        FillFields(component, 0, new HashSet<Type>());
                    }
                }
            }
            activeScene = sceneName;
            foreach (var go in _objects.Where(g => g._order > firstOrder).ToList())
            {
                if (!go.activeInHierarchy) continue;
                foreach (var component in go._components.ToList())
                {
                    if (go.activeInHierarchy) Activate(component);
                }
            }
            SceneManagement.SceneManager.RaiseSceneLoaded(sceneName);
        }

        /// <summary>As a scene in which every reference is set: a serialized reference left null
        /// gets a new blank child named after the field, carrying that component; serialized
        /// arrays, lists, strings and plain serializable classes are never null.</summary>
        private static void FillFields(Component component, int depth, HashSet<Type> path)
        {
            Type type = component.GetType();
            if (type.Assembly == typeof(Object).Assembly) return;
            foreach (var f in Cloner.SerializedFields(type))
            {
                if (f.DeclaringType.Assembly == typeof(Object).Assembly) continue;
                object value = f.GetValue(component);
                Type ft = f.FieldType;
                if (typeof(Object).IsAssignableFrom(ft))
                {
                    // Unity leaves an unassigned object reference null. Here it is filled unless
                    // leaveEmpty says the scene keeps it None. A component type that is abstract,
                    // already on the path, or four levels down stays null.
                    if (Object.IsAlive(value as Object) || leaveEmpty(component, f.Name)) continue;
                    if (ft == typeof(GameObject))
                    {
                        f.SetValue(component, NewChild(component, f.Name));
                    }
                    else if (typeof(Transform).IsAssignableFrom(ft))
                    {
                        f.SetValue(component, NewChild(component, f.Name).transform);
                    }
                    else if (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && depth < FillDepth && !path.Contains(ft))
                    {
                        GameObject child = NewChild(component, f.Name);
                        Component added = child.AddComponent(ft);
                        f.SetValue(component, added);
                        var childPath = new HashSet<Type>(path) { type, ft };
                        foreach (var c in child._components.ToList()) FillFields(c, depth + 1, childPath);
                    }
                    continue;
                }
                if (value == null) f.SetValue(component, NewData(ft, 0));
                else FillData(value, 0);
            }
        }

        /// <summary>A curve the scene leaves without keys rises linearly from 0 to 1 in a second.</summary>
        private static void FillCurve(AnimationCurve curve)
        {
            // A Unity AnimationCurve with no keys evaluates to 0 everywhere, whereas here a
            // keyless curve gets the keys (0,0) and (1,1).
            if (curve.keys == null || curve.keys.Length == 0) curve.keys = new[] { new Keyframe(0f, 0f), new Keyframe(1f, 1f) };
        }

        /// <summary>A blank child for a reference; a reference to a prefab gets a template under
        /// an inactive root instead, as an asset that never runs.</summary>
        private static GameObject NewChild(Component owner, string name)
        {
            var child = new GameObject(name);
            bool prefab = name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0;
            if (prefab && !Object.IsAlive(_templates))
            {
                _templates = new GameObject("Prefab templates").transform;
                _templates.gameObject.SetActive(false);
            }
            child.transform.SetParent(prefab ? _templates : blankChildParent(owner), false);
            return child;
        }

        private static object NewData(Type type, int depth)
        {
            if (type == typeof(string)) return string.Empty;
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
            if (type.IsClass && !type.IsAbstract && type.IsDefined(typeof(SerializableAttribute), false) && depth < FillDepth
                && type.GetConstructor(Type.EmptyTypes) != null && !typeof(Delegate).IsAssignableFrom(type))
            {
                object data = Activator.CreateInstance(type);
                FillData(data, depth + 1);
                return data;
            }
            return null;
        }

        private static void FillData(object data, int depth)
        {
            if (data is AnimationCurve curve) FillCurve(curve);
            Type type = data.GetType();
            if (type.IsValueType || data is string || data is Array || data is IList || type.Assembly == typeof(Object).Assembly) return;
            if (!type.IsDefined(typeof(SerializableAttribute), false) || depth >= FillDepth) return;
            foreach (var f in Cloner.SerializedFields(type))
            {
                if (typeof(Object).IsAssignableFrom(f.FieldType)) continue;
                object value = f.GetValue(data);
                if (value == null) f.SetValue(data, NewData(f.FieldType, depth + 1));
                else FillData(value, depth + 1);
            }
        }

        // ---- life cycle ----

        internal static void OnBecameActive(GameObject go)
        {
            if (_hold > 0) return;
            foreach (var component in go._components.ToList())
            {
                if (!go.activeInHierarchy) return;
                Activate(component);
            }
            foreach (Transform child in go.transform)
            {
                if (child.gameObject.activeInHierarchy) OnBecameActive(child.gameObject);
            }
        }

        internal static void Activate(Component component)
        {
            if (_hold > 0) return;
            var b = component as Behaviour;
            if (b == null || b._destroyed) return;
            if (!b._awoken)
            {
                b._awoken = true;
                SendMessage(b, "Awake");
            }
            if (b._enabled && !b._onEnableCalled && b.gameObject != null && b.gameObject.activeInHierarchy) CallEnable(b);
        }

        internal static void OnBecameInactive(GameObject go)
        {
            foreach (var component in go._components.ToList())
            {
                var b = component as Behaviour;
                if (b == null) continue;
                if (b._onEnableCalled) CallDisable(b);
                if (b is MonoBehaviour mb) StopAllCoroutines(mb);
            }
            foreach (Transform child in go.transform)
            {
                if (child.gameObject.activeSelf) OnBecameInactive(child.gameObject);
            }
        }

        internal static void CallEnable(Behaviour b)
        {
            if (!b._awoken) { Activate(b); return; }
            b._onEnableCalled = true;
            SendMessage(b, "OnEnable");
        }

        internal static void CallDisable(Behaviour b)
        {
            if (!b._onEnableCalled) return;
            b._onEnableCalled = false;
            SendMessage(b, "OnDisable");
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            _destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.IsAlive(obj)) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) OnBecameInactive(go);
                DestroyTree(go);
                go.transform.DetachFromParent();
                _objects.RemoveAll(g => g._destroyed);
            }
            else if (obj is Component c && !(obj is Transform))
            {
                if (c is Behaviour b)
                {
                    if (b._onEnableCalled) CallDisable(b);
                    if (b is MonoBehaviour mb) { StopAllCoroutines(mb); CancelInvoke(mb, null); }
                    if (b._awoken) SendMessage(b, "OnDestroy");
                }
                c._destroyed = true;
                c.gameObject?._components.Remove(c);
            }
            else
            {
                obj._destroyed = true;
            }
        }

        private static void DestroyTree(GameObject go)
        {
            foreach (var component in go._components.ToList())
            {
                if (component is MonoBehaviour mb) { StopAllCoroutines(mb); CancelInvoke(mb, null); }
                if (component is Behaviour b && b._awoken && !b._destroyed) SendMessage(b, "OnDestroy");
                component._destroyed = true;
            }
            go._destroyed = true;
            foreach (Transform child in go.transform)
            {
                if (!child.gameObject._destroyed) DestroyTree(child.gameObject);
            }
        }

        // ---- messages ----

        internal static MethodInfo FindMethod(Type type, string name)
        {
            Dictionary<string, MethodInfo> byName;
            if (!_methods.TryGetValue(type, out byName)) _methods[type] = byName = new Dictionary<string, MethodInfo>();
            MethodInfo method;
            if (byName.TryGetValue(name, out method)) return method;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && !m.IsGenericMethodDefinition)
                    .OrderBy(m => m.GetParameters().Length)
                    .FirstOrDefault();
                if (method != null) break;
            }
            byName[name] = method;
            return method;
        }

        /// <summary>Calls a message by name, as Unity does: with the argument when the method takes
        /// one. An exception is logged and the frame goes on.</summary>
        public static object SendMessage(Component target, string name, object argument = null)
        {
            MethodInfo method = FindMethod(target.GetType(), name);
            if (method == null) return null;
            try
            {
                object result = method.Invoke(target, method.GetParameters().Length == 0 ? null : new[] { argument });
                // An IEnumerator returned by Awake or OnEnable also starts a coroutine here,
                // whereas in Unity only Start, of these three, may act as a coroutine.
                if (result is IEnumerator routine && target is MonoBehaviour mb && (name == "Start" || name == "Awake" || name == "OnEnable"))
                {
                    StartCoroutine(mb, routine);
                }
                return result;
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            return null;
        }

        /// <summary>Sends a message such as OnApplicationPause or OnApplicationFocus to every active
        /// behaviour.</summary>
        public static void Broadcast(string name, object argument)
        {
            foreach (var b in LiveBehaviours())
            {
                if (b.isActiveAndEnabled && !b._destroyed) SendMessage(b, name, argument);
            }
        }

        private static List<MonoBehaviour> LiveBehaviours()
        {
            var result = new List<MonoBehaviour>();
            foreach (var go in _objects.ToArray())
            {
                if (go._destroyed || !go.activeInHierarchy) continue;
                foreach (var c in go._components)
                {
                    if (c is MonoBehaviour mb && mb._enabled && mb._awoken) result.Add(mb);
                }
            }
            return result;
        }

        // ---- coroutines and Invoke ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (owner.gameObject == null || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' (" + owner.GetType().Name + ") is inactive!");
                return null;
            }
            var co = new Coroutine(owner, routine);
            _coroutines.Add(co);
            Advance(co);
            return co;
        }

        private static void Advance(Coroutine co)
        {
            while (true)
            {
                if (co.done) return;
                bool more;
                try
                {
                    more = co.routine.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(co);
                    return;
                }
                if (co.done) return;
                if (!more)
                {
                    Finish(co);
                    return;
                }
                object current = co.routine.Current;
                co.wait = current;
                co.waitFrame = Time.frameCount;
                if (current is IEnumerator nested)
                {
                    Coroutine child = StartCoroutine(co.owner, nested);
                    if (child == null || child.done) continue;
                    co.wait = child;
                    return;
                }
                if (current is Coroutine other && other.done) continue;
                if (current is WaitForSeconds wait) co.resumeAt = Time.time + wait.seconds;
                return;
            }
        }

        private static void Finish(Coroutine co)
        {
            co.done = true;
            _coroutines.Remove(co);
        }

        private static bool Ready(Coroutine co, bool endOfFrame)
        {
            object wait = co.wait;
            if (wait is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (wait is Coroutine child) return child.done;
            if (wait is WaitForSeconds) return Time.time >= co.resumeAt && Time.frameCount > co.waitFrame;
            if (wait is CustomYieldInstruction custom) return !custom.keepWaiting;
            if (wait is AsyncOperation op) return op.isDone;
            // Any other yield, null included, resumes on a later frame after Update.
            // WaitForFixedUpdate lands here too, so it resumes after the next Update rather than
            // after the next physics step as in Unity.
            return Time.frameCount > co.waitFrame;
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in _coroutines.ToArray())
            {
                if (co.done) continue;
                if (!Object.IsAlive(co.owner) || !co.owner.gameObject.activeInHierarchy)
                {
                    Finish(co);
                    continue;
                }
                if (Ready(co, endOfFrame)) Advance(co);
            }
        }

        internal static void StopCoroutine(MonoBehaviour owner, object routine)
        {
            foreach (var co in _coroutines.ToArray())
            {
                if (co.owner != owner) continue;
                // A string stops every coroutine of this owner whose iterator method has that
                // name, even one started from an IEnumerator, whereas Unity's
                // StopCoroutine(string) stops only coroutines started by name.
                if (ReferenceEquals(co, routine) || ReferenceEquals(co.routine, routine)
                    || (routine is string name && co.routine.GetType().Name.Contains("<" + name + ">")))
                {
                    Finish(co);
                }
            }
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (var co in _coroutines.ToArray())
            {
                if (ReferenceEquals(co.owner, owner)) Finish(co);
            }
        }

        private sealed class PendingInvoke
        {
            public MonoBehaviour owner;
            public string method;
            public float time;
            public int frame;
        }

        internal static void Invoke(MonoBehaviour owner, string method, float delay)
        {
            _invokes.Add(new PendingInvoke { owner = owner, method = method, time = Time.time + delay, frame = Time.frameCount });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            _invokes.RemoveAll(i => ReferenceEquals(i.owner, owner) && (method == null || i.method == method));
        }

        private static void RunInvokes()
        {
            foreach (var invoke in _invokes.ToArray())
            {
                if (Time.time < invoke.time || Time.frameCount <= invoke.frame) continue;
                _invokes.Remove(invoke);
                if (Object.IsAlive(invoke.owner)) SendMessage(invoke.owner, invoke.method);
            }
        }

        // ---- the frame ----

        /// <summary>Plays one frame of 1/60 s.</summary>
        public static void Step()
        {
            _inFrame = true;
            try
            {
                Time.Advance(FrameTime);
                _fixedAccumulator += Time.deltaTime;
                // At a fixed step of 0.02 s, the 1/60 s frames leave a remainder. FixedUpdate and
                // Physics2D.Simulate then run on about 50 of every 60 frames, and never more than
                // once in a frame.
                while (Time.fixedDeltaTime > 0f && _fixedAccumulator >= Time.fixedDeltaTime)
                {
                    _fixedAccumulator -= Time.fixedDeltaTime;
                    foreach (var b in LiveBehaviours().Where(b => b._started)) Call(b, "FixedUpdate");
                    Physics2D.Simulate();
                }

                List<MonoBehaviour> behaviours = LiveBehaviours();
                foreach (var b in behaviours)
                {
                    if (b._started || !b.isActiveAndEnabled || b._destroyed) continue;
                    b._started = true;
                    SendMessage(b, "Start");
                }
                foreach (var b in behaviours)
                {
                    if (b._started) Call(b, "Update");
                }
                RunInvokes();
                RunCoroutines(false);
                foreach (var animator in Object.FindObjectsOfType<Animator>()) animator.Tick(Time.deltaTime);
                foreach (var b in behaviours)
                {
                    if (b._started) Call(b, "LateUpdate");
                }
                RunCoroutines(true);
                foreach (var pending in _destroys.ToArray())
                {
                    if (pending.Value > Time.time) continue;
                    _destroys.Remove(pending);
                    DestroyNow(pending.Key);
                }
            }
            finally
            {
                _inFrame = false;
                Input.EndFrame();
            }
            // Scene loads asked for inside the frame, LoadSceneAsync included, run only after
            // LateUpdate, end-of-frame coroutines and due destroys. The async operation then
            // reports done at once, whereas Unity's reports progress over several frames.
            foreach (var load in _pendingLoads.ToArray())
            {
                _pendingLoads.Remove(load);
                LoadSceneNow(load.Key);
                if (load.Value != null) load.Value.isDone = true;
            }
            // PlayerPrefs are flushed after every frame here, whereas Unity by default writes them
            // only on PlayerPrefs.Save or when the application quits.
            PlayerPrefs.Flush();
        }

        private static void Call(MonoBehaviour b, string name)
        {
            if (b._destroyed || !b.isActiveAndEnabled) return;
            if (FindMethod(b.GetType(), name) != null) SendMessage(b, name);
        }

        /// <summary>Plays frames for the given simulated time.</summary>
        public static void Run(float seconds)
        {
            // Rounds up to whole frames, with 0.001 of slack so that float error in the division
            // adds no frame: 1 s gives 60 frames and 0.02 s gives 2. The loop stops early once
            // quitRequested is set.
            int frames = Mathf.CeilToInt(seconds / FrameTime - 0.001f);
            for (int i = 0; i < frames && !quitRequested; i++) Step();
        }
    }
}
