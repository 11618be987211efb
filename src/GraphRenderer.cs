/*
 * Draws layered, audio-reactive wave lines with immediate-mode GL after each camera renders, in
 * the editor as well as in play mode. OnEnable creates an additive material from a built-in
 * shader, adds three default channels if the list is empty, and hooks the render pipeline's
 * end-of-camera callback. On each callback DrawAll first eases every channel's intensity toward
 * its AudioSpectrumAnalyzer band, at most once per frame. It then draws each channel as several
 * offset line strips, plus an optional flipped copy, in this object's local space. CalcWave sums
 * three sines and Perlin noise, scales them by the intensity and tapers them to zero at both ends.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// Renders animated wavy line graphs using GL line strips.
/// Draws 3 layered wave graphs (Low, Mid, High) that react to AudioSpectrumAnalyzer.
/// Uses the Hidden/Internal-Colored shader.
/// Set this up as a child of the Canvas or attach to a GameObject in the scene.
/// </summary>
[ExecuteAlways]
public class GraphRenderer : MonoBehaviour
{
    /// <summary>
    /// The strip spans graphWidth local units centred on the origin, split into pointCount
    /// segments, so each strip has pointCount + 1 vertices.
    /// </summary>
    [Header("Graph Layout")]
    [SerializeField] int pointCount = 200;
    [SerializeField] float graphWidth = 16f;

    [System.Serializable]
    public class GraphChannel
    {
        public string name = "Channel";
        [ColorUsage(true, true)] public Color color = Color.cyan;

        [Header("Wave Shape")]
        public float amplitude = 2f;
        public float frequency = 1f;
        public float speed = 1f;

        [Header("Harmonics")]
        [Range(0, 1)] public float harmonic2 = 0.3f;
        [Range(0, 1)] public float harmonic3 = 0.1f;

        [Header("Reactivity")]
        /// <summary> Which frequency band drives this graph: 0=Low, 1=Mid, 2=High </summary>
        [Range(0, 2)] public int frequencyBand = 0;
        [Range(0, 30)] public float reactivity = 5f;
        [Range(0, 1)] public float noiseAmount = 0.1f;
        public float noiseSpeed = 2f;
        public float phaseOffset = 0f;

        [Header("Rendering")]
        [Range(1, 7)] public int lineCount = 3;
        public float lineSpacing = 0.05f;
        public bool mirror = true;
        [Range(0, 1)] public float mirrorAlpha = 0.5f;

        /// <summary>
        /// Runtime state written by UpdateChannelIntensity and read by CalcWave.
        /// </summary>
        [HideInInspector] public float currentIntensity;
    }

    [Header("Channels")]
    [SerializeField] List<GraphChannel> channels = new List<GraphChannel>();

    [Header("Global Visual")]
    [Range(0, 1)] [SerializeField] float globalAlpha = 0.85f;

    /// <summary>
    /// Created on demand by EnsureMaterial and flagged HideAndDontSave, so it is not saved with the
    /// scene and OnDestroy has to destroy it explicitly.
    /// </summary>
    Material lineMat;
    /// <summary>
    /// Frame number of the last intensity update; the initial -1 lets the first draw advance.
    /// </summary>
    int intensityFrame = -1;

    void OnEnable()
    {
        EnsureMaterial();
        if (channels.Count == 0) CreateDefaultChannels();
        // endCameraRendering is raised by scriptable render pipelines, so drawing happens only
        // under such a pipeline.
        RenderPipelineManager.endCameraRendering += OnEndCameraRendering;
    }

    void OnDisable()
    {
        RenderPipelineManager.endCameraRendering -= OnEndCameraRendering;
    }

    void OnDestroy()
    {
        if (lineMat != null)
        {
            // Destroy may only be used in play mode; in the editor the material has to go through
            // DestroyImmediate.
            if (Application.isPlaying)
                Destroy(lineMat);
            else
                DestroyImmediate(lineMat);
        }
    }

    void EnsureMaterial()
    {
        if (lineMat != null) return;

        Shader shader = Shader.Find("Hidden/Internal-Colored");
        // If the shader cannot be found, lineMat stays null and DrawAll skips drawing, trying
        // again on every call.
        if (shader == null) return;

        lineMat = new Material(shader);
        lineMat.hideFlags = HideFlags.HideAndDontSave;
        // SrcAlpha/One blending is additive, so overlapping lines brighten. With culling off the
        // strips show from either side, and with depth writes off they do not hide each other.
        lineMat.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
        lineMat.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.One);
        lineMat.SetInt("_Cull", (int)UnityEngine.Rendering.CullMode.Off);
        lineMat.SetInt("_ZWrite", 0);
    }

    /// <summary>
    /// Runs only when the list is empty, so channels edited in the Inspector are kept. The colors
    /// are HDR; multiplying by 2 also doubles alpha, but DrawChannel replaces alpha anyway.
    /// </summary>
    void CreateDefaultChannels()
    {
        // Low (cyan) — slow, tall swells driven by low freq band (kicks, bass)
        channels.Add(new GraphChannel
        {
            name = "Low",
            color = new Color(0f, 0.9f, 1f) * 2f,
            frequencyBand = 0,
            amplitude = 3f,
            frequency = 0.4f,
            speed = 0.6f,
            phaseOffset = 0f,
            harmonic2 = 0.25f,
            harmonic3 = 0.08f,
            reactivity = 12f,
            lineCount = 4,
            lineSpacing = 0.07f,
            noiseAmount = 0.03f,
            noiseSpeed = 1.5f,
            mirror = true,
            mirrorAlpha = 0.45f
        });

        // Mid (magenta) — medium rhythm driven by mid freq band (snare, vocals)
        channels.Add(new GraphChannel
        {
            name = "Mid",
            color = Color.magenta * 2f,
            frequencyBand = 1,
            amplitude = 2.2f,
            frequency = 1f,
            speed = 1.2f,
            phaseOffset = 1.2f,
            harmonic2 = 0.35f,
            harmonic3 = 0.12f,
            reactivity = 8f,
            lineCount = 3,
            lineSpacing = 0.06f,
            noiseAmount = 0.1f,
            noiseSpeed = 2f,
            mirror = true,
            mirrorAlpha = 0.5f
        });

        // High (orange) — rapid jitter driven by high freq band (very faint after MP3)
        channels.Add(new GraphChannel
        {
            name = "High",
            color = new Color(1f, 0.4f, 0.0f) * 2f,
            frequencyBand = 2,
            amplitude = 1.8f,
            frequency = 2f,
            speed = 2f,
            phaseOffset = 2.5f,
            harmonic2 = 0.4f,
            harmonic3 = 0.15f,
            reactivity = 5f,
            lineCount = 3,
            lineSpacing = 0.05f,
            noiseAmount = 0.2f,
            noiseSpeed = 3f,
            mirror = true,
            mirrorAlpha = 0.55f
        });
    }

    void OnEndCameraRendering(ScriptableRenderContext ctx, Camera cam)
    {
        DrawAll();
    }

    void DrawAll()
    {
        EnsureMaterial();
        if (lineMat == null) return;

        // Binds the material's first pass for the GL calls that follow.
        lineMat.SetPass(0);

        GL.PushMatrix();
        // Vertices are given in local units, so moving, rotating or scaling this object moves the
        // whole graph.
        GL.MultMatrix(transform.localToWorldMatrix);

        // Every camera draws, but the intensity smoothing advances only for the first one each
        // frame.
        bool advance = intensityFrame != Time.frameCount;
        intensityFrame = Time.frameCount;
        foreach (var ch in channels)
        {
            if (advance) UpdateChannelIntensity(ch);
            DrawChannel(ch, false);
            if (ch.mirror) DrawChannel(ch, true);
        }

        GL.PopMatrix();
    }

    void UpdateChannelIntensity(GraphChannel ch)
    {
        // Outside play mode the intensity is held at 0, so the waves stay at their base amplitude.
        if (!Application.isPlaying)
        {
            ch.currentIntensity = 0;
            return;
        }

        float bandVal = 0f;
        if (AudioSpectrumAnalyzer.Instance != null)
        {
            bandVal = AudioSpectrumAnalyzer.Instance.GetBand(ch.frequencyBand);
        }

        // At 60 fps the factor is 0.2, so a fifth of the remaining gap closes each frame. A frame
        // longer than 1/12 s jumps straight to the band value because Lerp clamps.
        ch.currentIntensity = Mathf.Lerp(ch.currentIntensity, bandVal, Time.deltaTime * 12f);
    }

    void DrawChannel(GraphChannel ch, bool mirrored)
    {
        float halfW = graphWidth * 0.5f;
        float alphaMod = mirrored ? ch.mirrorAlpha : 1f;

        for (int li = 0; li < ch.lineCount; li++)
        {
            // The lines spread symmetrically around the wave. With lineCount 3 the layers are -1,
            // 0 and 1, and the outer lines get alpha 1 - 1/2 * 0.4 = 0.8. With lineCount 4 the
            // outermost layers are ±1.5, and their alpha is 1 - 1.5/2.5 * 0.4 = 0.76.
            float centerOffset = (ch.lineCount - 1) * 0.5f;
            float layer = li - centerOffset;
            float offset = layer * ch.lineSpacing;

            float lineAlpha = 1f - Mathf.Abs(layer) / (ch.lineCount * 0.5f + 0.5f) * 0.4f;

            Color col = ch.color;
            col.a = globalAlpha * alphaMod * lineAlpha;

            GL.Begin(GL.LINE_STRIP);

            for (int i = 0; i <= pointCount; i++)
            {
                float t = (float)i / pointCount;
                float x = Mathf.Lerp(-halfW, halfW, t);
                float y = CalcWave(ch, x, t) + offset;

                // The flipped copy negates the offset as well, so it is a full reflection across
                // the horizontal axis, drawn at mirrorAlpha.
                if (mirrored) y = -y;

                // Min(t, 1 - t) * 8 reaches 1 at t = 0.125, and SmoothStep clamps, so alpha ramps
                // up from 0 over the first and last eighth of the width.
                float fadeEdge = Mathf.SmoothStep(0f, 1f, Mathf.Min(t, 1f - t) * 8f);
                Color segCol = col;
                segCol.a *= fadeEdge;

                GL.Color(segCol);
                GL.Vertex3(x, y, 0f);
            }

            GL.End();
        }
    }

    float CalcWave(GraphChannel ch, float x, float t)
    {
        // Time.time does not advance outside play mode, so the editor uses real time instead.
        float time = Application.isPlaying ? Time.time : Time.realtimeSinceStartup;

        // For example, a band value of 0.5 with reactivity 12 gives 7, which scales an amplitude
        // of 3 up to 21.
        float intensity = 1f + ch.currentIntensity * ch.reactivity;

        // The harmonics run at 2.03x and 3.07x the base frequency and at different speeds, so the
        // shape never repeats exactly.
        float wave = Mathf.Sin(x * ch.frequency + time * ch.speed + ch.phaseOffset)
                   + Mathf.Sin(x * ch.frequency * 2.03f + time * ch.speed * 0.73f + ch.phaseOffset * 1.5f) * ch.harmonic2
                   + Mathf.Sin(x * ch.frequency * 3.07f + time * ch.speed * 1.31f + ch.phaseOffset * 0.7f) * ch.harmonic3;

        // PerlinNoise returns roughly 0 to 1; recentring it and doubling gives about ±noiseAmount.
        float noise = Mathf.PerlinNoise(x * 0.3f + time * ch.noiseSpeed, ch.phaseOffset * 3.7f + time * 0.1f);
        wave += (noise - 0.5f) * 2f * ch.noiseAmount;

        // Sin(t * PI) is 0 at both ends and 1 at the centre, which pins the ends of each strip to
        // its line offset.
        return wave * (ch.amplitude * intensity) * Mathf.Sin(t * Mathf.PI);
    }

    void OnDrawGizmosSelected()
    {
        // Outlines the graph area; the height of 12 units is fixed and does not follow the channel
        // amplitudes.
        Gizmos.color = new Color(0, 1, 1, 0.12f);
        Gizmos.matrix = transform.localToWorldMatrix;
        Gizmos.DrawWireCube(Vector3.zero, new Vector3(graphWidth, 12f, 0.1f));
    }
}
