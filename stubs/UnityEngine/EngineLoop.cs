// Stand-in for the Unity engine: the frame loop that a host drives, and time, input, random
// numbers, logging and the inspector attributes.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// The engine's own part, for a host to call: it keeps the scene and runs its frames.
    /// </summary>
    public static class EngineLoop
    {
        private static readonly List<GameObject> s_scene = new List<GameObject>();
        private static readonly List<Object> s_destroyQueue = new List<Object>();
        private static readonly Dictionary<(Type, string), MethodInfo> s_messages = new Dictionary<(Type, string), MethodInfo>();

        internal static void Register(GameObject gameObject)
        {
            s_scene.Add(gameObject);
        }

        internal static List<GameObject> SceneObjects()
        {
            return new List<GameObject>(s_scene);
        }

        internal static void ScheduleDestroy(Object obj)
        {
            s_destroyQueue.Add(obj);
        }

        /// <summary>
        /// Takes an object and its children out of the scene, as a prefab asset stands outside it:
        /// it gets no messages and is not found, and Instantiate copies it into the scene.
        /// </summary>
        public static void MakePrefab(GameObject prefab)
        {
            s_scene.Remove(prefab);
            foreach (Transform child in prefab.transform.Children)
            {
                MakePrefab(child.gameObject);
            }
        }

        /// <summary>
        /// Runs one frame: Awake on every script not yet woken, then Start on each before its first
        /// Update, then Update, on active objects only; then the destroyed objects go and the
        /// frame's touches are cleared.
        /// </summary>
        public static void RunFrame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;

            List<MonoBehaviour> scripts = ActiveScripts();
            foreach (MonoBehaviour script in scripts)
            {
                if (!script.m_engineAwoken)
                {
                    script.m_engineAwoken = true;
                    Send(script, "Awake");
                }
            }
            scripts = ActiveScripts();
            foreach (MonoBehaviour script in scripts)
            {
                if (script.m_engineAwoken && !script.m_engineStarted)
                {
                    script.m_engineStarted = true;
                    Send(script, "Start");
                }
            }
            foreach (MonoBehaviour script in scripts)
            {
                if (script.m_engineStarted && script.gameObject.activeInHierarchy)
                {
                    Send(script, "Update");
                }
            }

            List<Object> destroyed = new List<Object>(s_destroyQueue);
            s_destroyQueue.Clear();
            foreach (Object obj in destroyed)
            {
                DestroyNow(obj);
            }
            Input.touches = new Touch[0];
        }

        /// <summary>
        /// Destroys the whole scene at once and sets the clock back to zero, for a new level.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject gameObject in SceneObjects())
            {
                DestroyNow(gameObject);
            }
            s_destroyQueue.Clear();
            Time.time = 0f;
            Time.deltaTime = 0f;
            Input.touches = new Touch[0];
        }

        private static List<MonoBehaviour> ActiveScripts()
        {
            List<MonoBehaviour> scripts = new List<MonoBehaviour>();
            foreach (GameObject gameObject in s_scene)
            {
                if (gameObject.activeInHierarchy)
                {
                    foreach (Component component in gameObject.Components)
                    {
                        if (component is MonoBehaviour script)
                        {
                            scripts.Add(script);
                        }
                    }
                }
            }
            return scripts;
        }

        /// <summary>
        /// Calls the most-derived declaration of the message, whatever its visibility. An exception
        /// is logged and the frame goes on.
        /// </summary>
        private static void Send(MonoBehaviour script, string message)
        {
            Type type = script.GetType();
            if (!s_messages.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; t != null && method == null; t = t.BaseType)
                {
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                s_messages[(type, message)] = method;
            }
            if (method == null)
            {
                return;
            }
            try
            {
                method.Invoke(script, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }

        private static void DestroyNow(Object obj)
        {
            if (obj is GameObject gameObject)
            {
                foreach (Transform child in new List<Transform>(gameObject.transform.Children))
                {
                    DestroyNow(child.gameObject);
                }
                foreach (Component component in gameObject.Components)
                {
                    component.m_destroyed = true;
                }
                gameObject.transform.m_destroyed = true;
                s_scene.Remove(gameObject);
            }
            else if (obj is Component component)
            {
                component.gameObject.Components.Remove(component);
            }
            obj.m_destroyed = true;
        }
    }

    /// <summary>
    /// Game time, advanced by the frame loop.
    /// </summary>
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    /// <summary>
    /// One finger on the screen, in screen pixels.
    /// </summary>
    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>
    /// The touches of the current frame: the host sets them, the frame's end clears them.
    /// </summary>
    public static class Input
    {
        public static Touch[] touches { get; set; } = new Touch[0];
    }

    /// <summary>
    /// Random numbers; InitState makes a run repeatable.
    /// </summary>
    public static class Random
    {
        private static System.Random s_random = new System.Random();

        public static void InitState(int seed)
        {
            s_random = new System.Random(seed);
        }

        /// <summary>
        /// A whole number from min, inclusive, to max, exclusive.
        /// </summary>
        public static int Range(int min, int max)
        {
            return s_random.Next(min, max);
        }
    }

    /// <summary>
    /// Logging to the console.
    /// </summary>
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("[error] " + message);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }
}
