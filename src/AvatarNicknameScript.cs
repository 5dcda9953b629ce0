/*
 * Fills a user card (avatar, nickname, level, callsign, rating icon, online dot) from a
 * ShortUserInfo and opens a full-info panel when the avatar is clicked. SetInfo must run before
 * OnAvatarClick, because the click hands over the stored UserInfo and the battle-statistics flag.
 * Awake looks up the tagged audio source and Start looks up the hangar root, and the click needs
 * both.
 */
using UnityEngine;
using UnityEngine.UI;

public class AvatarNicknameScript : MonoBehaviour
{
    public Image           Avatar;
    public Image           OnLineImage;
    public Text            NickName;
    public Text            Level;
    public Text            Callsign;
    public Image           RaitingImg;
    private ShortUserInfo  UserInfo;
    public PlayerFullInfoScript PlayerFullInfoPrefab;
    private PlayerFullInfoScript PlayerFullInfoInstance;
    private Transform      HangarUI;
    private bool           IsBattleStatistics;

    private AudioSource UIAudioSource;
    private bool        CanShowFullInfo = true;

    private void Awake()
    {
        UIAudioSource = GameObject.FindWithTag("UIAudioSource").GetComponent<AudioSource>();
    }

    public void PlayUISound()
    {
        UIAudioSource.Play();
    }

    public void SetInfo(ShortUserInfo info, bool can_show_full_info = true, bool show_raiting_img = true, bool is_battle_statistics = false)
    {
        UserInfo              = info;
        CanShowFullInfo       = can_show_full_info;
        IsBattleStatistics    = is_battle_statistics;
        // Id 1 is handled as a special entry: it gets localized default header text, a fixed icon
        // from Resources and a green dot. Its level, rating and callsign are hidden, and clicks
        // are disabled whatever can_show_full_info was.
        if (info.Id == 1)
        {
            NickName.text         = LocalizationManager.GetInstance().GetText("SQUAD_MESSAGE_HEADER_DEFAULT");
            Level.gameObject.SetActive(false);
            Level.transform.parent.gameObject.SetActive(false);
            OnLineImage.color     = Color.green;
            Avatar.sprite         = Resources.Load<Sprite>("Icons/shape088_style01_color08");
            CanShowFullInfo = false;
            if (RaitingImg)
            {
                RaitingImg.gameObject.SetActive(false);
            }
            Callsign.gameObject.SetActive(false);
        }
        else
        {
            Avatar.sprite      = UserManager.GetInstance().GetAvatarSprite(info.AvatarID);
            NickName.text      = info.Name;
            Level.text         = info.Level.ToString();
            Callsign.text      = GameEntryManager.GetInstance().GetCallsignName(info.Callsign);
            // RaitingImg is optional; Unity's null test skips it when unassigned.
            if (RaitingImg)
            {
                if (show_raiting_img)
                {
                    RaitingImg.sprite = UserManager.GetInstance().GetRaitingIcon(UserInfo.Position);
                }
                else
                {
                    RaitingImg.gameObject.SetActive(false);
                }
            }

            // Ids below 1000 always show green, and only from 1000 up does IsOnline decide. For
            // example, 999 shows green even when offline, while an offline 1000 shows gray.
            if (info.Id < 1000)
            {
                OnLineImage.color = Color.green;                
            }
            else
            {
                OnLineImage.color  = info.IsOnline ? Color.green : Color.gray;
            }
        }
    }

    private void Start()
    {
        HangarUI = GameObject.FindWithTag("HangarUI").transform;
    }

    public void OnAvatarClick()
    {
        if (!CanShowFullInfo)
        {
            return;
        }
        PlayUISound();
        // Each allowed click instantiates a fresh panel under the HangarUI root; earlier instances
        // are not reused.
        PlayerFullInfoInstance = Instantiate(PlayerFullInfoPrefab, HangarUI);
        PlayerFullInfoInstance.PlayerFullInfo_SetInfo(UserInfo, IsBattleStatistics);
    }
}
