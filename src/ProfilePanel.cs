/*
 * Shows the player's profile: nickname, callsign, level and experience progress, leaderboard
 * position and score, flight statistics, and badges for new avatars and nicknames. Start
 * subscribes to UserManager events that update parts of the panel as they change, and OnDestroy
 * removes the same handlers. Experience, statistics, rating and badges are reread on each
 * OnEnable. Buttons open the name window, the avatar window and the leaderboard, each under the
 * object tagged HangarUI.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProfilePanel : MonoBehaviour
{
	public Text Callsign;
	public Text NickName;
	public Button ChangeNameBtn;
	public Transform ChangeNameWndPrefab;
	private Transform ChangeNameWndInstance;
	public Button ChangeAvatarBtn;
	public GameObject NewAvatarsIcon;
	public GameObject NewNicknameIcon;
	public Text Level;
	public Text ExpText;
	public ProgressBar LevelProgess;
	public GameObject AvatarSelectWndPrefab;
	public GameObject LeaderboardPrefab;
	public Text Position;
	public Text Score;
	public Image RaitingIcon;
	public Button RaitingBtn;
	public Text FlightsCountText;
	public Text KillsCountText;
	public Text DeathsCountText;

    /// <summary>
    /// Found by tag in Start and used as the parent for every window this panel opens.
    /// </summary>
    private Transform HangarUI;
    private GameObject AvatarWndInstance;

	void Start()
	{
        HangarUI = GameObject.FindWithTag("HangarUI").transform;
		NickName.text = UserManager.GetInstance().GetName();
		Callsign.text = GameEntryManager.GetInstance().GetCallsignName(UserManager.GetInstance().GetCallsignId(), false);
		Level.text = UserManager.GetInstance().GetLevel().ToString();
		UserManager.GetInstance().OnNewLevelEvent += OnNewLevelEvent;
		UserManager.GetInstance().OnbalanceUpdateEvent += OnBalanceChanged;
		UserManager.GetInstance().OnCustomEventStateChanged += OnCustomEvent;
		ChangeAvatarBtn.onClick.AddListener(OnChangeAvatarBtnClicked);
		RaitingBtn.onClick.AddListener(OnRaitingClick);
		UserManager.GetInstance().OnNameChanged += NameChanged;
		UserManager.GetInstance().OnCallsignChanged += CallsignChanged;
		ChangeNameBtn.onClick.AddListener(OnChangeNameClick);

	}

	void OnDestroy()
	{
		UserManager.GetInstance().OnNewLevelEvent -= OnNewLevelEvent;
		UserManager.GetInstance().OnbalanceUpdateEvent -= OnBalanceChanged;
		UserManager.GetInstance().OnCustomEventStateChanged -= OnCustomEvent;
		UserManager.GetInstance().OnCallsignChanged -= CallsignChanged;
		UserManager.GetInstance().OnNameChanged -= NameChanged;
	}

	private void CallsignChanged(byte id)
	{
		Callsign.text = GameEntryManager.GetInstance().GetCallsignName(id, false);
	}

	public void OnChangeNameClick()
	{
		// The name window is created once and reactivated on later clicks.
		if (ChangeNameWndInstance == null)
		{
			ChangeNameWndInstance = Instantiate(ChangeNameWndPrefab, HangarUI);
		}
		else
		{
			ChangeNameWndInstance.gameObject.SetActive(true);
		}
	}

	private void OnCustomEvent(CustomEventType type, bool is_new_event)
	{
		// Only the two badge event types are handled. Other types leave the panel unchanged.
		switch (type)
		{
			case CustomEventType.NewBonusAvatar:
				NewAvatarsIcon.SetActive(is_new_event);
				break;
			case CustomEventType.NewNickname:
				NewNicknameIcon.SetActive(is_new_event);
				break;
			default:
				break;
		}
	}

	private void OnRaitingClick()
	{
		// When no leaderboard window exists, one is created from the prefab. The window is then
		// activated and made the last sibling, which in Unity UI draws it above its siblings.
		if (RaitingWnd.GetInstance() == null)
		{
			Instantiate(LeaderboardPrefab, HangarUI);
		}
		RaitingWnd.GetInstance().gameObject.SetActive(true);
		RaitingWnd.GetInstance().transform.SetAsLastSibling();
	}

	void OnNewLevelEvent(byte new_lvl, int money_reward, int gold_reward, uint next_lvl_exp)
	{
		// The reward values are not shown. Only the level text and the progress bar are refreshed.
		Level.text = new_lvl.ToString();
		UpdateExpProgress();
	}

	private void UpdateExpProgress()
	{
		// A next-level threshold of 0 shows raw experience and a full bar, avoiding division by
		// zero. Otherwise, 150 of 600 shows "150/600" and sets the bar to 0.25.
		if (UserManager.GetInstance().GetNextLvlExpirience() != 0)
		{
			ExpText.text = UserManager.GetInstance().GetExpirience().ToString() + '/' + UserManager.GetInstance().GetNextLvlExpirience().ToString();
			LevelProgess.Value = (float)UserManager.GetInstance().GetExpirience() / (float)UserManager.GetInstance().GetNextLvlExpirience();
		}
		else
		{
			ExpText.text = UserManager.GetInstance().GetExpirience().ToString();
			LevelProgess.Value = 1;
		}
	}

	private void UpdateStatistics()
	{
		FlightsCountText.text = UserManager.GetInstance().GetFlightsCount().ToString();
		KillsCountText.text = UserManager.GetInstance().GetKillsCount().ToString();
		DeathsCountText.text = UserManager.GetInstance().GetDeathsCount().ToString();
	}

	void OnEnable()
	{
		NewAvatarsIcon.SetActive(UserManager.GetInstance().GetIsNewAvatarEvent());
		NewNicknameIcon.SetActive(UserManager.GetInstance().GetIsNewNicknameEvent());

		UpdateExpProgress();
		UpdateStatistics();
		// The same leaderboard position drives both the position text and the rating icon.
		Position.text = UserManager.GetInstance().GetLeaderBoardPosition().ToString();
		Score.text = UserManager.GetInstance().GetScore().ToString();
		RaitingIcon.sprite = UserManager.GetInstance().GetRaitingIcon(UserManager.GetInstance().GetLeaderBoardPosition());
	}

	public void OnBalanceChanged(int money, int gold, uint exp)
	{
		// Only experience is refreshed, because money and gold are not shown on this panel.
		UpdateExpProgress();
	}

	public void OnChangeAvatarBtnClicked()
	{
		// A new avatar window is created on every click, and only the latest one is kept in
		// AvatarWndInstance.
		AvatarWndInstance = Instantiate(AvatarSelectWndPrefab, HangarUI);
	}

	private void NameChanged(QueryStatusCode status)
	{
		// Failed name changes leave the shown nickname unchanged.
		if (status == QueryStatusCode.Ok)
		{
			NickName.text = UserManager.GetInstance().GetName();
		}
	}
}
