// Stand-in for Unity's player loop: the host calls Frame() once per frame; it keeps every live object.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        internal const int DontDestroyScene = -1;
        internal static int buildingScene;

        private static readonly List<GameObject> gameObjects = new List<GameObject>();
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<KeyValuePair<Object, double>> pendingDestroy = new List<KeyValuePair<Object, double>>();
        private static readonly HashSet<string> knownNames = new HashSet<string>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        private static readonly Dictionary<Type, FieldInfo[]> cloneFields = new Dictionary<Type, FieldInfo[]>();
        private static readonly HashSet<Type> coreTypes = new HashSet<Type>
        {
            typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(RectTransform)
        };

        public static readonly List<Exception> errors = new List<Exception>();

        public static void Frame()
        {
            Time.frameCount++;
            Input.BeginFrame();
            SceneManager.UpdateOperations();

            Time.unscaledDeltaTime = Time.fixedDeltaTime;
            Time.unscaledTimeValue += Time.unscaledDeltaTime;
            Time.frameDeltaTime = Time.unscaledDeltaTime * Time.timeScale;
            Time.timeValue += Time.frameDeltaTime;

            RunStarts();
            while (Time.fixedTimeValue + Time.fixedDeltaTime <= Time.timeValue + 1e-9)
            {
                Time.fixedTimeValue += Time.fixedDeltaTime;
                Time.inFixedStep = true;
                try
                {
                    SendToAll("FixedUpdate");
                    Physics2D.Simulate(Time.fixedDeltaTime);
                }
                finally
                {
                    Time.inFixedStep = false;
                }
            }
            RunStarts();
            SendToAll("Update");
            RunCoroutines();
            SendToAll("LateUpdate");
            ProcessDestroys();
            Compact();
        }

        public static void Reset()
        {
            foreach (GameObject go in gameObjects)
            {
                go.destroyed = true;
                foreach (Component c in go.components)
                {
                    c.destroyed = true;
                }
            }
            gameObjects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            pendingDestroy.Clear();
            knownNames.Clear();
            errors.Clear();
            buildingScene = 0;
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Reset();
            Application.Reset();
            Screen.Reset();
            Cursor.visible = true;
            SceneManager.Reset();
            Rewired.ReInput.players.Reset();
        }

        internal static void Report(Exception e)
        {
            errors.Add(e);
            Console.WriteLine("Exception: " + e);
        }

        internal static void Register(GameObject go)
        {
            gameObjects.Add(go);
        }

        internal static void NoteName(string name)
        {
            if (name != null)
            {
                knownNames.Add(name);
            }
        }

        internal static void ComponentAdded(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null)
            {
                return;
            }
            behaviours.Add(mb);
            if (c.gameObject.activeInHierarchy)
            {
                mb.awoken = true;
                Send(mb, "Awake");
                if (mb.enabled && !mb.destroyed)
                {
                    Send(mb, "OnEnable");
                }
            }
        }

        internal static void HierarchyActivationChanged(GameObject go, bool active)
        {
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.destroyed)
                {
                    continue;
                }
                if (active)
                {
                    if (!mb.awoken)
                    {
                        mb.awoken = true;
                        Send(mb, "Awake");
                    }
                    if (mb.enabled)
                    {
                        Send(mb, "OnEnable");
                    }
                }
                else
                {
                    if (mb.awoken && mb.enabled)
                    {
                        Send(mb, "OnDisable");
                    }
                    StopCoroutines(mb, null);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelfValue)
                {
                    HierarchyActivationChanged(child.gameObject, active);
                }
            }
        }

        internal static void Send(MonoBehaviour mb, string message, params object[] args)
        {
            int count = args == null ? 0 : args.Length;
            MethodInfo method = FindMethod(mb.GetType(), message, count);
            if (method == null)
            {
                return;
            }
            try
            {
                method.Invoke(mb, count == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException ?? e);
            }
        }

        private static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            (Type, string, int) key = (type, name, argCount);
            MethodInfo found;
            if (methods.TryGetValue(key, out found))
            {
                return found;
            }
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length == argCount && !m.IsAbstract && !m.ContainsGenericParameters)
                    {
                        found = m;
                        break;
                    }
                }
            }
            methods[key] = found;
            return found;
        }

        private static void SendToAll(string message)
        {
            int count = behaviours.Count;
            for (int i = 0; i < count; i++)
            {
                MonoBehaviour mb = behaviours[i];
                if (mb.started && !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy)
                {
                    Send(mb, message);
                }
            }
        }

        private static void RunStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                for (int i = 0; i < behaviours.Count; i++)
                {
                    MonoBehaviour mb = behaviours[i];
                    if (!mb.started && mb.awoken && !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy)
                    {
                        mb.started = true;
                        any = true;
                        Send(mb, "Start");
                    }
                }
            }
        }

        internal static void StartCoroutine(Coroutine c)
        {
            coroutines.Add(c);
            Step(c);
        }

        internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine c in coroutines)
            {
                if (c.owner == owner && (routine == null || c.routine == routine))
                {
                    c.Stop();
                }
            }
        }

        private static void Step(Coroutine c)
        {
            try
            {
                c.Advance();
            }
            catch (Exception e)
            {
                c.done = true;
                Report(e);
            }
            Coroutine waiter = c.waiter;
            if (c.done && waiter != null && !waiter.done && waiter.waitingOn == c)
            {
                c.waiter = null;
                Step(waiter);
            }
        }

        private static void RunCoroutines()
        {
            int count = coroutines.Count;
            for (int i = 0; i < count; i++)
            {
                Coroutine c = coroutines[i];
                if (c.done)
                {
                    continue;
                }
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy)
                {
                    c.done = true;
                    continue;
                }
                if (c.Ready())
                {
                    Step(c);
                }
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            pendingDestroy.Add(new KeyValuePair<Object, double>(obj, Time.timeAsDouble + Math.Max(0f, delay)));
        }

        private static void ProcessDestroys()
        {
            while (true)
            {
                List<Object> due = new List<Object>();
                for (int i = pendingDestroy.Count - 1; i >= 0; i--)
                {
                    if (pendingDestroy[i].Value <= Time.timeValue + 1e-6)
                    {
                        due.Insert(0, pendingDestroy[i].Key);
                        pendingDestroy.RemoveAt(i);
                    }
                }
                if (due.Count == 0)
                {
                    return;
                }
                foreach (Object obj in due)
                {
                    DestroyNow(obj);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            GameObject go = obj as GameObject;
            if (go != null)
            {
                DestroyGameObject(go);
                return;
            }
            if (obj is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. Destroy the GameObject instead.");
                return;
            }
            Component c = obj as Component;
            if (c != null)
            {
                DestroyComponent(c, c.gameObject.activeInHierarchy);
                c.gameObject.components.Remove(c);
                return;
            }
            obj.destroyed = true;
        }

        private static void DestroyGameObject(GameObject go)
        {
            bool active = go.activeInHierarchy;
            foreach (Transform child in go.transform.children.ToArray())
            {
                DestroyGameObject(child.gameObject);
            }
            foreach (Component c in go.components.ToArray())
            {
                DestroyComponent(c, active);
            }
            Transform parent = go.transform.parentValue;
            if (parent != null)
            {
                parent.children.Remove(go.transform);
            }
            go.destroyed = true;
        }

        private static void DestroyComponent(Component c, bool active)
        {
            if (c.destroyed)
            {
                return;
            }
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && mb.awoken)
            {
                if (active && mb.enabled)
                {
                    Send(mb, "OnDisable");
                }
                Send(mb, "OnDestroy");
            }
            c.destroyed = true;
        }

        private static void Compact()
        {
            gameObjects.RemoveAll(go => go.destroyed);
            behaviours.RemoveAll(mb => mb.destroyed);
        }

        internal static GameObject FindGameObject(string name)
        {
            GameObject placeholder = null;
            bool existsInactive = false;
            foreach (GameObject go in gameObjects)
            {
                if (go.destroyed || go.name != name)
                {
                    continue;
                }
                if (go.activeInHierarchy)
                {
                    if (!go.isPlaceholderValue)
                    {
                        return go;
                    }
                    if (placeholder == null)
                    {
                        placeholder = go;
                    }
                }
                else if (!go.isPrefabValue)
                {
                    existsInactive = true;
                }
            }
            if (placeholder != null)
            {
                return placeholder;
            }
            if (existsInactive || knownNames.Contains(name))
            {
                return null;
            }
            return GameObject.CreatePlaceholder(name);
        }

        internal static Object FindObjectOfType(Type type)
        {
            foreach (Object o in FindObjectsOfType(type, true))
            {
                return o;
            }
            return null;
        }

        internal static List<Object> FindObjectsOfType(Type type, bool firstOnly = false)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in gameObjects)
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    found.Add(go);
                }
                foreach (Component c in go.components)
                {
                    if (!c.destroyed && type.IsInstanceOfType(c))
                    {
                        found.Add(c);
                    }
                }
                if (firstOnly && found.Count > 0)
                {
                    break;
                }
            }
            return found;
        }

        internal static void DestroyScene(int sceneIndex, bool allButKept)
        {
            foreach (GameObject go in gameObjects.ToArray())
            {
                if (go.destroyed || go.isPrefabValue || go.transform.parentValue != null)
                {
                    continue;
                }
                bool match = allButKept ? go.sceneIndex != DontDestroyScene : go.sceneIndex == sceneIndex;
                if (match)
                {
                    ScheduleDestroy(go, 0f);
                }
            }
        }

        internal static Object Clone(Object original, Transform parent, bool setPose, Vector3 position, Quaternion rotation)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject root = original as GameObject;
            if (root == null && original is Component)
            {
                root = ((Component)original).gameObject;
            }
            if (root == null)
            {
                Object asset = original.CloneObject();
                asset.name = original.name + "(Clone)";
                return asset;
            }

            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<Component> originals = new List<Component>();
            List<Component> copies = new List<Component>();
            GameObject copyRoot = CloneHierarchy(root, map, originals, copies);
            copyRoot.name = root.name + "(Clone)";
            Transform t = copyRoot.transform;
            t.parentValue = parent;
            if (parent != null)
            {
                parent.children.Add(t);
            }
            if (setPose)
            {
                t.position = position;
                t.rotation = rotation;
            }
            for (int i = 0; i < copies.Count; i++)
            {
                copies[i].OnCloned(originals[i]);
            }
            foreach (Component copy in copies)
            {
                RemapFields(copy, map);
            }
            foreach (Component copy in copies)
            {
                if (copy is MonoBehaviour)
                {
                    behaviours.Add((MonoBehaviour)copy);
                }
            }
            if (copyRoot.activeInHierarchy)
            {
                HierarchyActivationChanged(copyRoot, true);
            }
            return original is GameObject ? copyRoot : map[original];
        }

        private static GameObject CloneHierarchy(GameObject go, Dictionary<Object, Object> map, List<Component> originals, List<Component> copies)
        {
            GameObject g = (GameObject)go.CloneObject();
            g.components = new List<Component>();
            g.isPrefabValue = false;
            g.sceneIndex = buildingScene;
            map[go] = g;
            Register(g);
            NoteName(g.name);
            foreach (Component c in go.components)
            {
                if (c.destroyed)
                {
                    continue;
                }
                Component cc = (Component)c.CloneObject();
                cc.gameObjectValue = g;
                g.components.Add(cc);
                map[c] = cc;
                originals.Add(c);
                copies.Add(cc);
                MonoBehaviour mb = cc as MonoBehaviour;
                if (mb != null)
                {
                    mb.awoken = false;
                    mb.started = false;
                }
                Transform tc = cc as Transform;
                if (tc != null)
                {
                    tc.children = new List<Transform>();
                    tc.parentValue = null;
                }
            }
            foreach (Transform child in go.transform.children)
            {
                GameObject childCopy = CloneHierarchy(child.gameObject, map, originals, copies);
                childCopy.transform.parentValue = g.transform;
                g.transform.children.Add(childCopy.transform);
            }
            return g;
        }

        private static void RemapFields(Component copy, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo field in GetCloneFields(copy.GetType()))
            {
                object value = field.GetValue(copy);
                if (value == null)
                {
                    continue;
                }
                Object o = value as Object;
                if (o != null)
                {
                    Object replacement;
                    if (map.TryGetValue(o, out replacement))
                    {
                        field.SetValue(copy, replacement);
                    }
                    continue;
                }
                Array array = value as Array;
                if (array != null)
                {
                    Array arrayCopy = (Array)array.Clone();
                    RemapList(arrayCopy, map);
                    field.SetValue(copy, arrayCopy);
                    continue;
                }
                Type type = value.GetType();
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                {
                    IList listCopy = (IList)Activator.CreateInstance(type, value);
                    RemapList(listCopy, map);
                    field.SetValue(copy, listCopy);
                }
            }
        }

        private static void RemapList(IList list, Dictionary<Object, Object> map)
        {
            for (int i = 0; i < list.Count; i++)
            {
                Object o = list[i] as Object;
                Object replacement;
                if (o != null && map.TryGetValue(o, out replacement))
                {
                    list[i] = replacement;
                }
            }
        }

        private static FieldInfo[] GetCloneFields(Type type)
        {
            FieldInfo[] fields;
            if (cloneFields.TryGetValue(type, out fields))
            {
                return fields;
            }
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && !coreTypes.Contains(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    list.Add(f);
                }
            }
            fields = list.ToArray();
            cloneFields[type] = fields;
            return fields;
        }
    }
}
