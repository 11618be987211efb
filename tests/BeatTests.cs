using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;
using Xunit;

public class BeatTests : SceneTest
{
    [Fact]
    public void TheClockFiresItsFourEventsAfterTheFirstFrame()
    {
        var music = Music(120);
        int beat = 0, half = 0, quarter = 0, eighth = 0;
        music.onBeat += () => beat++;
        music.onHalfBeat += () => half++;
        music.onQuarterBeat += () => quarter++;
        music.onEighthBeat += () => eighth++;

        // The first frame only starts the timeline, so no event has fired yet.
        Run(1);
        Assert.Equal(PlayState.Playing, music.timeline.state);
        Assert.Equal((0, 0, 0, 0), (eighth, quarter, half, beat));

        // One second at 120 bpm: an eighth tick every 1/16 s, a beat every half second.
        Run(16);
        Assert.Equal((16, 8, 4, 2), (eighth, quarter, half, beat));

        // A long frame fires every tick it spanned.
        Run(1, 0.5f);
        Assert.Equal((24, 12, 6, 3), (eighth, quarter, half, beat));
    }

    [Fact]
    public void ABlinkJumpsToIntensityAndDecaysWhileColoursFollow()
    {
        Music(120);
        var go = new GameObject("Warning");
        var group = go.AddComponent<CanvasGroup>();
        var image = go.AddComponent<Image>();
        image.color = new Color(0f, 0f, 1f);
        var text = go.AddComponent<TextMeshProUGUI>();
        text.color = new Color(0f, 0f, 0f);
        var blinker = go.AddComponent<Blinker>().Set("cG", group).Set("image", image).Set("tm", text)
            .Set("blinkColor", new Color(1f, 0f, 0f));
        blinker.blinkIntensity = 0.5f;
        blinker.decaySpeed = 1f;

        int frames = 0;
        // The frame cap of 32 makes a blinker that never blinks fail the asserts below instead of
        // hanging.
        do Run(1); while (group.alpha == 0f && ++frames < 32);

        // Set to 0.5 by the beat, then one frame of decay; each target starts from its own colour.
        Assert.Equal(0.4375f, group.alpha);
        Assert.Equal((0.4375f, 0f), (text.color.r, text.color.g));
        // Blue 1 lerped toward red by 0.4375 leaves b = 1 - 0.4375 = 0.5625.
        Assert.Equal((0.4375f, 0.5625f), (image.color.r, image.color.b));

        // At decay 1, seven frames of 1/16 s remove the remaining 0.4375. The next beat is eight
        // frames away, so none refills it.
        Run(7);
        Assert.Equal(0f, group.alpha);
        Assert.Equal(0f, image.color.r);
    }

    [Fact]
    public void ABlinkerMadeBeforeTheClockNeverBlinks()
    {
        var group = new GameObject("Warning").AddComponent<CanvasGroup>();
        group.gameObject.AddComponent<Blinker>().Set("cG", group);
        // The blinker exists before the clock. 40 frames of 1/16 s span 2.5 s, five beats, and
        // none of them may raise alpha.
        Music(120);

        float highest = 0f;
        for (int i = 0; i < 40; i++)
        {
            Run(1);
            highest = System.Math.Max(highest, group.alpha);
        }
        Assert.Equal(0f, highest);
    }

    [Fact]
    public void FontsSwapInOrderAndWrap()
    {
        var music = Music(120);
        var title = new GameObject("Title").AddComponent<TextMeshProUGUI>();
        var fontA = new TMP_FontAsset { name = "A" };
        var fontB = new TMP_FontAsset { name = "B" };
        title.gameObject.AddComponent<FontBlinker>().fonts = new List<TMP_FontAsset> { fontA, fontB };
        var seen = new List<TMP_FontAsset>();
        music.onBeat += () => seen.Add(title.font);

        // One starting frame plus 24 frames of 1/16 s is 1.5 s, three beats. The third beat wraps
        // back to fontA.
        Run(1 + 24);
        Assert.Equal(new[] { fontA, fontB, fontA }, seen);
    }

    [Fact]
    public void AnEmptyFontListLeavesTheFont()
    {
        Music(120);
        var title = new GameObject("Title").AddComponent<TextMeshProUGUI>();
        var font = title.font = new TMP_FontAsset { name = "Default" };
        title.gameObject.AddComponent<FontBlinker>();

        Run(1 + 24);
        Assert.Same(font, title.font);
    }

    [Fact]
    public void ExitAppQuits()
    {
        var music = Music(120);
        new GameObject("DemosceneManager").AddComponent<DemosceneManager>();
        int ticks = 0;
        music.onEighthBeat += () => ticks++;
        Run(2);

        DemosceneManager.ExitApp();
        // A further second after quitting adds no ticks. The one tick counted came from the second
        // frame above.
        Run(16);
        Assert.True(Engine.hasQuit);
        Assert.True(MusicManager.Instance == null);
        Assert.Equal(1, ticks);
    }
}
