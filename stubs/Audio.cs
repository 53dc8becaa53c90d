// Stand-ins for the Unity engine's audio, not the engine itself: no sound is made, but a source's
// play position advances with game time at the clip's rate, so the scripts see tracks play, end and loop.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public int samples, channels, frequency;

        /// <summary>A blank placeholder clip of the given length.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        private AudioClip playing;
        private double position;
        private float sourceVolume = 1;
        public float pitch = 1;
        public bool isPlaying { get; private set; }

        public AudioClip clip {
            get => playing;
            set {
                playing = value;
                position = 0;
                isPlaying = false;
            }
        }

        public float volume {
            get => sourceVolume;
            set => sourceVolume = Mathf.Clamp(value, 0, 1);
        }

        public int timeSamples {
            get => (int)position;
            set => position = value;
        }

        /// <summary>Plays on from timeSamples; with no clip it does nothing.</summary>
        public void Play() => isPlaying = !(playing is null);

        public void Pause() => isPlaying = false;

        private void Update() {
            if (!isPlaying) {
                return;
            }
            position += Time.deltaTime * playing.frequency * pitch;
            if (position >= playing.samples) {
                isPlaying = false;
                position = 0;
            }
        }
    }

    public class AudioLowPassFilter : Behaviour
    {
        public float cutoffFrequency = 5000;
    }
}
