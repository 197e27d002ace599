// Stand-in for the Unity engine, which these machines don't have and which is not rebuilt here:
// only the members that src/MainController.cs and the example call, each doing its plain work.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
    }

    public class MonoBehaviour : Component
    {
        public static void print(object message) => Debug.Log(message);
    }

    public class GameObject : Object
    {
        readonly List<Component> components = new List<Component>();
        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.Find(c => c is T) is T found ? found : default;

        // This object's components, then its descendants' depth first in child order.
        public T[] GetComponentsInChildren<T>()
        {
            // Inactive children are searched too, unlike Unity, whose default skips inactive
            // objects.
            var found = new List<T>();
            Collect(found);
            return found.ToArray();
        }

        void Collect<T>(List<T> found)
        {
            foreach (var component in components)
                if (component is T match) found.Add(match);
            foreach (var child in transform.children) child.gameObject.Collect(found);
        }

        // Calls the named method, private ones too, on each MonoBehaviour of this object.
        public void SendMessage(string methodName, object value = null)
        {
            // A method name that no MonoBehaviour has is passed over silently here, where Unity by
            // default logs an error for a message with no receiver.
            foreach (var component in components)
            {
                if (component is not MonoBehaviour) continue;
                var method = component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                method?.Invoke(component, method.GetParameters().Length == 0 ? null : new[] { value });
            }
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }
        public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);

        public void SetParent(Transform newParent)
        {
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
        }

        // Follows child names along a path such as "View/Panel"; null where one is missing.
        public Transform Find(string path)
        {
            var found = this;
            foreach (var childName in path.Split('/'))
                if ((found = found.children.Find(child => child.name == childName)) == null) return null;
            return found;
        }
    }

    public record struct Vector3(float x, float y, float z);

    public record struct Color(float r, float g, float b, float a)
    {
        public static Color white => new Color(1, 1, 1, 1);
        public static Color grey => new Color(0.5f, 0.5f, 0.5f, 1);
    }

    public class Sprite : Object { }

    public static class Resources
    {
        // Loads the file Resources/<path>.png beside the program, named as the file; null if none.
        public static T Load<T>(string path) where T : Object, new()
        {
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".png");
            return File.Exists(file) ? new T { name = Path.GetFileName(path) } : null;
        }
    }

    /// <summary>
    /// deltaTime is fixed at 0.02 here; Unity gives that only inside FixedUpdate with the default
    /// fixed step, and the frame time elsewhere.
    /// </summary>
    public static class Time
    {
        // The engine's fixed step, between two FixedUpdate calls.
        public static float deltaTime => 0.02f;
    }

    public static class Application
    {
        public static event Action quitting;
        /// <summary>
        /// Here Quit only raises quitting and the process goes on; in Unity it also closes the
        /// player.
        /// </summary>
        public static void Quit() => quitting?.Invoke();
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine("error: " + message);
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        // The upper bound is exclusive.
        public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        UnityAction listeners;
        public void AddListener(UnityAction call) => listeners += call;
        public void RemoveAllListeners() => listeners = null;
        public void Invoke() => listeners?.Invoke();
    }

    public class UnityEvent<T0>
    {
        UnityAction<T0> listeners;
        public void AddListener(UnityAction<T0> call) => listeners += call;
        public void RemoveAllListeners() => listeners = null;
        public void Invoke(T0 arg0) => listeners?.Invoke(arg0);
    }
}
