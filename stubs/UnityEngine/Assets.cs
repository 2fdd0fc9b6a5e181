// Stand-in for Unity's engine (UnityEngine), which can't be had here: assets and Resources. Missing art and
// sound are blank placeholders named after their path; data files shipped with the game are read as text.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        Color[] m_Pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            m_Pixels = new Color[width * height];
        }

        /// <summary>Reads from the screen that the engine rendered (see EngineHost.PaintScreen).</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                {
                    int tx = destX + x, ty = destY + y;
                    if (tx < width && ty < height) m_Pixels[ty * width + tx] = Screen.ReadPixel((int)source.x + x, (int)source.y + y);
                }
        }
        /// <summary>
        /// Does nothing here, where Unity uploads the changed pixels to the GPU; GetPixel reads the
        /// stored array directly, so no Apply is needed before reading.
        /// </summary>
        public void Apply() { }
        public Color GetPixel(int x, int y)
        {
            x = Mathf.Clamp(x, 0, width - 1);
            y = Mathf.Clamp(y, 0, height - 1);
            return m_Pixels[y * width + x];
        }
    }

    public class Sprite : Object
    {
        /// <summary>
        /// Always a 100 by 100 rectangle at the origin, where Unity gives the sprite's own
        /// rectangle within its texture.
        /// </summary>
        public Rect rect => new Rect(0, 0, 100, 100);
        public static Sprite Blank(string name) => new Sprite { name = name };
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
        public override string ToString() => text;
    }

    public enum AudioDataLoadState { Unloaded, Loading, Loaded, Failed }

    public class AudioClip : Object
    {
        public float length { get; private set; } = 1f;
        public AudioDataLoadState loadState => AudioDataLoadState.Loaded;
        public static AudioClip Blank(string name, float length = 1f) => new AudioClip { name = name, length = length };
    }

    public class AnimationClip : Object
    {
        public float length => 1f;
    }

    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

    /// <summary>Plays nothing aloud: it keeps the clip, volume and pitch, and plays for the clip's length.</summary>
    public class AudioSource : Behaviour
    {
        float m_StartTime;
        bool m_Playing;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public float spread { get; set; }
        public AudioRolloffMode rolloffMode { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;

        public bool isPlaying => m_Playing && clip != null && (loop || Time.time - m_StartTime < clip.length / Math.Max(0.01f, pitch));
        public void Play() => Play(0);
        /// <summary>
        /// The delay is ignored and playback starts at once, where Unity waits that many samples
        /// before playing.
        /// </summary>
        public void Play(ulong delay)
        {
            m_Playing = true;
            m_StartTime = Time.time;
        }
        public void Stop() => m_Playing = false;
    }

    public static class Resources
    {
        static readonly string[] s_TextExtensions = { ".txt", ".csv", ".json", ".xml", ".bytes" };

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type type)
        {
            string name = Path.GetFileName(path);
            // Sprites and audio clips are made up for any path and are never null, where Unity
            // returns null for an asset it cannot find.
            if (type == typeof(Sprite)) return Sprite.Blank(name);
            if (type == typeof(AudioClip)) return AudioClip.Blank(name);
            foreach (string ext in s_TextExtensions)
            {
                string file = Path.Combine(EngineHost.ResourcesPath, path + ext);
                if (File.Exists(file)) return new TextAsset(File.ReadAllText(file)) { name = name };
            }
            return null;
        }

        /// <summary>The frames of an animation: two blank sprites named after the path.</summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            if (typeof(T) != typeof(Sprite)) return new T[0];
            string name = Path.GetFileName(path);
            return Enumerable.Range(0, 2).Select(i => (T)(Object)Sprite.Blank(name + "_" + i)).ToArray();
        }
    }

    public class CanvasRenderer : Component
    {
        Color m_Color = Color.white;
        public void SetColor(Color color) => m_Color = color;
        public void SetAlpha(float alpha) => m_Color.a = alpha;
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public abstract class PropertyAttribute : Attribute { }
    public class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
    public class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }
    public class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }
}
