// Stand-in for the Unity engine's player loop, driven by the host: Awake, Start, FixedUpdate,
// Update, Invoke, coroutines, physics steps, deferred destroys and scene loads, one frame per call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Object> toDestroy = new List<Object>();
        internal static List<Invocation> invokes = new List<Invocation>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        static Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static float fixedTime;
        static int frame;
        public static bool inFrame { get; private set; }
        /// <summary>Host: every object of the loaded scenes, prefabs included, in creation order.</summary>
        public static IReadOnlyList<GameObject> Objects => objects;

        internal class Invocation
        {
            public MonoBehaviour target;
            public MethodInfo method;
            public float time;
        }

        /// <summary>Runs one frame of <paramref name="deltaTime"/> real seconds.</summary>
        public static void Frame(float deltaTime = 1 / 60f)
        {
            inFrame = true;
            frame++;
            Time.unscaledDeltaTime = deltaTime;
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.time += Time.deltaTime;

            foreach (MonoBehaviour b in Behaviours())
                if (b.awoken && !b.started && b.isActiveAndEnabled)
                {
                    b.started = true;
                    Call(b, "Start");
                }

            // The frame time is not clamped, so a long deltaTime runs as many FixedUpdate and
            // physics steps as fit, whereas Unity caps each frame at Time.maximumDeltaTime.
            fixedTime += Time.deltaTime;
            float frameDelta = Time.deltaTime;
            while (Time.timeScale > 0 && fixedTime >= Time.fixedDeltaTime)
            {
                fixedTime -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                foreach (MonoBehaviour b in Behaviours()) if (b.started && b.isActiveAndEnabled) Call(b, "FixedUpdate");
                Physics.Simulate(Time.fixedDeltaTime);
            }
            Time.deltaTime = frameDelta;

            foreach (MonoBehaviour b in Behaviours()) if (b.started && b.isActiveAndEnabled) Call(b, "Update");

            foreach (Invocation i in invokes.ToArray())
            {
                i.time -= Time.deltaTime;
                if (i.time > 0) continue;
                invokes.Remove(i);
                if (i.target) Invoke(i.target, i.method, new object[0]);
            }

            foreach (Coroutine c in coroutines.ToArray())
            {
                if (!c.owner || !c.owner.gameObject.activeInHierarchy) coroutines.Remove(c);
                else if (c.frame < frame)
                {
                    Step(c);
                    if (c.done) coroutines.Remove(c);
                }
            }

            ProcessDestroys();
            inFrame = false;
            SceneManager.ProcessPending();
            Input.EndFrame();
        }

        /// <summary>The application leaves (true) or comes back (false).</summary>
        public static void ApplicationPause(bool pause)
        {
            foreach (MonoBehaviour b in Behaviours()) if (b.isActiveAndEnabled) Call(b, "OnApplicationPause", pause);
        }

        /// <summary>Makes an object an asset to instantiate: never awoken, updated or found.</summary>
        public static GameObject MakePrefab(GameObject go)
        {
            go.isPrefab = true;
            return go;
        }

        static IEnumerable<MonoBehaviour> Behaviours() =>
            objects.ToArray().SelectMany(o => o.components.ToArray()).OfType<MonoBehaviour>().Where(b => !b.destroyed);

        internal static void Step(Coroutine c)
        {
            c.frame = frame;
            try
            {
                c.done = !c.routine.MoveNext();
            }
            catch (Exception e)
            {
                c.done = true;
                Report(e, c.owner, "coroutine");
            }
        }

        internal static void AwakeTree(GameObject go)
        {
            if (SceneManager.building || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray()) Awake(c);
            foreach (Transform child in go.transform) AwakeTree(child.gameObject);
        }

        internal static void Awake(Component c)
        {
            if (c is MonoBehaviour b && !b.awoken && !b.destroyed)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
        }

        internal static MethodInfo FindMethod(Type type, string name, int parameters = 0)
        {
            if (methods.TryGetValue((type, name, parameters), out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameters);
            return methods[(type, name, parameters)] = found;
        }

        /// <summary>Sends a message to one behaviour if it has a method of that name.</summary>
        internal static void Call(MonoBehaviour b, string message, params object[] args)
        {
            MethodInfo m = FindMethod(b.GetType(), message, args.Length);
            if (m != null) Invoke(b, m, args);
        }

        /// <summary>
        /// Only enabled scripts get the message, and a missing receiver is silent, whereas Unity's
        /// SendMessage also reaches disabled scripts and by default logs an error when none has the
        /// method.
        /// </summary>
        internal static void SendMessage(GameObject go, string message, object arg)
        {
            foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToArray())
                if (!b.destroyed && b.enabled) Call(b, message, arg);
        }

        // An exception in a script's message is printed and the frame goes on, as in the engine.
        static void Invoke(MonoBehaviour b, MethodInfo m, object[] args)
        {
            try
            {
                m.Invoke(b, args);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException, b, m.Name);
            }
        }

        static void Report(Exception e, MonoBehaviour b, string where)
        {
            string at = e.StackTrace?.Split('\n').FirstOrDefault()?.Trim();
            Debug.LogError(e.GetType().Name + ": " + e.Message + " (" + b.GetType().Name + "." + where + ") " + at);
        }

        internal static void ProcessDestroys()
        {
            while (toDestroy.Count > 0)
            {
                Object o = toDestroy[0];
                toDestroy.RemoveAt(0);
                if (o is GameObject go) DestroyNow(go);
                else if (o is Component c && !c.destroyed)
                {
                    // The component is removed without OnDisable or OnDestroy being sent, unlike
                    // Unity, which calls them on an awoken script.
                    c.destroyed = true;
                    c.gameObject.components.Remove(c);
                }
            }
        }

        internal static void DestroyNow(GameObject go)
        {
            // No OnDisable or OnDestroy is sent to the scripts of a destroyed object or its
            // children, unlike Unity.
            if (go.destroyed) return;
            foreach (Transform child in go.transform) DestroyNow(child.gameObject);
            go.transform.parent?.children.Remove(go.transform);
            go.destroyed = true;
            foreach (Component c in go.components) c.destroyed = true;
            objects.Remove(go);
        }

        // Instantiate: copies the tree with its components; references inside the tree point at the
        // copies, and each copy gets its own events.
        internal static GameObject Copy(GameObject source, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(source, map);
            copy.name += "(Clone)";
            foreach (Component c in map.Values.OfType<Component>().Where(c => !(c is Transform)))
                for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        object value = f.GetValue(c);
                        // Only fields that hold an Object or an event directly are redirected to
                        // the copies; references inside arrays or lists still point into the
                        // source tree, whereas Unity remaps those too.
                        if (value is Object o && map.TryGetValue(o, out Object mapped)) f.SetValue(c, mapped);
                        else if (value is UnityEventBase e) f.SetValue(c, e.Copy());
                    }
            if (parent != null) copy.transform.SetParent(parent, false);
            AwakeTree(copy);
            return copy;
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            // Of a RectTransform only sizeDelta is copied, and its anchors and pivot keep their
            // defaults, unlike Unity's Instantiate.
            if (source.transform is RectTransform rect) go.AddComponent<RectTransform>().sizeDelta = rect.sizeDelta;
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            go.SetActiveQuietly(source.activeSelf);
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (Component c in source.components.Where(c => !(c is Transform)))
            {
                Component clone = (Component)c.Clone();
                clone.gameObject = go;
                if (clone is MonoBehaviour b) b.awoken = b.started = false;
                go.components.Add(clone);
                map[c] = clone;
            }
            foreach (Transform child in source.transform)
                CopyTree(child.gameObject, map).transform.SetParent(go.transform, false);
            return go;
        }
    }
}
