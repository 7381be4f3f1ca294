// Stand-in for the Unity engine's player loop (stubs/): lifecycle messages, frames, coroutines,
// Invoke, Instantiate, Destroy and scene loads, done the way the game's scripts rely on them.
// Engine's public members are the host's: the example and the tests drive the game through them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>One frame of unscaled time.</summary>
        public const float FrameTime = 1f / 60f;

        /// <summary>Every line that the stand-ins printed since the last Reset.</summary>
        public static readonly List<string> Printed = new List<string>();

        /// <summary>Whether printed lines also go to the console.</summary>
        public static bool Echo = true;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<(MonoBehaviour owner, string method, float due)> invokes = new List<(MonoBehaviour, string, float)>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static string activeScene = "";
        private static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        private static readonly List<Object> pendingDestroy = new List<Object>();
        private static readonly List<Routine> routines = new List<Routine>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        private static string pendingScene;
        private static bool loading;
        private static double physicsTime;
        private static int frameCount;

        private class Routine
        {
            public MonoBehaviour owner;
            public Stack<IEnumerator> stack = new Stack<IEnumerator>();
            public bool waitsForFixedUpdate;
            public int frame;
        }

        public static void Print(string line)
        {
            Printed.Add(line);
            if (Echo)
            {
                Console.WriteLine(line);
            }
        }

        /// <summary>
        /// One frame: the physics steps that its scaled time holds, pending Starts, Update,
        /// coroutines waiting a frame, LateUpdate, due Invokes, destroys, then a requested scene load.
        /// </summary>
        public static void Frame()
        {
            frameCount++;
            RunStarts();
            physicsTime += FrameTime * Time.timeScale;
            while (physicsTime >= Time.fixedDeltaTime - 1e-6)
            {
                physicsTime -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                CallAll("FixedUpdate");
                Physics2D.Step();
                Resume(true);
            }
            RunStarts();
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.realtimeSinceStartup += FrameTime;
            CallAll("Update");
            Resume(false);
            CallAll("LateUpdate");
            foreach (var invoke in invokes.Where(i => i.due <= Time.time).ToList())
            {
                invokes.Remove(invoke);
                if (!invoke.owner.destroyed)
                {
                    Call(invoke.owner, invoke.method, null);
                }
            }
            FlushDestroys();
            if (pendingScene != null)
            {
                LoadScene(pendingScene);
            }
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Frame();
            }
        }

        /// <summary>Destroys every object, kept ones too, and clears time, input, preferences and output.</summary>
        public static void Reset()
        {
            foreach (var root in objects.Where(o => o.transform.parent is null).ToList())
            {
                DestroyNow(root);
            }
            pendingDestroy.Clear();
            pendingStart.Clear();
            routines.Clear();
            invokes.Clear();
            pendingScene = null;
            activeScene = "";
            physicsTime = 0;
            Time.Reset();
            Input.Reset();
            PlayerPrefs.DeleteAll();
            Physics2D.Reset();
            GoogleMobileAds.AdUnit.Reset();
            Printed.Clear();
        }

        /// <summary>The first scene loads at once; later loads happen at the end of the frame.</summary>
        internal static void RequestScene(string name)
        {
            if (activeScene == "")
            {
                LoadScene(name);
            }
            else
            {
                pendingScene = name;
            }
        }

        /// <summary>
        /// Destroys the objects not kept on load, runs the scene's builder with every Awake held back,
        /// then wakes the new objects in the order they were made; their Starts run before any input.
        /// </summary>
        private static void LoadScene(string name)
        {
            pendingScene = null;
            foreach (var root in objects.Where(o => o.transform.parent is null && !o.keepOnLoad).ToList())
            {
                DestroyNow(root);
            }
            var before = new HashSet<GameObject>(objects);
            activeScene = name;
            loading = true;
            try
            {
                scenes[name]();
            }
            finally
            {
                loading = false;
            }
            foreach (var root in objects.Where(o => !before.Contains(o) && o.transform.parent is null).ToList())
            {
                Wake(root);
            }
            FlushDestroys();
            RunStarts();
        }

        internal static IEnumerable<T> Live<T>() =>
            objects.Where(o => !o.destroyed && o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToList();

        /// <summary>Awake and OnEnable for the scripts of an active hierarchy, once each; Start follows.</summary>
        internal static void Wake(GameObject gameObject)
        {
            if (loading || gameObject.destroyed || !gameObject.activeInHierarchy)
            {
                return;
            }
            foreach (var behaviour in gameObject.components.OfType<MonoBehaviour>().ToList())
            {
                if (!behaviour.awoken)
                {
                    behaviour.awoken = true;
                    Call(behaviour, "Awake", null);
                }
                if (behaviour.enabled && !behaviour.onEnableCalled && gameObject.activeInHierarchy)
                {
                    behaviour.onEnableCalled = true;
                    Call(behaviour, "OnEnable", null);
                    if (!behaviour.started)
                    {
                        pendingStart.Add(behaviour);
                    }
                }
            }
            foreach (var child in gameObject.transform.children.ToList())
            {
                Wake(child.gameObject);
            }
        }

        internal static void ActiveChanged(GameObject gameObject, bool wasActive)
        {
            if (wasActive && !gameObject.activeInHierarchy)
            {
                Disable(gameObject);
            }
            else if (!wasActive)
            {
                Wake(gameObject);
            }
        }

        /// <summary>OnDisable for the scripts of a hierarchy, whose coroutines stop.</summary>
        private static void Disable(GameObject gameObject)
        {
            foreach (var behaviour in gameObject.components.OfType<MonoBehaviour>().ToList())
            {
                DisableBehaviour(behaviour);
            }
            foreach (var child in gameObject.transform.children.ToList())
            {
                Disable(child.gameObject);
            }
        }

        private static void DisableBehaviour(MonoBehaviour behaviour)
        {
            routines.RemoveAll(r => ReferenceEquals(r.owner, behaviour));
            if (behaviour.onEnableCalled)
            {
                behaviour.onEnableCalled = false;
                Call(behaviour, "OnDisable", null);
            }
        }

        private static void RunStarts()
        {
            while (pendingStart.Count > 0)
            {
                var batch = pendingStart.ToList();
                pendingStart.Clear();
                foreach (var behaviour in batch.Where(b => !b.destroyed && !b.started && b.onEnableCalled))
                {
                    behaviour.started = true;
                    Call(behaviour, "Start", null);
                }
            }
        }

        private static void CallAll(string method)
        {
            foreach (var behaviour in behaviours.ToList())
            {
                if (!behaviour.destroyed && behaviour.started && behaviour.onEnableCalled)
                {
                    Call(behaviour, method, null);
                }
            }
        }

        /// <summary>Calls a method found by name, public or not, passing the value when it takes one.</summary>
        internal static void Call(Component target, string name, object value)
        {
            var type = target.GetType();
            if (!methods.TryGetValue((type, name), out var method))
            {
                for (var t = type; method == null && t != typeof(Component); t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name);
                }
                methods[(type, name)] = method;
            }
            // An exception from a script method propagates out of Call and out of Frame, skipping
            // the remaining scripts of that pass, whereas Unity logs the exception and goes on
            // with the next script.
            method?.Invoke(target, BindingFlags.DoNotWrapExceptions, null,
                method.GetParameters().Length == 1 ? new[] { value } : null, null);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var r = new Routine { owner = owner };
            r.stack.Push(routine);
            Advance(r);
            return new Coroutine();
        }

        /// <summary>Runs a coroutine to its next wait; a yielded IEnumerator runs to its end first.</summary>
        private static void Advance(Routine r)
        {
            while (r.stack.Count > 0)
            {
                var top = r.stack.Peek();
                if (!top.MoveNext())
                {
                    r.stack.Pop();
                    continue;
                }
                if (top.Current is IEnumerator inner)
                {
                    r.stack.Push(inner);
                    continue;
                }
                r.waitsForFixedUpdate = top.Current is WaitForFixedUpdate;
                r.frame = frameCount;
                if (!r.owner.destroyed && r.owner.gameObject.activeInHierarchy)
                {
                    routines.Add(r);
                }
                return;
            }
        }

        /// <summary>Resumes the coroutines waiting for this physics step, or for a frame after the one they yielded in.</summary>
        private static void Resume(bool fixedStep)
        {
            var due = routines.Where(r => fixedStep ? r.waitsForFixedUpdate : !r.waitsForFixedUpdate && r.frame < frameCount).ToList();
            routines.RemoveAll(due.Contains);
            foreach (var r in due)
            {
                Advance(r);
            }
        }

        internal static void Destroy(Object obj)
        {
            if (!(obj is null) && !obj.destroyed && !pendingDestroy.Contains(obj))
            {
                pendingDestroy.Add(obj);
            }
        }

        private static void FlushDestroys()
        {
            while (pendingDestroy.Count > 0)
            {
                var batch = pendingDestroy.ToList();
                pendingDestroy.Clear();
                foreach (var obj in batch)
                {
                    if (obj is GameObject gameObject)
                    {
                        DestroyNow(gameObject);
                    }
                    else if (obj is Component component && !component.destroyed)
                    {
                        if (component is MonoBehaviour behaviour)
                        {
                            // A destroyed component gets OnDisable here but no OnDestroy, unlike
                            // Unity.
                            DisableBehaviour(behaviour);
                            behaviours.Remove(behaviour);
                        }
                        component.destroyed = true;
                        component.gameObject.components.Remove(component);
                    }
                }
            }
        }

        /// <summary>
        /// Sends OnDisable to an active hierarchy but never OnDestroy, which Unity sends to the
        /// scripts of a destroyed object that had been active.
        /// </summary>
        private static void DestroyNow(GameObject gameObject)
        {
            if (gameObject.destroyed)
            {
                return;
            }
            if (gameObject.activeInHierarchy)
            {
                Disable(gameObject);
            }
            gameObject.transform.parent?.children.Remove(gameObject.transform);
            MarkDestroyed(gameObject);
        }

        private static void MarkDestroyed(GameObject gameObject)
        {
            gameObject.destroyed = true;
            objects.Remove(gameObject);
            foreach (var component in gameObject.components)
            {
                component.destroyed = true;
                if (component is MonoBehaviour behaviour)
                {
                    behaviours.Remove(behaviour);
                    routines.RemoveAll(r => ReferenceEquals(r.owner, behaviour));
                }
            }
            foreach (var child in gameObject.transform.children)
            {
                MarkDestroyed(child.gameObject);
            }
        }

        /// <summary>
        /// Copies a whole hierarchy: serialized fields (public or [SerializeField]; all of an engine
        /// type's own) are copied, references into the copied hierarchy point at the copies, and the
        /// copy wakes where it lands.
        /// </summary>
        internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            // Only a GameObject can be copied here, since any other Object fails this cast.
            // Unity's Instantiate also takes a component, copying its GameObject and returning the
            // matching component of the copy.
            var source = (GameObject)original;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var copy = CopyTree(source, map);
            foreach (var pair in map.Where(p => p.Key is Component).ToList())
            {
                CopyFields(pair.Key, pair.Value, map);
            }
            copy.name = source.name + "(Clone)";
            if (parent is null)
            {
                copy.transform.localPosition = source.transform.position;
                copy.transform.localRotation = source.transform.rotation;
            }
            else
            {
                copy.transform.SetParent(parent, false);
            }
            if (position.HasValue)
            {
                copy.transform.position = position.Value;
                copy.transform.rotation = rotation.Value;
            }
            Wake(copy);
            return copy;
        }

        private static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0])
            {
                tag = source.tag,
                layer = source.layer,
                activeSelf = source.activeSelf
            };
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (var component in source.components.Where(c => !(c is Transform)))
            {
                var componentCopy = (Component)Activator.CreateInstance(component.GetType(), true);
                copy.Attach(componentCopy);
                map[component] = componentCopy;
            }
            foreach (var child in source.transform.children)
            {
                CopyTree(child.gameObject, map).transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        private static void CopyFields(object source, object copy, Dictionary<object, object> map)
        {
            for (var t = source.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(Object).Assembly;
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!field.IsDefined(typeof(NonSerializedAttribute)) && (engineType || field.IsPublic || field.IsDefined(typeof(SerializeField))))
                    {
                        field.SetValue(copy, CopyValue(field.GetValue(source), map));
                    }
                }
            }
        }

        private static object CopyValue(object value, Dictionary<object, object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object obj:
                    return map.TryGetValue(obj, out var mapped) ? mapped : obj;
                case string _:
                    return value;
                case Array array:
                    var arrayCopy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                    {
                        arrayCopy.SetValue(CopyValue(array.GetValue(i), map), i);
                    }
                    return arrayCopy;
                case IList list:
                    var listCopy = (IList)Activator.CreateInstance(list.GetType());
                    foreach (var item in list)
                    {
                        listCopy.Add(CopyValue(item, map));
                    }
                    return listCopy;
            }
            var type = value.GetType();
            // Every struct is copied by value, and an instance of a class without [Serializable]
            // is shared by reference between original and copy. Unity does not serialize such
            // class fields, so its copy keeps whatever value its constructor gives.
            if (type.IsValueType || !type.IsDefined(typeof(SerializableAttribute)))
            {
                return value;
            }
            var copy = Activator.CreateInstance(type, true);
            CopyFields(value, copy, map);
            return copy;
        }
    }
}
