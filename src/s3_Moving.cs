/*
 * Guides the player through the recorded moves of the player ship's MoveController. It turns off
 * AutoPlay and auto-unlock so that each step waits on the player. A target is placed at the
 * recorded point, the player drags the moving point onto it, Play runs, and the player presses
 * move and waits for the move to end. A first guided move is followed by a hint whose button loops
 * through the remaining points with per-point hints and camera targets. The last move zooms the
 * camera and slows time. When no points are left, an end window appears whose button plays a
 * sound, reports training complete and finishes the scene. freeFight only receives references
 * here.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class s3_Moving : ITransition
{
    public Transform CurveHint;
    public Transform ShipHint;
    public Transform MovingPointHint;
    public Collider2D MovingTarget;
    TransitionalObject transitionalObject;
    MoveController PlayerMoveController;
    public Transform PlayerShip;
    CameraMove cameraMoveController;
    public string[] HintData;
    public Transform[] FollowObject;
    MoveEventTriger EventSysytem;
    public FreeFight freeFight;

    public Transform EndWnd;
    public Button EndWndTOHangar;

    public override void Performe()
    {
        // FreeFight's Performe uses these three references, so they are copied over before it can
        // run.
        freeFight.SceneScript = this.SceneScript;
        freeFight.GameControls = this.GameControls;
        freeFight.HintWnd = this.HintWnd;

        cameraMoveController = Camera.main.GetComponent<CameraMove>();
        transitionalObject = MovingTarget.GetComponentInChildren<TransitionalObject>();
        PlayerMoveController = PlayerShip.GetComponentInChildren<MoveController>();
        // With AutoPlay off, StopMove only advances CurrentPoint, and this class calls Play once
        // the player reaches the target.
        PlayerMoveController.AutoPlay = false;
        EventSysytem = FindObjectOfType<EventSystem>().GetComponent<MoveEventTriger>();
        EventSysytem.AutoUnlockMoveBtn = false;

        GameControls.SetContolsEnabled(false, false);
        GameControls.SetPlayerMovingPointEnabled(false, false);
        GameControls.SetControlPanelEnabled(true);
        HintWnd.ShowHint("IS_2_HINT_1", () => {
                StartCoroutine(CoMoveCheck());
            }).SetHintPivot(new Vector2(0f, 0.5f));
    }

    IEnumerator ActivateMovingPoint()
    {
        GameControls.SetPlayerMovingPointEnabled(true, true);
        transitionalObject.gameObject.SetActive(true);
        // The target takes the recorded point for the current index, z included.
        MovingTarget.transform.position = PlayerMoveController.GetCurrentMove();
        // Hacky way to deal with the fact that disabling the MovingPoint will unset the gameControles.
        if (MovingTarget.OverlapPoint(GameControls.MovingPoint.transform.position))
        {
            // Without this, the wait below would end at once when the moving point already lies
            // inside the target.
            GameControls.MovingPoint.transform.localPosition = new Vector2(0, 2);
        }
        yield return new WaitUntil(() => MovingTarget.OverlapPoint(GameControls.MovingPoint.transform.position));
        // Play restores the recorded health, places the moving point at the recorded spot and
        // fires any recorded ability.
        PlayerMoveController.Play();

        transitionalObject.TriggerFadeOut();
        GameControls.SetPlayerMovingPointEnabled(true, false);
    }

    IEnumerator ActivateMove(System.Action OnStartMove = null)
    {
        GameControls.SetControlIteractable(true, false);
        GameControls.MoveBtnHighlight.gameObject.SetActive(true);
        // OnStartMove runs only after a move has actually started.
        yield return new WaitUntil(() => EventSysytem.IsMoving);
        
        if (OnStartMove != null)
        {
            OnStartMove();
        }

        GameControls.MoveBtnHighlight.gameObject.SetActive(false);
        HintWnd.HideHint();

        // The loop in PerformeMoveData ends only when CurrentPoint passes the last move, and
        // MoveController advances it in StopMove when a move stops.
        yield return new WaitUntil(() => !EventSysytem.IsMoving);
        GameControls.SetControlIteractable(false, false);

        yield return new WaitForEndOfFrame();
    }

    IEnumerator CoMoveCheck()
    {
        MovingPointHint.gameObject.SetActive(true);
        HintWnd.ShowHint("IS_2_HINT_2", null);
        HintWnd.SetHintPivot(new Vector2(0f, 0.5f));
        CurveHint.gameObject.SetActive(true);

        // The camera follows the target for now, and the saved transform is restored after the
        // first move point is reached.
        Transform this_player_ship = cameraMoveController.ThisPlayerShip;
        cameraMoveController.ThisPlayerShip = MovingTarget.transform;
        cameraMoveController.FollowingPlayerShip = true;

        yield return StartCoroutine(ActivateMovingPoint());

        MovingPointHint.gameObject.SetActive(false);

        GameControls.SetContolsEnabled(true, false);
        CurveHint.GetComponent<TransitionalObject>().TriggerFadeOut();
        cameraMoveController.ThisPlayerShip = this_player_ship;
        cameraMoveController.FollowingPlayerShip = true;

        HintWnd.ShowHint("IS_2_HINT_3", null);
        HintWnd.SetHintPivot(new Vector2(0f, 0.5f));
        ShipHint.gameObject.SetActive(false);

        yield return StartCoroutine(ActivateMove());

        HintWnd.ShowHint("IS_3_HINT_0", () =>
            {
               StartCoroutine(PerformeMoveData()); 
            });
    }

    IEnumerator PerformeMoveData()
    {
        Transform this_player_ship = cameraMoveController.ThisPlayerShip;
        // If HintData is shorter than the index, no new hint is shown and the previous one stays.
        while (PlayerMoveController.IsPointAvailable())
        {
            int point_idx = PlayerMoveController.GetCurrentPointIdx();
            if (point_idx < HintData.Length)
            {
                HintWnd.ShowHint(HintData[point_idx], null);
                HintWnd.SetHintPivot(new Vector2(0f, 0.5f));
            }

            // A short or null FollowObject entry falls back to the transform the camera followed
            // when the loop began.
            if (FollowObject.Length > point_idx && FollowObject[point_idx] != null)
            {
                cameraMoveController.ThisPlayerShip = FollowObject[point_idx];
            }
            else
            {
                cameraMoveController.ThisPlayerShip = this_player_ship;
            }
            cameraMoveController.FollowingPlayerShip = true;

            yield return StartCoroutine(ActivateMovingPoint());

            HintWnd.ShowHint("IS_3_HINT_2", null);
            HintWnd.SetHintPivot(new Vector2(1f, 0.5f));

            Action OnStartMove = null;
            // This matches only the last move. For example, with 5 moves it matches index 4.
            if (PlayerMoveController.GetCurrentPointIdx() == PlayerMoveController.GetMovesCount() - 1)
            {
                OnStartMove = () =>
                {
                    cameraMoveController.FollowTargetZoom = -45;
                    cameraMoveController.FollowZoomSpeed *= 0.5f;
                    cameraMoveController.FollowingPlayerShip = true;
                    // Time is slowed only during this final move and set back to 1 after
                    // ActivateMove returns.
                    Time.timeScale = 0.75f;
                };
            }
            
            yield return StartCoroutine(ActivateMove(OnStartMove));
            Time.timeScale = 1;
        }

        // WaitForSeconds uses scaled time, which is back to 1 at this point.
        yield return new WaitForSeconds(1);
        EndWnd.gameObject.SetActive(true);
        Camera.main.GetComponentInChildren<BackgroundAudio>().PlayVictoryMusic();

        // Each click plays the UI sound, sends a Complete progression event named "Training"
        // through GameAnalytics and tells UserManager the init scene is finished.
        EndWndTOHangar.onClick.AddListener(()=> 
        {
            GameObject.FindWithTag("UIAudioSource").GetComponent<AudioSource>().Play();
            GameAnalyticsSDK.GameAnalytics.NewProgressionEvent (GameAnalyticsSDK.GAProgressionStatus.Complete, "Training");
            UserManager.GetInstance().InitSceneFinished();
        });


    }
}
