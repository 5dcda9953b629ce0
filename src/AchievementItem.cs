/*
 * Shows one achievement as a UI row with its name, description, reward amounts, progress bar,
 * level markers and a claim-reward button. SetAchievement stores the data and redraws it through
 * UpdateData, and OnEnable redraws it again whenever the row becomes active. Start wires the
 * button to send a reward request carrying the achievement's Id. It also subscribes to
 * GameEntryManager's update event, which swaps in newer data with the same Id and redraws.
 * OnDestroy removes that subscription. Claiming changes nothing locally; the row only redraws when
 * such an update arrives.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Achievement item
/// </summary>
public class AchievementItem : MonoBehaviour
{
    [Header("General")]
    public Text Name;
    public Text Description;

    [Header("Reward")]
    public Text GoldReward;
    public Text ExpirienceReward;
    public Button GetRewardBtn;

    [Header("Progress")]
    public ProgressBar Progress;
    public Text ProgressVal;
    public Image[] lvlImages;
    
    /// <summary>
    /// Stays null until SetAchievement is called, and UpdateData returns early while it is null, so
    /// enabling the row first leaves its texts untouched.
    /// </summary>
    private Achievement AchievementData;

    private AudioSource UIAudioSource;

    private Color achivementColorDark = new Color(0.02f, 0.08f, 0.06f, 0.9f);
    private Color achivementColorBright = new Color(0.66f, 0.49f, 0.00f, 1.0f);

    void Awake()
    {
        UIAudioSource = GameObject.FindWithTag("UIAudioSource").GetComponent<AudioSource>();
    }

    public void PlayUISound()
    {
        UIAudioSource.Play();
    }

    public void SetAchievement(Achievement achievement)
    {
        AchievementData = achievement;
        UpdateData();
    }

    private void OnGetReward()
    {
        // Запросить у сервера вознаграждение за достижение
        NetworkManager.GetInstance().Send(new CGetAchievementReward(AchievementData.Id), 3);
    }

    private void UpdateData()
    {
        if (AchievementData == null)
        {
            return;
        }

        Name.text = AchievementData.GetName();
        Description.text = AchievementData.GetDescription();

        GoldReward.text = AchievementData.GoldReward.ToString();
        ExpirienceReward.text = AchievementData.ExpReward.ToString();

        // An EndVal of 0 marks an achievement without counted progress and keeps the division
        // below from dividing by zero. For example, Progress 3 with EndVal 10 shows "3/10" and
        // fills the bar to 0.3.
        if (AchievementData.EndVal != 0)
        {
            ProgressVal.text = AchievementData.Progress.ToString() + '/' + AchievementData.EndVal.ToString();
            Progress.Value = (float)AchievementData.Progress / AchievementData.EndVal;
        }
        else
        {
            Progress.gameObject.SetActive(false);
            ProgressVal.gameObject.SetActive(false);
            GoldReward.gameObject.SetActive(false);
            ExpirienceReward.gameObject.SetActive(false);
            // For uncounted achievements the description stays visible only when there is a
            // nonzero gold reward.
            Description.gameObject.SetActive(AchievementData.GoldReward != 0);
        }

        //Resize
        LayoutRebuilder.ForceRebuildLayoutImmediate(GetComponent<RectTransform>());


        // Pending rewards replace the reward texts with the waiting amounts and turn the reward
        // labels back on, even if the branch above hid them.
        if (AchievementData.ExpRewardWaiting != 0 || AchievementData.GoldRewardWaiting != 0)
        {
            GetRewardBtn.gameObject.SetActive(true);
            GoldReward.text = AchievementData.GoldRewardWaiting.ToString();
            ExpirienceReward.text = AchievementData.ExpRewardWaiting.ToString();
            GoldReward.gameObject.SetActive(true);
            ExpirienceReward.gameObject.SetActive(true);
        }
        else
        {
            GetRewardBtn.gameObject.SetActive(false);
        }

        // The first Level markers are lit, capped at the array length. The second loop lights the
        // rest only when EndVal is 0, so Level 2 of 5 markers with progress gives two bright and
        // three dark markers.
        for (int i = 0; i < AchievementData.Level && i < lvlImages.Length; ++i)
        {
            lvlImages[i].color = achivementColorBright;
        }

        for (int i = AchievementData.Level; i < lvlImages.Length; ++i)
        {
            lvlImages[i].color = (AchievementData.EndVal == 0) ? achivementColorBright : achivementColorDark;
        }
    }

    void Start()
    {
        GetRewardBtn.onClick.AddListener(OnGetReward);
        GameEntryManager.GetInstance().OnAchievementUpdate += OnAchievementUpdate;
    }

    private void OnAchievementUpdate(Achievement achievement)
    {
        // Updates for other achievements reach every row, so only a matching Id is applied.
        if(achievement.Id == AchievementData.Id)
        {
            AchievementData = achievement;
            UpdateData();
        }
    }

    void OnDestroy()
    {
        GameEntryManager.GetInstance().OnAchievementUpdate -= OnAchievementUpdate;
    }

    void OnEnable()
    {
        UpdateData();
    }
}
