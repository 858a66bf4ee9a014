// The start: builds the game's scene, then runs the frame loop on the key presses read from standard input,
// one a line: "<seconds> <key>" presses that key at that time, "<seconds> mouse <x> <y>" moves the mouse.
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.InputSystem;

GameScene scene = GameScene.Build();
// These events are static, and frames only run in the loop below, so handlers added after Build
// see what the frames raise.
PlayerController.onPlayerMove += window => Print("onPlayerMove " + window);
PlayerController.onPlayerDash += () => Print("onPlayerDash");
PlayerController.onTargetChanged += dancer => Print("onTargetChanged dancer at " + (Vector2)dancer.transform.position);
PlayerController.onLastDancerKilled += () => Print("onLastDancerKilled");
Skills.OnSkillAdded += skill => Print("OnSkillAdded " + skill.icon.name);
Skills.OnSkillConsumed += skill => Print("OnSkillConsumed " + skill.icon.name);
Skills.OnSkillExpired += () => Print("OnSkillExpired");

// Trimming removes the carriage return of CRLF input, and blank lines are skipped, so every entry
// is a command line.
string[] lines = Console.In.ReadToEnd().Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
float[] times = Array.ConvertAll(lines, Seconds);
// The run lasts one second past the last line's time so that the last press has time to take
// effect. The last line counts as the latest, so the input should be in ascending time. With no
// input, one second still runs.
float end = (times.Length > 0 ? times[^1] : 0f) + 1f;
int next = 0;
while (Time.unscaledTime < end)
{
    // Due lines are applied before RunFrame, whose Deliver passes the presses to the actions in
    // that same frame. A line is never applied twice, since next only grows.
    for (; next < lines.Length && times[next] <= Time.unscaledTime; next++)
    {
        Apply(lines[next]);
    }
    EngineLoop.RunFrame();
}
Print($"kills {scene.player.GetEnnemyKilled()}, precision {scene.player.GetPrecision01():F2}");

static void Print(string line) => Console.WriteLine($"{Time.unscaledTime:F2} {line}");

// Only the first word is parsed, with the invariant culture, so 0.5 reads as half a second
// whatever the locale.
static float Seconds(string line) =>
    float.TryParse(line.Split(' ')[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds) ? seconds : Stop(line);

static void Apply(string line)
{
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    try
    {
        // float.Parse throws FormatException, and Keyboard.Press throws ArgumentException for a
        // key the actions asset does not bind; both end in Stop.
        if (words.Length == 4 && words[1] == "mouse")
            Input.mousePosition = new Vector3(float.Parse(words[2], CultureInfo.InvariantCulture), float.Parse(words[3], CultureInfo.InvariantCulture), 0f);
        else if (words.Length == 2)
            Keyboard.current.Press(words[1]);
        else
            Stop(line);
    }
    catch (Exception e) when (e is FormatException or ArgumentException)
    {
        Stop(line);
    }
}

// Environment.Exit ends the process, so the 0f is never returned; the float type only lets Seconds
// call Stop inside its conditional expression.
static float Stop(string line)
{
    Console.Error.WriteLine($"Cannot read the line \"{line}\": expected \"<seconds> <key>\" or \"<seconds> mouse <x> <y>\"");
    Environment.Exit(1);
    return 0f;
}
