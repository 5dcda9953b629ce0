/*
 * Settings window. The music and sound sliders start from the volumes in UserManager and write
 * every change back to it. The Google sign-in area is refreshed each frame so the sign-in button,
 * the signed-in panel and the display name follow the current sign-in state.
 */
using UnityEngine;
using UnityEngine.UI;

public class UserSettingsScript : MonoBehaviour
{
    LocalizedText ErrorTextLocalization;
	public Slider MusicVolumeSlider;
	public Slider SoundsVolumeSlider;

    public Button GoogleSignInBtn;
    public Text GoogleDisplayName;
    public GameObject AlreadySignedInPanel;

	private AudioSource UIAudioSource;
	
    void Awake()
	{
		UIAudioSource = GameObject.FindWithTag("UIAudioSource").GetComponent<AudioSource>();
	}

	public void PlayUISound()
	{
		UIAudioSource.Play();
	}

	// Use this for initialization
	void Start ()
    {
		// Listeners are added before the stored volumes are loaded, so setting a value that
		// differs from the slider's current one raises onValueChanged and writes the same value
		// back to UserManager.
		MusicVolumeSlider.onValueChanged.AddListener(MusicSliderValueChanged);
		SoundsVolumeSlider.onValueChanged.AddListener(SoundsSliderValueChanged);

		MusicVolumeSlider.value = UserManager.GetInstance().GetMusicVolume();
		SoundsVolumeSlider.value = UserManager.GetInstance().GetSoundsVolume();

        if (UserManager.GetInstance().GetIsGoogleSignedIn())
        {
            GoogleDisplayName.text = UserManager.GetInstance().GetGoogleDisplayName();
        }
        else
        {
            GoogleDisplayName.text = string.Empty;
        }
        
        GoogleSignInBtn.onClick.AddListener(OnGoogleSignInClick);
    }
	
	private void OnGoogleSignInClick()
    {
        UserManager.GetInstance().SignInWithGoogle();
    }

    private void OnGoogleSignOutClick()
    {
        // Any exception from SignOutGoogle is logged with Debug.LogException and not rethrown.
        try
        {
            UserManager.GetInstance().SignOutGoogle();
        }
        catch(System.Exception ex)
        {
            Debug.LogException(ex);            
        }
    }

    // Update is called once per frame
    void Update ()
    {
        // Polling every frame picks up sign-in results that arrive later, since no sign-in event
        // is subscribed here.
        if (UserManager.GetInstance().GetIsGoogleSignedIn())
        {
            GoogleSignInBtn.gameObject.SetActive(false);
            AlreadySignedInPanel.SetActive(true);
            GoogleDisplayName.text = UserManager.GetInstance().GetGoogleDisplayName();
        }
        else
        {
            GoogleSignInBtn.gameObject.SetActive(true);
            AlreadySignedInPanel.SetActive(false);
            GoogleDisplayName.text = string.Empty;
        }
    }

	private void MusicSliderValueChanged(float volume)
	{
		UserManager.GetInstance().SetMusicVolume(volume);
	}

	private void SoundsSliderValueChanged(float volume)
	{
		UserManager.GetInstance().SetSoundsVolume(volume);
	}
}
