using System.Collections;
using UnityEngine;

/// <summary>
/// Explains the result window after the player's first battle: once the window is up, shows its
/// hints one after another, then remembers that they were shown.
/// </summary>
public class BattleResultHint : MonoBehaviour
{
    public HintWndMainScript HintWnd;
    /// <summary>
    /// Waits for the result window, which shows after its own delay.
    /// </summary>
    public float ShowDelay = 2.5f;
    public string[] Hints = { "BATTLE_RESULT_HINT_1", "BATTLE_RESULT_HINT_2" };

    public void OnBattleResultEvent(Battle.Result result)
    {
        if (UserManager.GetInstance().IsBattleResultHintShow() || HintWnd == null)
        {
            return;
        }
        StartCoroutine(CoShowHints());
    }

    IEnumerator CoShowHints()
    {
        yield return new WaitForSeconds(ShowDelay);

        foreach (string hint in Hints)
        {
            bool is_showing = true;
            HintWnd.ShowHint(hint, () => { is_showing = false; });
            yield return new WaitWhile(() => is_showing);
        }

        HintWnd.HideHint();
        UserManager.GetInstance().SetBattleHintShown();
    }
}
