/// <summary>
/// Alternate: orange/amber NERV command-center HUD.
/// New layout: concentric ellipses, crosshair grid, and a large
/// corner-bracket frame. Replaces the original border + crosshair
/// + tick mark layout entirely.
///
/// No scan line when paused — sweep only animates during playback.
///
/// Attach to the ScreenSpaceCamera or any UI canvas object.
/// </summary>

using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

/// <summary>
/// ExecuteAlways lets the frame draw in the editor as well. Update returns early outside play, so
/// the beat and sweep stay at rest there.
/// </summary>
[ExecuteAlways]
public class NervOverlayA : MonoBehaviour
{
    // ── Target Camera ──
    [Header("Target Camera")]
    [SerializeField] Camera targetCamera;

    // ── Ellipses ──
    [Header("Reticle — Concentric Ellipses")]
    [SerializeField] int ellipseCount = 5;
    [SerializeField] float ellipseMaxRadiusX = 6f;       // World-space half-width
    [SerializeField] float ellipseMaxRadiusY = 3.5f;      // World-space half-height
    [SerializeField] int ellipseSegments = 96;             // Smoothness of the ellipse
    /// <summary>
    /// This alpha applies to the outermost ring only; DrawEllipses fades inner rings toward 0.12.
    /// </summary>
    [SerializeField] [ColorUsage(true, true)] Color ellipseColor = new Color(0.85f, 0.15f, 0.05f, 0.35f); // NERV red-orange

    // ── Crosshair grid ──
    [Header("Crosshair Grid")]
    [SerializeField] int gridCols = 5;                    // crosshairs across the top
    [SerializeField] int gridRows = 3;                    // horizontal rows
    [SerializeField] float crosshairSize = 0.35f;
    [SerializeField] float crosshairGap = 0.08f;          // gap between the H and V arms
    [SerializeField] [ColorUsage(true, true)] Color crosshairColor = new Color(0.9f, 0.75f, 0.1f, 0.5f); // NERV amber-yellow

    // ── Corner bracket border ──
    [Header("Border")]
    [SerializeField] float borderWidth = 16f;
    [SerializeField] float borderHeight = 8f;
    [SerializeField] [ColorUsage(true, true)] Color borderColor = new Color(0.9f, 0.75f, 0.1f, 0.25f);
    /// <summary>
    /// Outer bracket arm length; the inner brackets in DrawCornerBrackets use 0.6 of it.
    /// </summary>
    [SerializeField] float cornerSize = 1.4f;

    // ── Scan line ──
    [Header("Scan Bar (vertical sweep)")]
    [SerializeField] float scanSpeed = 0.7f;
    [SerializeField] [ColorUsage(true, true)] Color scanColor = new Color(1f, 0.6f, 0f, 0.06f);
    [SerializeField] float scanBarWidth = 1.2f;            // Width of the glowing bar

    // ── Beat ──
    [Header("Beat Reaction")]
    [SerializeField] float beatPulseScale = 1.5f;
    /// <summary>
    /// Higher values shorten each beat flash; see Update.
    /// </summary>
    [SerializeField] float beatDecay = 6f;

    /// <summary>
    /// Built on demand by EnsureMaterial, used by every Draw method and destroyed in OnDestroy.
    /// </summary>
    Material lineMat;
    /// <summary>
    /// Beat envelope: 1 right after OnBeat, decaying toward 0 in Update, where 0 means the resting
    /// look.
    /// </summary>
    float beatPulse;
    /// <summary>
    /// Kept in 0..2 by Update; DrawScanBar halves it to get a left-to-right fraction.
    /// </summary>
    float scanPhase;

    void OnEnable()
    {
        EnsureMaterial();
        // Fires for every camera the pipeline finishes; OnEndCameraRendering filters by
        // targetCamera.
        RenderPipelineManager.endCameraRendering += OnEndCameraRendering;

        // Beats are only hooked during play, and only if a MusicManager instance exists at enable
        // time.
        if (Application.isPlaying && MusicManager.Instance != null)
        {
            MusicManager.Instance.onBeat += OnBeat;
        }
    }

    void OnDisable()
    {
        // Removing a handler that was never added is a no-op, so this runs unconditionally.
        RenderPipelineManager.endCameraRendering -= OnEndCameraRendering;

        if (MusicManager.Instance != null)
        {
            MusicManager.Instance.onBeat -= OnBeat;
        }
    }

