/*
 * Builds one AchievementItem per visible achievement under AchPanel, keeps them by achievement Id,
 * and keeps the header text and scroll position in step with pending rewards. Start fills
 * ItemsInstances and sets the header; OnEnable subscribes to achievement updates and starts
 * CoScroll, and OnDisable undoes both. Each update refreshes the header and scrolls again. The
 * scroll goes to the first achievement with a waiting gold or exp reward, or to the header when
 * none has one.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class AchievementPanel : MonoBehaviour
{
    public Transform AchPanel;
    public AchievementItem AchPrefab;
    public ScrollRect AchievementsScroll;
    public RectTransform Content;
    public Text AchievementsHeaderText;

    /// <summary>
    /// Holds only visible achievements, so Dictionary.Add throws if two visible achievements share
    /// an Id.
    /// </summary>
    private Dictionary<byte, AchievementItem> ItemsInstances = new Dictionary<byte, AchievementItem>();

    private void Start()
    {
        foreach (var ach in GameEntryManager.GetInstance().AchievementsAsEnumerable())
        {
            if (ach.Value.isVisible == false)
                continue;

            var ach_item = Instantiate(AchPrefab, AchPanel);
            ach_item.SetAchievement(ach.Value);

            ItemsInstances.Add(ach.Value.Id, ach_item);
        }
        
        SetAchievementsHeaderText();
    }

    void OnAchievementUpdate(Achievement achievement)
    {
        SetAchievementsHeaderText();
        
        StartCoroutine(CoScroll());
    }

    void SetAchievementsHeaderText()
    {
        // An achievement counts when either waiting reward is non-zero; e.g. three such
        // achievements give the counter text formatted with 3, and none gives the plain title.
        var ach_with_rewards_count = GameEntryManager.GetInstance().AchievementsAsEnumerable().Count(ach => ach.Value.GoldRewardWaiting != 0 || ach.Value.ExpRewardWaiting != 0);
        if (ach_with_rewards_count != 0)
        {
            AchievementsHeaderText.text = string.Format(LocalizationManager.GetInstance().GetText("ACHIVMENTS_COUNTER_TEXT"), ach_with_rewards_count);
        }
        else
        {
            AchievementsHeaderText.text = LocalizationManager.GetInstance().GetText("ACHIVMENTS_TEXT");
        }
    }

    private void OnEnable()
    {
        GameEntryManager.GetInstance().OnAchievementUpdate += OnAchievementUpdate;
        StartCoroutine(CoScroll());
    }

    IEnumerator CoScroll()
    {
        // On first activation OnEnable runs before Start, so waiting for the end of frame lets
        // Start fill ItemsInstances and the layout settle before scrolling.
        yield return new WaitForEndOfFrame();

        try
        {
            Debug.Log("Achievements: trying to find ach with reward");
            // First throws InvalidOperationException when no achievement has a waiting reward, and
            // the first catch turns that into a scroll to the header. A reward on a hidden
            // achievement still matches here but has no item, so nothing scrolls.
            var ach_with_reward = GameEntryManager.GetInstance().AchievementsAsEnumerable().First(ach => ach.Value.GoldRewardWaiting != 0 || ach.Value.ExpRewardWaiting != 0);
            if(ItemsInstances.ContainsKey(ach_with_reward.Value.Id))
            {
                var dummy_ref = ItemsInstances[ach_with_reward.Value.Id];
                Debug.Log("Scrolling to achievement");
                StartCoroutine(AchievementsScroll.ScrollTo(dummy_ref.transform, 0.05f));
            }
        }
        catch (System.InvalidOperationException)
        {
            Debug.Log("Scrolling to header");
            StartCoroutine(AchievementsScroll.ScrollTo(AchievementsHeaderText.transform, 0.05f));
        }
        catch (System.Exception e)
        {
            Debug.LogException(e);
        }
    }

    private void OnDisable()
    {
        // Stops pending scroll coroutines so none runs while the panel is inactive.
        StopAllCoroutines();

        GameEntryManager.GetInstance().OnAchievementUpdate -= OnAchievementUpdate;
    }
}
