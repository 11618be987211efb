using System;
using UnityEngine;
using UnityEngine.Playables;
using Xunit;

// The engine's state is static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from an empty scene and destroys what it made.</summary>
public abstract class SceneTest : IDisposable
{
    protected SceneTest() => Engine.Reset();

    public void Dispose() => Engine.Reset();

    /// <summary>The beat clock as the example lays it out.</summary>
    protected static MusicManager Music(int bpm)
    {
        var musicObject = new GameObject("MusicManager");
        var music = musicObject.AddComponent<MusicManager>().Set("bpm", bpm);
        music.timeline = musicObject.AddComponent<PlayableDirector>();
        return music;
    }

    protected static void Run(int frames, float deltaTime = 1f / 16)
    {
        for (int i = 0; i < frames; i++) Engine.Frame(deltaTime);
    }
}
