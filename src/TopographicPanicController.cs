/*
 * Drives a topographic shader material and a set of spawned warning objects from one panic value
 * in the 0–1 range. Each frame, Update adds a decaying beat pulse to panic, clamps the sum and
 * passes it to UpdateShader, which sets blend powers and three-stop color ramps on the material.
 * In play mode only, the same value also goes to UpdateWarningBoxCount and AnimateWarningBoxes,
 * which grow or shrink spawnedBoxes and ease new boxes back to scale 1. OnBeat, subscribed to
 * MusicManager's onBeat in OnEnable, sets the pulse, while the blinkers' beat division follows the
 * raw panic value.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TopographicPanicController : MonoBehaviour
{
    [Header("Topographic Material")]
    [Tooltip("Material using Unlit/Topographic shader")]
    [SerializeField] Material topographicMat;

    // Shader property IDs — cached once
    static readonly int ID_Top2Power = Shader.PropertyToID("_Top2Power");
    static readonly int ID_Top3Power = Shader.PropertyToID("_Top3Power");
    static readonly int ID_LineColor = Shader.PropertyToID("_LineColor");
    static readonly int ID_HeightColor = Shader.PropertyToID("_HeightColor");
    static readonly int ID_BGColor = Shader.PropertyToID("_BGColor");

    [Header("Panic")]
    [Range(0f, 1f)]
    [SerializeField] float panic = 0f;  // 0 = calm, 1 = maximum panic

    /// <summary>
    /// Writes are clamped to 0..1, so callers can pass any value; the inspector slider on the field
    /// keeps edits in the same range.
    /// </summary>
    public float Panic
    {
        get => panic;
        set => panic = Mathf.Clamp01(value);
    }

    /// <summary>
    /// ColorUsage(true, true) marks these as HDR colors, so channels may exceed 1, as the crisis
    /// values do.
    /// </summary>
    [Header("Line Color Ramp (calm → crisis)")]
    [ColorUsage(true, true)]
    [SerializeField] Color lineColorCalm = new Color(0.1f, 0.8f, 0.4f, 1f);
    [ColorUsage(true, true)]
    [SerializeField] Color lineColorAlert = new Color(1.2f, 0.9f, 0.1f, 1f);
    [ColorUsage(true, true)]
    [SerializeField] Color lineColorCrisis = new Color(3.0f, 0.15f, 0.05f, 1f);

    [Header("Height Color Ramp (calm → crisis)")]
    [ColorUsage(true, true)]
    [SerializeField] Color heightColorCalm = new Color(0.05f, 0.15f, 0.3f, 1f);
    [ColorUsage(true, true)]
    [SerializeField] Color heightColorAlert = new Color(0.6f, 0.3f, 0.05f, 1f);
    [ColorUsage(true, true)]
    [SerializeField] Color heightColorCrisis = new Color(2.0f, 0.05f, 0.0f, 1f);

    [Header("BG Color Ramp (calm → crisis)")]
    [ColorUsage(true, true)]
    [SerializeField] Color bgColorCalm = new Color(0.0f, 0.0f, 0.0f, 1f);
    [ColorUsage(true, true)]
    [SerializeField] Color bgColorAlert = new Color(0.05f, 0.02f, 0.0f, 1f);
    [ColorUsage(true, true)]
    [SerializeField] Color bgColorCrisis = new Color(0.15f, 0.02f, 0.0f, 1f);

    /// <summary>
    /// Each power is InverseLerp of p between its start and full values, so it is 0 below start and
    /// 1 at or above full; with defaults, p = 0.6 gives Top2Power 1 and Top3Power 0.5.
    /// </summary>
    [Header("Topology Blend Curves")]
    [Tooltip("Top2Power starts rising at this panic value")]
    [SerializeField] float top2Start = 0.0f;
    [Tooltip("Top2Power reaches 1.0 at this panic value")]
    [SerializeField] float top2Full = 0.5f;
    [Tooltip("Top3Power starts rising at this panic value")]
    [SerializeField] float top3Start = 0.35f;
    [Tooltip("Top3Power reaches 1.0 at this panic value")]
    [SerializeField] float top3Full = 0.85f;

    [Header("Warning Boxes")]
    [Tooltip("Prefab to spawn as panic rises (world-space or UI element)")]
    [SerializeField] GameObject warningBoxPrefab;
    [Tooltip("Max number of warning boxes at panic = 1")]
    [SerializeField] int maxWarningBoxes = 12;
    [Tooltip("Panic must be at least this high before first box appears")]
    [SerializeField] float spawnStartPanic = 0.25f;
    [Tooltip("Parent transform for spawned boxes (leave null for world root)")]
    [SerializeField] Transform warningBoxParent;

    [Header("Spawn Area (local offsets from parent)")]
    [SerializeField] Vector3 spawnAreaCenter = Vector3.zero;
    [SerializeField] Vector3 spawnAreaSize = new Vector3(8f, 4f, 0f);

    [Header("Spawn Animation")]
    [SerializeField] float spawnScalePunch = 1.4f;
    [SerializeField] float spawnScaleSpeed = 6f;
    /// <summary>
    /// Update overwrites every blinker's beatDivision each frame, so values set elsewhere do not
    /// persist.
    /// </summary>
    [SerializeField] List<Blinker> blinkers = new List<Blinker>();

    /// <summary>
    /// Boxes are kept in spawn order, and Count is the live total; boxes destroyed elsewhere remain
    /// as null entries until shed.
    /// </summary>
    readonly List<GameObject> spawnedBoxes = new List<GameObject>();

    [Header("Beat Reaction (optional)")]
    [SerializeField] bool useBeatReaction = true;
    [SerializeField] float beatPanicBoost = 0.08f;
    [SerializeField] float beatDecay = 6f;
    /// <summary>
    /// Extra panic from the latest beat, added on top of panic in Update and decayed toward 0
    /// there.
    /// </summary>
    float beatPulse = 0f;

    void OnEnable()
    {
        // Subscription happens only in play mode and only if useBeatReaction is set at enable
        // time, so toggling the flag later has no effect until the component is re-enabled.
        if (!Application.isPlaying) return;
        if (useBeatReaction && MusicManager.Instance != null)
            MusicManager.Instance.onBeat += OnBeat;
    }

    void OnDisable()
    {
        if (MusicManager.Instance != null)
            MusicManager.Instance.onBeat -= OnBeat;
    }

    void OnDestroy()
    {
        foreach (var go in spawnedBoxes)
            if (go != null)
            {
                // Destroy cannot be used outside play mode, so edit-mode teardown falls back to
                // DestroyImmediate.
                if (Application.isPlaying) Destroy(go);
                else DestroyImmediate(go);
            }
        spawnedBoxes.Clear();
    }

    void Update()
    {
        // Lerp toward 0 with t = deltaTime * beatDecay removes that fraction each frame: at 60 fps
        // with decay 6, t ≈ 0.1, so a 0.04 pulse becomes 0.036. Lerp clamps t to 1, so a very long
        // frame zeroes the pulse at once.
        if (Application.isPlaying)
        { beatPulse = Mathf.Lerp(beatPulse, 0f, Time.deltaTime * beatDecay); }

        // Clamped again because the pulse can push the sum past 1.
        float p = Mathf.Clamp01(panic + beatPulse);
        UpdateShader(p);
        if (Application.isPlaying)
        {
            UpdateWarningBoxCount(p);
            AnimateWarningBoxes();
        }

        // These thresholds read raw panic, not p, so beat pulses change colors and boxes but never
        // the blinker rate.
        if (panic > 0.8f)
        {
            blinkers.ForEach(blinker => { blinker.beatDivision = BeatDivision.QuarterBeat; });
        }
        else if (panic > 0.4f)
        {
            blinkers.ForEach(blinker => { blinker.beatDivision = BeatDivision.HalfBeat; });
        }
        else
        {
            blinkers.ForEach(blinker => { blinker.beatDivision = BeatDivision.Beat; });
        }
    }

    void UpdateShader(float p)
    {
        if (topographicMat == null) return;

        // Topology blending
        float top2 = Mathf.InverseLerp(top2Start, top2Full, p);
        float top3 = Mathf.InverseLerp(top3Start, top3Full, p);
        // These writes go to the material asset itself, so every renderer sharing it sees the
        // change.
        topographicMat.SetFloat(ID_Top2Power, top2);
        topographicMat.SetFloat(ID_Top3Power, top3);

        // Line color ramp (3-stop gradient)
        Color line = p < 0.5f
            ? Color.Lerp(lineColorCalm, lineColorAlert, p * 2f)
            : Color.Lerp(lineColorAlert, lineColorCrisis, (p - 0.5f) * 2f);
        // All three ramps split at p = 0.5, using calm→alert with t = 2p below it and alert→crisis
        // with t = 2(p − 0.5) above it; p = 0.75 gives t = 0.5, halfway between alert and crisis.
        Color height = p < 0.5f
            ? Color.Lerp(heightColorCalm, heightColorAlert, p * 2f)
            : Color.Lerp(heightColorAlert, heightColorCrisis, (p - 0.5f) * 2f);

        topographicMat.SetColor(ID_LineColor, line);
        topographicMat.SetColor(ID_HeightColor, height);

        // BG color ramp
        Color bg = p < 0.5f
            ? Color.Lerp(bgColorCalm, bgColorAlert, p * 2f)
            : Color.Lerp(bgColorAlert, bgColorCrisis, (p - 0.5f) * 2f);
        topographicMat.SetColor(ID_BGColor, bg);
    }

    void UpdateWarningBoxCount(float p)
    {
        // With defaults (start 0.25, max 12), p = 0.625 maps to InverseLerp 0.5 and a target of 6
        // boxes; p at or below 0.25 gives 0, and p = 1 gives 12.
        if (warningBoxPrefab == null) return;

        // How many boxes should exist at this panic level?
        int target = Mathf.RoundToInt(
            Mathf.InverseLerp(spawnStartPanic, 1f, p) * maxWarningBoxes);

        // Spawn missing
        while (spawnedBoxes.Count < target)
            SpawnBox();

        // Shed excess
        while (spawnedBoxes.Count > target)
        {
            // Removal starts at the end, so the newest boxes go first; null entries are dropped
            // without a Destroy call.
            int last = spawnedBoxes.Count - 1;
            var go = spawnedBoxes[last];
            spawnedBoxes.RemoveAt(last);
            if (go != null) Destroy(go);
        }
    }

    void SpawnBox()
    {
        Transform parent = warningBoxParent != null ? warningBoxParent : this.transform;
        GameObject go = Instantiate(warningBoxPrefab, parent);

        // Random point within spawn area
        Vector3 localPos = spawnAreaCenter + new Vector3(
            Random.Range(-spawnAreaSize.x * 0.5f, spawnAreaSize.x * 0.5f),
            Random.Range(-spawnAreaSize.y * 0.5f, spawnAreaSize.y * 0.5f),
            Random.Range(-spawnAreaSize.z * 0.5f, spawnAreaSize.z * 0.5f)
        );
        // With the default size (8, 4, 0), x falls within ±4, y within ±2 and z is 0, all relative
        // to spawnAreaCenter in the parent's local space.
        go.transform.localPosition = localPos;
        // Starting at spawnScalePunch (1.4) gives AnimateWarningBoxes something to ease down to 1.
        go.transform.localScale = Vector3.one * spawnScalePunch;

        spawnedBoxes.Add(go);
    }

    void AnimateWarningBoxes()
    {
        // Ease each box to its rest scale of 1
        foreach (var go in spawnedBoxes)
        {
            if (go == null) continue;
            Vector3 s = go.transform.localScale;
            // This is the same exponential ease as the beat pulse: with t = 0.1 a 1.4 scale
            // becomes 1.36, approaching 1 without reaching it exactly.
            go.transform.localScale = Vector3.Lerp(s, Vector3.one,
                Time.deltaTime * spawnScaleSpeed);
        }
    }

    void OnBeat()
    {
        // The boost scales with current panic, so beats add nothing at panic 0, and it replaces
        // rather than adds to the pulse, so rapid beats do not stack; at panic 0.5 the default
        // 0.08 gives 0.04.
        beatPulse = beatPanicBoost * panic;
    }

    /// <summary>
    /// Draws the spawn area in the same parent space SpawnBox uses, as a faint filled box inside a
    /// stronger outline; a zero z size renders flat.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        // Spawn area preview
        Gizmos.matrix = (warningBoxParent != null ? warningBoxParent : this.transform).localToWorldMatrix;
        Gizmos.color = new Color(1f, 0.3f, 0.1f, 0.2f);
        Gizmos.DrawWireCube(spawnAreaCenter, spawnAreaSize);
        Gizmos.color = new Color(1f, 0.3f, 0.1f, 0.06f);
        Gizmos.DrawCube(spawnAreaCenter, spawnAreaSize);
    }
}
