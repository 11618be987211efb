// Stand-in for Unity's API (UnityEngine, UnityEngine.Rendering), not the renderer: shaders and
// materials hold their values, and GL and Gizmos keep what is drawn so that it can be read. Only
// the members that the scripts, the example and the tests call.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

        public static Shader Find(string name) => new Shader { name = name };

        public static int PropertyToID(string name)
        {
            if (!ids.TryGetValue(name, out int id)) ids[name] = id = ids.Count + 1;
            return id;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        readonly Dictionary<int, Color> colors = new Dictionary<int, Color>();
        public Material(Shader shader) { name = shader.name; }

        public void SetInt(string name, int value) => SetFloat(name, value);
        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public void SetFloat(int id, float value) => floats[id] = value;
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public float GetFloat(int id) => floats.TryGetValue(id, out float f) ? f : 0f;
        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
        public void SetColor(int id, Color value) => colors[id] = value;
        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
        public Color GetColor(int id) => colors.TryGetValue(id, out Color c) ? c : default;
        public bool SetPass(int pass) => true;
    }

    /// <summary>One GL.Begin..End: who drew it, for which camera, its mode, and each vertex with its colour.</summary>
    public class GLStrip
    {
        public Object owner;
        public Camera camera;
        public int mode;
        public Matrix4x4 matrix;
        public readonly List<Vector3> vertices = new List<Vector3>();
        public readonly List<Color> colors = new List<Color>();
    }

    public static class GL
    {
        public const int LINES = 1;
        public const int LINE_STRIP = 2;

        /// <summary>What was drawn this frame, cleared as each frame starts.</summary>
        public static readonly List<GLStrip> drawn = new List<GLStrip>();
        internal static Object owner;
        internal static Camera camera;
        static readonly Stack<Matrix4x4> stack = new Stack<Matrix4x4>();
        static Matrix4x4 matrix = Matrix4x4.identity;
        static Color color = new Color(1f, 1f, 1f);
        static GLStrip strip;

        public static void PushMatrix() => stack.Push(matrix);
        public static void PopMatrix() => matrix = stack.Pop();
        public static void MultMatrix(Matrix4x4 m) => matrix = matrix * m;
        public static void Begin(int mode) => strip = new GLStrip { owner = owner, camera = camera, mode = mode, matrix = matrix };
        public static void Color(Color c) => color = c;

        public static void Vertex3(float x, float y, float z)
        {
            strip.vertices.Add(new Vector3(x, y, z));
            strip.colors.Add(color);
        }

        public static void End() => drawn.Add(strip);
    }

    /// <summary>One gizmo cube: wire or solid, in the gizmo matrix and colour it was drawn with.</summary>
    public struct GizmoCube
    {
        public bool wire;
        public Vector3 center, size;
        public Color color;
        public Matrix4x4 matrix;
    }

    public static class Gizmos
    {
        /// <summary>What the last Engine.DrawGizmosSelected drew.</summary>
        public static readonly List<GizmoCube> drawn = new List<GizmoCube>();
        public static Matrix4x4 matrix = Matrix4x4.identity;
        public static Color color = new Color(1f, 1f, 1f);

        public static void DrawWireCube(Vector3 center, Vector3 size) => Draw(true, center, size);
        public static void DrawCube(Vector3 center, Vector3 size) => Draw(false, center, size);

        static void Draw(bool wire, Vector3 center, Vector3 size) =>
            drawn.Add(new GizmoCube { wire = wire, center = center, size = size, color = color, matrix = matrix });
    }
}

namespace UnityEngine.Rendering
{
    public struct ScriptableRenderContext { }

    public enum BlendMode { One = 1, SrcAlpha = 5 }

    public enum CullMode { Off = 0 }

    public static class RenderPipelineManager
    {
        public static event Action<ScriptableRenderContext, Camera> endCameraRendering;

        // Each handler is called on its own, so that GL records which script drew what.
        internal static void EndCameraRendering(Camera cam)
        {
            if (endCameraRendering == null) return;
            foreach (Action<ScriptableRenderContext, Camera> handler in endCameraRendering.GetInvocationList())
            {
                GL.owner = handler.Target as Object;
                GL.camera = cam;
                handler(default, cam);
            }
            GL.owner = null;
        }
    }
}

namespace UnityEngine.Rendering.Universal
{
    // The scripts only import this namespace; a type is needed for it to exist outside this assembly.
    internal static class Placeholder { }
}
