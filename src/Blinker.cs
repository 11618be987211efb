using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Blinks a CanvasGroup, Image, or TextMeshProUGUI in sync with MusicManager beats.
/// Jumps to full intensity on beat, decays between beats.
/// </summary>
public class Blinker : MonoBehaviour
{
    [SerializeField] CanvasGroup cG;
    [SerializeField] Image image;
    [SerializeField] Color blinkColor;

    Color initColor;
    Color initImageColor;

    [SerializeField] TextMeshProUGUI tm;

    [Header("Beat Sync")]
    [Tooltip("Which beat subdivision triggers the blink")]
    public BeatDivision beatDivision;

    [Tooltip("How quickly the blink fades out (higher = snappier)")]
    public float decaySpeed = 8f;

    [Tooltip("Peak intensity of the blink (0-1)")]
    [Range(0f, 1f)]
    public float blinkIntensity = 1f;

    public float blinkOffset = 0f;
    public float offsetRandomization = 0f;

    float currentBlinkValue;
    BeatDivision subscribedDivision;

    void Start()
    {
        blinkOffset += Random.Range(-offsetRandomization, offsetRandomization);

        if (image)
        {
            initImageColor = image.color;
        }

        if (tm)
        {
            initColor = tm.color;
        }
    }

    void OnEnable()
    {
        // If MusicManager has not run Awake yet, no subscription is made and this object never
        // blinks until it is re-enabled or its beatDivision changes.
        subscribedDivision = beatDivision;
        if (MusicManager.Instance == null) return;

        switch (beatDivision)
        {
            case BeatDivision.Beat:
                MusicManager.Instance.onBeat += OnBlink;
                break;
            case BeatDivision.HalfBeat:
                MusicManager.Instance.onHalfBeat += OnBlink;
                break;
            case BeatDivision.QuarterBeat:
                MusicManager.Instance.onQuarterBeat += OnBlink;
                break;
            case BeatDivision.EighthBeat:
                MusicManager.Instance.onEighthBeat += OnBlink;
                break;
        }
    }

    void OnDisable()
    {
        // All four events are unsubscribed, so changing beatDivision while enabled still leaves no
        // handler behind.
        if (MusicManager.Instance == null) return;
        MusicManager.Instance.onBeat -= OnBlink;
        MusicManager.Instance.onHalfBeat -= OnBlink;
        MusicManager.Instance.onQuarterBeat -= OnBlink;
        MusicManager.Instance.onEighthBeat -= OnBlink;
    }

    void OnBlink()
    {
        currentBlinkValue = blinkIntensity;
    }

    void Update()
    {
        // A beatDivision changed while enabled (as TopographicPanicController does) is followed by
        // subscribing again.
        if (beatDivision != subscribedDivision) { OnDisable(); OnEnable(); }

        // Decay back to 0
        currentBlinkValue = Mathf.MoveTowards(currentBlinkValue, 0f, decaySpeed * Time.deltaTime);

        float blink = currentBlinkValue;

        // Apply to CanvasGroup (alpha only)
        if (cG)
        {
            // The alpha falls to 0 between beats, so the group is fully invisible except on
            // blinks.
            cG.alpha = blink;
        }

        // Apply to TextMeshProUGUI (color only)
        if (tm)
        {
            tm.color = Color.Lerp(initColor, blinkColor, blink);
        }

        // Apply to Image (color only)
        if (image)
        {
            image.color = Color.Lerp(initImageColor, blinkColor, blink);
        }
    }
}
