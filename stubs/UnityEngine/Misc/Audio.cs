// Stands in for Unity's audio: AudioSource, AudioClip, AudioListener, AudioType. There is no sound device:
// clips hold their samples; a playing source advances `time` by Time.deltaTime * pitch each frame and stops at the end.
using System;

namespace UnityEngine
{
    public enum AudioType { UNKNOWN = 0, ACC = 1, AIFF = 2, IT = 10, MOD = 12, MPEG = 13, OGGVORBIS = 14, S3M = 17, WAV = 20, XM = 21, XMA = 22, VAG = 23, AUDIOQUEUE = 24 }
    public enum AudioDataLoadState { Unloaded = 0, Loading = 1, Loaded = 2, Failed = 3 }
    public enum AudioClipLoadType { DecompressOnLoad = 0, CompressedInMemory = 1, Streaming = 2 }

    public sealed class AudioClip : Object
    {
        public delegate void PCMReaderCallback(float[] data);
        public delegate void PCMSetPositionCallback(int position);

        float[] sampleData;
        PCMReaderCallback reader;
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency > 0 ? (float)samples / frequency : 0f;
        public AudioDataLoadState loadState { get; private set; } = AudioDataLoadState.Loaded;
        public AudioClipLoadType loadType => AudioClipLoadType.DecompressOnLoad;
        public bool preloadAudioData => true;
        public bool loadInBackground => false;
        public bool ambisonic => false;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            Create(name, lengthSamples, channels, frequency, stream, null, null);
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream, PCMReaderCallback pcmreadercallback) =>
            Create(name, lengthSamples, channels, frequency, stream, pcmreadercallback, null);
        /// <summary>
        /// The position callback is accepted but never stored or called, and a streamed clip keeps
        /// its reader without ever calling it; Unity calls the reader to fill streamed data and
        /// calls the position callback when the read position moves.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream,
            PCMReaderCallback pcmreadercallback, PCMSetPositionCallback pcmsetpositioncallback)
        {
            if (name == null) throw new NullReferenceException();
            if (lengthSamples <= 0) throw new ArgumentException("Length of created clip must be larger than 0");
            if (channels <= 0) throw new ArgumentException("Number of channels in created clip must be greater than 0");
            if (frequency <= 0) throw new ArgumentException("Frequency in created clip must be greater than 0");
            var c = new AudioClip { samples = lengthSamples, channels = channels, frequency = frequency, reader = pcmreadercallback };
            c.name = name;
            c.sampleData = new float[lengthSamples * channels];
            if (pcmreadercallback != null && !stream) pcmreadercallback(c.sampleData);
            return c;
        }

        public bool GetData(float[] data, int offsetSamples)
        {
            if (sampleData == null || data == null) return false;
            int start = offsetSamples * channels, n = Math.Min(data.Length, sampleData.Length);
            for (int i = 0; i < n; i++) data[i] = sampleData[(start + i) % sampleData.Length];
            return true;
        }
        public bool SetData(float[] data, int offsetSamples)
        {
            if (sampleData == null || data == null) return false;
            if (offsetSamples < 0 || offsetSamples >= samples) throw new ArgumentException("AudioClip.SetData failed; invalid offsetSamples");
            int start = offsetSamples * channels;
            for (int i = 0; i < data.Length; i++) sampleData[(start + i) % sampleData.Length] = data[i];
            return true;
        }
        public bool LoadAudioData() { loadState = AudioDataLoadState.Loaded; return true; }
        public bool UnloadAudioData() { loadState = AudioDataLoadState.Unloaded; return true; }
    }

    public class AudioSource : Behaviour
    {
        AudioClip _clip;
        [NonSerialized] float _time;
        [NonSerialized] bool playing, paused;
        [NonSerialized] float delay, oneShotLeft;

        public AudioClip clip { get => _clip; set { if (_clip != value) { Stop(); _clip = value; } } }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public float panStereo { get; set; }
        public int priority { get; set; } = 128;
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public bool ignoreListenerPause { get; set; }
        public bool ignoreListenerVolume { get; set; }
        public bool bypassEffects { get; set; }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
        public bool isPlaying => playing || oneShotLeft > 0;
        public float time
        {
            get => _time;
            set => _time = Mathf.Clamp(value, 0f, _clip != null ? _clip.length : 0f);
        }
        public int timeSamples
        {
            get => _clip != null ? (int)(_time * _clip.frequency) : 0;
            set => time = _clip != null ? (float)value / _clip.frequency : 0f;
        }

        void Awake() { if (playOnAwake && _clip != null) Play(); }

        public void Play() { if (_clip == null) return; if (!paused) _time = 0; playing = true; paused = false; delay = 0; }
        public void Play(ulong delaySamples) { Play(); delay = _clip != null ? (float)delaySamples / 44100f : 0; }
        public void PlayDelayed(float delay) { Play(); this.delay = Math.Max(0, delay); }
        public void PlayScheduled(double time) { Play(); delay = Math.Max(0f, (float)(time - AudioSettings.dspTime)); }
        public void Stop() { playing = paused = false; _time = 0; }
        public void Pause() { if (playing) { playing = false; paused = true; } }
        public void UnPause() { if (paused) { paused = false; playing = true; } }
        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
        /// <summary>
        /// volumeScale is ignored here, while Unity scales the one-shot's volume by it; only the
        /// clip length is kept, so isPlaying stays true until the longest pending one-shot has run
        /// out.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale) { if (clip == null) throw new NullReferenceException("PlayOneShot was called with a null AudioClip."); oneShotLeft = Math.Max(oneShotLeft, clip.length); }
        /// <summary>
        /// Both overloads do nothing, while Unity creates a temporary object with an AudioSource at
        /// the position, plays the clip and destroys the object when the clip ends.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }

        void Update()
        {
            float dt = Time.deltaTime;
            if (AudioListener.pause && !ignoreListenerPause) return;
            if (oneShotLeft > 0) oneShotLeft = Math.Max(0, oneShotLeft - dt * Math.Abs(pitch));
            if (!playing || _clip == null) return;
            if (delay > 0) { delay -= dt; return; }
            _time += dt * Math.Abs(pitch);
            float len = _clip.length;
            if (_time >= len)
            {
                if (loop && len > 0) _time %= len;
                else { playing = false; _time = 0; }
            }
        }
        void OnDisable() => Stop();
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    public sealed class AudioSettings
    {
        static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        public static double dspTime => clock.Elapsed.TotalSeconds;
        public static int outputSampleRate { get; set; } = 48000;
        public static AudioSpeakerMode speakerMode { get; set; } = AudioSpeakerMode.Stereo;
    }
    public enum AudioSpeakerMode { Mono = 1, Stereo = 2, Quad = 3, Surround = 4, Mode5point1 = 5, Mode7point1 = 6, Prologic = 7 }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }
}
