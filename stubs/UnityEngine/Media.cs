// Stand-in for the game engine's images, sounds and loaders: textures decode PNG and JPEG through
// StbImageSharp, clips read WAV headers and OGG through NVorbis, sources play for the clip's length
// in engine time (a looping one until stopped), and the screen capture writes a blank PNG of the
// screen's size (nothing is drawn).
using System;
using System.IO;
using StandIn;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        /// <summary>
        /// Decodes only to learn the width and height and keeps no pixels; Unity's LoadImage loads
        /// the image into the texture.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            try
            {
                var image = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
                width = image.Width;
                height = image.Height;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
            => new Sprite { texture = texture, rect = rect, pivot = pivot };
    }

    public class AudioClip : Object
    {
        public float length { get; internal set; }
        public int frequency { get; internal set; }
        public int channels { get; internal set; }

        /// <summary>Reads a WAV or an OGG file's length, rate and channels; null when it is neither.</summary>
        internal static AudioClip Load(string path)
        {
            using var stream = File.OpenRead(path);
            var reader = new BinaryReader(stream);
            var magic = new string(reader.ReadChars(4));
            stream.Position = 0;
            if (magic == "OggS")
            {
                using var vorbis = new NVorbis.VorbisReader(stream, false);
                return new AudioClip { length = (float)vorbis.TotalTime.TotalSeconds, frequency = vorbis.SampleRate, channels = vorbis.Channels };
            }
            if (magic != "RIFF") return null;
            stream.Position = 12;
            int channels = 0, rate = 0, blockAlign = 0;
            while (stream.Position + 8 <= stream.Length)
            {
                var id = new string(reader.ReadChars(4));
                int size = reader.ReadInt32();
                long next = stream.Position + size + (size & 1);
                if (id == "fmt ")
                {
                    reader.ReadInt16();
                    channels = reader.ReadInt16();
                    rate = reader.ReadInt32();
                    reader.ReadInt32();
                    blockAlign = reader.ReadInt16();
                }
                else if (id == "data" && blockAlign > 0)
                {
                    return new AudioClip { length = (float)size / blockAlign / rate, frequency = rate, channels = channels };
                }
                stream.Position = next;
            }
            return null;
        }
    }

    public enum AudioType { UNKNOWN, WAV, OGGVORBIS }

    public enum AudioSpeakerMode { Mono = 1, Stereo = 2 }

    public static class AudioSettings
    {
        /// <summary>
        /// This rate is fixed; Unity reports the audio device's actual output rate.
        /// </summary>
        public static int outputSampleRate => 48000;
        public static AudioSpeakerMode speakerMode => AudioSpeakerMode.Stereo;
    }

    public class AudioListener : Behaviour { }

    public class AudioSource : Behaviour
    {
        [SerializeField] private float m_Volume = 1;
        [SerializeField] private float m_Pitch = 1;
        [SerializeField] private AudioClip m_Clip;
        private bool playing;
        private float startTime;

        public AudioClip clip { get => m_Clip; set => m_Clip = value; }
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        public float pitch { get => m_Pitch; set => m_Pitch = value; }
        public bool loop { get; set; }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
        public bool isPlaying => playing && clip != null && (loop || (Time.time - startTime) * pitch < clip.length);

        /// <summary>
        /// Only records the start time, and no sound is produced, where Unity plays the clip
        /// through the audio system.
        /// </summary>
        public void Play()
        {
            playing = true;
            startTime = Time.time;
        }

        public void Stop() => playing = false;
    }

    public static class ScreenCapture
    {
        public static void CaptureScreenshot(string filename)
        {
            int width = Screen.width, height = Screen.height;
            void Write()
            {
                Player.EndOfFrame -= Write;
                using var stream = File.Create(filename);
                new StbImageWriteSharp.ImageWriter().WritePng(new byte[width * height * 4], width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
            }
            Player.EndOfFrame += Write;
        }
    }

    /// <summary>Loads a file:// address at once.</summary>
    public class WWW : CustomYieldInstruction
    {
        readonly string path;
        public WWW(string url) { path = new Uri(url).LocalPath; }
        public override bool keepWaiting => false;
        public string text => File.ReadAllText(path);
        public Texture2D texture
        {
            get
            {
                var texture = new Texture2D(2, 2);
                texture.LoadImage(File.ReadAllBytes(path));
                return texture;
            }
        }
    }
}

namespace UnityEngine.Audio
{
    /// <summary>A mixer group a source's output is routed to; nothing is mixed here.</summary>
    public class AudioMixerGroup : Object { }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler { }

    public class DownloadHandlerAudioClip : DownloadHandler
    {
        internal AudioClip clip;
        public static AudioClip GetContent(UnityWebRequest request) => ((DownloadHandlerAudioClip)request.downloadHandler).clip;
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest : IDisposable
    {
        public string url { get; }
        public DownloadHandler downloadHandler { get; }
        public string error { get; private set; }

        internal UnityWebRequest(string url, DownloadHandler handler) { this.url = url; downloadHandler = handler; }

        /// <summary>
        /// Loads the file before returning, so the request is finished at once; Unity's request
        /// runs in the background.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            try
            {
                ((DownloadHandlerAudioClip)downloadHandler).clip = AudioClip.Load(new Uri(url).LocalPath);
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            return new UnityWebRequestAsyncOperation();
        }

        public void Dispose() { }
    }

    public static class UnityWebRequestMultimedia
    {
        /// <summary>
        /// audioType is ignored and the file's own first four bytes choose WAV or OGG; Unity
        /// decodes by the given type.
        /// </summary>
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType)
            => new UnityWebRequest(uri, new DownloadHandlerAudioClip());
    }
}
