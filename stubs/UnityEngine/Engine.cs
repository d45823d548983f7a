// Stand-in for the Unity player loop: lifecycle messages, coroutines, deferred Destroy, Instantiate,
// scenes and Resources. Not Unity's code; the host (run/ and tests/) drives it through Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Host-facing: the frame loop, scene and Resources registration. Only run/ and tests/ use it.</summary>
    public static class Engine
    {
        public const float FrameTime = 1f / 60f;
        static readonly List<GameObject> all = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float at)> doomed = new List<(Object, float)>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, List<Object>> resources = new Dictionary<string, List<Object>>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static int suspend;
        static float fixedAccumulator;
        internal static string pendingScene;
        internal static string activeScene = "";
        public static bool quitRequested;
        /// <summary>Where Debug.Log* and script exceptions go.</summary>
        public static Action<string> Log = Console.WriteLine;
        /// <summary>Exceptions thrown by scripts, as Unity's console would show them.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        public static void RegisterScene(string name, Action build) => scenes[name] = build;
        public static void RegisterResource(string path, Object asset)
        {
            if (asset is GameObject g) MarkAsset(g);
            if (!resources.TryGetValue(path, out var list)) resources[path] = list = new List<Object>();
            list.Add(asset);
        }

        /// <summary>Builds a prefab: objects made inside never wake and stay out of the scene.</summary>
        public static GameObject BuildPrefab(Func<GameObject> build)
        {
            suspend++;
            try { GameObject g = build(); MarkAsset(g); return g; }
            finally { suspend--; }
        }

        static void MarkAsset(GameObject g)
        {
            g.asset = true;
            all.Remove(g);
            foreach (Transform c in g.transform.children) MarkAsset(c.gameObject);
        }

        /// <summary>Loads a scene now: the old one goes, the new one is built and wakes.</summary>
        public static void LoadScene(string name)
        {
            if (!scenes.TryGetValue(name, out Action build)) throw new ArgumentException("Scene '" + name + "' is not registered");
            foreach (GameObject g in all.Where(g => g.transform.parent == null && !g.keep).ToArray()) DestroyNow(g);
            doomed.RemoveAll(d => !d.obj);
            activeScene = name;
            suspend++;
            try { build(); }
            finally { suspend--; }
            foreach (GameObject g in all.Where(g => g.transform.parent == null).ToArray()) Wake(g);
        }

        /// <summary>Clears every object, coroutine and registration: a fresh player.</summary>
        public static void Reset()
        {
            foreach (GameObject g in all.ToArray())
            {
                g.destroyed = true;
                foreach (Component c in g.components) c.destroyed = true;
            }
            all.Clear(); coroutines.Clear(); doomed.Clear(); scenes.Clear(); resources.Clear(); Errors.Clear();
            pendingScene = null; activeScene = ""; quitRequested = false; fixedAccumulator = 0;
            Time.Reset(); Input.Reset(); Physics.Reset();
        }

        public static void RunFrames(int n) { for (int i = 0; i < n && !quitRequested; i++) Frame(); }
        public static void RunSeconds(float s) => RunFrames(Math.Max(1, (int)Math.Round(s / FrameTime)));

        public static IEnumerable<GameObject> SceneObjects() => all.Where(g => !g.destroyed).ToArray();

        public static void Frame()
        {
            Input.BeginFrame();
            Time.frameCount++;
            // Every frame here advances time by exactly 1/60 second times timeScale, while Unity's
            // deltaTime measures the real time the last frame took.
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.time += Time.deltaTime;
            DestroyTimed();
            CallStarts();
            fixedAccumulator += Time.deltaTime;
            while (fixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Time.fixedTime += Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
                Time.deltaTime = FrameTime * Time.timeScale;
            }
            Broadcast("Update");
            StepCoroutines(false);
            Broadcast("LateUpdate");
            StepCoroutines(true);
            EndOfFrame();
            Input.EndFrame();
        }

        static IEnumerable<MonoBehaviour> Live()
        {
            foreach (GameObject g in all.ToArray())
            {
                if (g.destroyed || !g.activeInHierarchy) continue;
                foreach (Component c in g.components.ToArray())
                    if (c is MonoBehaviour m && !m.destroyed && m.enabledFlag && m.awoken) yield return m;
            }
        }

        static void CallStarts()
        {
            foreach (MonoBehaviour m in Live())
                if (!m.started && Active(m)) { m.started = true; Send(m, "Start"); }
        }
        static bool Active(MonoBehaviour m) => !m.destroyed && m.gameObject.activeInHierarchy && m.enabledFlag;

        static void Broadcast(string message)
        {
            foreach (MonoBehaviour m in Live())
                if (m.started && Active(m)) Send(m, message);
        }

        /// <summary>Sends a message found by name (any access level) to one behaviour.</summary>
        public static bool Send(MonoBehaviour m, string message, params object[] args)
        {
            MethodInfo mi = Find(m.GetType(), message, args.Length);
            if (mi == null) return false;
            try
            {
                object r = mi.Invoke(m, mi.GetParameters().Length == 0 ? null : args);
                if (r is IEnumerator e) m.StartCoroutine(e);
            }
            catch (TargetInvocationException e) { Report(e.InnerException ?? e); }
            return true;
        }

        /// <summary>Sends a message to every enabled behaviour on an active object.</summary>
        public static void SendToObject(GameObject go, string message, params object[] args)
        {
            if (!go || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour m && !m.destroyed && m.enabledFlag) Send(m, message, args);
        }

        static MethodInfo Find(Type t, string name, int argc)
        {
            if (messages.TryGetValue((t, name), out MethodInfo mi)) return mi;
            for (Type k = t; k != null && k != typeof(MonoBehaviour) && mi == null; k = k.BaseType)
                mi = k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= argc);
            return messages[(t, name)] = mi;
        }

        internal static void Report(Exception e)
        {
            Errors.Add(e);
            Log("[exception] " + e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        internal static void Register(GameObject g)
        {
            all.Add(g);
            g.awake = suspend == 0;
        }

        internal static void Wake(GameObject g)
        {
            if (suspend > 0 || g.asset || g.destroyed || !g.activeInHierarchy) return;
            g.awake = true;
            foreach (Component c in g.components.ToArray()) WakeComponent(c);
            foreach (Transform t in g.transform.children.ToArray()) Wake(t.gameObject);
        }

        internal static void WakeComponent(Component c)
        {
            if (c is MonoBehaviour m && !m.awoken && !m.destroyed)
            {
                m.awoken = true;
                Send(m, "Awake");
            }
        }

        // ---- coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, root = routine };
            c.stack.Push(routine);
            Advance(c);
            if (!c.done) coroutines.Add(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            while (true)
            {
                IEnumerator top = c.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Report(e); c.done = true; return; }
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) { c.done = true; return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                c.wait = y;
                c.resumeAt = y is WaitForSeconds w ? Time.time + w.seconds : Time.frameCount;
                return;
            }
        }

        static void StepCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (!c.owner || !c.owner.gameObject.activeInHierarchy) { c.done = true; continue; }
                bool ready;
                switch (c.wait)
                {
                    case WaitForEndOfFrame _: ready = endOfFrame; break;
                    case WaitForSeconds _: ready = !endOfFrame && Time.time >= c.resumeAt - 1e-5f; break;
                    case WaitUntil u: ready = !endOfFrame && Safe(u.predicate); break;
                    case Coroutine other: ready = !endOfFrame && other.done; break;
                    default: ready = !endOfFrame && Time.frameCount > c.resumeAt; break;
                }
                if (ready) Advance(c);
            }
            coroutines.RemoveAll(c => c.done);
        }

        static bool Safe(Func<bool> f)
        {
            try { return f(); } catch (Exception e) { Report(e); return false; }
        }

        // ---- destroying
        internal static void DestroyLater(Object o, float t) => doomed.Add((o, t > 0 ? Time.time + t : -1));

        static void DestroyTimed()
        {
            foreach (var d in doomed.ToArray())
                if (d.at >= 0 && Time.time >= d.at) { doomed.Remove(d); if (d.obj) DestroyNow(d.obj); }
        }

        static void EndOfFrame()
        {
            foreach (var d in doomed.Where(d => d.at < 0).ToArray()) { doomed.Remove(d); if (d.obj) DestroyNow(d.obj); }
            if (pendingScene != null)
            {
                string s = pendingScene;
                pendingScene = null;
                LoadScene(s);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (o is GameObject g)
            {
                foreach (Transform c in g.transform.children.ToArray()) DestroyNow(c.gameObject);
                g.transform.parent?.children.Remove(g.transform);
                foreach (Component c in g.components) { c.destroyed = true; Physics.Forget(c); }
                g.destroyed = true;
                all.Remove(g);
            }
            else if (o is Component c)
            {
                // Destroying a Transform is silently ignored here; Unity also refuses it, but logs
                // an error telling you to destroy the GameObject instead.
                if (c is Transform) return;
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                Physics.Forget(c);
            }
            else if (o != null) o.destroyed = true;
        }

        // ---- Instantiate
        internal static T Clone<T>(T original, Transform parent, bool setPose, Vector3 pos, Quaternion rot, bool worldStays = false) where T : Object
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            // An Object that is neither a GameObject nor a Component comes back as the same
            // instance here, whereas Unity's Instantiate returns a new copy, as it does for a
            // ScriptableObject.
            if (src == null) return original;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy;
            suspend++;
            try
            {
                copy = CopyObjects(src, map);
                foreach (var pair in map.ToArray())
                    if (pair.Key is Component sc && !(sc is Transform)) CopyFields(sc, (Component)pair.Value, sc.GetType(), map);
                copy.name = src.name + "(Clone)";
                if (parent != null) copy.transform.SetParent(parent, worldStays);
                if (setPose) { copy.transform.position = pos; copy.transform.rotation = rot; }
                foreach (Rigidbody b in copy.GetComponentsInChildren<Rigidbody>(true)) b.pose = b.transform.rotation;
            }
            finally { suspend--; }
            Wake(copy);
            return (T)map[original];
        }

        static GameObject CopyObjects(GameObject src, Dictionary<object, object> map)
        {
            var dst = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            dst.activeSelfFlag = src.activeSelfFlag;
            dst.transform.localPosition = src.transform.localPosition;
            dst.transform.localRotation = src.transform.localRotation;
            dst.transform.localScale = src.transform.localScale;
            map[src] = dst;
            map[src.transform] = dst.transform;
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                dst.Attach(n);
                n.OnAttach();
                if (c is Behaviour b) ((Behaviour)n).enabledFlag = b.enabledFlag;
                map[c] = n;
            }
            foreach (Transform child in src.transform.children)
                CopyObjects(child.gameObject, map).transform.SetParent(dst.transform, false);
            return dst;
        }

        static void CopyFields(object src, object dst, Type type, Dictionary<object, object> map)
        {
            bool engine = type.Assembly == typeof(Engine).Assembly;
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly && !engine) continue;
                    if (!engine && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    object v = f.GetValue(src);
                    // Public delegate fields, any struct, and [Serializable] types such as
                    // Dictionary are copied into the clone here, and a null field of a plain class
                    // stays null. Unity's serializer skips delegates, dictionaries and unmarked
                    // structs, and fills null serializable class fields with new instances.
                    if (!engine && v != null && !Serializable(f.FieldType)) continue;
                    f.SetValue(dst, CopyValue(v, map));
                }
        }

        static bool Serializable(Type t) =>
            t.IsPrimitive || t.IsEnum || t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t)
            || t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) || t.IsSerializable || t.Assembly == typeof(Engine).Assembly;

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string || v.GetType().IsValueType) return v;
            if (map.TryGetValue(v, out object mapped)) return mapped;
            if (v is Object) return v;
            if (v is Delegate d)
            {
                Delegate result = null;
                foreach (Delegate part in d.GetInvocationList())
                {
                    Delegate one = part;
                    if (part.Target != null && map.TryGetValue(part.Target, out object target))
                        one = Delegate.CreateDelegate(part.GetType(), target, part.Method);
                    result = Delegate.Combine(result, one);
                }
                return result;
            }
            if (v is Array a)
            {
                Array na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                map[v] = na;
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
                return na;
            }
            if (v is IList list && v.GetType().IsGenericType)
            {
                var nl = (IList)Activator.CreateInstance(v.GetType());
                map[v] = nl;
                foreach (object e in list) nl.Add(CopyValue(e, map));
                return nl;
            }
            Type t = v.GetType();
            if (!t.IsSerializable && t.Assembly != typeof(Engine).Assembly) return v;
            object n = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
            map[v] = n;
            for (Type k = t; k != null && k != typeof(object); k = k.BaseType)
                foreach (FieldInfo f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsNotSerialized) f.SetValue(n, CopyValue(f.GetValue(v), map));
            return n;
        }
    }
}
