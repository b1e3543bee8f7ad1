// Stand-in for Unity's static services (Time, Input, Screen, Cursor, Application, Debug) and script
// attributes, written for this project. The host sets the input, the screen size and the data path.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        internal static double now;
        public static float deltaTime { get; internal set; }
        public static float time => (float)now;
    }

    public enum KeyCode { Escape = 27 }

    public static class Input
    {
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly HashSet<string> buttonsDown = new HashSet<string>();
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static readonly bool[] mouseDown = new bool[3], mouseUp = new bool[3];

        /// <summary>
        /// An axis name that was never set gives 0 in this stub, unlike Unity, which throws for an
        /// axis not set up in the Input Manager.
        /// </summary>
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0;
        public static bool GetButtonDown(string buttonName) => buttonsDown.Contains(buttonName);
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
        public static bool GetMouseButtonDown(int button) => mouseDown[button];
        public static bool GetMouseButtonUp(int button) => mouseUp[button];

        // The host's side: an axis holds its value; a press or release lasts one frame.
        public static void SetAxis(string axisName, float value) => axes[axisName] = value;
        public static void PressButton(string buttonName) => buttonsDown.Add(buttonName);
        public static void PressKey(KeyCode key) => keysDown.Add(key);
        public static void PressMouse(int button) => mouseDown[button] = true;
        public static void ReleaseMouse(int button) => mouseUp[button] = true;

        internal static void EndFrame()
        {
            buttonsDown.Clear();
            keysDown.Clear();
            Array.Clear(mouseDown);
            Array.Clear(mouseUp);
        }

        internal static void Reset()
        {
            EndFrame();
            axes.Clear();
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Writable here, unlike Unity, where Screen.width and height are read-only.
        /// </summary>
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
    }

    public static class Application
    {
        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "game-data");
        public static event Action quitting;
        public static void Quit() => quitting?.Invoke();
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine("[log] " + message);
        /// <summary>
        /// Draws nothing here, while Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute { }
}
