// A plain stand-in for Unity's frame loop, time, input, PlayerPrefs and the attributes the scripts
// in src/ use. Engine is the host's part: it clears the scene and runs frames of 0.02 s.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<(IEnumerator routine, float due)> routines = new List<(IEnumerator, float)>();
        static readonly HashSet<(MonoBehaviour, string)> done = new HashSet<(MonoBehaviour, string)>();

        public static void Clear()
        {
            objects.Clear();
            routines.Clear();
            done.Clear();
            Input.axes.Clear();
            Time.time = 0;
        }

        /// <summary>
        /// Awake on every new script, then Start, then FixedUpdate and Update, then the coroutines
        /// that are due; scripts on inactive objects and disabled scripts are skipped.
        /// </summary>
        public static void Frame()
        {
            Each("Awake", true);
            Each("Start", true);
            Time.time += Time.deltaTime;
            Each("FixedUpdate", false);
            Each("Update", false);
            foreach (var r in routines.Where(r => r.due <= Time.time).ToList())
            {
                routines.Remove(r);
                Resume(r.routine);
            }
        }

        static void Each(string method, bool once)
        {
            foreach (var script in objects.ToList().SelectMany(o => o.components.OfType<MonoBehaviour>().ToList()))
            {
                if (script.gameObject.activeInHierarchy && (script.enabled || method == "Awake") && (!once || done.Add((script, method))))
                {
                    Call(script, method);
                }
            }
        }

        internal static void Call(MonoBehaviour script, string method, params object[] args)
        {
            script.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DoNotWrapExceptions)
                ?.Invoke(script, args);
        }

        internal static void Resume(IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                routines.Add((routine, Time.time + (routine.Current is WaitForSeconds wait ? wait.seconds : 0)));
            }
        }
    }

    public static class Time
    {
        public const float deltaTime = 0.02f, fixedDeltaTime = 0.02f;
        public static float time { get; internal set; }
    }

    public static class Input
    {
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float value) ? value : 0;

        /// <summary>The host's part: what the joystick or keys hold.</summary>
        public static void SetAxis(string axisName, float value) => axes[axisName] = value;
    }

    /// <summary>Keeps its values in a file, one "key=value" a line.</summary>
    public static class PlayerPrefs
    {
        public static string path = "PlayerPrefs.txt";

        static Dictionary<string, int> Read() => File.Exists(path)
            ? File.ReadAllLines(path).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
            : new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue) => Read().TryGetValue(key, out int value) ? value : defaultValue;

        public static void SetInt(string key, int value)
        {
            var values = Read();
            values[key] = value;
            File.WriteAllLines(path, values.Select(p => p.Key + "=" + p.Value));
        }
    }

    public class WaitForSeconds
    {
        public readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public sealed class SerializeField : Attribute
    {
    }

    public sealed class ContextMenu : Attribute
    {
        public ContextMenu(string itemName) { }
    }
}
