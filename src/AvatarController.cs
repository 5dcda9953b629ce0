/*
 * Keeps the hangar avatar badge current. The level label follows new-level events. The new-events
 * icon shows whenever the user has any custom event or any achievement holds a waiting gold or exp
 * reward. Achievement, level and custom-event subscriptions are made in Start and removed in
 * OnDestroy. Clicking the avatar opens a friends window in Normal mode.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class AvatarController : MonoBehaviour
{
    [Header("Achievement counter")]
    public GameObject NewEventsIcon;
    public Text LevelText;
    public FriendsWndController FriendsWindowPrefab;
    public Transform HangarUI;
    private FriendsWndController FriendsWndInstance;
    // Use this for initialization
    void Start ()
    {
        UserManager.GetInstance().OnNewLevelEvent += OnNewLevel;
        GameEntryManager.GetInstance().OnAchievementUpdate += OnAchievementUpdateEvent;
        UserManager.GetInstance().OnCustomEventStateChanged += OnCustomEvent;

        LevelText.text = UserManager.GetInstance().GetLevel().ToString();
        UpdateNewEventIconState();
    }

    void OnAchievementUpdateEvent(Achievement achievement)
    {
        UpdateNewEventIconState();
    }

    void OnNewLevel(byte new_lvl, int money_reward, int gold_reward, uint next_lvl_exp)
    {
        LevelText.text = new_lvl.ToString();
    }

    void OnCustomEvent(CustomEventType type, bool is_new_event)
    {
        UpdateNewEventIconState();
    }

    void OnDestroy()
    {
        UserManager.GetInstance().OnNewLevelEvent -= OnNewLevel;
        GameEntryManager.GetInstance().OnAchievementUpdate -= OnAchievementUpdateEvent;
        UserManager.GetInstance().OnCustomEventStateChanged -= OnCustomEvent;
    }

    void UpdateNewEventIconState()
    {
        // Recomputed in full on each achievement or custom-event change, so the icon keeps no
        // state of its own.
        NewEventsIcon.SetActive(UserManager.GetInstance().GetIsAnyCustomEvent() || CheckPendingAchievements());
    }

    bool CheckPendingAchievements()
    {
        var ach_with_rewards_count = GameEntryManager.GetInstance().AchievementsAsEnumerable().Count(ach => ach.Value.GoldRewardWaiting != 0 || ach.Value.ExpRewardWaiting != 0);
        if (ach_with_rewards_count != 0)
        {
            return true;
        }

        return false;
    }

    public void OnAvatarClick()
    {
        // The window is instantiated under HangarUI on the first click only; later clicks
        // reactivate the same instance and reset its mode.
        if (FriendsWndInstance == null)
        {
            FriendsWndInstance = Instantiate(FriendsWindowPrefab, HangarUI);
        }

        FriendsWndInstance.gameObject.SetActive(true);
        FriendsWndInstance.SetMode(FriendsWndController.WindowMode.Normal);
    }
}
