// Stand-in for the Unity player and the pupil's mouse (Player), with the engine's static services Time, Input, Random, Debug and Application.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Does the host's part: frames with simulated time, and the mouse over scene objects.
    /// </summary>
    public static class Player
    {
        static GameObject pressed;

        /// <summary>Empty scene, time 0, random seed fixed, engine statics cleared.</summary>
        public static void Reset()
        {
            Engine.Reset();
            DG.Tweening.DOTween.Clear();
            Time.Reset();
            Input.Reset();
            Random.Seed(1234);
            SceneManagement.SceneManager.Reset();
            Physics2D.Reset();
            pressed = null;
        }

        public static void Frame() => Engine.Frame();

        /// <summary>A prefab asset: outside the scene, it gets no messages until Instantiate copies it into the scene.</summary>
        public static GameObject Prefab(string name) => new GameObject(name) { isAsset = true };

        public static void Run(float seconds)
        {
            double end = Time.time + seconds - 1e-4;
            do Engine.Frame(); while (Time.time < end);
        }

        /// <summary>Mouse over target, button goes down: OnMouseDown.</summary>
        public static void Press(GameObject target)
        {
            Input.mouseDownFrame = Time.frameCount + 1;
            pressed = target;
            SendMouse(target, "OnMouseDown");
        }

        /// <summary>Button comes up: OnMouseUp to the pressed object, and OnMouseUpAsButton when pressed on the same target.</summary>
        public static void Release(GameObject target)
        {
            GameObject wasPressed = pressed;
            pressed = null;
            if (wasPressed == null) return;
            SendMouse(wasPressed, "OnMouseUp");
            if (wasPressed == target) SendMouse(target, "OnMouseUpAsButton");
        }

        public static void Click(GameObject target)
        {
            Press(target);
            Frame();
            Release(target);
            Frame();
        }

        public static void Enter(GameObject target) => SendMouse(target, "OnMouseEnter");

        /// <summary>The mouse moves over this world point: Input.mousePosition, which Camera.ScreenToWorldPoint maps back.</summary>
        public static void MouseTo(Vector3 world)
        {
            Camera camera = Camera.main;
            Vector3 cam = camera == null ? Vector3.zero : camera.transform.position;
            Input.mousePosition = new Vector3(world.x - cam.x, world.y - cam.y, world.z);
        }
        public static void Exit(GameObject target) => SendMouse(target, "OnMouseExit");

        static void SendMouse(GameObject target, string message)
        {
            if (target == null || !target.activeInHierarchy) return;
            foreach (Component c in target.components.ToArray())
                if (c is MonoBehaviour b && b.enabled && !b.destroyed) Engine.Send(b, message);
        }
    }

    public static class Time
    {
        static double now;

        public static float deltaTime => 0.02f;
        public static float time => (float)now;
        public static int frameCount { get; private set; }

        internal static void Advance()
        {
            frameCount++;
            now = frameCount * (double)deltaTime;
        }

        internal static void Reset()
        {
            frameCount = 0;
            now = 0;
        }
    }

    public static class Input
    {
        internal static int mouseDownFrame = -1;

        public static Vector3 mousePosition { get; internal set; }

        public static bool GetMouseButtonDown(int button) => button == 0 && Time.frameCount == mouseDownFrame;

        internal static void Reset()
        {
            mouseDownFrame = -1;
            mousePosition = Vector3.zero;
        }
    }

    public static class Random
    {
        static System.Random generator = new System.Random(1234);

        internal static void Seed(int seed) => generator = new System.Random(seed);

        // The maximum is included.
        public static float Range(float min, float max) => min + (float)(generator.NextDouble() * (max - min));

        // The maximum is excluded.
        public static int Range(int min, int max) => max <= min ? min : min + generator.Next(max - min);

        public static float value => (float)generator.NextDouble();
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("ERROR: " + message);
    }

    public static class Application
    {
        public static bool isPlaying => true;
        public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\') + "/Data";
    }
}
