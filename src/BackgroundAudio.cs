using UnityEngine;

/// <summary>
/// The music of a scene, played by the AudioSource on the same object (a child of the main
/// camera). The hangar and battle tracks loop; the victory and defeat tracks play once. The volume
/// follows the user's music setting.
/// </summary>
public class BackgroundAudio : MonoBehaviour
{
    public AudioClip HangarMusic;
    public AudioClip BattleMusic;
    public AudioClip VictoryMusic;
    public AudioClip DefeatMusic;

    private AudioSource Source;
    private UserManager SubscribedManager;

    void Start()
    {
        if (UserManager.GetInstance() != null)
        {
            SubscribedManager = UserManager.GetInstance();
            SubscribedManager.OnMusicVolumeChanged += OnMusicVolumeChanged;
        }
        ApplyVolume();
    }

    void OnDestroy()
    {
        if (SubscribedManager != null)
        {
            SubscribedManager.OnMusicVolumeChanged -= OnMusicVolumeChanged;
        }
    }

    public void PlayHangarMusic()
    {
        PlayMusic(HangarMusic, true);
    }

    public void PlayBattleMusic()
    {
        PlayMusic(BattleMusic, true);
    }

    public void PlayVictoryMusic()
    {
        PlayMusic(VictoryMusic, false);
    }

    public void PlayDefeatMusic()
    {
        PlayMusic(DefeatMusic, false);
    }

    /// <summary>
    /// Silences the music until the next Play call.
    /// </summary>
    public void StopMusic()
    {
        AudioSource source = GetSource();
        if (source)
        {
            source.Stop();
        }
    }

    void PlayMusic(AudioClip clip, bool loop)
    {
        // Scripts call this from their Awake, which may come before this object's own, so the
        // source is looked up here.
        AudioSource source = GetSource();
        if (!source)
        {
            Debug.LogWarning("BackgroundAudio: no AudioSource on " + gameObject.name);
            return;
        }
        source.Stop();
        source.clip = clip;
        source.loop = loop;
        ApplyVolume();
        source.Play();
    }

    void OnMusicVolumeChanged(float new_volume)
    {
        AudioSource source = GetSource();
        if (source)
        {
            source.volume = new_volume;
        }
    }

    void ApplyVolume()
    {
        AudioSource source = GetSource();
        if (source && UserManager.GetInstance() != null)
        {
            source.volume = UserManager.GetInstance().GetMusicVolume();
        }
    }

    AudioSource GetSource()
    {
        if (!Source)
        {
            Source = GetComponent<AudioSource>();
        }
        return Source;
    }
}
