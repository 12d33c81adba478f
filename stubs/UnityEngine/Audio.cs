// Stand-in for the Unity engine's audio: clips hold their samples (made in code or read from WAV
// bytes), sources play them against game time without any sound output.
using System;
using System.IO;

namespace UnityEngine
{
    public enum AudioType { MPEG }

    public enum AudioDataLoadState { Loading, Loaded }

    public class AudioClip : Object
    {
        float[] data;

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length { get { return (float)samples / frequency; } }
        /// <summary>
        /// Always Loaded: every clip here holds its samples from creation.
        /// </summary>
        public AudioDataLoadState loadState { get { return AudioDataLoadState.Loaded; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };
        }

        public bool SetData(float[] source, int offsetSamples)
        {
            Array.Copy(source, 0, data, offsetSamples * channels, Math.Min(source.Length, data.Length - offsetSamples * channels));
            return true;
        }

        internal float Sample(int index, int channel)
        {
            return index >= 0 && index < samples ? data[index * channels + Math.Min(channel, channels - 1)] : 0;
        }

        /// <summary>
        /// Reads RIFF PCM (8 or 16 bit); null when the bytes are not such a file.
        /// </summary>
        internal static AudioClip FromWav(byte[] bytes)
        {
            if (bytes == null || bytes.Length < 12) return null;
            var reader = new BinaryReader(new MemoryStream(bytes));
            if (new string(reader.ReadChars(4)) != "RIFF") return null;
            reader.ReadInt32();
            if (new string(reader.ReadChars(4)) != "WAVE") return null;
            int channels = 0, frequency = 0, bits = 0;
            while (reader.BaseStream.Position + 8 <= bytes.Length)
            {
                var chunk = new string(reader.ReadChars(4));
                var size = reader.ReadInt32();
                var next = reader.BaseStream.Position + size;
                if (chunk == "fmt ")
                {
                    if (reader.ReadInt16() != 1) return null;
                    channels = reader.ReadInt16();
                    frequency = reader.ReadInt32();
                    reader.ReadInt32();
                    reader.ReadInt16();
                    bits = reader.ReadInt16();
                }
                else if (chunk == "data" && channels > 0 && (bits == 8 || bits == 16))
                {
                    size = (int)Math.Min(size, bytes.Length - reader.BaseStream.Position);
                    var values = new float[size / (bits / 8)];
                    for (int i = 0; i < values.Length; i++)
                    {
                        values[i] = bits == 16 ? reader.ReadInt16() / 32768f : (reader.ReadByte() - 128) / 128f;
                    }
                    var clip = Create(string.Empty, values.Length / channels, channels, frequency, false);
                    clip.data = values;
                    return clip;
                }
                reader.BaseStream.Position = next + (size & 1);
            }
            return null;
        }
    }

    public static class AudioListener
    {
        /// <summary>
        /// While paused, no source advances.
        /// </summary>
        public static bool pause { get; set; }
    }

    public class AudioSource : Behaviour
    {
        bool playing;
        float oneShotUntil;
        AudioClip current;

        public AudioClip clip
        {
            get { return current; }
            set
            {
                current = value;
                time = 0;
            }
        }

        public float volume = 1;
        public bool loop;
        public bool mute;
        public float time;

        public bool isPlaying { get { return playing || Time.time < oneShotUntil; } }

        public void Play() { playing = clip != null; }

        public void Stop()
        {
            playing = false;
            time = 0;
        }

        /// <summary>
        /// volumeScale is ignored and a one-shot only keeps isPlaying true for the clip's length;
        /// its samples never reach GetOutputData, unlike Unity's output, which mixes them in.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1)
        {
            if (clip != null) oneShotUntil = Math.Max(oneShotUntil, Time.time + clip.length);
        }

        /// <summary>
        /// The clip's samples from the play position on, at the source's volume; as in the engine,
        /// an array length that is not a power of two is refused with an error.
        /// </summary>
        public void GetOutputData(float[] samples, int channel)
        {
            if ((samples.Length & (samples.Length - 1)) != 0)
            {
                Debug.LogError("GetOutputData: the array length must be a power of two");
                return;
            }
            var position = clip == null ? 0 : (int)(time * clip.frequency);
            for (int i = 0; i < samples.Length; i++)
            {
                samples[i] = playing && !mute && !AudioListener.pause ? clip.Sample(position + i, channel) * volume : 0;
            }
        }

        /// <summary>
        /// The play position moves only when Engine.Frame passes its deltaTime here, not with real
        /// audio output.
        /// </summary>
        internal void Advance(float deltaTime)
        {
            if (!playing || AudioListener.pause) return;
            time += deltaTime;
            if (time < clip.length) return;
            if (loop) time %= clip.length;
            else Stop();
        }
    }
}
