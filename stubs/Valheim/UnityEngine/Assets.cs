// Stand-in for the Unity engine (UnityEngine), which can't be had here: materials and renderers
// without any drawing, sprites, scriptable objects, the console log and the inspector attributes.
// Plain own code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // A material of the standard shader: its colours by property name.
    public class Material : Object
    {
        private readonly Dictionary<string, Color> m_colors;

        public Material()
        {
            m_colors = new Dictionary<string, Color> { ["_Color"] = Color.white, ["_EmissionColor"] = Color.black };
        }

        public Material(Material source)
        {
            m_colors = new Dictionary<string, Color>(source.m_colors);
            name = source.name;
        }

        public bool HasProperty(string propertyName) => m_colors.ContainsKey(propertyName);

        public Color GetColor(string propertyName) => m_colors.TryGetValue(propertyName, out Color color) ? color : default;

        public void SetColor(string propertyName, Color color) => m_colors[propertyName] = color;
    }

    public class Renderer : Component
    {
        public Material[] sharedMaterials = { new Material() };
        private Material[] m_materials;

        // As in Unity, the first read gives this renderer its own copies of the shared materials.
        public Material[] materials => m_materials ??= Array.ConvertAll(sharedMaterials, m => new Material(m));
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Sprite : Object
    {
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogWarning(object message) => Console.WriteLine("[Warning] " + message);

        public static void LogError(object message) => Console.WriteLine("[Error] " + message);
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public readonly string header;

        public HeaderAttribute(string header)
        {
            this.header = header;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TextAreaAttribute : Attribute
    {
    }
}

namespace UnityEngine.SceneManagement
{
    // Only named by a using; nothing in it is called.
    internal static class Marker
    {
    }
}
