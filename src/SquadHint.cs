/*
 * A hangar hint that keeps all three panels hidden or locked and shows two messages in turn; it
 * reveals the squad panel before the second and advances the controller after it.
 */
using UnityEngine;
using UnityEngine.Events;

public class SquadHint : Hint
{
    public SquadHint()
    {
        showLowPanel = false;
        showHighPanel = false;
        showSquadPanel = false;
    }

    public override void ShowHint()
    {
        HintWnd.ShowHint("HH_3_1", () =>
        {
            controller.SquadPanel.gameObject.SetActive(true);
            HintWnd.ShowHint("HH_3_2", () => { controller.GoNextHint(); });
        });
    }
}
