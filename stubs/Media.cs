// The engine's stand-in (not the engine): sound and art. Nothing is played or drawn; sources keep the
// state that the scripts read (what plays, how loud, until when).
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = lengthSamples / (float)frequency };
        }
    }

    /// <summary>isPlaying runs from Play until Stop, or until the clip's length has passed in unscaled time when it does not loop.</summary>
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public float time;
        public bool playOnAwake = true;
        public float spatialBlend;

        bool playing;
        double playEnd;
        readonly List<double> shotEnds = new List<double>();

        public bool isPlaying
        {
            get
            {
                double now = Time.unscaledTimeExact;
                shotEnds.RemoveAll(end => end <= now);
                return shotEnds.Count > 0 || (playing && clip && (loop || now < playEnd));
            }
        }

        public void Play()
        {
            playing = true;
            // The end time ignores pitch, so a clip at pitch 2 still counts as playing for its
            // full length here, whereas Unity plays it through in half the time.
            if (clip) playEnd = Time.unscaledTimeExact + clip.length - time;
        }

        public void Stop()
        {
            playing = false;
            shotEnds.Clear();
        }

        public void PlayOneShot(AudioClip shot, float volumeScale)
        {
            if (shot) shotEnds.Add(Time.unscaledTimeExact + shot.length);
        }
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1f;
    }

    public sealed class Texture2D : Object
    {
        public readonly int width, height;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public sealed class Sprite : Object
    {
        public Rect rect { get; private set; }

        /// <summary>
        /// The texture and pivot are dropped in this stub, while Unity's sprite keeps both.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { rect = rect }; }
    }

    public sealed class Font : Object
    {
        public Font(string name) { this.name = name; }
    }

    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum HorizontalWrapMode { Wrap, Overflow }
    public enum VerticalWrapMode { Truncate, Overflow }
}
