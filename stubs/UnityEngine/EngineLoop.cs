// Stand-in for the Unity engine (not the engine itself): its frame loop, clock and host-side statics.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    // The stand-in's own frame loop, not a Unity API: the example and the tests drive the scene with it.
    public static class EngineLoop
    {
        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public bool endOfFrame;
            public int frame;
        }

        static readonly List<Routine> routines = new();

        public static float FrameDuration => Application.targetFrameRate > 0 ? 1f / Application.targetFrameRate : 1f / 60f;

        // One frame: the clock advances, pending key presses are delivered, then Start, Update, coroutines, LateUpdate, end of frame.
        public static void RunFrame()
        {
            Time.Advance(FrameDuration);
            InputSystem.Keyboard.current.Deliver();
            foreach (MonoBehaviour behaviour in Live().Where(behaviour => !behaviour.started))
            {
                behaviour.started = true;
                behaviour.Call("Start");
            }
            foreach (MonoBehaviour behaviour in Live().Where(behaviour => behaviour.started)) behaviour.Call("Update");
            Resume(false);
            foreach (MonoBehaviour behaviour in Live()) behaviour.Call("LateUpdate");
            Resume(true);
        }

        public static void RunFrames(float seconds)
        {
            for (float end = Time.unscaledTime + seconds; Time.unscaledTime < end;) RunFrame();
        }

        // Destroys every object and resets the clock and the input, so that the next scene starts fresh.
        public static void EndScene()
        {
            foreach (GameObject gameObject in GameObject.all.Where(gameObject => gameObject.transform.parent is null).ToList()) gameObject.Destroy();
            routines.Clear();
            Time.Reset();
            Application.targetFrameRate = -1;
            Input.mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            InputSystem.Keyboard.current.Reset();
        }

        // Checked again just before each call, since a call may destroy or disable the next one.
        static IEnumerable<MonoBehaviour> Live() =>
            GameObject.all.ToList().SelectMany(gameObject => gameObject.components.OfType<MonoBehaviour>().ToList()).Where(behaviour => behaviour.live);

        internal static void Start(MonoBehaviour owner, IEnumerator body)
        {
            var routine = new Routine { owner = owner, body = body };
            routines.Add(routine);
            Step(routine);
        }

        static void Resume(bool endOfFrame)
        {
            foreach (Routine routine in routines.ToList())
            {
                if (routine.endOfFrame == endOfFrame && (endOfFrame || routine.frame < Time.frameCount)) Step(routine);
            }
        }

        static void Step(Routine routine)
        {
            if (routine.owner.destroyed || !routine.body.MoveNext())
            {
                routines.Remove(routine);
                return;
            }
            routine.endOfFrame = routine.body.Current is WaitForEndOfFrame;
            routine.frame = Time.frameCount;
        }
    }

    public static class Time
    {
        public static float timeScale = 1f;
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Advance(float frame)
        {
            frameCount++;
            unscaledTime += frame;
            deltaTime = frame * timeScale;
        }

        internal static void Reset()
        {
            timeScale = 1f;
            deltaTime = unscaledTime = frameCount = 0;
        }
    }

    public static class Application
    {
        public static int targetFrameRate = -1;
    }

    public static class Screen
    {
        public static int width = 1920;
        public static int height = 1080;
    }

    public static class Input
    {
        // Set by the host; starts at the screen's centre.
        public static Vector3 mousePosition = new(Screen.width / 2f, Screen.height / 2f, 0f);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public static class Gizmos
    {
        // Nothing is drawn.
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}
