// Stand-in for Unity's UnityEngine.GameObject (components, activation, look-up by name, blank placeholders).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool isPrefabValue;
        internal bool isPlaceholderValue;
        internal int sceneIndex;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false, false)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, false, false, components)
        {
        }

        private GameObject(string name, bool placeholder, bool prefab, params Type[] componentTypes)
        {
            isPlaceholderValue = placeholder;
            isPrefabValue = prefab;
            sceneIndex = PlayerLoop.buildingScene;
            bool rect = Array.IndexOf(componentTypes, typeof(RectTransform)) >= 0;
            Transform t = rect ? new RectTransform() : new Transform();
            t.gameObjectValue = this;
            components.Add(t);
            this.name = name;
            PlayerLoop.Register(this);
            foreach (Type type in componentTypes)
            {
                if (!typeof(Transform).IsAssignableFrom(type))
                {
                    AddComponent(type);
                }
            }
        }

        public static GameObject CreatePrefab(string name)
        {
            return new GameObject(name, false, true);
        }

        internal static GameObject CreatePlaceholder(string name)
        {
            return new GameObject(name, true, false);
        }

        public override string name
        {
            get { return base.name; }
            set
            {
                base.name = value;
                if (!isPlaceholderValue)
                {
                    PlayerLoop.NoteName(value);
                }
            }
        }

        public bool isPlaceholder
        {
            get { return isPlaceholderValue; }
        }

        public Transform transform
        {
            get { return (Transform)components[0]; }
        }

        public bool activeSelf
        {
            get { return activeSelfValue; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || isPrefabValue || !activeSelfValue)
                {
                    return false;
                }
                Transform parent = transform.parent;
                return parent == null || parent.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (value == activeSelfValue)
            {
                return;
            }
            bool was = activeInHierarchy;
            activeSelfValue = value;
            bool now = activeInHierarchy;
            if (was != now)
            {
                PlayerLoop.HierarchyActivationChanged(this, now);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(transform is RectTransform))
                {
                    return transform.ReplaceWithRectTransform();
                }
                return null;
            }
            Component c = (Component)Activator.CreateInstance(componentType);
            c.gameObjectValue = this;
            components.Add(c);
            PlayerLoop.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T found && !c.destroyed)
                {
                    return found;
                }
            }
            if (isPlaceholderValue && !destroyed && typeof(Component).IsAssignableFrom(typeof(T)) && !typeof(T).IsAbstract)
            {
                return (T)(object)AddComponent(typeof(T));
            }
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in components)
            {
                if (c is T found && !c.destroyed)
                {
                    list.Add(found);
                }
            }
            return list.ToArray();
        }

        public static GameObject Find(string name)
        {
            return PlayerLoop.FindGameObject(name);
        }
    }
}
