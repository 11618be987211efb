using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class DrawingTests : SceneTest
{
    static List<GLStrip> Drawn(UnityEngine.Object owner) => GL.drawn.Where(s => s.owner == owner).ToList();

    [Fact]
    public void BandsAreAveragedWeightedAndMultipliedThenSmoothedAndDecayed()
    {
        var spectrum = new float[1024];
        for (int bin = 1; bin <= 6; bin++) spectrum[bin] = 0.1f;
        spectrum[50] = 0.87f;
        AudioListener.spectrum = spectrum;
        var analyser = new GameObject("Analyser").AddComponent<AudioSpectrumAnalyzer>();
        Run(1, 0.02f);

        // Low: 0.1 weighted by 1 + bin/100 over bins 1..6, times 10, times 2. Mid: one bin of 87.
        float low = 0.1f * 1.035f * 10f * 2f;
        Assert.Equal(low, analyser.GetRaw(0), 4);
        Assert.Equal(0.87f * 1.5f / 87f * 10f, analyser.GetRaw(1), 4);
        Assert.Equal(0f, analyser.GetRaw(2));
        // Attack 25 over 0.02 s takes half the way; the peak takes the raw value.
        Assert.Equal(low * 0.5f, analyser.GetBand(0), 4);
        Assert.Equal(low, analyser.GetPeak(0), 4);

        AudioListener.spectrum = null;
        Run(1, 0.02f);
        Assert.Equal(0f, analyser.GetRaw(0));
        // Release 5 and the peak's decay of 2 over 0.02 s.
        Assert.Equal(low * 0.5f * 0.9f, analyser.GetBand(0), 4);
        Assert.Equal(low * 0.96f, analyser.GetPeak(0), 4);

        Assert.Equal(0f, analyser.GetBand(3));
        Assert.Equal(0f, analyser.GetRaw(-1));
        Assert.Equal(0f, analyser.GetPeak(3));
    }

    [Fact]
    public void TheGraphDrawsThreeMirroredChannelsPinnedAtTheEndsThatALouderBandRaises()
    {
        new GameObject("Camera").AddComponent<Camera>();
        var graph = new GameObject("Graph").AddComponent<GraphRenderer>();
        Run(1);

        // Low has 4 lines, Mid and High 3, each with its mirror; pointCount 200 gives 201 vertices.
        var strips = Drawn(graph);
        Assert.Equal((4 + 3 + 3) * 2, strips.Count);
        Assert.All(strips, s => Assert.Equal(201, s.vertices.Count));
        Assert.All(strips, s => Assert.Equal((-8f, 8f), (s.vertices[0].x, s.vertices[200].x)));
        // Mid's centre line and its mirror have no layer offset, so their ends sit at y = 0.
        foreach (var centre in new[] { strips[9], strips[12] })
        {
            Assert.Equal(0f, centre.vertices[0].y, 5);
            Assert.Equal(0f, centre.vertices[200].y, 5);
        }
        float quiet = strips.Take(4).SelectMany(s => s.vertices).Max(v => Math.Abs(v.y));

        var spectrum = new float[1024];
        for (int bin = 1; bin <= 6; bin++) spectrum[bin] = 0.05f;
        AudioListener.spectrum = spectrum;
        new GameObject("Analyser").AddComponent<AudioSpectrumAnalyzer>();
        Run(30);
        float loud = Drawn(graph).Take(4).SelectMany(s => s.vertices).Max(v => Math.Abs(v.y));
        Assert.True(loud > 5f * quiet, $"loud {loud}, quiet {quiet}");
    }

    [Fact]
    public void NervOverlayDrawsItsMarksScansOnlyInPlayModeAndPulsesOnTheBeat()
    {
        var music = Music(120);
        new GameObject("Camera").AddComponent<Camera>();
        var overlay = new GameObject("Overlay").AddComponent<NervOverlay>();
        Run(1);

        // 7 crosshairs of two arms, 21 + 21 + 41 + 41 ticks, 4 brackets of two arms, 3 rules, the scan line.
        var strips = Drawn(overlay);
        Assert.Equal(14 + 124 + 8 + 3 + 1, strips.Count);
        Assert.Equal(0.6f, strips[0].vertices[1].x - strips[0].vertices[0].x, 5);

        bool beat = false;
        music.onBeat += () => beat = true;
        while (!beat) Run(1);
        // The pulse of 1 has decayed to 0.5 by the draw: the arms grow by half of beatPulseScale - 1.
        Assert.Equal(0.6f * 1.3f, Drawn(overlay)[0].vertices[1].x - Drawn(overlay)[0].vertices[0].x, 5);

        Application.isPlaying = false;
        Run(1);
        Assert.Equal(14 + 124 + 8 + 3, Drawn(overlay).Count);
    }

    [Fact]
    public void NervOverlayADrawsForEveryCameraOrOnlyItsTarget()
    {
        var main = new GameObject("Main").AddComponent<Camera>();
        var other = new GameObject("Other").AddComponent<Camera>();
        var overlay = new GameObject("OverlayA").AddComponent<NervOverlayA>();
        Run(1);
        Assert.Contains(Drawn(overlay), s => s.camera == other);

        overlay.Set("targetCamera", main);
        Run(1);
        Assert.NotEmpty(Drawn(overlay));
        Assert.All(Drawn(overlay), s => Assert.Same(main, s.camera));
    }
}
