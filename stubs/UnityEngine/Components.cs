// Stand-in for the Unity engine (not the engine itself): the built-in components and assets that the scripts use.
// Nothing is drawn or animated: they only keep what the scripts set.
using System.Collections.Generic;

namespace UnityEngine
{
    public class BoxCollider2D : Component
    {
        public Vector2 size = new(1f, 1f);
        public Vector2 offset;

        public Bounds bounds => new(transform.position + (Vector3)offset, size);
    }

    public class SpriteRenderer : Component
    {
        Material instance;
        public Color color = Color.white;
        public int sortingOrder;

        // Each renderer has a material instance of its own.
        public Material material => instance ??= new Material { name = gameObject.name + " (Instance)" };
    }

    public class Animator : Component
    {
        readonly Dictionary<string, object> parameters = new();

        public void SetBool(string name, bool value) => parameters[name] = value;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public void SetTrigger(string name) => parameters[name] = true;
    }

    public class Camera : Component { }

    public class Sprite : Object { }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new();

        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.GetValueOrDefault(name);
    }

    public static class Shader
    {
        static readonly Dictionary<string, int> ids = new();
        static readonly Dictionary<int, float> globals = new();

        public static int PropertyToID(string name) => ids.TryGetValue(name, out int id) ? id : ids[name] = ids.Count;
        public static void SetGlobalFloat(int id, float value) => globals[id] = value;
        public static float GetGlobalFloat(string name) => globals.GetValueOrDefault(PropertyToID(name));
    }
}
