/*
 * Runs a scripted tutorial battle. Performe sets up controls and shared references, and then a
 * chain of hint callbacks leads into the StartMove coroutine. StartMove mostly alternates two
 * steps: ActivateMovingPoint waits for the moving point to be dragged onto a target collider, and
 * ActivateMove waits for a move to start and then finish. Ability-activation steps and hint texts
 * are placed between these pairs. The fields assigned in Performe and ShowAbilities are read
 * throughout StartMove. The sequence ends by passing SceneScript, GameControls and HintWnd to
 * freeFightController and calling its Performe.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
public class TrainingBattle2 : ITransition
{
    [SerializeField]
    private FreeFight freeFightController;
    [SerializeField]
    private ShipScript PlayerShip;
    [SerializeField]
    private Transform AbilityHintPrefab;
    /// <summary>
    /// Hint marker created under the ability item whose module Id is 2 and later moved to the Id 0
    /// item. It is shown only while an ability step is waiting for activation.
    /// </summary>
    private Transform AbilityHintInstance;
    private IModule Ability;
    /// <summary>
    /// Its IsMoving flag drives both waits in ActivateMove.
    /// </summary>
    private MoveEventTriger EventSysytem;
    private AbilityItem[] Abilities;
    private CameraMove cameraMoveController;
    /// <summary>
    /// Target the moving point must be dragged into. Each ActivateMovingPoint moves it to the
    /// player's current planned move.
    /// </summary>
    [SerializeField]
    private Collider2D MovingTarget;
    private TransitionalObject transitionalObject;
    private MoveController PlayerMoveController;

    public override void Performe()
    {
        GameControls.SetContolsEnabled(true, true);
        GameControls.SetControlIteractable(false, false);
        GameControls.SetControlPanelEnabled(true, false, false);
        GameControls.SetPlayerMovingPointEnabled(true, false);

        // The tutorial continues from ShowAbilities, which runs from this hint's callback.
        HintWnd.ShowHint("TB_0", () => { ShowAbilities(); });
        transitionalObject = MovingTarget.GetComponentInChildren<TransitionalObject>();
        PlayerMoveController = PlayerShip.GetComponentInChildren<MoveController>();
        // With AutoPlay off, the planned move is played only by the explicit Play call in
        // ActivateMovingPoint.
        PlayerMoveController.AutoPlay = false;

        EventSysytem = FindObjectOfType<EventSystem>().GetComponent<MoveEventTriger>();
        EventSysytem.AutoUnlockMoveBtn = false;
        cameraMoveController = Camera.main.GetComponent<CameraMove>();
        // The zoom is scaled each time Performe runs. For example, 10 becomes 12.
        cameraMoveController.FollowTargetZoom *= 1.2f;
    }
    
    private void ShowAbilities()
    {
        // The array is kept for the later search for the Id 0 ability. Only the first item with Id
        // 2 is taken. If none has it, AbilityHintInstance and Ability stay unassigned.
        Abilities = FindObjectsOfType<AbilityItem>();
        Debug.Log("Abilities count: " + Abilities.Length);
        foreach (var item in Abilities)
        {
            if (item.GetModule().Id == 2)
            {
                AbilityHintInstance = Instantiate(AbilityHintPrefab, item.transform);
                Ability = item.GetModule();
                break;
            }
        }

        HintWnd.ShowHint("TB_0_1", () => {
            if (AbilityHintInstance)
            {
                AbilityHintInstance.gameObject.SetActive(false);
            }
            StartCoroutine(StartMove());
        });
    }

    /// <summary>
    /// Each step shows a hint, whose pivot sets its side on screen, then waits for a target reach
    /// and a full move before going on to the next step.
    /// </summary>
    private IEnumerator StartMove()
    {
        GameControls.SetPlayerMovingPointEnabled(true, true);
        HintWnd.ShowHint("TB_1").SetHintPivot(new Vector2(1, 0.5f));
        yield return StartCoroutine(ActivateMovingPoint());
        HintWnd.ShowHint("TB_1_1").SetHintPivot(new Vector2(0, 0.5f));
        yield return StartCoroutine(ActivateMove());

        HintWnd.ShowHint("TB_2").SetHintPivot(new Vector2(0f, 0.5f));
        yield return StartCoroutine(ActivateMovingPoint());
        HintWnd.HideHint();
        yield return StartCoroutine(ActivateMove());

        HintWnd.ShowHint("TB_3").SetHintPivot(new Vector2(0, 0.5f));
        yield return StartCoroutine(ActivateMovingPoint());
        HintWnd.HideHint();
        yield return StartCoroutine(ActivateMove());

        HintWnd.ShowHint("TB_4").SetHintPivot(new Vector2(0, 0.5f));
        yield return StartCoroutine(ActivateMovingPoint());
        HintWnd.HideHint();
        yield return StartCoroutine(ActivateMove());

        HintWnd.ShowHint("TB_5").SetHintPivot(new Vector2(0, 0.5f));
        // The ability step makes the controls interactable, shows the marker, and blocks until the
        // module reports activation. It then locks the controls and hides the marker again.
        GameControls.SetControlIteractable(false, true);
        AbilityHintInstance.gameObject.SetActive(true);
        yield return new WaitUntil(() => Ability.IsAbilityActivated());
        GameControls.SetControlIteractable(false, false);
        AbilityHintInstance.gameObject.SetActive(false);

        HintWnd.ShowHint("TB_5_1").SetHintPivot(new Vector2(1, 0.5f));
        yield return StartCoroutine(ActivateMovingPoint());
        HintWnd.HideHint();
        yield return StartCoroutine(ActivateMove());

        HintWnd.ShowHint("TB_6").SetHintPivot(new Vector2(0, 0.5f));

        // Moves the existing marker to the Id 0 ability. The local position is reset to zero so
        // that the marker sits on its new parent.
        foreach (var item in Abilities)
        {
            if (item.GetModule().Id == 0)
            {
                AbilityHintInstance.transform.parent = item.transform;
                AbilityHintInstance.transform.localPosition = Vector2.zero;
                Ability = item.GetModule();
                break;
            }
        }

        GameControls.SetControlIteractable(false, true);
        AbilityHintInstance.gameObject.SetActive(true);
        yield return new WaitUntil(() => Ability.IsAbilityActivated());
        GameControls.SetControlIteractable(false, false);
        AbilityHintInstance.gameObject.SetActive(false);

        HintWnd.ShowHint("TB_6_1").SetHintPivot(new Vector2(0, 0.5f));
        yield return StartCoroutine(ActivateMovingPoint());
        yield return StartCoroutine(ActivateMove());

        // Restores the interactable state used during the ability steps, this time without waiting
        // for an activation.
        GameControls.SetControlIteractable(false, true);


        HintWnd.ShowHint("TB_7").SetHintPivot(new Vector2(0, 0.5f));
        yield return StartCoroutine(ActivateMovingPoint());
        HintWnd.HideHint();
        yield return StartCoroutine(ActivateMove());

        HintWnd.ShowHint("TB_8").SetHintPivot(new Vector2(0, 0.5f));
        yield return StartCoroutine(ActivateMovingPoint());
        HintWnd.HideHint();
        yield return StartCoroutine(ActivateMove());

        // Subscribes before the TB_9 step, so the first hit the player's ship takes after this
        // point triggers the critical effect.
        PlayerShip.OnHitEvent += Player_ship_OnHitEvent;

        HintWnd.ShowHint("TB_9").SetHintPivot(new Vector2(0, 0.5f));
        yield return StartCoroutine(ActivateMovingPoint());
        HintWnd.HideHint();
        yield return StartCoroutine(ActivateMove());

        // The lambda captures this local flag, so the coroutine waits until HintWnd invokes the
        // TB_10 callback.
        bool hint_showing = true;
        HintWnd.ShowHint("TB_10", () => { hint_showing = false; }).SetHintPivot(new Vector2(0.5f, 0.5f));
        yield return new WaitWhile(() => hint_showing);

        HintWnd.ShowHint("TB_11").SetHintPivot(new Vector2(1, 0.5f));
        yield return StartCoroutine(ActivateMovingPoint());
        HintWnd.HideHint();
        yield return StartCoroutine(ActivateMove());


        // The last hint's callback hides the timer highlight and hands control to the free fight.
        GameControls.SetControlPanelEnabled(true, true, false);
        GameControls.TimerControlHighlight.gameObject.SetActive(true);
        HintWnd.ShowHint("TB_12", () => {
            GameControls.TimerControlHighlight.gameObject.SetActive(false);
            StartFreeFight();
        }).SetHintPivot(new Vector2(0.5f, 0.5f));
    }

    /// <summary>
    /// Detaches itself first, so the mobility critical effect is enabled for one hit only.
    /// </summary>
    private void Player_ship_OnHitEvent(float dmg, float crit_mod, HitDirection direction, byte shell_owner_idx)
    {
        PlayerShip.OnHitEvent -= Player_ship_OnHitEvent;
        PlayerShip.GetComponent<CritController>().EnableCriticalEffect(PlayerShip.GetComponent<MobilityCrit>());
    }

    /// <summary>
    /// Copies the shared references before calling Performe, so the free fight uses the same scene,
    /// controls and hint window.
    /// </summary>
    private void StartFreeFight()
    {
        freeFightController.SceneScript = SceneScript;
        freeFightController.GameControls = GameControls;
        freeFightController.HintWnd = HintWnd;
        freeFightController.Performe();
    }

    /// <summary>
    /// Places the target at the next planned move. If the moving point already overlaps that
    /// target, the point is shifted to local (0, 2) so the wait below does not end at once.
    /// </summary>
    private IEnumerator ActivateMovingPoint()
    {
        GameControls.SetPlayerMovingPointEnabled(true, true);
        transitionalObject.gameObject.SetActive(true);
        MovingTarget.transform.position = PlayerMoveController.GetCurrentMove();
        if (MovingTarget.OverlapPoint(GameControls.MovingPoint.transform.position))
        {
            GameControls.MovingPoint.transform.localPosition = new Vector2(0, 2f);
        }

        // The camera follows the target while it waits. The ship it followed is saved here and
        // restored once the target is reached.
        Transform this_player_ship = cameraMoveController.ThisPlayerShip;
        cameraMoveController.FollowingPlayerShip = true;
        cameraMoveController.ThisPlayerShip = MovingTarget.transform;
        yield return new WaitUntil(() => MovingTarget.OverlapPoint(GameControls.MovingPoint.transform.position));
        // Reaching the target starts the planned move and fades out the target's marker.
        PlayerMoveController.Play();
        transitionalObject.TriggerFadeOut();
        cameraMoveController.ThisPlayerShip = this_player_ship;
        cameraMoveController.FollowingPlayerShip = true;
        GameControls.SetPlayerMovingPointEnabled(true, false);
    }

    /// <summary>
    /// Waits in two phases, first for movement to start and then for it to stop, and calls
    /// OnStartMove once between them. StartMove never passes OnStartMove, so it stays null here.
    /// The final end-of-frame wait delays the return by one frame.
    /// </summary>
    private IEnumerator ActivateMove(System.Action OnStartMove = null)
    {
        GameControls.SetControlIteractable(true);
        GameControls.MoveBtnHighlight.gameObject.SetActive(true);
        yield return new WaitUntil(() => EventSysytem.IsMoving);
        OnStartMove?.Invoke();
        GameControls.MoveBtnHighlight.gameObject.SetActive(false);
        HintWnd.HideHint();
        yield return new WaitUntil(() => !EventSysytem.IsMoving);
        GameControls.SetControlIteractable(false);
        yield return new WaitForEndOfFrame();
    }
   
}
