// Stand-in for Unity's AudioClip, AudioSource and AudioListener: silent clips and play state over game time, no sound.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        private AudioClip() { }

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        private bool mPlaying;
        private bool mPaused;
        private float mStartedAt;
        private float mPausedAt;
        private float mOneShotEnd = -1f;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public int priority { get; set; } = 128;
        public float spatialBlend { get; set; }

        public bool isPlaying
        {
            get
            {
                if (mOneShotEnd >= 0f && Time.unscaledTime < mOneShotEnd) return true;
                if (!mPlaying || mPaused) return false;
                if (loop) return true;
                if (Elapsed() < Length()) return true;
                mPlaying = false;
                return false;
            }
        }

        public float time
        {
            get
            {
                if (!mPlaying) return 0f;
                float t = Elapsed();
                return loop && Length() > 0f ? t % Length() : System.Math.Min(t, Length());
            }
            set
            {
                float now = mPaused ? mPausedAt : Time.unscaledTime;
                mStartedAt = now - value / (pitch == 0f ? 1f : System.Math.Abs(pitch));
            }
        }

        public void Play()
        {
            if (!enabled || gameObject == null || !gameObject.activeInHierarchy) return;
            mPlaying = clip != null;
            mPaused = false;
            mStartedAt = Time.unscaledTime;
        }

        /// <summary>
        /// The delay is ignored and playback starts at once, whereas Unity waits the given number
        /// of samples before it starts.
        /// </summary>
        public void Play(ulong delay) => Play();

        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);

        /// <summary>
        /// volumeScale is ignored and nothing is heard; the one-shot only moves forward the time
        /// until which isPlaying reports true.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null || !enabled) return;
            mOneShotEnd = System.Math.Max(mOneShotEnd, Time.unscaledTime + clip.length);
        }

        public void Stop()
        {
            mPlaying = false;
            mPaused = false;
            mOneShotEnd = -1f;
        }

        public void Pause()
        {
            if (!mPlaying || mPaused) return;
            mPaused = true;
            mPausedAt = Time.unscaledTime;
        }

        public void UnPause()
        {
            if (!mPaused) return;
            mPaused = false;
            mStartedAt += Time.unscaledTime - mPausedAt;
        }

        private float Length() => clip != null ? clip.length : 0f;
        private float Elapsed() => ((mPaused ? mPausedAt : Time.unscaledTime) - mStartedAt) * System.Math.Abs(pitch);
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }
}
