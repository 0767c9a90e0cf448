// Stand-in for Unity's audio: AudioSource prints what it would play ("[audio] <object>: <clip>"), AudioClip, AudioMixer.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        AudioClip() { }
        public float length { get; private set; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
    }

    public class AudioSource : Behaviour
    {
        [field: SerializeField] public AudioClip clip { get; set; }
        [field: SerializeField] public bool loop { get; set; }
        [field: SerializeField] public bool playOnAwake { get; set; } = true;
        [field: SerializeField] public float volume { get; set; } = 1f;
        bool _playing;
        float _end, _shotEnd = float.NegativeInfinity;

        public bool isPlaying => _playing && (loop || Time.time < _end) || Time.time < _shotEnd;
        public void Play()
        {
            if (!clip || !isActiveAndEnabled) return;
            _playing = true;
            _end = Time.time + clip.length;
            Speak(clip);
        }
        public void Stop() => _playing = false;
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (!clip) { Debug.LogError("PlayOneShot was called with a null AudioClip."); return; }
            _shotEnd = System.MathF.Max(_shotEnd, Time.time + clip.length);
            Speak(clip);
        }
        void Speak(AudioClip c) => System.Console.Out.WriteLine($"[audio] {gameObject.name}: {c.name}");
        void OnEnable() { if (playOnAwake && clip && !_playing) Play(); }
        void OnDisable() => Stop();
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : ScriptableObject
    {
        readonly Dictionary<string, float> _values = new();
        /// <summary>
        /// Any name is stored and true is returned, whereas Unity's AudioMixer returns false when
        /// no exposed parameter has that name.
        /// </summary>
        public bool SetFloat(string name, float value) { _values[name] = value; return true; }
        public bool GetFloat(string name, out float value) => _values.TryGetValue(name, out value);
    }
}
