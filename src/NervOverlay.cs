/// <summary>
/// Corner brackets, edge tick marks, crosshairs, border rules and a
/// scan line — the NERV command-center overlay.
///
/// Attach to the ScreenSpaceCamera. Draws with GL after each
/// camera finishes rendering.
/// </summary>

using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

/// <summary>
/// ExecuteAlways makes OnEnable, OnDisable and the camera callback run in edit mode too, so the
/// static frame shows in the editor. Update returns early there, so beatPulse and scanPhase stay at
/// their resting value of 0.
/// </summary>
[ExecuteAlways]
public class NervOverlay : MonoBehaviour
{
    // ── Crosshairs ──
    [Header("Crosshairs")]
    [SerializeField] int crosshairCount = 7;
    [SerializeField] float crosshairSize = 0.3f;          // Half-width of the + arms
    [SerializeField] [ColorUsage(true, true)] Color crosshairColor = new Color(0.6f, 0.6f, 0.6f, 0.35f);

    // ── Tick marks ──
    [Header("Tick Marks")]
    [SerializeField] int tickCountVertical = 20;          // ticks along each vertical edge
    [SerializeField] int tickCountHorizontal = 40;        // ticks along each horizontal edge
    /// <summary>
    /// Length of a minor tick; every fifth tick is drawn 1.8 times longer.
    /// </summary>
    [SerializeField] float tickLength = 0.25f;
    [SerializeField] [ColorUsage(true, true)] Color tickColor = new Color(0.5f, 0.5f, 0.5f, 0.25f);

    // ── Border ──
    [Header("Border")]
    [SerializeField] float borderWidth = 16f;             // World-space width
    /// <summary>
    /// Every Draw method centres the frame on the local origin, so half of each size is the
    /// distance from the centre to that edge.
    /// </summary>
    [SerializeField] float borderHeight = 8f;             // World-space height
    [SerializeField] [ColorUsage(true, true)] Color borderColor = new Color(1f, 0.1f, 0.1f, 0.2f);
    /// <summary>
    /// Corner arms start on the border corners and run inward along both edges.
    /// </summary>
    [SerializeField] float cornerSize = 1.2f;             // Length of each corner arm

    // ── Scan line ──
    [Header("Scan Line")]
    [SerializeField] float scanSpeed = 1.5f;              // Sweep phase per second (one sweep = 2)
    [SerializeField] [ColorUsage(true, true)] Color scanColor = new Color(1f, 1f, 1f, 0.04f);

    // ── Beat reaction ──
    [Header("Beat Reaction")]
    [SerializeField] float beatPulseScale = 1.6f;         // Crosshair scale on beat
    /// <summary>
    /// Rate of the per-frame fall-off in Update; higher values make each beat flash shorter.
    /// </summary>
    [SerializeField] float beatDecay = 8f;

    /// <summary>
    /// Created lazily by EnsureMaterial, shared by every Draw method and released in OnDestroy.
    /// </summary>
    Material lineMat;
    /// <summary>
    /// Set to 1 by OnBeat and pulled toward 0 in Update. Every Draw method reads it to boost size
    /// or alpha, so 0 is the resting look.
    /// </summary>
    float beatPulse;
    /// <summary>
    /// Advanced in Update and wrapped to stay within 0..2; DrawScanLine halves it to get a 0..1
    /// fraction of the border height.
    /// </summary>
    float scanPhase;

    void OnEnable()
    {
        EnsureMaterial();
        // The handler fires once for each camera the pipeline finishes. OnDisable removes it
        // again, so enable/disable cycles don't stack duplicate draws.
        RenderPipelineManager.endCameraRendering += OnEndCameraRendering;

        // The beat hook is only made during play. If no MusicManager instance exists yet, nothing
        // is subscribed and beatPulse stays 0.
        if (Application.isPlaying && MusicManager.Instance != null)
        {
            MusicManager.Instance.onBeat += OnBeat;
        }
    }

    void OnDisable()
    {
        // Removing a delegate that was never added leaves the event unchanged, so this
        // unconditional removal is harmless.
        RenderPipelineManager.endCameraRendering -= OnEndCameraRendering;

        if (MusicManager.Instance != null)
        {
            MusicManager.Instance.onBeat -= OnBeat;
        }
    }

    void OnDestroy()
    {
        // HideAndDontSave keeps the material out of the scene and out of the normal cleanup, so it
        // has to be destroyed here. DestroyImmediate is used in edit mode because Destroy is only
        // allowed during play.
        if (lineMat != null)
        {
            if (Application.isPlaying) Destroy(lineMat);
            else DestroyImmediate(lineMat);
        }
    }

