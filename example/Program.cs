// The start: lays out the demo scene in code, as the scene file would, runs it in the Unity
// stand-in for a few seconds of frames, exits as the UI's exit button does, and prints what the
// scene shows. The timeline, the fonts, the topographic material and the warning-box prefab are
// blank placeholders.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;

// The beat clock, with a placeholder timeline.
var musicObject = new GameObject("MusicManager");
var music = musicObject.AddComponent<MusicManager>().Set("bpm", 120);
music.timeline = musicObject.AddComponent<PlayableDirector>();

new GameObject("DemosceneManager").AddComponent<DemosceneManager>();

var logObject = new GameObject("LogPanel");
var logText = logObject.AddComponent<TextMeshProUGUI>();
var log = logObject.AddComponent<LogPanelController>().Set("display", logText).Set("maxLines", 6)
    .Set("newestAtBottom", false);

var warningObject = new GameObject("Warning");
var warningGroup = warningObject.AddComponent<CanvasGroup>();
var warningImage = warningObject.AddComponent<Image>();
var warningText = warningObject.AddComponent<TextMeshProUGUI>();
warningImage.color = warningText.color = new Color(0.2f, 0.2f, 0.2f);
warningText.text = "WARNING";
var blinker = warningObject.AddComponent<Blinker>().Set("cG", warningGroup).Set("image", warningImage).Set("tm", warningText)
    .Set("blinkColor", new Color(1f, 0.1f, 0.1f));

var titleObject = new GameObject("Title");
var title = titleObject.AddComponent<TextMeshProUGUI>();
title.font = new TMP_FontAsset { name = "Default" };
titleObject.AddComponent<FontBlinker>().fonts = new List<TMP_FontAsset>
{
    new TMP_FontAsset { name = "Mono" }, new TMP_FontAsset { name = "Serif" }, new TMP_FontAsset { name = "Stencil" }
};

// The camera, the spectrum analyser, the wave graphs and both HUD overlays. The spectrum stands for
// the music the listener hears: energy in the low and mid bins.
var camera = new GameObject("Main Camera").AddComponent<Camera>();
var analyser = new GameObject("AudioSpectrumAnalyzer").AddComponent<AudioSpectrumAnalyzer>();
var graph = new GameObject("GraphRenderer").AddComponent<GraphRenderer>();
var overlay = new GameObject("NervOverlay").AddComponent<NervOverlay>();
var overlayA = new GameObject("NervOverlayA").AddComponent<NervOverlayA>();
var spectrum = new float[1024];
for (int bin = 1; bin <= 93; bin++) spectrum[bin] = bin <= 6 ? 0.02f : 0.004f;
AudioListener.spectrum = spectrum;

// The panic controller, with a placeholder material for the Unlit/Topographic shader and a blank
// warning-box prefab, and the warning's blinker in its list.
var boxPrefab = new GameObject("WarningBox");
boxPrefab.AddComponent<Image>();
var boxParent = new GameObject("WarningBoxes").transform;
var topographic = new Material(Shader.Find("Unlit/Topographic"));
var panic = new GameObject("TopographicPanicController").AddComponent<TopographicPanicController>()
    .Set("topographicMat", topographic).Set("warningBoxPrefab", boxPrefab).Set("warningBoxParent", boxParent)
    .Set("blinkers", new List<Blinker> { blinker });

// A scene script writes to the log panel on each beat.
int beats = 0;
log.AddLine("COMMAND CENTRE ONLINE");
music.onBeat += () => log.AddLine($"beat {++beats} at {Time.time:F2}s", new Color(1f, 0.6f, 0f));

const int fps = 60;
int blinks = 0;
float lastAlpha = 0f;
string blinkSeen = "";
const int seconds = 8;
for (int frame = 1; frame <= seconds * fps; frame++)
{
    panic.Panic = (float)frame / (seconds * fps);
    Engine.Frame(1f / fps);
    if (warningGroup.alpha > lastAlpha)
    {
        blinks++;
        blinkSeen = $"alpha={warningGroup.alpha:F2} image={warningImage.color} text={warningText.color}";
    }
    lastAlpha = warningGroup.alpha;
    if (frame % fps != 0) continue;

    Console.WriteLine($"t={Time.time:F1}s timeline={music.timeline.state} beats={beats} font={title.font.name} " +
        $"blinks={blinks}, last on its beat frame: {blinkSeen}, now alpha={warningGroup.alpha:F2}");
    blinks = 0;
    Console.WriteLine("  bands low/mid/high: smooth " + Bands(analyser.GetBand) + ", raw " + Bands(analyser.GetRaw) +
        ", peak " + Bands(analyser.GetPeak));
    Console.WriteLine($"  drawn for {camera.name}: " + string.Join(", ", new UnityEngine.Object[] { graph, overlay, overlayA }.Select(o =>
        $"{o.GetType().Name} {GL.drawn.Count(s => s.owner == o)} strips/{GL.drawn.Where(s => s.owner == o).Sum(s => s.vertices.Count)} vertices")));
    Console.WriteLine($"  panic={panic.Panic:F2} _Top2Power={topographic.GetFloat("_Top2Power"):F2} " +
        $"_Top3Power={topographic.GetFloat("_Top3Power"):F2} _LineColor={topographic.GetColor("_LineColor")} " +
        $"_HeightColor={topographic.GetColor("_HeightColor")} _BGColor={topographic.GetColor("_BGColor")} " +
        $"warning boxes={boxParent.childCount} blinker division={blinker.beatDivision}");
}

Engine.DrawGizmosSelected(graph.gameObject);
Console.WriteLine($"GraphRenderer selected in the editor: wire cube {Gizmos.drawn[0].size}");
Engine.DrawGizmosSelected(panic.gameObject);
Console.WriteLine($"TopographicPanicController selected in the editor: spawn area cubes {Gizmos.drawn.Count}, size {Gizmos.drawn[0].size}");

Console.WriteLine("Log panel, newest at top:");
Console.WriteLine(logText.text);

DemosceneManager.ExitApp();
Console.WriteLine($"Exit: quit={Engine.hasQuit}, scene destroyed={MusicManager.Instance == null}");

static string Bands(Func<int, float> band) => $"{band(0):F3}/{band(1):F3}/{band(2):F3}";
