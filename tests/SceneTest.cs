using System;
using System.IO;
using System.Reflection;
using FMOD.Studio;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

// The scripts keep static state (singletons, static events, the engine's clock): one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test builds the example's scene, drives it through the stand-ins, and ends the scene after.
public abstract class SceneTest : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance for every test, so each test gets its own freshly built scene.
    /// </summary>
    protected readonly GameScene scene = GameScene.Build();

    public void Dispose() => EngineLoop.EndScene();

    protected static void Frames(float seconds) => EngineLoop.RunFrames(seconds);

    protected void RunTo(float songSeconds)
    {
        while (scene.audio.SongPosition < songSeconds) EngineLoop.RunFrame();
    }

    // The music starts on the first frame and its timeline then stands still at 0: audioOffset alone places the song.
    protected void Freeze()
    {
        EngineLoop.RunFrame();
        scene.audio.SetMusicPitch(0f);
    }

    protected void SongAt(float ms)
    {
        scene.audio.audioOffset = ms;
        // One frame lets the scripts read the new offset.
        EngineLoop.RunFrame();
    }

    protected static void Press(string key)
    {
        Keyboard.current.Press(key);
        EngineLoop.RunFrame();
    }

    /// <summary>
    /// For example, a move named Left gives "leftArrow".
    /// </summary>
    protected static string KeyFor(DanceMove move) => move.ToString().ToLower() + "Arrow";

    protected static T Get<T>(object target, string field) =>
        (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);

    protected float MusicParameter(string name)
    {
        Get<EventInstance>(scene.audio, "musicInstance").getParameterByName(name, out float value);
        return value;
    }

    protected static string[] Output(Action action)
    {
        TextWriter console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            action();
        }
        finally
        {
            // Restored in finally so that a throwing action does not leave later tests writing
            // into this buffer.
            Console.SetOut(console);
        }
        // RemoveEmptyEntries drops the empty piece after the final newline, and any blank lines
        // too.
        return output.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
    }
}
