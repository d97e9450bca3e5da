// Stand-in for the Unity engine: the host's side. The Unity player would load scenes, run the frame
// loop and feed input; here the host (the example, the tests) does it through this class, which is
// not part of the imitated API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal class PendingInvoke
        {
            internal MonoBehaviour owner;
            internal string method;
            internal float due;
        }

        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Object> pendingDestroy = new List<Object>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<PendingInvoke> invokes = new List<PendingInvoke>();
        internal static bool building;
        internal static bool buildingAssets;
        internal static int frame;
        internal static string activeScene = string.Empty;
        internal static string pendingScene;
        internal static Dictionary<string, List<Object>> resources = new Dictionary<string, List<Object>>();
        private static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        private static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        private static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        private static float fixedTime;
        private static int loads;

        /// <summary>
        /// Exceptions thrown by scripts; like Unity, the engine logs them and goes on.
        /// </summary>
        public static List<Exception> Errors { get; } = new List<Exception>();

        public static void RegisterScene(string name, Action build)
        {
            scenes[name] = build;
        }

        /// <summary>
        /// Objects made inside build are assets: never updated, never hit by physics, only cloned.
        /// </summary>
        public static void BuildAssets(Action build)
        {
            buildingAssets = true;
            try
            {
                build();
            }
            finally
            {
                buildingAssets = false;
            }
        }

        public static void AddResource(string path, Object asset)
        {
            if (!resources.TryGetValue(path, out var list))
            {
                resources[path] = list = new List<Object>();
            }
            list.Add(asset);
        }

        public static void SetDataPath(string path)
        {
            System.IO.Directory.CreateDirectory(path);
            Application.persistentDataPath = path;
            PlayerPrefs.loadedFrom = null;
        }

        public static void Tap()
        {
            Input.pendingMouse = true;
        }

        public static void PressKey(KeyCode key)
        {
            Input.pendingKeys.Add(key);
        }

        /// <summary>
        /// The app goes to the background and comes back.
        /// </summary>
        public static void Pause()
        {
            // Unity would also send OnApplicationFocus around the pause; only OnApplicationPause
            // reaches the scripts here.
            foreach (MonoBehaviour mb in Behaviours())
            {
                Send(mb, "OnApplicationPause", true);
                Send(mb, "OnApplicationPause", false);
            }
        }

        /// <summary>
        /// Live components of type T on active scene objects, in creation order.
        /// </summary>
        public static List<T> FindAll<T>()
        {
            return SceneObjects().SelectMany(go => go.GetComponents<T>()).ToList();
        }

        /// <summary>
        /// The first live scene object with this name, active or not.
        /// </summary>
        public static GameObject Find(string name)
        {
            return objects.FirstOrDefault(go => !go.destroyed && !go.IsAsset && go.name == name);
        }

        /// <summary>
        /// Loads a scene at once: destroys what is not kept, builds it, then wakes the new objects.
        /// </summary>
        public static void LoadScene(string name)
        {
            foreach (GameObject go in objects.ToList())
            {
                if (!go.destroyed && go.transform.parent == null && !go.keep && !go.isAsset)
                {
                    DestroyNow(go);
                }
            }
            activeScene = name;
            int first = objects.Count;
            building = true;
            try
            {
                // A name that was never registered throws KeyNotFoundException here, after the old
                // objects are already destroyed; Unity logs an error and keeps the current scene.
                scenes[name]();
            }
            finally
            {
                building = false;
            }
            foreach (GameObject go in objects.Skip(first).ToList())
            {
                if (go.activeInHierarchy && !go.IsAsset)
                {
                    foreach (Component c in go.components.ToList())
                    {
                        if (go.destroyed)
                        {
                            break;
                        }
                        WakeComponent(c);
                    }
                }
            }
            if (loads++ > 0)
            {
                foreach (MonoBehaviour mb in Behaviours())
                {
                    // The level argument is always 0, where Unity passes the build index of the
                    // loaded scene.
                    Send(mb, "OnLevelWasLoaded", 0);
                }
            }
        }

        public static void Run(float seconds)
        {
            for (int i = 0; i < Math.Round(seconds * 60); i++)
            {
                Frame();
            }
        }

        /// <summary>
        /// One frame: scene load, Start, fixed steps with triggers, Update, invokes and coroutines,
        /// LateUpdate, end of frame, destroys.
        /// </summary>
        public static void Frame(float seconds = 1f / 60f)
        {
            frame++;
            Input.mouseDown = Input.pendingMouse;
            Input.keys = Input.pendingKeys;
            Input.pendingMouse = false;
            Input.pendingKeys = new HashSet<KeyCode>();
            if (pendingScene != null)
            {
                string scene = pendingScene;
                pendingScene = null;
                LoadScene(scene);
            }
            foreach (MonoBehaviour mb in Behaviours().Where(b => !b.started))
            {
                mb.started = true;
                Send(mb, "Start");
            }
            float gameTime = Time.time + seconds * Time.timeScale;
            // Unlike Unity, no maximum delta time caps the steps: a long frame runs every fixed
            // step it covers, so Frame(1) with a fixed delta of 0.02 runs 50 steps.
            while (fixedTime + Time.fixedDeltaTime <= gameTime + 0.00001f)
            {
                fixedTime += Time.fixedDeltaTime;
                Time.time = fixedTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
                CheckTriggers();
            }
            Time.time = gameTime;
            Time.deltaTime = seconds * Time.timeScale;
            Broadcast("Update");
            foreach (PendingInvoke call in invokes.Where(i => i.due <= Time.time).OrderBy(i => i.due).ToList())
            {
                invokes.Remove(call);
                if (call.owner)
                {
                    Send(call.owner, call.method);
                }
            }
            foreach (Coroutine co in coroutines.Where(c => !c.endOfFrame && c.resumeFrame < frame && c.resumeAt <= Time.time).ToList())
            {
                Step(co);
            }
            Broadcast("LateUpdate");
            foreach (Coroutine co in coroutines.Where(c => c.endOfFrame).ToList())
            {
                Step(co);
            }
            foreach (Object obj in pendingDestroy.ToList())
            {
                DestroyNow(obj);
            }
            pendingDestroy.Clear();
            Input.mouseDown = false;
            Input.keys = new HashSet<KeyCode>();
        }

        /// <summary>
        /// A fresh world: no objects, scenes, resources, input, time or saved-state caches.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToList())
            {
                go.destroyed = true;
                go.components.ForEach(c => c.destroyed = true);
            }
            objects.Clear();
            pendingDestroy.Clear();
            coroutines.Clear();
            invokes.Clear();
            resources.Clear();
            scenes.Clear();
            touching.Clear();
            Errors.Clear();
            pendingScene = null;
            activeScene = string.Empty;
            loads = 0;
            frame = 0;
            fixedTime = 0;
            Time.time = 0;
            Time.deltaTime = 0;
            Time.timeScale = 1;
            Input.pendingMouse = false;
            Input.pendingKeys.Clear();
            PlayerPrefs.loadedFrom = null;
            RenderSettings.fogColor = new Color(0, 0, 0);
            // A fixed seed makes every reset world draw the same random numbers, where Unity seeds
            // differently on each run.
            Random.InitState(0);
        }

        private static IEnumerable<GameObject> SceneObjects()
        {
            return objects.Where(go => go.activeInHierarchy && !go.IsAsset).ToList();
        }

        private static List<MonoBehaviour> Behaviours()
        {
            return SceneObjects().SelectMany(go => go.components.OfType<MonoBehaviour>()).Where(mb => mb.awoken && mb.enabled).ToList();
        }

        private static void Broadcast(string message)
        {
            foreach (MonoBehaviour mb in Behaviours().Where(b => b.started))
            {
                if (mb && mb.gameObject.activeInHierarchy)
                {
                    Send(mb, message);
                }
            }
        }

        private static MethodInfo FindMethod(Type type, string name)
        {
            if (!methods.TryGetValue((type, name), out MethodInfo found))
            {
                for (Type t = type; t != null && found == null; t = t.BaseType)
                {
                    found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
                }
                methods[(type, name)] = found;
            }
            return found;
        }

        /// <summary>
        /// Calls a message by name, public or private, with or without its one parameter.
        /// </summary>
        internal static void Send(MonoBehaviour mb, string message, object arg = null)
        {
            MethodInfo method = FindMethod(mb.GetType(), message);
            if (method == null || mb.destroyed)
            {
                return;
            }
            try
            {
                method.Invoke(mb, method.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
            }
        }

        private static void Report(Exception e)
        {
            Errors.Add(e);
            Console.WriteLine("Exception: " + e.GetType().Name + ": " + e.Message + Environment.NewLine + e.StackTrace);
        }

        internal static void Step(Coroutine co)
        {
            bool more = false;
            if (co.owner && co.owner.gameObject.activeInHierarchy)
            {
                try
                {
                    more = co.routine.MoveNext();
                }
                catch (Exception e)
                {
                    Report(e);
                }
            }
            if (!more)
            {
                coroutines.Remove(co);
                return;
            }
            // Only WaitForSeconds and WaitForEndOfFrame are understood; any other yielded value, a
            // nested coroutine included, resumes on the next frame, where Unity would wait for the
            // nested one to finish.
            object current = co.routine.Current;
            co.endOfFrame = current is WaitForEndOfFrame;
            co.resumeFrame = frame;
            co.resumeAt = current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
        }

        internal static void Wake(GameObject go)
        {
            if (!go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.components.ToList())
            {
                if (go.destroyed)
                {
                    return;
                }
                WakeComponent(c);
            }
            foreach (Transform child in go.transform.children.ToList())
            {
                Wake(child.gameObject);
            }
        }

        internal static void WakeComponent(Component c)
        {
            if (c is MonoBehaviour mb && !mb.destroyed)
            {
                if (!mb.awoken)
                {
                    mb.awoken = true;
                    Send(mb, "Awake");
                }
                if (mb.enabled && !mb.enableSent && mb.gameObject.activeInHierarchy)
                {
                    mb.enableSent = true;
                    Send(mb, "OnEnable");
                }
            }
        }

        internal static void Sleep(GameObject go)
        {
            if (!go.activeInHierarchy)
            {
                return;
            }
            foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList())
            {
                Disable(mb);
            }
            foreach (Transform child in go.transform.children.ToList())
            {
                Sleep(child.gameObject);
            }
        }

        private static void Disable(MonoBehaviour mb)
        {
            coroutines.RemoveAll(c => ReferenceEquals(c.owner, mb));
            if (mb.enableSent)
            {
                mb.enableSent = false;
                Send(mb, "OnDisable");
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj)
            {
                return;
            }
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToList())
                {
                    DestroyNow(child.gameObject);
                }
                foreach (Component c in go.components.ToList())
                {
                    DestroyComponent(c);
                }
                go.destroyed = true;
                go.transform.parent?.children.Remove(go.transform);
                objects.Remove(go);
            }
            else if (obj is Transform t)
            {
                DestroyNow(t.gameObject);
            }
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                Disable(mb);
                if (mb.awoken)
                {
                    Send(mb, "OnDestroy");
                }
            }
            c.destroyed = true;
        }

        /// <summary>
        /// Copies the whole hierarchy, then points every reference that led inside the original at
        /// the copy's own part, and wakes the copy.
        /// </summary>
        internal static Object Clone(Object original, Transform parent, bool placed, Vector3 position, Quaternion rotation)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CopyTree(source, map, parent);
            copy.name = source.name + "(Clone)";
            foreach (Component c in map.Values.OfType<Component>())
            {
                Remap(c, map);
            }
            if (placed)
            {
                copy.transform.position = position;
                copy.transform.rotation = rotation;
            }
            else if (parent == null)
            {
                copy.transform.position = source.transform.position;
            }
            if (!building && !copy.IsAsset)
            {
                Wake(copy);
            }
            return map[original];
        }

        private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map, Transform parent)
        {
            var go = (GameObject)source.ShallowCopy();
            go.keep = false;
            go.isAsset = buildingAssets;
            go.components = new List<Component>();
            objects.Add(go);
            map[source] = go;
            foreach (Component c in source.components)
            {
                var copy = (Component)c.ShallowCopy();
                copy.gameObject = go;
                if (copy is MonoBehaviour mb)
                {
                    mb.awoken = mb.enableSent = mb.started = false;
                }
                go.components.Add(copy);
                map[c] = copy;
            }
            go.transform = (Transform)map[source.transform];
            go.transform.children = new List<Transform>();
            go.transform.parentTransform = null;
            go.transform.SetParent(parent, false);
            foreach (Transform child in source.transform.children)
            {
                CopyTree(child.gameObject, map, go.transform);
            }
            return go;
        }

        private static Object Mapped(object value, Dictionary<Object, Object> map)
        {
            return value is Object o && map.TryGetValue(o, out Object copy) ? copy : (Object)value;
        }

        /// <summary>
        /// Script fields only: references, arrays and lists of engine objects get the copy's parts.
        /// </summary>
        private static void Remap(Component c, Dictionary<Object, Object> map)
        {
            for (Type t = c.GetType(); t != null && !(t.Namespace ?? string.Empty).StartsWith("UnityEngine"); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = f.GetValue(c);
                    Type type = f.FieldType;
                    if (value is Object)
                    {
                        f.SetValue(c, Mapped(value, map));
                    }
                    else if (value is Array array && typeof(Object).IsAssignableFrom(type.GetElementType()))
                    {
                        var copy = (Array)array.Clone();
                        for (int i = 0; i < copy.Length; i++)
                        {
                            copy.SetValue(Mapped(copy.GetValue(i), map), i);
                        }
                        f.SetValue(c, copy);
                    }
                    else if (value is IList list && type.IsGenericType && typeof(Object).IsAssignableFrom(type.GetGenericArguments()[0]))
                    {
                        var copy = (IList)Activator.CreateInstance(type);
                        foreach (object item in list)
                        {
                            copy.Add(Mapped(item, map));
                        }
                        f.SetValue(c, copy);
                    }
                }
            }
        }

        /// <summary>
        /// After a fixed step: a pair that starts to overlap, one a trigger and one side with a
        /// Rigidbody, sends OnTriggerEnter to both objects.
        /// </summary>
        private static void CheckTriggers()
        {
            // Unlike Unity, OnTriggerStay, OnTriggerExit and collision messages are never sent;
            // touching only keeps a pair that stays overlapped from entering again.
            List<Collider> colliders = LiveColliders().ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i];
                    Collider b = colliders[j];
                    if (!(a.isTrigger || b.isTrigger) || (a.attachedRigidbody == null && b.attachedRigidbody == null) || !a.Overlaps(b))
                    {
                        continue;
                    }
                    now.Add((a, b));
                    if (touching.Contains((a, b)) || touching.Contains((b, a)))
                    {
                        continue;
                    }
                    SendTrigger(a, b);
                    SendTrigger(b, a);
                }
            }
            touching = now;
        }

        private static void SendTrigger(Collider self, Collider other)
        {
            // Only the collider's own object hears it; Unity also tells the object holding the
            // attached Rigidbody when that is a parent.
            foreach (MonoBehaviour mb in self.gameObject.components.OfType<MonoBehaviour>().ToList())
            {
                if (mb.awoken && self.gameObject.activeInHierarchy && other.gameObject.activeInHierarchy)
                {
                    Send(mb, "OnTriggerEnter", other);
                }
            }
        }

        internal static IEnumerable<Collider> LiveColliders()
        {
            return SceneObjects().SelectMany(go => go.GetComponents<Collider>()).Where(c => c.enabled);
        }
    }
}
