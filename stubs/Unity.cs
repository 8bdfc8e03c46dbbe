// Stand-in for the Unity engine (UnityEngine): only the members that the plugin and its host call.
// Loop.RunFrame, the stand-in's own, plays one frame as Unity's player loop does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Component
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        /// <summary>Looks on the same GameObject only.</summary>
        public bool TryGetComponent<T>(out T component)
        {
            component = gameObject.m_components.OfType<T>().FirstOrDefault();
            return component != null;
        }

        /// <summary>Fills the list from this object and all its descendants; the stand-in has no inactive objects.</summary>
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
        {
            result.Clear();
            Collect(transform, result);
        }

        private static void Collect<T>(Transform node, List<T> result)
        {
            result.AddRange(node.gameObject.m_components.OfType<T>());
            foreach (Transform child in node.m_children)
                Collect(child, result);
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
    }

    public class Light : Behaviour
    {
    }

    public class Sprite
    {
    }

    public class Transform : Component
    {
        internal readonly List<Transform> m_children = new List<Transform>();
        private Transform m_parent;

        public Transform parent
        {
            get => m_parent;
            set
            {
                m_parent?.m_children.Remove(this);
                m_parent = value;
                m_parent?.m_children.Add(this);
            }
        }
    }

    public class GameObject
    {
        internal readonly List<Component> m_components = new List<Component>();

        public GameObject()
        {
            transform = AddComponent<Transform>();
        }

        public Transform transform { get; }

        /// <summary>Creates the component and calls its Awake, as Unity does.</summary>
        public T AddComponent<T>() where T : Component
        {
            T component = Activator.CreateInstance<T>();
            component.gameObject = this;
            m_components.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                Loop.s_live.Add(behaviour);
                Loop.Call(behaviour, "Awake");
            }
            return component;
        }
    }

    public enum KeyCode
    {
        None, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
    }

    public static class Time
    {
        /// <summary>Scaled game time of the current frame, in seconds.</summary>
        public static float deltaTime { get; internal set; }
    }

    public static class Input
    {
        /// <summary>True in the frame that the key went down.</summary>
        public static bool GetKeyDown(KeyCode key) => Loop.s_keysDown.Contains(key);
    }

    /// <summary>Kept in memory.</summary>
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, string> s_values = new Dictionary<string, string>();

        public static string GetString(string key, string defaultValue) =>
            s_values.TryGetValue(key, out string value) ? value : defaultValue;

        public static void SetString(string key, string value) => s_values[key] = value;
    }

    /// <summary>The stand-in's own frame loop, in place of the engine's.</summary>
    public static class Loop
    {
        internal static readonly List<MonoBehaviour> s_live = new List<MonoBehaviour>();
        internal static readonly HashSet<KeyCode> s_keysDown = new HashSet<KeyCode>();

        /// <summary>Sets the frame's time and keys, then calls Update on every live behaviour, then LateUpdate.</summary>
        public static void RunFrame(float deltaTime, params KeyCode[] keysDown)
        {
            Time.deltaTime = deltaTime;
            s_keysDown.UnionWith(keysDown);
            foreach (string message in new[] { "Update", "LateUpdate" })
                foreach (MonoBehaviour behaviour in s_live.ToArray())
                    if (behaviour.enabled)
                        Call(behaviour, message);
            s_keysDown.Clear();
        }

        internal static void Call(MonoBehaviour behaviour, string message) =>
            behaviour.GetType()
                .GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
    }
}
