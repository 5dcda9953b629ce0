/*
 * Stops camera motion, shows the ship hint and highlight, turns off controls and the control
 * panel, and shows a left-pinned hint whose button moves on to the next training step.
 */
using UnityEngine;

public class s1_Ship : ITransition
{
    public Transform HintText;
    public Transform ShipHighlight;

    public override void Performe()
    {
        Camera.main.GetComponent<CameraMove>().is_moving = false;

        HintText.gameObject.SetActive(true);

        ShipHighlight.gameObject.SetActive(true);

        GameControls.SetContolsEnabled(false, false);
        GameControls.SetPlayerMovingPointEnabled(false, false);
        GameControls.SetControlPanelEnabled(false);

        HintWnd.ShowHint("IS_0_HINT_2", () => {
            SceneScript.GoNextTrainingStep();
        });

        HintWnd.SetHintPivot(new Vector2(0.0f, 0.5f));
    }
}
