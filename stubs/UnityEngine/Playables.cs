// Stand-in for UnityEngine.Playables: a timeline director that keeps its play state in game time.
namespace UnityEngine.Playables
{
    public enum PlayState
    {
        Paused,
        Playing
    }

    public class PlayableDirector : Behaviour
    {
        public double duration;
        public bool playOnAwake = true;
        private double started = -1;
        private PlayState playState = PlayState.Paused;

        public PlayState state
        {
            get
            {
                if (playState == PlayState.Playing && duration > 0 && Time.time - started >= duration)
                    playState = PlayState.Paused;
                return playState;
            }
        }

        public double time
        {
            get { return started < 0 ? 0 : Time.time - started; }
        }

        private void OnEnable()
        {
            if (playOnAwake)
                Play();
        }

        public void Play()
        {
            started = Time.time;
            playState = PlayState.Playing;
        }

        public void Stop()
        {
            started = -1;
            playState = PlayState.Paused;
        }

        public void Pause()
        {
            playState = PlayState.Paused;
        }
    }
}
