// Stand-in for the Unity engine (UnityEngine): the camera, renderers, screen, touch input, time,
// PlayerPrefs and Application, with only the members that src/ and example/ call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine {
    /// <summary>
    /// Orthographic: orthographicSize is half the screen's height in world units.
    /// </summary>
    public class Camera : Component {
        public float orthographicSize = 5;

        /// <summary>
        /// The camera tagged MainCamera.
        /// </summary>
        public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera").Select(o => o.GetComponent<Camera>()).FirstOrDefault();

        float pixelsPerUnit => Screen.height / (2 * orthographicSize);

        public Vector3 WorldToScreenPoint(Vector3 point) {
            return new Vector3((point.x - transform.position.x) * pixelsPerUnit + Screen.width / 2f, (point.y - transform.position.y) * pixelsPerUnit + Screen.height / 2f, 0);
        }

        public Vector3 ScreenToWorldPoint(Vector3 point) {
            return new Vector3((point.x - Screen.width / 2f) / pixelsPerUnit + transform.position.x, (point.y - Screen.height / 2f) / pixelsPerUnit + transform.position.y, 0);
        }
    }

    public static class Screen {
        public const int width = 1080, height = 1920;
    }

    public class Material {
        public Color color;
    }

    public class Renderer : Component {
        public bool enabled = true;
        Material own;

        /// <summary>
        /// Each renderer has its own material.
        /// </summary>
        public Material material => own ??= new Material();
    }

    public class SpriteRenderer : Renderer { }

    public class LineRenderer : Renderer {
        public float startWidth;
    }

    /// <summary>
    /// The host sets the touch for each frame; a press and a release each count for one frame.
    /// </summary>
    public static class Input {
        public static bool touching;
        public static Vector3 mousePosition;
        static bool wasTouching;

        public static bool GetMouseButtonDown(int button) {
            return touching && !wasTouching;
        }

        public static bool GetMouseButtonUp(int button) {
            return !touching && wasTouching;
        }

        internal static void EndFrame() {
            wasTouching = touching;
        }
    }

    /// <summary>
    /// Every frame lasts the same.
    /// </summary>
    public static class Time {
        public const float deltaTime = 0.02f;
        public static float time { get; internal set; }
    }

    /// <summary>
    /// Values are kept in a file, one "key=value" a line, so they survive a restart of the program.
    /// </summary>
    public static class PlayerPrefs {
        static string path = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");
        static Dictionary<string, string> values;

        public static string file {
            get { return path; }
            set { path = value; values = null; }
        }

        static Dictionary<string, string> stored => values ??= File.Exists(path)
            ? File.ReadAllLines(path).Select(line => line.Split('=', 2)).ToDictionary(pair => pair[0], pair => pair[1])
            : new Dictionary<string, string>();

        public static int GetInt(string key, int defaultValue) {
            return stored.TryGetValue(key, out string value) ? int.Parse(value) : defaultValue;
        }

        public static void SetInt(string key, int value) {
            SetString(key, value.ToString());
        }

        public static string GetString(string key, string defaultValue) {
            return stored.GetValueOrDefault(key, defaultValue);
        }

        public static void SetString(string key, string value) {
            stored[key] = value;
            File.WriteAllLines(path, stored.Select(pair => pair.Key + "=" + pair.Value));
        }
    }

    public static class Application {
        internal static bool quit;

        /// <summary>
        /// The build's identifier, set once by the host as a player setting would.
        /// </summary>
        public static string identifier { get; set; }

        /// <summary>
        /// Ends the player loop.
        /// </summary>
        public static void Quit() {
            quit = true;
        }
    }
}