    void EnsureMaterial()
    {
        if (lineMat != null) return;

        var shader = Shader.Find("Hidden/Internal-Colored");
        // Without the shader, lineMat stays null and OnEndCameraRendering skips drawing. The
        // lookup is retried on the next camera callback.
        if (shader == null) return;

        lineMat = new Material(shader);
        lineMat.hideFlags = HideFlags.HideAndDontSave;
        // SrcAlpha/One is additive blending: alpha scales how much a line brightens what is behind
        // it, and overlapping lines add up. Culling off and no depth writes keep lines visible
        // from either side and leave the depth buffer untouched.
        lineMat.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
        lineMat.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.One);
        lineMat.SetInt("_Cull", (int)UnityEngine.Rendering.CullMode.Off);
        lineMat.SetInt("_ZWrite", 0);
    }

    void OnBeat()
    {
        beatPulse = 1f;
    }

    void Update()
    {
        if (!Application.isPlaying) return;

        // Exponential decay per frame: at 60 fps with beatDecay 8 the factor is about 0.13, so the
        // pulse keeps about 87% each frame and drops below 0.1 in roughly 16 frames.
        beatPulse = Mathf.Lerp(beatPulse, 0f, Time.deltaTime * beatDecay);
        scanPhase += Time.deltaTime * scanSpeed;
        // Subtracting 2 instead of zeroing keeps the leftover progress. At scanSpeed 1.5, one
        // bottom-to-top sweep lasts 2 / 1.5 ≈ 1.33 s.
        if (scanPhase > 2f) scanPhase -= 2f;
    }

    void OnEndCameraRendering(ScriptableRenderContext ctx, Camera cam)
    {
        EnsureMaterial();
        if (lineMat == null) return;

        // SetPass has to come before the first GL.Begin so the lines use this material's blend
        // state.
        lineMat.SetPass(0);
        GL.PushMatrix();
        // All vertices below are in this object's local space, so moving, rotating or scaling the
        // transform moves the whole overlay. PopMatrix at the end restores the matrix for later
        // drawing.
        GL.MultMatrix(transform.localToWorldMatrix);

        DrawCrosshairs();
        DrawTickMarks();
        DrawCornerBrackets();
        DrawHorizontalRules();

        // In edit mode scanPhase never advances, so the line is skipped there.
        if (Application.isPlaying)
            DrawScanLine();

        GL.PopMatrix();
    }

    // ══════════════════════════════════════════════
    // CROSSHAIRS — evenly spaced + marks along the center line
    // ══════════════════════════════════════════════

    void DrawCrosshairs()
    {
        float halfW = borderWidth * 0.5f;
        // A full pulse with beatPulseScale 1.6 gives scale 1.6, so the default arm of 0.3 grows to
        // 0.48 and then shrinks back as beatPulse decays.
        float scale = 1f + beatPulse * (beatPulseScale - 1f);
        float arm = crosshairSize * scale;

        // Color with beat boost
        Color c = crosshairColor;
        // Alpha is added, not multiplied: the default 0.35 reaches 0.65 right after a beat.
        c.a += beatPulse * 0.3f;

        for (int i = 0; i < crosshairCount; i++)
        {
            // Dividing by count + 1 leaves a gap at both ends. With 7 crosshairs and width 16, x
            // lands at -6, -4, …, 6 and never on the border edges.
            float t = (float)(i + 1) / (crosshairCount + 1);
            float x = Mathf.Lerp(-halfW, halfW, t);

            GL.Color(c);

            // Horizontal arm
            GL.Begin(GL.LINES);
            GL.Vertex3(x - arm, 0f, 0f);
            GL.Vertex3(x + arm, 0f, 0f);
            GL.End();

            // Vertical arm
            GL.Begin(GL.LINES);
            GL.Vertex3(x, -arm, 0f);
            GL.Vertex3(x, arm, 0f);
            GL.End();
        }
    }

    // ══════════════════════════════════════════════
    // TICK MARKS — short perpendicular dashes pointing outward from each edge
    // ══════════════════════════════════════════════

    void DrawTickMarks()
    {
        float halfW = borderWidth * 0.5f;
        float halfH = borderHeight * 0.5f;

        GL.Color(tickColor);

        // Left edge — ticks stick left
        for (int i = 0; i <= tickCountVertical; i++)
        {
            // i runs up to the count inclusive, so each edge gets count + 1 ticks with both end
            // ticks on the corners. The count must be above zero for t to be a valid fraction.
            float t = (float)i / tickCountVertical;
            float y = Mathf.Lerp(-halfH, halfH, t);
            // Every fifth tick counted from the corner is longer: 0.45 instead of 0.25 with the
            // defaults.
            float len = (i % 5 == 0) ? tickLength * 1.8f : tickLength;

            GL.Begin(GL.LINES);
            GL.Vertex3(-halfW, y, 0f);
            GL.Vertex3(-halfW - len, y, 0f);
            GL.End();
        }

        // Right edge — ticks stick right
        for (int i = 0; i <= tickCountVertical; i++)
        {
            float t = (float)i / tickCountVertical;
            float y = Mathf.Lerp(-halfH, halfH, t);
            float len = (i % 5 == 0) ? tickLength * 1.8f : tickLength;

            GL.Begin(GL.LINES);
            GL.Vertex3(halfW, y, 0f);
            GL.Vertex3(halfW + len, y, 0f);
            GL.End();
        }

        // Bottom edge — ticks hang downward
        for (int i = 0; i <= tickCountHorizontal; i++)
        {
            float t = (float)i / tickCountHorizontal;
            float x = Mathf.Lerp(-halfW, halfW, t);
            float len = (i % 5 == 0) ? tickLength * 1.8f : tickLength;

            GL.Begin(GL.LINES);
            GL.Vertex3(x, -halfH, 0f);
            GL.Vertex3(x, -halfH - len, 0f);
            GL.End();
        }

        // Top edge — ticks point upward
        for (int i = 0; i <= tickCountHorizontal; i++)
        {
            float t = (float)i / tickCountHorizontal;
            float x = Mathf.Lerp(-halfW, halfW, t);
            float len = (i % 5 == 0) ? tickLength * 1.8f : tickLength;

            GL.Begin(GL.LINES);
            GL.Vertex3(x, halfH, 0f);
            GL.Vertex3(x, halfH + len, 0f);
            GL.End();
        }
    }

    // ══════════════════════════════════════════════
    // CORNER BRACKETS — L-shaped marks at each corner
    // ══════════════════════════════════════════════

    void DrawCornerBrackets()
    {
        float hw = borderWidth * 0.5f;
        float hh = borderHeight * 0.5f;

        Color c = borderColor;
        // The beat adds up to 0.25 alpha, so the default 0.2 reaches 0.45.
        c.a += beatPulse * 0.25f;
        GL.Color(c);

        // Top-left
        DrawL(-hw, hh, cornerSize, -cornerSize);
        // Top-right
        DrawL(hw, hh, -cornerSize, -cornerSize);
        // Bottom-left
        DrawL(-hw, -hh, cornerSize, cornerSize);
        // Bottom-right
        DrawL(hw, -hh, -cornerSize, cornerSize);
    }

    /// <summary>
    /// Draws an L from corner (x, y), with one arm along x by dx and one along y by dy. The signs
    /// set the direction: the top-left call passes +cornerSize and -cornerSize to reach right and
    /// down.
    /// </summary>
    void DrawL(float x, float y, float dx, float dy)
    {
        GL.Begin(GL.LINES);
        GL.Vertex3(x, y, 0f);
        GL.Vertex3(x + dx, y, 0f);
        GL.End();

        GL.Begin(GL.LINES);
        GL.Vertex3(x, y, 0f);
        GL.Vertex3(x, y + dy, 0f);
        GL.End();
    }

    // ══════════════════════════════════════════════
    // HORIZONTAL RULES — top and bottom border lines + faint center line
    // ══════════════════════════════════════════════

    void DrawHorizontalRules()
    {
        float halfW = borderWidth * 0.5f;
        float halfH = borderHeight * 0.5f;

        Color c = borderColor;
        // Here alpha is scaled instead: the default 0.2 gives 0.12 at rest and 0.18 at full pulse.
        c.a *= 0.6f + beatPulse * 0.3f;
        GL.Color(c);

        // Top border line
        GL.Begin(GL.LINES);
        GL.Vertex3(-halfW, halfH, 0f);
        GL.Vertex3(halfW, halfH, 0f);
        GL.End();

        // Bottom border line
        GL.Begin(GL.LINES);
        GL.Vertex3(-halfW, -halfH, 0f);
        GL.Vertex3(halfW, -halfH, 0f);
        GL.End();

        // Center line (fainter)
        Color cc = borderColor;
        // The centre line ignores the beat; the default alpha becomes 0.2 × 0.15 = 0.03.
        cc.a *= 0.15f;
        GL.Color(cc);

        GL.Begin(GL.LINES);
        GL.Vertex3(-halfW, 0f, 0f);
        GL.Vertex3(halfW, 0f, 0f);
        GL.End();
    }

    // ══════════════════════════════════════════════
    // SCAN LINE — slow vertical sweep up the view (only during playback)
    // ══════════════════════════════════════════════

    void DrawScanLine()
    {
        float halfW = borderWidth * 0.5f;
        float halfH = borderHeight * 0.5f;

        // Sawtooth from bottom to top, then resets
        float y = Mathf.Lerp(-halfH, halfH, scanPhase * 0.5f);
        if (y < -halfH || y > halfH) return;

        GL.Color(scanColor);
        GL.Begin(GL.LINES);
        GL.Vertex3(-halfW, y, 0f);
        GL.Vertex3(halfW, y, 0f);
        GL.End();
    }

    /// <summary>
    /// Editor-only outline of the border rectangle in local space, shown while the object is
    /// selected. The 0.1 depth only gives the box a visible thickness.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        Gizmos.color = new Color(1f, 0f, 0f, 0.08f);
        Gizmos.matrix = transform.localToWorldMatrix;
        Gizmos.DrawWireCube(Vector3.zero, new Vector3(borderWidth, borderHeight, 0.1f));
    }
}
