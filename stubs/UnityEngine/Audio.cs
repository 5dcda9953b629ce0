// Stand-in for UnityEngine.AudioSource: playback state in game time, no sound.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool mute;
        public bool playOnAwake = true;
        private bool playing;
        private double startTime;

        // How many times Play/PlayOneShot ran, and the last clip given to PlayOneShot (for tests).
        public int PlayCount { get; private set; }
        public AudioClip LastOneShot { get; private set; }

        private void OnEnable()
        {
            if (playOnAwake && clip != null && !playing)
                Play();
        }

        private void OnDisable()
        {
            playing = false;
        }

        public bool isPlaying
        {
            get
            {
                if (!playing || clip == null)
                    return false;
                return loop || clip.length <= 0f || Time.time - startTime < clip.length;
            }
        }

        public float time
        {
            get { return playing ? (float)(Time.time - startTime) : 0f; }
            set { startTime = Time.time - value; }
        }

        public void Play()
        {
            playing = true;
            startTime = Time.time;
            PlayCount++;
        }

        public void Play(ulong delay)
        {
            Play();
        }

        public void PlayOneShot(AudioClip clip)
        {
            PlayOneShot(clip, 1f);
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            LastOneShot = clip;
            PlayCount++;
        }

        public void Stop()
        {
            playing = false;
        }

        public void Pause()
        {
            playing = false;
        }

        public void UnPause()
        {
            playing = true;
        }
    }
}
