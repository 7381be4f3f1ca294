// Stand-in for the Unity engine's built-in components and assets (stubs/): they keep what the scripts
// set, and sounds, animator triggers and particles print a line instead of being heard or drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>A placeholder image: a name and a size in world units.</summary>
    public class Sprite : Object
    {
        /// <summary>
        /// A settable field that defaults to a one-unit square, whereas Unity's Sprite.bounds is
        /// read-only and derived from the sprite's rect and pixels per unit.
        /// </summary>
        public Bounds bounds = new Bounds(Vector3.zero, Vector3.one);
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        public float aspect => Screen.width / (float)Screen.height;

        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main => Engine.Live<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera");
    }

    public class Animator : Behaviour
    {
        [NonSerialized] private Dictionary<string, bool> bools;

        public void SetTrigger(string name) => Engine.Print($"{gameObject.name} animator: {name}");

        public void SetBool(string name, bool value) => (bools ??= new Dictionary<string, bool>())[name] = value;

        /// <summary>
        /// An unknown parameter gives false silently here; Unity also returns false but logs a
        /// warning that the parameter does not exist.
        /// </summary>
        public bool GetBool(string name) => bools != null && bools.TryGetValue(name, out bool value) && value;
    }

    public class ParticleSystem : Component
    {
        private Color startColor = Color.white;

        public MainModule main => new MainModule(this);

        public void Play() => Engine.Print($"{gameObject.name} particles play");

        public struct MainModule
        {
            private readonly ParticleSystem system;

            internal MainModule(ParticleSystem system) => this.system = system;

            public Color startColor { get => system.startColor; set => system.startColor = value; }
        }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        public float volume = 1f;
        public float pitch = 1f;

        public void Play() => Sound(clip);

        public void PlayOneShot(AudioClip clip) => Sound(clip);

        private void Sound(AudioClip clip) => Engine.Print($"sound: {clip?.name} (volume {volume:0.00}, pitch {pitch:0.00})");
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) => this.text = text;

        public string text { get; }
    }
}
