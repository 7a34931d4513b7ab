// Stand-in for the Unity engine's player loop, as the host program (the start) drives it: one
// Step() a frame of 0.02 s. Also Time, coroutines, Invoke, Debug, Application and Resources.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameSeconds = 0.02f;

        private class Routine
        {
            public MonoBehaviour Owner;
            public IEnumerator Body;
            public string InvokeName;
            public double ResumeAt;
            public int StartFrame;
        }

        private static readonly List<GameObject> Scene = new List<GameObject>();
        private static readonly List<Object> ToDestroy = new List<Object>();
        private static readonly List<Routine> Routines = new List<Routine>();
        private static readonly HashSet<(int, int)> Touching = new HashSet<(int, int)>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> Methods = new Dictionary<(Type, string, int), MethodInfo>();
        internal static readonly Dictionary<string, Action> Builders = new Dictionary<string, Action>();
        internal static string PendingScene;

        /// <summary>True while a scene is being built: Awake waits until the scene is complete.</summary>
        internal static bool Building { get; private set; }

        public static IEnumerable<GameObject> Roots => Scene.Where(go => go.transform.parent is null && !go.Destroyed).ToList();
        internal static IEnumerable<GameObject> ActiveObjects => Scene.Where(go => !go.Destroyed && go.activeInHierarchy);

        public static void RegisterScene(string name, Action builder) => Builders[name] = builder;

        /// <summary>Builds objects outside a scene load (prefabs), with Awake held back.</summary>
        public static void Build(Action builder)
        {
            Building = true;
            try { builder(); }
            finally { Building = false; }
        }

        /// <summary>Forgets every object, asset, scene and input: a fresh engine.</summary>
        public static void Reset()
        {
            foreach (var go in Scene)
            {
                go.Destroyed = true;
                foreach (var component in go.Components) component.Destroyed = true;
            }

            Scene.Clear();
            ToDestroy.Clear();
            Routines.Clear();
            Touching.Clear();
            Builders.Clear();
            PendingScene = null;
            SceneManager.ActiveName = null;
            Resources.Assets.Clear();
            Time.Reset();
            Input.Reset();
            Microphone.Reset();
            Random.Reset();
            Application.QuitRequested = false;
        }

        /// <summary>One frame: scene load, Awake/Start, FixedUpdate, physics, Update, coroutines and Invokes, destruction.</summary>
        public static void Step()
        {
            // Time.Advance adds a fixed 0.02 s × timeScale to deltaTime and 0.02 s to
            // realtimeSinceStartup each frame, while Unity measures the real time elapsed.
            Time.Advance();
            Input.NextFrame();
            if (PendingScene != null) LoadPendingScene();
            AwakeAndStart();
            // FixedUpdate runs exactly once per Step; Unity can run it zero or several times in a
            // frame, depending on the time elapsed.
            CallAll("FixedUpdate");
            Physics();
            CallAll("Update");
            RunRoutines();
            foreach (var obj in ToDestroy.ToList()) DestroyNow(obj);
            ToDestroy.Clear();
        }

        private static void LoadPendingScene()
        {
            string name = PendingScene;
            PendingScene = null;
            foreach (var root in Roots.Where(go => !go.KeptOnLoad)) DestroyNow(root);
            SceneManager.ActiveName = name;
            Console.WriteLine("[scene] " + name);
            Build(Builders[name]);
        }

        internal static void Register(GameObject go) => Scene.Add(go);

        internal static IEnumerable<GameObject> Hierarchy(GameObject root)
        {
            yield return root;
            for (int i = 0; i < root.transform.childCount; i++)
            {
                foreach (var go in Hierarchy(root.transform.GetChild(i).gameObject)) yield return go;
            }
        }

        private static List<MonoBehaviour> Behaviours(IEnumerable<GameObject> objects) =>
            objects.SelectMany(go => go.Alive.OfType<MonoBehaviour>()).ToList();

        private static bool Live(MonoBehaviour b) => !b.Destroyed && !b.gameObject.IsAsset && b.gameObject.activeInHierarchy;

        private static void AwakeAndStart()
        {
            foreach (var b in Behaviours(Scene.ToList()))
            {
                if (!b.Awoken && Live(b)) CallAwake(b);
            }

            foreach (var b in Behaviours(Scene.ToList()))
            {
                if (b.Awoken && !b.Started && b.enabled && Live(b))
                {
                    b.Started = true;
                    Send(b, "Start");
                }
            }
        }

        /// <summary>
        /// No OnEnable is sent here or anywhere in this stub, while Unity sends it after Awake and
        /// whenever a behaviour becomes enabled.
        /// </summary>
        private static void CallAwake(MonoBehaviour b)
        {
            b.Awoken = true;
            Send(b, "Awake");
        }

        /// <summary>Components added, instantiated or activated at run time get Awake at once.</summary>
        internal static void AwakeAtOnce(Object obj)
        {
            if (Building) return;
            var objects = obj is GameObject go ? Hierarchy(go) : new[] { ((Component)obj).gameObject };
            foreach (var b in Behaviours(objects.ToList()))
            {
                if (!b.Awoken && Live(b) && (obj is GameObject || b == obj)) CallAwake(b);
            }
        }

        internal static void OnDeactivated(GameObject go)
        {
            var behaviours = Behaviours(Hierarchy(go).ToList());
            Routines.RemoveAll(r => r.InvokeName == null && behaviours.Contains(r.Owner));
            // OnDisable goes to every awoken behaviour, even one with enabled set to false; Unity
            // sends it only to enabled behaviours. The same holds in DestroyNow.
            foreach (var b in behaviours.Where(b => b.Awoken)) Send(b, "OnDisable");
        }

        private static void CallAll(string message)
        {
            foreach (var b in Behaviours(Scene.ToList()))
            {
                if (b.Started && b.enabled && Live(b)) Send(b, message);
            }
        }

        /// <summary>
        /// Bodies only move by their velocity, with no gravity or forces, while a Unity Rigidbody2D
        /// falls under gravity unless its gravityScale is zero. Overlap is judged from centre
        /// distance against summed radii, and only circle colliders take part.
        /// </summary>
        private static void Physics()
        {
            foreach (var body in ActiveObjects.SelectMany(go => go.Alive.OfType<Rigidbody2D>()).ToList())
            {
                body.transform.position += (Vector3)(body.velocity * Time.deltaTime);
            }

            var colliders = ActiveObjects.SelectMany(go => go.Alive.OfType<CircleCollider2D>()).Where(c => c.enabled).ToList();
            var now = new HashSet<(int, int)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    CircleCollider2D a = colliders[i], b = colliders[j];
                    if (Vector2.Distance(a.transform.position, b.transform.position) >= a.radius + b.radius) continue;
                    var pair = (a.Id, b.Id);
                    now.Add(pair);
                    // Only the Enter messages are sent; Unity also sends Stay and Exit. Unity
                    // needs a Rigidbody2D on one of the pair, and this stub doesn't check for one.
                    if (Touching.Contains(pair)) continue;
                    if (a.isTrigger || b.isTrigger)
                    {
                        SendToObject(a.gameObject, "OnTriggerEnter2D", b);
                        SendToObject(b.gameObject, "OnTriggerEnter2D", a);
                    }
                    else
                    {
                        SendToObject(a.gameObject, "OnCollisionEnter2D", new Collision2D { collider = b });
                        SendToObject(b.gameObject, "OnCollisionEnter2D", new Collision2D { collider = a });
                    }
                }
            }

            Touching.Clear();
            Touching.UnionWith(now);
        }

        private static void SendToObject(GameObject go, string message, object argument)
        {
            if (go.Destroyed || !go.activeInHierarchy) return;
            foreach (var b in go.Alive.OfType<MonoBehaviour>().ToList()) Send(b, message, argument);
        }

        /// <summary>Calls a message by name through reflection, private ones too; an exception is logged, as Unity does.</summary>
        internal static void Send(MonoBehaviour target, string message, params object[] arguments)
        {
            var key = (target.GetType(), message, arguments.Length);
            if (!Methods.TryGetValue(key, out var method))
            {
                for (var type = target.GetType(); method == null && type != null; type = type.BaseType)
                {
                    method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == arguments.Length);
                }

                Methods[key] = method;
            }

            if (method == null) return;
            try
            {
                method.Invoke(target, arguments);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            var routine = new Routine { Owner = owner, Body = body, StartFrame = Time.frameCount };
            if (Advance(routine)) Routines.Add(routine);
            return new Coroutine();
        }

        internal static void Invoke(MonoBehaviour owner, string name, float delay) =>
            Routines.Add(new Routine { Owner = owner, InvokeName = name, ResumeAt = Time.Now + delay, StartFrame = Time.frameCount });

        // Runs a coroutine to its next yield; false when it has ended (or thrown, which is logged).
        private static bool Advance(Routine routine)
        {
            try
            {
                if (!routine.Body.MoveNext()) return false;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return false;
            }

            // Any yielded value other than WaitForSeconds waits one frame here, a nested
            // IEnumerator or WaitForEndOfFrame included; Unity would run the nested routine or
            // wait for the frame's end.
            routine.ResumeAt = Time.Now + (routine.Body.Current is WaitForSeconds wait ? wait.Seconds : 0);
            return true;
        }

        private static void RunRoutines()
        {
            foreach (var routine in Routines.ToList())
            {
                if (routine.Owner.Destroyed)
                {
                    Routines.Remove(routine);
                    continue;
                }

                if (routine.StartFrame == Time.frameCount || Time.Now < routine.ResumeAt - 1e-6) continue;
                if (routine.InvokeName != null)
                {
                    Routines.Remove(routine);
                    Send(routine.Owner, routine.InvokeName);
                }
                else if (!Advance(routine))
                {
                    Routines.Remove(routine);
                }
            }
        }

        internal static void MarkDestroyed(Object obj)
        {
            if (obj is GameObject go && go.IsAsset) return;
            if (!ToDestroy.Contains(obj)) ToDestroy.Add(obj);
        }

        private static void DestroyNow(Object obj)
        {
            if (obj.Destroyed) return;
            if (obj is GameObject go)
            {
                var objects = Hierarchy(go).ToList();
                bool wasActive = go.activeInHierarchy;
                foreach (var b in Behaviours(objects).Where(b => b.Awoken))
                {
                    if (wasActive) Send(b, "OnDisable");
                    Send(b, "OnDestroy");
                }

                go.transform.parent = null;
                foreach (var each in objects)
                {
                    each.Destroyed = true;
                    foreach (var c in each.Components) c.Destroyed = true;
                    Scene.Remove(each);
                }
            }
            else if (obj is Component component)
            {
                if (component is MonoBehaviour b && b.Awoken)
                {
                    if (b.gameObject.activeInHierarchy) Send(b, "OnDisable");
                    Send(b, "OnDestroy");
                }

                component.Destroyed = true;
                component.gameObject.Components.Remove(component);
            }

            Routines.RemoveAll(r => r.Owner.Destroyed);
        }

        internal static GameObject Clone(GameObject original, Transform parent)
        {
            var copy = new GameObject(original.IsAsset || parent == null ? original.name + "(Clone)" : original.name)
            {
                tag = original.tag
            };
            copy.transform.parent = parent;
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localScale = original.transform.localScale;
            if (!original.activeSelf) copy.SetActive(false);
            foreach (var component in original.Components.Where(c => !(c is Transform)).ToList())
            {
                component.CloneInto(copy);
            }

            for (int i = 0; i < original.transform.childCount; i++)
            {
                Clone(original.transform.GetChild(i).gameObject, copy.transform);
            }

            return copy;
        }

        internal static void MakeAsset(GameObject go)
        {
            foreach (var each in Hierarchy(go).ToList())
            {
                each.IsAsset = true;
                Scene.Remove(each);
            }
        }
    }

    public static class Time
    {
        internal static double Now;
        private static double _realTime;

        public static float timeScale { get; set; } = 1;
        public static float deltaTime { get; private set; }
        public static float realtimeSinceStartup => (float)_realTime;
        public static int frameCount { get; private set; }

        internal static void Advance()
        {
            frameCount++;
            deltaTime = Engine.FrameSeconds * timeScale;
            Now += deltaTime;
            _realTime += Engine.FrameSeconds;
        }

        internal static void Reset()
        {
            Now = _realTime = 0;
            deltaTime = 0;
            frameCount = 0;
            timeScale = 1;
        }
    }

    public class Coroutine
    {
    }

    public class WaitForSeconds
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("[error] " + message);
        public static void LogException(Exception exception) => Console.WriteLine("[exception] " + exception);
    }

    public static class Application
    {
        /// <summary>Set by Quit; the start ends when it sees it.</summary>
        public static bool QuitRequested { get; internal set; }

        public static void Quit() => QuitRequested = true;
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> Assets = new Dictionary<string, Object>();

        /// <summary>Registers an asset; a GameObject leaves the scene and becomes a prefab.</summary>
        public static void Register(string path, Object asset)
        {
            if (asset is GameObject go) Engine.MakeAsset(go);
            Assets[path] = asset;
        }

        /// <summary>
        /// Only finds paths given to Register, not assets in Resources folders as Unity does.
        /// </summary>
        public static T Load<T>(string path) where T : Object => Assets.TryGetValue(path, out var asset) ? asset as T : null;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        internal static string ActiveName;

        public static Scene GetActiveScene() => new Scene { name = ActiveName };

        /// <summary>Loads at the next frame, through the builder the start registered under that name.</summary>
        public static void LoadScene(string sceneName)
        {
            if (Engine.Builders.ContainsKey(sceneName)) Engine.PendingScene = sceneName;
            else Debug.LogError($"Scene '{sceneName}' couldn't be loaded: it is not in the build's scene list.");
        }
    }
}
