// Stand-in for the engine's textures, sprites, renderers, animator and audio: they keep their state, nothing is drawn or heard.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// Unlike Unity, which stores the colour in the texture's pixel data, this stub's empty
        /// body drops it, so nothing written here can be read back.
        /// </summary>
        public void SetPixel(int x, int y, Color color) { }

        public void Apply() { }
    }

    public struct Bounds
    {
        public Vector3 size;
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public Bounds bounds
        {
            get { return new Bounds { size = new Vector3(rect.width / 100f, rect.height / 100f, 0) }; }
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // Pivot is ignored, and bounds assume a fixed 100 pixels per unit, Unity's default for
            // Sprite.Create.
            return new Sprite { texture = texture, rect = rect };
        }
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
    }

    public class LineRenderer : Behaviour
    {
        public Vector3[] positions = new Vector3[2];

        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
    }

    public class Canvas : Behaviour
    {
        public int sortingOrder;
    }

    public class Animator : Behaviour
    {
        public string state;
        public readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void Play(string stateName) { state = stateName; }

        public void SetBool(string name, bool value) { bools[name] = value; }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1;
        public bool mute;
        public readonly List<AudioClip> played = new List<AudioClip>();

        public void Play() { }

        public void Stop() { }

        public void PlayOneShot(AudioClip clip) { played.Add(clip); }
    }
}
