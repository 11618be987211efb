// Stand-in for Unity's API (UnityEngine.UI, TMPro, UnityEngine.Playables), not the engine: UI and
// timeline components that hold their values, with only the members that the scripts, the example
// and the tests call.
namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }
}

namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public Color color = new Color(1f, 1f, 1f);
    }
}

namespace TMPro
{
    using UnityEngine;

    /// <summary>A font asset; the fonts themselves are placeholders with a name.</summary>
    public class TMP_FontAsset : Object { }

    public class TextMeshProUGUI : MonoBehaviour
    {
        public string text = "";
        public Color color = new Color(1f, 1f, 1f);
        public TMP_FontAsset font;
    }
}

namespace UnityEngine.Playables
{
    public enum PlayState { Paused, Playing }

    /// <summary>Plays a timeline; the timeline and its music are assets and are not rebuilt.</summary>
    public class PlayableDirector : Behaviour
    {
        public PlayState state { get; private set; }
        public void Play() => state = PlayState.Playing;
    }
}

// The scripts only import these namespaces; a type is needed for each to exist outside this assembly.
namespace UnityEngine.SceneManagement { internal static class Placeholder { } }
namespace UnityEngine.Video { internal static class Placeholder { } }
