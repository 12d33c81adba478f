// Stand-in for the Unity player loop: the scene, the component lifecycle (Awake, OnEnable, Start,
// Update, coroutines, LateUpdate, OnDisable, OnDestroy, OnApplicationQuit), message dispatch,
// scene loading and game time. The example host drives it through Load, Asset, Frame and Quit.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// Game time is only the sum of the deltaTime values passed to Engine.Frame, never the wall
        /// clock: a call with 0.02 adds exactly 0.02 seconds however long the frame took.
        /// </summary>
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }
        internal static float levelLoadTime;
        internal static int frameCount;
    }

    public static class Engine
    {
        static readonly List<GameObject> scene = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static bool building, loadPending;
        static Action buildScene;

        /// <summary>
        /// Loads the scene that build creates in code: objects built here wake up together once it
        /// returns, then the [RuntimeInitializeOnLoadMethod] methods run. Application.LoadLevel
        /// calls build again.
        /// </summary>
        public static void Load(Action build)
        {
            buildScene = build;
            LoadScene();
        }

        /// <summary>
        /// Takes an object out of the scene as a prefab asset: no lifecycle, not found by Find*,
        /// copied by Instantiate; with a path, Resources.Load finds it there.
        /// </summary>
        public static void Asset(GameObject prefab, string resourcePath = null)
        {
            foreach (var go in prefab.InChildren(true))
            {
                go.inScene = false;
                scene.Remove(go);
            }
            if (resourcePath != null) Resources.prefabs[resourcePath] = prefab;
        }

        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Time.frameCount++;
            foreach (var behaviour in Behaviours())
            {
                if (!behaviour.started && Running(behaviour))
                {
                    behaviour.started = true;
                    Call(behaviour, "Start");
                }
            }
            foreach (var behaviour in Behaviours()) if (behaviour.started && Running(behaviour)) Call(behaviour, "Update");
            RunCoroutines();
            foreach (var behaviour in Behaviours()) if (behaviour.started && Running(behaviour)) Call(behaviour, "LateUpdate");
            // Sources advance after LateUpdate by the frame's deltaTime; there is no audio thread,
            // so playback time stands still between Frame calls.
            foreach (var source in Object.FindObjectsOfType<AudioSource>()) source.Advance(deltaTime);
            foreach (var pending in pendingDestroys.Where(p => p.Value <= Time.time).ToArray())
            {
                pendingDestroys.Remove(pending);
                DestroyNow(pending.Key);
            }
            if (loadPending) LoadScene();
            Input.EndFrame();
        }

        public static void Quit()
        {
            foreach (var behaviour in Behaviours()) if (Running(behaviour)) Call(behaviour, "OnApplicationQuit");
            foreach (var root in Roots()) DestroyNow(root);
            PlayerPrefs.Save();
        }

        internal static void RequestLoad() { loadPending = true; }

        static void LoadScene()
        {
            loadPending = false;
            Time.levelLoadTime = Time.time;
            foreach (var root in Roots()) if (!root.kept) DestroyNow(root);
            building = true;
            try
            {
                buildScene();
            }
            finally
            {
                building = false;
            }
            foreach (var root in Roots()) if (root.activeInHierarchy) Activate(root);
            var scripts = AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GetReferencedAssemblies().Any(r => r.Name == "UnityEngine"));
            // These run after every scene load, including each LoadLevel, while Unity runs them
            // once at startup.
            foreach (var method in scripts.SelectMany(a => a.GetTypes()).SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)))
            {
                if (method.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute), false)) Invoke(null, method, null);
            }
        }

        static GameObject[] Roots() { return scene.Where(go => go.transform.parent == null).ToArray(); }

        internal static IEnumerable<GameObject> SceneObjects() { return scene.ToArray(); }

        static MonoBehaviour[] Behaviours()
        {
            return scene.Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<MonoBehaviour>()).ToArray();
        }

        static bool Running(Behaviour behaviour)
        {
            return !behaviour.destroyed && behaviour.awoken && behaviour.enabled && behaviour.gameObject.activeInHierarchy;
        }

        internal static void Enter(GameObject gameObject)
        {
            foreach (var go in gameObject.InChildren(true))
            {
                if (go.inScene) continue;
                go.inScene = true;
                scene.Add(go);
            }
            if (!building && gameObject.activeInHierarchy) Activate(gameObject);
        }

        internal static void Added(Component component)
        {
            var go = component.gameObject;
            if (building || !go.inScene || !go.activeInHierarchy) return;
            component.awoken = true;
            Call(component, "Awake");
            Enable(component);
        }

        static void Enable(Component component)
        {
            var behaviour = component as Behaviour;
            if (behaviour == null || !behaviour.enabled || component.onEnableCalled || !component.gameObject.activeInHierarchy) return;
            component.onEnableCalled = true;
            Call(component, "OnEnable");
        }

        static void Disable(Component component)
        {
            if (!component.onEnableCalled) return;
            component.onEnableCalled = false;
            Call(component, "OnDisable");
        }

        internal static void ActiveChanged(GameObject go)
        {
            if (building || !go.inScene) return;
            if (go.activeInHierarchy) Activate(go);
            else Deactivate(go);
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            if (building || !behaviour.gameObject.inScene || !behaviour.awoken) return;
            if (behaviour.enabled) Enable(behaviour);
            else Disable(behaviour);
        }

        static void Activate(GameObject go)
        {
            foreach (var component in go.components.ToArray())
            {
                if (component.destroyed || !go.activeInHierarchy) continue;
                if (!component.awoken)
                {
                    component.awoken = true;
                    Call(component, "Awake");
                }
                Enable(component);
            }
            foreach (var child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeInHierarchy) Activate(child.gameObject);
            }
        }

        /// <summary>
        /// OnDisable for the whole subtree; the coroutines of its behaviours stop.
        /// </summary>
        static void Deactivate(GameObject gameObject)
        {
            foreach (var go in gameObject.InChildren(true).ToArray())
            {
                foreach (var component in go.components.ToArray()) Disable(component);
                foreach (var coroutine in coroutines) if (coroutine.owner.gameObject == go) coroutine.done = true;
            }
        }

        internal static void Destroy(Object obj, float delay)
        {
            if (obj != null) pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            var gameObject = obj as GameObject;
            var component = obj as Component;
            if (gameObject != null)
            {
                var subtree = gameObject.InChildren(true).ToArray();
                if (gameObject.inScene && gameObject.activeInHierarchy) Deactivate(gameObject);
                foreach (var go in subtree)
                {
                    foreach (var c in go.components.ToArray()) if (!c.destroyed && c.awoken) Call(c, "OnDestroy");
                }
                foreach (var go in subtree)
                {
                    go.destroyed = true;
                    foreach (var c in go.components) c.destroyed = true;
                    scene.Remove(go);
                    go.inScene = false;
                    foreach (var coroutine in coroutines) if (coroutine.owner.gameObject == go) coroutine.done = true;
                }
                gameObject.transform.Attach(null);
            }
            else if (component != null)
            {
                Disable(component);
                if (component.awoken) Call(component, "OnDestroy");
                component.destroyed = true;
                component.gameObject.components.Remove(component);
                foreach (var coroutine in coroutines) if (coroutine.owner == component) coroutine.done = true;
            }
            else
            {
                obj.destroyed = true;
            }
        }

        /// <summary>
        /// Finds the method by name whatever its access, in base classes too, preferring the one
        /// whose parameter count fits the value; returns false when there is none.
        /// </summary>
        internal static bool Call(Component component, string methodName, object value = null)
        {
            var key = component.GetType().FullName + ":" + methodName + ":" + (value != null);
            MethodInfo method;
            if (!methods.TryGetValue(key, out method))
            {
                for (var type = component.GetType(); type != null && method == null; type = type.BaseType)
                {
                    method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(m => m.Name == methodName && m.GetParameters().Length <= 1)
                        .OrderBy(m => m.GetParameters().Length == (value != null ? 1 : 0) ? 0 : 1)
                        .FirstOrDefault();
                }
                methods[key] = method;
            }
            if (method == null) return false;
            var result = Invoke(component, method, value);
            var routine = result as IEnumerator;
            // Any message that returns IEnumerator becomes a coroutine, Awake and Update included,
            // where Unity allows this for Start but not for Awake or Update.
            if (routine != null && component is MonoBehaviour) StartCoroutine((MonoBehaviour)component, routine);
            return true;
        }

        static object Invoke(object target, MethodInfo method, object value)
        {
            var parameters = method.GetParameters();
            object[] arguments = null;
            if (parameters.Length == 1)
            {
                var type = parameters[0].ParameterType;
                arguments = new[] { value ?? (type.IsValueType ? Activator.CreateInstance(type) : null) };
            }
            try
            {
                return method.Invoke(target, arguments);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e);
            }
            return null;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = owner, routine = routine };
            Step(coroutine);
            if (!coroutine.done) coroutines.Add(coroutine);
            return coroutine;
        }

        static void Step(Coroutine coroutine)
        {
            try
            {
                if (!coroutine.routine.MoveNext())
                {
                    coroutine.done = true;
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                coroutine.done = true;
                return;
            }
            coroutine.wait = coroutine.routine.Current;
            coroutine.waitFrame = Time.frameCount;
            coroutine.waitStart = Time.time;
        }

        static bool Ready(Coroutine coroutine)
        {
            var nextFrame = Time.frameCount > coroutine.waitFrame;
            var seconds = coroutine.wait as WaitForSeconds;
            if (seconds != null) return nextFrame && Time.time >= coroutine.waitStart + seconds.seconds;
            var other = coroutine.wait as Coroutine;
            if (other != null) return other.done;
            var www = coroutine.wait as WWW;
            // A WWW is finished before it can be yielded, so a coroutine waiting on one resumes at
            // the next pass, in the same frame if it was started during Update, where Unity
            // resumes it in a later frame.
            if (www != null) return www.isDone;
            return nextFrame;
        }

        static void RunCoroutines()
        {
            foreach (var coroutine in coroutines.ToArray())
            {
                if (!coroutine.done && Ready(coroutine)) Step(coroutine);
            }
            coroutines.RemoveAll(c => c.done);
        }
    }
}
