// Stand-in for UnityEngine.AudioSource: playback state in game time, no sound.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool playOnAwake = true;
        private bool playing;

        // How many times Play/PlayOneShot ran (for tests).
        public int PlayCount { get; private set; }

        private void OnEnable()
        {
            if (playOnAwake && clip != null && !playing)
                Play();
        }

        private void OnDisable()
        {
            playing = false;
        }

        public void Play()
        {
            playing = true;
            PlayCount++;
        }

        public void PlayOneShot(AudioClip clip)
        {
            PlayOneShot(clip, 1f);
        }

        /// <summary>
        /// Ignores the clip and volumeScale; only PlayCount changes.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            PlayCount++;
        }

        public void Stop()
        {
            playing = false;
        }
    }
}