    void OnDestroy()
    {
        // A hidden, unsaved material is not freed with the scene. DestroyImmediate is needed in
        // edit mode, where Destroy is not allowed.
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
        // If the shader is missing, lineMat stays null and each camera callback retries before
        // giving up on drawing.
        if (shader == null) return;

        lineMat = new Material(shader);
        lineMat.hideFlags = HideFlags.HideAndDontSave;
        // Additive blend (SrcAlpha, One): alpha controls brightness and overlapping lines sum. No
        // culling and no depth writes.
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

        // Frame-rate-dependent decay: at 60 fps with beatDecay 6 the pulse keeps about 90% per
        // frame.
        beatPulse = Mathf.Lerp(beatPulse, 0f, Time.deltaTime * beatDecay);
        scanPhase += Time.deltaTime * scanSpeed;
        // Keeps the remainder past 2. At scanSpeed 0.7, one left-to-right sweep takes about 2.86
        // s, then the bar jumps back to the left.
        if (scanPhase > 2f) scanPhase -= 2f;
    }

    void OnEndCameraRendering(ScriptableRenderContext ctx, Camera cam)
    {
        // With no targetCamera set, every camera gets the overlay; setting one limits drawing to
        // that camera.
        if (targetCamera != null && cam != targetCamera)
            return;

        EnsureMaterial();
        if (lineMat == null) return;

        // The material pass must be set before GL.Begin so its blend state applies.
        lineMat.SetPass(0);
        GL.PushMatrix();
        // Vertices are given in this object's local space, so the transform positions and scales
        // the whole HUD.
        GL.MultMatrix(transform.localToWorldMatrix);

        DrawEllipses();
        DrawCrosshairGrid();
        DrawCornerBrackets();
        DrawBorderLines();
        DrawCenterReticle();

        // The sweep is skipped outside play, where scanPhase stays 0.
        if (Application.isPlaying)
            DrawScanBar();

        GL.PopMatrix();
    }

    // ══════════════════════════════════════════════
    // CONCENTRIC ELLIPSES — outer ring brightest, inner rings fade
    // ══════════════════════════════════════════════

    void DrawEllipses()
    {
        // Only 30% of the beat scale is applied: with beatPulseScale 1.5 the rings grow to at most
        // 1.15 times their size.
        float pulseScale = 1f + beatPulse * (beatPulseScale - 1f) * 0.3f;

        for (int ring = 1; ring <= ellipseCount; ring++)
        {
            // ring starts at 1, so the smallest ring is 1/count of the maximum and never a point.
            // With 5 rings and defaults, rx runs 1.2, 2.4, 3.6, 4.8, 6.
            float t = (float)ring / ellipseCount;
            float rx = ellipseMaxRadiusX * t * pulseScale;
            float ry = ellipseMaxRadiusY * t * pulseScale;

            Color c = ellipseColor;
            // Alpha is replaced, not adjusted: t blends 0.12 to 0.35, so with 5 rings the
            // innermost gets about 0.17 and the outer 0.35, plus up to 0.15 on a beat.
            c.a = Mathf.Lerp(0.12f, ellipseColor.a, t) + beatPulse * 0.15f;

            GL.Color(c);
            GL.Begin(GL.LINE_STRIP);

            // s runs to ellipseSegments inclusive, so the last vertex repeats angle 2π, the
            // starting point, and closes the LINE_STRIP. 96 segments give 97 vertices, and the
            // count must be above zero.
            for (int s = 0; s <= ellipseSegments; s++)
            {
                float angle = (float)s / ellipseSegments * Mathf.PI * 2f;
                float x = Mathf.Cos(angle) * rx;
                float y = Mathf.Sin(angle) * ry;
                GL.Vertex3(x, y, 0f);
            }

            GL.End();
        }
    }

    // ══════════════════════════════════════════════
    // CROSSHAIR GRID — grid of + marks spanning the width
    // ══════════════════════════════════════════════

