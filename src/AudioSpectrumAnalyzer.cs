using UnityEngine;

/// <summary>
/// Captures real-time audio spectrum data from the AudioListener and exposes
/// 3 frequency bands (Low, Mid, High) as floats.
///
/// FFT math: samples * (SampleRate / FFTWindowSize) = Hz per sample index.
/// At 44100Hz / 1024 samples: each index = ~43Hz.
/// MP3 192 preset compresses highs above ~16kHz heavily, so High band is near 0.
/// </summary>
public class AudioSpectrumAnalyzer : MonoBehaviour
{
    public static AudioSpectrumAnalyzer Instance;

    [Header("FFT")]
    [SerializeField] int sampleCount = 1024;
    [SerializeField] FFTWindow fftWindow = FFTWindow.BlackmanHarris;

    [Header("Smoothing")]
    [SerializeField] float attackSpeed = 25f;
    [SerializeField] float releaseSpeed = 5f;

    [Header("Sensitivity")]
    [SerializeField] float globalMultiplier = 10f;
    [SerializeField] float[] bandMultipliers = new float[] { 2f, 1f, 0.5f };

    // Exposed for debugging/monitoring
    [HideInInspector] public float[] rawBands = new float[3];
    [HideInInspector] public float[] smoothBands = new float[3];
    [HideInInspector] public float[] peakBands = new float[3];

    private float[] spectrum;

    // Frequency band index ranges based on 44100Hz / 1024 FFT (~43.07 Hz/index)
    // MP3 192 compresses highs above ~16kHz, making High nearly silent
    private static readonly int[][] BandRanges = new int[][]
    {
        new int[] { 1, 6 },     // Low:  ~43Hz - ~258Hz  (kick drums, bass)
        new int[] { 7, 93 },    // Mid:  ~302Hz - ~4kHz  (snare, vocals)
        new int[] { 94, 465 }   // High: ~4kHz - ~20kHz (only pre-MP3 material)
    };

    void Awake()
    {
        Instance = this;
        // GetSpectrumData needs a power-of-two length between 64 and 8192, so sampleCount must be
        // one of those.
        spectrum = new float[sampleCount];
    }

    void Update()
    {
        AudioListener.GetSpectrumData(spectrum, 0, fftWindow);

        for (int i = 0; i < 3; i++)
        {
            int start = BandRanges[i][0];
            // The clamp keeps band ends inside the buffer. With sampleCount 256 the High band
            // stops at index 255 instead of 465.
            int end = Mathf.Min(BandRanges[i][1], sampleCount - 1);

            // Average the amplitude in this band, weighted by frequency rise
            float sum = 0f;
            for (int j = start; j <= end; j++)
            {
                // The weight rises with the index, so higher bins count for more. Index 1 gets
                // 1.01x and index 93 gets 1.93x.
                sum += spectrum[j] * (1f + j * 0.01f);
            }

            // The average is divided by the bin count, so wide bands are not inflated. The Mid
            // band covers 87 bins (7 to 93).
            float avg = (sum / (end - start + 1)) * globalMultiplier;

            // Per-band extra gain (helps compensate for MP3 high-frequency rolloff)
            if (i < bandMultipliers.Length)
                avg *= bandMultipliers[i];

            rawBands[i] = avg;

            // Smooth
            float speed = avg > smoothBands[i] ? attackSpeed : releaseSpeed;
            // Lerp clamps t to 1. When deltaTime * speed reaches 1, the value jumps straight to
            // avg. At attackSpeed 25 this happens once a frame takes 40 ms or longer.
            smoothBands[i] = Mathf.Lerp(smoothBands[i], avg, Time.deltaTime * speed);

            // Track peak (decays slowly)
            if (avg > peakBands[i])
                peakBands[i] = avg;
            else
                peakBands[i] = Mathf.Lerp(peakBands[i], 0f, Time.deltaTime * 2f);
        }
    }

    /// <summary>
    /// Returns the smoothed value for the given band.
    /// 0 = Low (kicks, bass), 1 = Mid (snare, vocals), 2 = High (rare, pre-MP3 only)
    /// </summary>
    public float GetBand(int index)
    {
        // An index outside 0 to 2 returns 0 rather than throwing.
        if (index < 0 || index >= 3) return 0f;
        return smoothBands[index];
    }

    /// <summary>
    /// Returns the raw, unsmoothed amplitude for a band.
    /// </summary>
    public float GetRaw(int index)
    {
        if (index < 0 || index >= 3) return 0f;
        return rawBands[index];
    }

    /// <summary>
    /// Returns the peak value for a band (useful for glows/spikes).
    /// </summary>
    public float GetPeak(int index)
    {
        if (index < 0 || index >= 3) return 0f;
        return peakBands[index];
    }
}
