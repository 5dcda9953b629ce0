/*
 * Turns off controls and the control panel and shows the first hint, whose button advances
 * training.
 */
using UnityEngine;

public class s1_Welcome : ITransition
{
   public override void Performe()
   {
        GameControls.SetContolsEnabled(false, false);
        GameControls.SetPlayerMovingPointEnabled(false, false);
        GameControls.SetControlPanelEnabled(false);
        HintWnd.ShowHint("IS_0_HINT_1", () => {
            SceneScript.GoNextTrainingStep();
        });
    }
}
