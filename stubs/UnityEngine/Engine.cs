// Stand-in for the Unity engine: the player loop that loads scenes and plays frames, with time, keys,
// the log and the application.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// What the engine's player does: holds the scenes of the build, loads one, and plays frames.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<(string name, Action build)> scenes = new List<(string name, Action build)>();
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        internal static int activeScene = -1;
        private static readonly List<(MonoBehaviour owner, string method, double time)> invokes = new List<(MonoBehaviour owner, string method, double time)>();
        private static readonly List<Coroutine> routines = new List<Coroutine>();
        private static bool loading;
        private static bool inFrame;
        private static int pendingScene = -1;
        private static double time;
        private static int frameCount;

        public static IReadOnlyList<GameObject> Objects
        {
            get { return objects; }
        }

        public static bool HasQuit { get; internal set; }

        /// <summary>
        /// Adds a scene to the build list; build creates its objects as the scene file would hold them.
        /// </summary>
        public static void RegisterScene(string name, Action build)
        {
            scenes.Add((name, build));
        }

        /// <summary>
        /// The key is down during the next frame.
        /// </summary>
        public static void PressKey(KeyCode key)
        {
            keysDown.Add(key);
        }

        /// <summary>
        /// Plays one frame: Start, then input (a click, a pointer event), Update, due invokes and coroutines,
        /// and at the end a scene load that the frame asked for.
        /// </summary>
        public static void Frame(float deltaTime, Action input = null)
        {
            inFrame = true;
            Time.deltaTime = deltaTime;
            time += deltaTime;
            frameCount++;
            foreach (MonoBehaviour behaviour in behaviours.ToArray())
            {
                if (!behaviour.started && behaviour.isActiveAndEnabled)
                {
                    behaviour.started = true;
                    Call(behaviour, "Start");
                }
            }
            input?.Invoke();
            foreach (MonoBehaviour behaviour in behaviours.ToArray())
            {
                if (behaviour.started && behaviour.isActiveAndEnabled)
                {
                    Call(behaviour, "Update");
                }
            }
            foreach (var invoke in invokes.ToArray())
            {
                if (time >= invoke.time)
                {
                    invokes.Remove(invoke);
                    Call(invoke.owner, invoke.method);
                }
            }
            foreach (Coroutine routine in routines.ToArray())
            {
                if (frameCount >= routine.resumeFrame && time >= routine.resumeTime)
                {
                    Step(routine);
                }
            }
            keysDown.Clear();
            inFrame = false;
            if (pendingScene >= 0)
            {
                Load(pendingScene);
            }
        }

        internal static void RequestLoad(int index)
        {
            if (inFrame)
            {
                pendingScene = index;
            }
            else
            {
                Load(index);
            }
        }

        private static void Load(int index)
        {
            pendingScene = -1;
            objects.Clear();
            behaviours.Clear();
            invokes.Clear();
            routines.Clear();
            activeScene = index;
            loading = true;
            scenes[index].build();
            loading = false;
            AwakeActive();
        }

        /// <summary>
        /// Awake, once, for each behaviour whose object is active; a scene being built waits until it is whole.
        /// </summary>
        internal static void AwakeActive()
        {
            if (loading)
            {
                return;
            }
            foreach (MonoBehaviour behaviour in behaviours.ToArray())
            {
                if (!behaviour.awoken && behaviour.gameObject.activeInHierarchy)
                {
                    behaviour.awoken = true;
                    Call(behaviour, "Awake");
                }
            }
        }

        internal static void Invoke(MonoBehaviour owner, string method, float delay)
        {
            invokes.Add((owner, method, time + delay));
        }

        internal static Coroutine StartCoroutine(IEnumerator steps)
        {
            Coroutine routine = new Coroutine { steps = steps };
            routines.Add(routine);
            Step(routine);
            return routine;
        }

        internal static void StopCoroutine(Coroutine routine)
        {
            routines.Remove(routine);
        }

        private static void Step(Coroutine routine)
        {
            try
            {
                if (routine.steps.MoveNext())
                {
                    routine.resumeFrame = frameCount + 1;
                    routine.resumeTime = routine.steps.Current is WaitForSeconds wait ? time + wait.seconds : 0;
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
            routines.Remove(routine);
        }

        /// <summary>
        /// Calls a script's message method by name, as the engine does; an exception is logged and play goes on.
        /// </summary>
        private static void Call(MonoBehaviour behaviour, string method)
        {
            MethodInfo info = behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            try
            {
                info?.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }
    }

    /// <summary>
    /// A running coroutine: its steps and when it resumes.
    /// </summary>
    public sealed class Coroutine
    {
        internal IEnumerator steps;
        internal int resumeFrame;
        internal double resumeTime;
    }

    public enum KeyCode
    {
        Space,
        S,
        F11,
        Escape
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key)
        {
            return Engine.keysDown.Contains(key);
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            WriteLine("", message);
        }

        public static void LogWarning(object message)
        {
            WriteLine("Warning: ", message);
        }

        public static void LogError(object message)
        {
            WriteLine("Error: ", message);
        }

        /// <summary>
        /// One line a message: line breaks within it are folded into spaces.
        /// </summary>
        private static void WriteLine(string mark, object message)
        {
            Console.WriteLine(mark + string.Join(" ", $"{message}".Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)));
        }
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>
        /// Where saved data goes; settable here so that a test can point it at a folder of its own.
        /// </summary>
        public static string persistentDataPath { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "StockGame");

        public static void Quit()
        {
            Engine.HasQuit = true;
        }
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
        public static int sceneCountInBuildSettings
        {
            get { return Engine.scenes.Count; }
        }

        public static Scene GetActiveScene()
        {
            return new Scene { name = Engine.activeScene >= 0 ? Engine.scenes[Engine.activeScene].name : "" };
        }

        /// <summary>
        /// Loads at the end of the frame that asks; an unknown name only logs an error.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            int index = Engine.scenes.FindIndex(s => s.name == sceneName);
            if (index < 0)
            {
                Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            Engine.RequestLoad(index);
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= Engine.scenes.Count)
            {
                Debug.LogError($"Scene with build index {sceneBuildIndex} couldn't be loaded");
                return;
            }
            Engine.RequestLoad(sceneBuildIndex);
        }
    }

    public static class SceneUtility
    {
        public static string GetScenePathByBuildIndex(int buildIndex)
        {
            return $"Assets/Scenes/{Engine.scenes[buildIndex].name}.unity";
        }
    }
}
