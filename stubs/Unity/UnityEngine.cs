// Stand-in for the Unity engine (UnityEngine): only the members that src/ and the example call.
// It keeps a real object tree with active flags and components, clones and destroys it, and
// stores colours, animator bools and JSON; it renders nothing and runs no player loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, true);

        /// <summary>
        /// Clones the whole object tree with copies of its components and puts it under parent;
        /// for a component the clone's matching component is returned.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            if (original is GameObject gameObject)
                return (T)(Object)gameObject.Clone(parent);
            Component component = (Component)(Object)original;
            GameObject copy = component.gameObject.Clone(parent);
            return (T)(Object)copy.components[component.gameObject.components.IndexOf(component)];
        }

        /// <summary>
        /// Takes a GameObject out of its parent, at once rather than at the end of the frame.
        /// </summary>
        public static void Destroy(Object obj) => ((GameObject)obj).transform.SetParent(null);
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool active = true;

        GameObject() { }

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<RectTransform>();
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf => active;

        public void SetActive(bool value) => active = value;

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => ActiveComponentsInChildren<T>().ToArray();

        /// <summary>
        /// This object's components, then its children's, depth first, skipping inactive objects.
        /// </summary>
        internal IEnumerable<T> ActiveComponentsInChildren<T>()
        {
            if (!active)
                return Enumerable.Empty<T>();
            return components.OfType<T>().Concat(transform.children.SelectMany(child => child.gameObject.ActiveComponentsInChildren<T>()));
        }

        internal GameObject Clone(Transform parent)
        {
            GameObject copy = new GameObject { name = name, active = active };
            foreach (Component component in components)
                copy.components.Add(component.CopyTo(copy));
            foreach (Transform child in transform.children)
                child.gameObject.Clone(copy.transform);
            copy.transform.SetParent(parent);
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.ActiveComponentsInChildren<T>().FirstOrDefault();

        internal virtual Component CopyTo(GameObject owner)
        {
            Component copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            return copy;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour { }

    /// <summary>
    /// Parent and children; enumerating it gives the children in order, as in Unity.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        internal List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }

        public void SetParent(Transform newParent)
        {
            parent?.children.Remove(this);
            parent = newParent;
            parent?.children.Add(this);
        }

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        internal override Component CopyTo(GameObject owner)
        {
            Transform copy = (Transform)base.CopyTo(owner);
            copy.children = new List<Transform>();
            copy.parent = null;
            return copy;
        }
    }

    public class RectTransform : Transform { }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color black => new Color(0, 0, 0, 1);
        public static Color white => new Color(1, 1, 1, 1);

        public override string ToString() => FormattableString.Invariant($"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})");
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool value) && value;
    }

    public static class Application
    {
        /// <summary>
        /// The program's folder, with no trailing separator.
        /// </summary>
        public static string dataPath => AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);

        /// <summary>
        /// A per-user folder in the user's configuration folder.
        /// </summary>
        public static string persistentDataPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "unity3d", "SchoolApp");
    }

    /// <summary>
    /// Public fields to JSON and back, enums as numbers.
    /// </summary>
    public static class JsonUtility
    {
        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj);
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json);
    }
}
