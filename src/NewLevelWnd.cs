/*
 * Shows a level-up panel whenever UserManager raises HasNewLevel. Update polls the flag each frame
 * and clears it at once, so the texts are filled and the sound is played a single time per raise.
 * The panel is hidden in Start and is not hidden again by this class.
 */
using UnityEngine;
using UnityEngine.UI;

public class NewLevelWnd : MonoBehaviour
{
    public Transform         Panel;
    public Text              LevelVal;
    public Text              MoneyReward;
    public Text              GoldReward;
    public Transform         GoldText;
    public AudioClip         NewLevelMusic;
    AudioSource              UIAudioSource;
    void Awake()
    {
        // This needs an object tagged UIAudioSource in the scene when Awake runs.
        UIAudioSource = GameObject.FindWithTag("UIAudioSource").GetComponent<AudioSource>();
    }
    void Start()
    {
        Panel.gameObject.SetActive(false);
    }

    void Update()
    {
        if (!UserManager.GetInstance().HasNewLevel)
            return;
        UserManager.GetInstance().HasNewLevel = false;
        LevelVal.text = UserManager.GetInstance().GetLevel().ToString();
        MoneyReward.text = UserManager.GetInstance().MoneyReward.ToString();
        // A zero gold reward hides both the value and its label.
        if (UserManager.GetInstance().GoldReward != 0)
        {
            GoldReward.text = UserManager.GetInstance().GoldReward.ToString();
            GoldReward.gameObject.SetActive(true);
            GoldText.gameObject.SetActive(true);
        }
        else
        {
            GoldReward.gameObject.SetActive(false);
            GoldText.gameObject.SetActive(false);
        }
        UIAudioSource.PlayOneShot(NewLevelMusic);
        Panel.gameObject.SetActive(true);
        Panel.SetAsLastSibling();
    }
}
