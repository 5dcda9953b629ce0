/*
 * Teaches the camera in three chained steps. It waits until the camera pans moveDiff away, then
 * until its z changes by zoomDiff, then until it follows the player ship. Each step shows its own
 * hint, and the last step advances training.
 */
using System.Collections;
using UnityEngine;

public class s2_Look : ITransition
{
    Vector3 iniCameraPosition;
    public float moveDiff;
    public float zoomDiff;

    public override void Performe()
    {
        GameControls.SetContolsEnabled(false, false);
        GameControls.SetPlayerMovingPointEnabled(false, false);
        GameControls.SetControlPanelEnabled(false);
        HintWnd.ShowHint("IS_1_HINT_1", null);
        HintWnd.SetHintPivot(new Vector2(1.0f, 0.5f));

        iniCameraPosition = Camera.main.transform.position;
        StartCoroutine(CoCameraMoveCheck());
    }

    System.Collections.IEnumerator CoCameraMoveCheck()
    {
        Camera.main.GetComponent<CameraMove>().is_moving = true;
        yield return new WaitWhile(() =>
        {
          // The Vector2 conversion drops z, so zooming doesn't count as panning. For example, a
          // move of (3, 4) gives 5.
          Vector2 vec = Camera.main.transform.position - iniCameraPosition;
          return vec.magnitude < moveDiff;
        });

        StartCoroutine(CoZoomCheck());
    }

    System.Collections.IEnumerator CoZoomCheck()
    {
        HintWnd.ShowHint("IS_1_HINT_2", null);
        HintWnd.SetHintPivot(new Vector2(0.5f, 1.0f));

        // The baseline is reset so the zoom is measured from where panning ended.
        iniCameraPosition = Camera.main.transform.position;

        yield return new WaitWhile(() =>
        {
            float zoom_diff = Camera.main.transform.position.z - iniCameraPosition.z;
            return Mathf.Abs(zoom_diff) < zoomDiff;
        });

        StartCoroutine(CoCenterCamera());
    }

    IEnumerator CoCenterCamera()
    {
        HintWnd.ShowHint("IS_1_HINT_3", null);
        HintWnd.SetHintPivot(new Vector2(0f, 0.5f));
        GameControls.SetControlPanelEnabled(true);
        GameControls.ShowZoomToShipHighLight(true);

        CameraMove camera_controller = Camera.main.GetComponent<CameraMove>();

        // This waits until the camera reports it is following the player ship, after the control
        // panel and zoom highlight are shown.
        yield return new WaitWhile(() => !camera_controller.FollowingPlayerShip);


        GameControls.ShowZoomToShipHighLight(false);

        SceneScript.GoNextTrainingStep();
    }
}