    void DrawCrosshairGrid()
    {
        float halfW = borderWidth * 0.5f;
        float halfH = borderHeight * 0.5f;
        // Half of the beat scale is applied: the default arm 0.35 becomes 0.4375 at full pulse.
        float scale = 1f + beatPulse * (beatPulseScale - 1f) * 0.5f;
        float arm = crosshairSize * scale;

        Color c = crosshairColor;
        c.a += beatPulse * 0.3f;
        GL.Color(c);

        for (int row = 0; row < gridRows; row++)
        {
            // A single row or column falls back to 0.5, so it sits at the centre and the division
            // by gridRows - 1 never hits zero.
            float ty = gridRows == 1 ? 0.5f : (float)row / (gridRows - 1);
            // Rows and columns span 85% of the half extents. Default rows land at -3.4, 0, 3.4 and
            // columns at -6.8, -3.4, 0, 3.4, 6.8.
            float cy = Mathf.Lerp(-halfH * 0.85f, halfH * 0.85f, ty);

            for (int col = 0; col < gridCols; col++)
            {
                float tx = gridCols == 1 ? 0.5f : (float)col / (gridCols - 1);
                float cx = Mathf.Lerp(-halfW * 0.85f, halfW * 0.85f, tx);

                // Two small + marks on each side of the center
                for (int side = -1; side <= 1; side += 2)
                {
                    float offset = crosshairGap * 0.5f * side;

                    // Horizontal
                    GL.Begin(GL.LINES);
                    GL.Vertex3(cx - arm, cy + offset, 0f);
                    GL.Vertex3(cx + arm, cy + offset, 0f);
                    GL.End();

                    // Vertical
                    GL.Begin(GL.LINES);
                    GL.Vertex3(cx + offset, cy - arm, 0f);
                    GL.Vertex3(cx + offset, cy + arm, 0f);
                    GL.End();
                }
            }
        }
    }

    // ══════════════════════════════════════════════
    // CENTER RETICLE — four radial ticks + small center diamond
    // ══════════════════════════════════════════════

    void DrawCenterReticle()
    {
        // The full beat scale applies here: at 1.5 the ticks span 0.9 to 1.8 instead of 0.6 to
        // 1.2.
        float pulseScale = 1f + beatPulse * (beatPulseScale - 1f);
        float innerR = 0.6f * pulseScale;
        float outerR = 1.2f * pulseScale;

        Color c = crosshairColor;
        // Alpha is fixed at 0.7 whatever crosshairColor's own alpha is, rising to 1.0 on a beat.
        c.a = 0.7f + beatPulse * 0.3f;

        // Four ticks from inner to outer at NSEW
        GL.Color(c);
        for (int i = 0; i < 4; i++)
        {
            // i × 90° gives right, up, left, down.
            float angle = (i * Mathf.PI * 0.5f);
            float cos = Mathf.Cos(angle);
            float sin = Mathf.Sin(angle);

            GL.Begin(GL.LINES);
            GL.Vertex3(cos * innerR, sin * innerR, 0f);
            GL.Vertex3(cos * outerR, sin * outerR, 0f);
            GL.End();
        }

        // Small diamond at exact center
        float cross = 0.15f * pulseScale;
        // Five vertices with the first repeated close the diamond; its points sit cross units from
        // the centre on each axis.
        GL.Begin(GL.LINE_STRIP);
        GL.Vertex3(0f, cross, 0f);
        GL.Vertex3(cross, 0f, 0f);
        GL.Vertex3(0f, -cross, 0f);
        GL.Vertex3(-cross, 0f, 0f);
        GL.Vertex3(0f, cross, 0f);
        GL.End();
    }

    // ══════════════════════════════════════════════
    // CORNER BRACKETS — outer brackets with additional fainter inner brackets
    // ══════════════════════════════════════════════

    void DrawCornerBrackets()
    {
        float hw = borderWidth * 0.5f;
        float hh = borderHeight * 0.5f;

        Color c = borderColor;
        // The beat adds up to 0.2 alpha; the inner brackets below inherit this boost because cc
        // copies c.
        c.a += beatPulse * 0.2f;
        GL.Color(c);

        // Outer brackets
        DrawL(-hw, hh, cornerSize, -cornerSize);      // TL
        DrawL(hw, hh, -cornerSize, -cornerSize);       // TR
        DrawL(-hw, -hh, cornerSize, cornerSize);       // BL
        DrawL(hw, -hh, -cornerSize, cornerSize);       // BR

        // Inner mini brackets (offset inward)
        float inner = 1.8f;
        // The inset is 1.8 horizontally but half that vertically. With defaults, the top-left
        // inner corner sits at (-6.2, 3.1) with arms 0.84 long at half the outer alpha.
        float innerSize = cornerSize * 0.6f;
        Color cc = c;
        cc.a *= 0.5f;
        GL.Color(cc);

        DrawL(-hw + inner, hh - inner * 0.5f, innerSize, -innerSize);  // TL
        DrawL(hw - inner, hh - inner * 0.5f, -innerSize, -innerSize);   // TR
        DrawL(-hw + inner, -hh + inner * 0.5f, innerSize, innerSize);   // BL
        DrawL(hw - inner, -hh + inner * 0.5f, -innerSize, innerSize);   // BR
    }

