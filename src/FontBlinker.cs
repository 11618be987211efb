/*
 * Changes the font of this object's TextMeshProUGUI whenever a chosen MusicManager beat event
 * fires. Awake captures the component and its starting font. OnEnable restores that font and
 * subscribes OnBeat to the single event that matches beatDivision, and OnDisable removes OnBeat
 * from all four events. Fonts are taken in list order or at random.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

/// <summary>
/// Swaps through a list of TMP_FontAssets in sync with MusicManager beats.
/// Assigns the next font on each beat, wrapping around at the end of the list.
/// </summary>
public class FontBlinker : MonoBehaviour
{
    TextMeshProUGUI tm;
    TMP_FontAsset defAsset;

    public List<TMP_FontAsset> fonts = new List<TMP_FontAsset>();
    public float speed = 1f;

    [Header("Beat Sync")]
    [Tooltip("Which beat subdivision triggers the font swap")]
    public BeatDivision beatDivision;

    int fontID = 0;

    [Tooltip("If true, cycles fonts in order. If false, picks randomly.")]
    public bool sequential = true;

    void Awake()
    {
        tm = GetComponent<TextMeshProUGUI>();

        if (tm != null)
        {
            defAsset = tm.font;
        }
    }

    void OnEnable()
    {
        if (tm != null)
        {
            tm.font = defAsset;
        }

        // If MusicManager has not run Awake yet, no subscription is made until this object is
        // enabled again.
        if (MusicManager.Instance == null) return;

        switch (beatDivision)
        {
            case BeatDivision.Beat:
                MusicManager.Instance.onBeat += OnBeat;
                break;
            case BeatDivision.HalfBeat:
                MusicManager.Instance.onHalfBeat += OnBeat;
                break;
            case BeatDivision.QuarterBeat:
                MusicManager.Instance.onQuarterBeat += OnBeat;
                break;
            case BeatDivision.EighthBeat:
                MusicManager.Instance.onEighthBeat += OnBeat;
                break;
        }
    }

    void OnDisable()
    {
        if (MusicManager.Instance == null) return;
        // Removing the handler from every event also covers a beatDivision changed while enabled;
        // removing a handler that was never added has no effect.
        MusicManager.Instance.onBeat -= OnBeat;
        MusicManager.Instance.onHalfBeat -= OnBeat;
        MusicManager.Instance.onQuarterBeat -= OnBeat;
        MusicManager.Instance.onEighthBeat -= OnBeat;
    }

    void OnBeat()
    {
        if (tm == null || fonts.Count == 0) return;

        if (sequential)
        {
            // The current index is shown first and then advanced with wrap-around, so with three
            // fonts the order is 0, 1, 2, 0, 1. fontID is kept across disable and enable, so
            // cycling resumes where it stopped.
            tm.font = fonts[fontID];
            fontID = (fontID + 1) % fonts.Count;
        }
        else
        {
            tm.font = fonts[Random.Range(0, fonts.Count)];
        }
    }

    void Update()
    {
     
    }

    void NextFont()
    {

    }
}
