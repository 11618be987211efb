// Stand-in for Unity's API (UnityEngine), not the engine: the inspector attributes, Time, Debug,
// Application, WaitForEndOfFrame and the audio listener, with only the members that the scripts,
// the example and the tests call.
using System;
using System.Diagnostics;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field)] public class ColorUsageAttribute : Attribute { public ColorUsageAttribute(bool showAlpha, bool hdr) { } }
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public class ExecuteAlways : Attribute { }

    public static class Time
    {
        static readonly Stopwatch sinceStartup = Stopwatch.StartNew();
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float realtimeSinceStartup => (float)sinceStartup.Elapsed.TotalSeconds;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Application
    {
        /// <summary>True while the scene runs; set it false to run as the editor does outside play mode.</summary>
        public static bool isPlaying { get; set; } = true;

        public static void Quit() => Engine.Quit();
    }

    public sealed class WaitForEndOfFrame { }

    public enum FFTWindow { BlackmanHarris }

    public static class AudioListener
    {
        /// <summary>What the listener hears now, standing for the engine's audio; set by the example or a test.</summary>
        public static float[] spectrum;

        public static void GetSpectrumData(float[] samples, int channel, FFTWindow window)
        {
            Array.Clear(samples);
            if (spectrum != null) Array.Copy(spectrum, samples, Math.Min(spectrum.Length, samples.Length));
        }
    }
}
