/*
 * Steps through the inspector-assigned hangar hints, setting per hint whether the top and bottom
 * panel controls are interactable and whether the squad panel shows. Start waits for the user
 * manager to finish initializing, reads the saved hint index and shows that hint. Hints call
 * GoNextHint when finished; it reports completion to analytics, then increments, saves and shows
 * the next index. Once the index runs past the array, every control is re-enabled, the squad panel
 * and daily bonus window appear and the hint window is hidden.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class HintController : MonoBehaviour
{
    public Transform SquadPanel;
    [Header("TopPanel")]
    public Selectable[] topPanelControls;
    [Header("BottomPanel")]
    public Selectable[] bottomPanelControls;
    public HintWndMainScript HintWnd;

    public Hint[] hangarHints;

    private DailyBonusWnd BonusWnd;

    private int hint_id;

    private Vector2 default_pivot = new Vector2(0.5f, 0.5f);

    void Awake()
    {
        // The daily bonus window is hidden here, before any hint shows, and is only reactivated by
        // ShowHint after the last hint.
        BonusWnd = FindObjectOfType<DailyBonusWnd>();
        BonusWnd.gameObject.SetActive(false);
    }

    // Use this for initialization
    void Start()
    {
        StartCoroutine(CoWaitUM());
    }

    private IEnumerator CoWaitUM()
    {
        // The saved hint index comes from the singleton, so this polls each frame until it exists
        // and reports its init as done.
        yield return new WaitUntil(() => UserManager.GetInstance() != null && UserManager.GetInstance().IsUserManagerInitDone());

        hint_id = UserManager.GetInstance().GetHangarCurrentHint();
        ShowHint();
    }

    public void GoNextHint()
    {
        GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Complete, "HangarHint", hint_id);
        // The index is saved before the next hint shows, so a restart resumes at the hint after
        // the one just completed.
        hint_id++;
        UserManager.GetInstance().SaveCurrentHint(hint_id);

        ShowHint();
    }

    private void UpdateInteractable(Selectable[] controls, bool is_interactable)
    {
        foreach (var control in controls)
        {
            if (control)
            {
                control.interactable = is_interactable;
            }
        }
    }

    private void ShowHint()
    {
        // An index at or past the array length means all hints are done; for example, with 3 hints
        // a hint_id of 3 takes this branch.
        if (hangarHints.Length <= hint_id)
        {
            UpdateInteractable(topPanelControls, true);
            UpdateInteractable(bottomPanelControls, true);
            SquadPanel.gameObject.SetActive(true);
            BonusWnd.gameObject.SetActive(true);
            HintWnd.HideHint();
            
            return;
        }

        GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Start, "HangarHint", hint_id);

        var hint = hangarHints[hint_id];
        // Back-references let the hint call GoNextHint and reach the shared hint window and squad
        // panel.
        hint.controller = this;
        hint.HintWnd = HintWnd;
        Debug.LogFormat("Hangar HintController: {0}, high: {1}, low: {2}, squad {3}", hint.name, hint.showHighPanel, hint.showLowPanel, hint.showSquadPanel);
        UpdateInteractable(topPanelControls, hint.showHighPanel);
        UpdateInteractable(bottomPanelControls, hint.showLowPanel);
        SquadPanel.gameObject.SetActive(hint.showSquadPanel);
        hint.ShowHint();
    }
}