    /// <summary>
    /// Draws an L from (x, y): one arm along x by dx and one along y by dy, with signs chosen by
    /// the caller to point inward.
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
    // BORDER — full rectangle outline + center horizontal and vertical lines
    // ══════════════════════════════════════════════

    void DrawBorderLines()
    {
        float hw = borderWidth * 0.5f;
        float hh = borderHeight * 0.5f;

        Color c = borderColor;
        // The default 0.25 gives 0.125 at rest and 0.2 at full pulse.
        c.a *= 0.5f + beatPulse * 0.3f;
        GL.Color(c);

        // Top
        GL.Begin(GL.LINES);
        GL.Vertex3(-hw, hh, 0f);
        GL.Vertex3(hw, hh, 0f);
        GL.End();

        // Bottom
        GL.Begin(GL.LINES);
        GL.Vertex3(-hw, -hh, 0f);
        GL.Vertex3(hw, -hh, 0f);
        GL.End();

        // Left
        GL.Begin(GL.LINES);
        GL.Vertex3(-hw, -hh, 0f);
        GL.Vertex3(-hw, hh, 0f);
        GL.End();

        // Right
        GL.Begin(GL.LINES);
        GL.Vertex3(hw, -hh, 0f);
        GL.Vertex3(hw, hh, 0f);
        GL.End();

        // Center horizontal (fainter)
        Color cc = borderColor;
        // The beat is ignored; alpha 0.025 is shared by both centre lines.
        cc.a *= 0.1f;
        GL.Color(cc);

        GL.Begin(GL.LINES);
        GL.Vertex3(-hw, 0f, 0f);
        GL.Vertex3(hw, 0f, 0f);
        GL.End();

        // Center vertical (same faint color)
        GL.Begin(GL.LINES);
        GL.Vertex3(0f, -hh, 0f);
        GL.Vertex3(0f, hh, 0f);
        GL.End();
    }

    // ══════════════════════════════════════════════
    // SCAN BAR — wide vertical bar sweeping across
    // ══════════════════════════════════════════════

    void DrawScanBar()
    {
        float hw = borderWidth * 0.5f;
        float hh = borderHeight * 0.5f;

        // Sweep horizontally — left to right, then reset
        float x = Mathf.Lerp(-hw, hw, scanPhase * 0.5f);
        if (x < -hw || x > hw) return;

        // Bar made of multiple lines for a glow effect
        int bars = 8;
        // The bar is eight vertical lines spread evenly across scanBarWidth around x. Near the
        // sweep ends, the lines can fall up to half that width outside the left or right border.
        for (int i = 0; i < bars; i++)
        {
            float t = (float)i / (bars - 1);
            float barX = x + Mathf.Lerp(-scanBarWidth * 0.5f, scanBarWidth * 0.5f, t);
            // i = 0 and i = 7 give t of 0 and 1, so fade 0 and the outermost lines are invisible.
            // i = 3 and 4 give about 0.86, and no line sits exactly at x because the count is
            // even.
            float fade = 1f - Mathf.Abs(t - 0.5f) * 2f; // bright in center, dim at edges

            Color c = scanColor;
            c.a *= fade;
            GL.Color(c);

            GL.Begin(GL.LINES);
            GL.Vertex3(barX, -hh, 0f);
            GL.Vertex3(barX, hh, 0f);
            GL.End();
        }
    }

    /// <summary>
    /// Editor-only box outlining the border size in local space, shown while the object is
    /// selected.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        Gizmos.color = new Color(1f, 0.5f, 0f, 0.1f);
        Gizmos.matrix = transform.localToWorldMatrix;
        Gizmos.DrawWireCube(Vector3.zero, new Vector3(borderWidth, borderHeight, 0.1f));
    }
}
