// Stand-in for the Unity engine's UI, event, scene and audio-mixer modules (stubs/): only the members
// that the game's scripts and the host example call.
using System;

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
    }

    /// <summary>Moves only when the host moves its content, so its velocity stays as set.</summary>
    public class ScrollRect : Behaviour
    {
        public Vector2 velocity;
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
    }

    public interface IBeginDragHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Engine.RequestScene(sceneName);

        public static Scene GetActiveScene() => new Scene { name = Engine.activeScene };

        /// <summary>Host: the builder that makes the scene's objects for LoadScene.</summary>
        public static void Register(string sceneName, Action build) => Engine.scenes[sceneName] = build;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
    }
}
