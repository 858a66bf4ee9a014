// Stand-in for Unity's Input System package (not the package itself): the project's input actions asset,
// read from InputSystem_Actions.inputactions beside the assemblies, and a keyboard that the host presses.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine.InputSystem
{
    public static class InputSystem
    {
        public static InputActionAsset actions { get; } = InputActionAsset.Load(Path.Combine(AppContext.BaseDirectory, "InputSystem_Actions.inputactions"));
    }

    public class InputActionAsset
    {
        internal readonly List<InputAction> actions = new();

        public InputAction FindAction(string name) => actions.Find(action => action.name == name);

        internal static InputActionAsset Load(string path)
        {
            var asset = new InputActionAsset();
            using JsonDocument json = JsonDocument.Parse(File.ReadAllText(path));
            foreach (JsonElement map in json.RootElement.GetProperty("maps").EnumerateArray())
            {
                foreach (JsonElement action in map.GetProperty("actions").EnumerateArray())
                    asset.actions.Add(new InputAction { name = action.GetProperty("name").GetString() });

                foreach (JsonElement binding in map.GetProperty("bindings").EnumerateArray())
                {
                    string control = binding.GetProperty("path").GetString();
                    if (!control.StartsWith("<Keyboard>/")) continue; // a composite's own line: its parts follow

                    // A part of a 2D vector composite gives its direction, a button 1.
                    object value = binding.TryGetProperty("isPartOfComposite", out JsonElement part) && part.GetBoolean()
                        ? binding.GetProperty("name").GetString() switch { "up" => Vector2.up, "down" => Vector2.down, "left" => Vector2.left, _ => Vector2.right }
                        : 1f;
                    // Each composite part keeps one fixed direction, so two held keys never
                    // combine here; Unity's 2D vector composite merges the parts that are held.
                    asset.FindAction(binding.GetProperty("action").GetString()).bindings.Add((control["<Keyboard>/".Length..], value));
                }
            }
            return asset;
        }
    }

    public class InputAction
    {
        internal readonly List<(string key, object value)> bindings = new();

        public string name { get; internal set; }
        public event Action<CallbackContext> performed;

        internal void Perform(object value) => performed?.Invoke(new CallbackContext(value));

        public readonly struct CallbackContext
        {
            readonly object value;

            internal CallbackContext(object value) => this.value = value;

            public T ReadValue<T>() where T : struct => (T)value;
        }
    }

    public class KeyControl
    {
        internal int pressedFrame = -1;

        public bool wasPressedThisFrame => pressedFrame == Time.frameCount;
    }

    public class Keyboard
    {
        readonly Dictionary<string, KeyControl> keys;
        readonly List<string> pending = new();

        public static Keyboard current { get; } = new();

        public KeyControl enterKey => keys["enter"];
        public KeyControl spaceKey => keys["space"];

        // The keys that the scripts read and that the actions asset binds.
        Keyboard() => keys = InputSystem.actions.actions.SelectMany(action => action.bindings).Select(binding => binding.key)
            .Append("enter").Append("space").Distinct().ToDictionary(key => key, key => new KeyControl());

        // The stand-in's own: the host presses a key; the next frame delivers it.
        public void Press(string key)
        {
            if (!keys.ContainsKey(key)) throw new ArgumentException("no such key: " + key);
            pending.Add(key);
        }

        internal void Deliver()
        {
            foreach (string key in pending)
            {
                keys[key].pressedFrame = Time.frameCount;
                foreach (InputAction action in InputSystem.actions.actions)
                {
                    // Each binding of the key fires its action whether the action is enabled or
                    // not; in the Input System an action fires only after Enable.
                    foreach (var binding in action.bindings.Where(binding => binding.key == key)) action.Perform(binding.value);
                }
            }
            pending.Clear();
        }

        internal void Reset()
        {
            pending.Clear();
            foreach (KeyControl key in keys.Values) key.pressedFrame = -1;
        }
    }
}
