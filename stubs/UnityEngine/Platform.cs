// Stand-in for Unity's platform services: Debug (prints), PlayerPrefs (kept in a file), Application,
// Screen (set by the host) and Input (one touch, delivered by the host, read as the mouse as well).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogException(Exception exception)
        {
            Console.Error.WriteLine(exception);
        }
    }

    public static class PlayerPrefs
    {
        static string file = "flashyfireworks.prefs";
        static Dictionary<string, int> values;

        internal static void UseFile(string path)
        {
            file = path;
            values = null;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out int value) ? value : defaultValue;
        }

        /// <summary>
        /// Each call rewrites the whole file at once, while Unity writes preferences to disk only
        /// on PlayerPrefs.Save or when the application quits.
        /// </summary>
        public static void SetInt(string key, int value)
        {
            Values[key] = value;
            File.WriteAllLines(file, values.Select(p => p.Key + "=" + p.Value));
        }

        static Dictionary<string, int> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, int>();
                    if (File.Exists(file))
                    {
                        foreach (string line in File.ReadAllLines(file))
                        {
                            int at = line.LastIndexOf('=');
                            values[line.Substring(0, at)] = int.Parse(line.Substring(at + 1));
                        }
                    }
                }
                return values;
            }
        }
    }

    public static class Application
    {
        public static bool isEditor
        {
            get { return false; }
        }
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 1080;
        public static int height { get; internal set; } = 1920;
    }

    public static class Input
    {
        static bool touching, began;

        public static Vector3 mousePosition { get; private set; }

        public static int touchCount
        {
            get { return touching ? 1 : 0; }
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && began;
        }

        public static bool GetMouseButton(int button)
        {
            return button == 0 && touching;
        }

        internal static void Touch(Vector2 screenPoint)
        {
            began = !touching;
            touching = true;
            mousePosition = screenPoint;
        }

        internal static void Release()
        {
            touching = false;
        }

        internal static void EndFrame()
        {
            began = false;
        }
    }
}
