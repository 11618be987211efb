/*
 * Exercises a controller whose Panic, held between 0 and 1, drives a topographic material's powers
 * and colours, spawns warning boxes under a parent, rises on each music beat and lets listed
 * blinkers flash. Each test sets Panic, steps frames with Run and reads the material, the parent's
 * children or a canvas group's alpha.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class PanicTests : SceneTest
{
    /// <summary>
    /// Uses a material from the Unlit/Topographic shader so the controller's writes can be read
    /// back.
    /// </summary>
    static (TopographicPanicController, Material) Controller()
    {
        var material = new Material(Shader.Find("Unlit/Topographic"));
        var controller = new GameObject("Panic").AddComponent<TopographicPanicController>().Set("topographicMat", material);
        return (controller, material);
    }

    /// <summary>
    /// Compares red, green and blue to four places; alpha is not checked.
    /// </summary>
    static void Same(Color expected, Color actual)
    {
        Assert.Equal(expected.r, actual.r, 4);
        Assert.Equal(expected.g, actual.g, 4);
        Assert.Equal(expected.b, actual.b, 4);
    }

    [Fact]
    public void PanicRampsTheTopologyPowersAndTheThreeColours()
    {
        var (controller, material) = Controller();
        // Panic, Top2, Top3, then the line, height and background colours: calm, halfway to alert,
        // halfway from alert to crisis, crisis.
        var ramp = new[]
        {
            (0f, 0f, 0f, new Color(0.1f, 0.8f, 0.4f), new Color(0.05f, 0.15f, 0.3f), new Color(0f, 0f, 0f)),
            (0.25f, 0.5f, 0f, new Color(0.65f, 0.85f, 0.25f), new Color(0.325f, 0.225f, 0.175f), new Color(0.025f, 0.01f, 0f)),
            (0.75f, 1f, 0.8f, new Color(2.1f, 0.525f, 0.075f), new Color(1.3f, 0.175f, 0.025f), new Color(0.1f, 0.02f, 0f)),
            (1f, 1f, 1f, new Color(3f, 0.15f, 0.05f), new Color(2f, 0.05f, 0f), new Color(0.15f, 0.02f, 0f)),
        };
        foreach (var (panic, top2, top3, line, height, bg) in ramp)
        {
            controller.Panic = panic;
            // One frame lets the controller push the new Panic into the material before it is
            // read.
            Run(1);
            Assert.Equal(top2, material.GetFloat("_Top2Power"), 4);
            Assert.Equal(top3, material.GetFloat("_Top3Power"), 4);
            Same(line, material.GetColor("_LineColor"));
            Same(height, material.GetColor("_HeightColor"));
            Same(bg, material.GetColor("_BGColor"));
        }

        // Values outside 0..1 are clamped on set, with no frame run.
        controller.Panic = 1.5f;
        Assert.Equal(1f, controller.Panic);
        controller.Panic = -1f;
        Assert.Equal(0f, controller.Panic);
    }

    [Fact]
    public void WarningBoxesFollowPanicStartEnlargedAndGoWithTheController()
    {
        var parent = new GameObject("Boxes").transform;
        var controller = new GameObject("Panic").AddComponent<TopographicPanicController>()
            .Set("warningBoxPrefab", new GameObject("WarningBox")).Set("warningBoxParent", parent);
        controller.Panic = 0.25f;
        Run(1);
        // Counts of 0, 12 and 6 at Panic 0.25, 1 and 0.625 fit twelve boxes spread linearly from
        // 0.25 to 1.
        Assert.Equal(0, parent.childCount);

        controller.Panic = 1f;
        Run(1);
        Assert.Equal(12, parent.childCount);
        // Spawned at 1.4, then one frame of easing toward 1 at 6 / 16.
        Assert.Equal(1.25f, parent.GetChild(0).localScale.x, 4);
        Run(60);
        Assert.Equal(1f, parent.GetChild(0).localScale.y, 3);

        controller.Panic = 0.625f;
        Run(1);
        Assert.Equal(6, parent.childCount);

        Object.Destroy(controller.gameObject);
        // The count is read without running a frame, so the boxes go as soon as the controller is
        // destroyed.
        Assert.Equal(0, parent.childCount);
    }

    [Fact]
    public void ABeatAddsItsShareOfPanicAndDecays()
    {
        var music = Music(120);
        var (controller, material) = Controller();
        controller.Panic = 0.5f;
        bool beat = false;
        music.onBeat += () => beat = true;
        while (!beat) Run(1);

        // The pulse of 0.08 * 0.5 less one frame's decay at 6 / 16 gives p = 0.525; Top3 maps 0.35..0.85.
        Assert.Equal(0.35f, material.GetFloat("_Top3Power"), 4);
        Run(7);
        // Seven more frames all but remove the pulse: Top3 of 0.3 maps back to p = 0.5, the Panic
        // that was set.
        Assert.Equal(0.3f, material.GetFloat("_Top3Power"), 2);
    }

    [Fact]
    public void AListedBlinkerBlinksOnHalfBeatsOncePanicPassesPointFour()
    {
        Music(120);
        var group = new GameObject("Warning").AddComponent<CanvasGroup>();
        var blinker = group.gameObject.AddComponent<Blinker>().Set("cG", group);
        var controller = new GameObject("Panic").AddComponent<TopographicPanicController>()
            .Set("blinkers", new List<Blinker> { blinker });
        controller.Panic = 0.5f;
        Run(1);

        // One second at 120 bpm holds four half beats, against two beats.
        int blinks = 0;
        float last = 0f;
        for (int i = 0; i < 16; i++)
        {
            Run(1);
            // Each rise in alpha counts as one blink over the sixteen frames of 1/16 s.
            if (group.alpha > last) blinks++;
            last = group.alpha;
        }
        Assert.Equal(4, blinks);
    }
}
