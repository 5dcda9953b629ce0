using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// On the battle scene's EventSystem object: the move button and the move itself. Offline the
/// button plays a move at once; online it sends the player's move and the move plays when the
/// server says all moves are in. A move lasts MoveDuration seconds of game time.
/// </summary>
public class MoveEventTriger : MonoBehaviour
{
    /// <summary>
    /// The move button.
    /// </summary>
    public Button trigger;
    public UnityEvent onStartMove = new UnityEvent();
    public UnityEvent onStoptMove = new UnityEvent();
    public float MoveDuration = 2f;
    /// <summary>
    /// Makes the move button interactable again after each move; the training turns it off and
    /// unlocks the button itself.
    /// </summary>
    public bool AutoUnlockMoveBtn = true;

    bool isMoving;
    float moveTime;
    Battle battle;

    public bool IsMoving
    {
        get
        {
            return isMoving;
        }
    }

    /// <summary>
    /// Part of the current move already played, 0 to 1.
    /// </summary>
    public float GetMoveProgress()
    {
        return MoveDuration > 0f ? Mathf.Min(moveTime / MoveDuration, 1f) : 1f;
    }

    void Start()
    {
        if (trigger != null)
        {
            trigger.onClick.AddListener(OnTriggerClick);
        }

        if (UserManager.GetInstance() != null)
        {
            battle = UserManager.GetInstance().GetBattleData();
        }
        if (battle != null)
        {
            battle.OnMoveStartEvent += StartMove;
            UserManager.GetInstance().OnBattleStateChange += OnBattleStateChange;
        }
    }

    /// <summary>
    /// The first move may be made once the battle is in progress.
    /// </summary>
    void OnBattleStateChange(Battle.State new_state)
    {
        if (new_state == Battle.State.InProgress && trigger != null && !isMoving && !battle.IsMoveSent())
        {
            trigger.interactable = true;
        }
    }

    void OnDestroy()
    {
        if (battle != null)
        {
            battle.OnMoveStartEvent -= StartMove;
            UserManager.GetInstance().OnBattleStateChange -= OnBattleStateChange;
            // The battle goes with its scene, once the whole scene is gone: the other scripts'
            // OnDestroy still ask IsOnlineBattle to unsubscribe.
            Battle ended = battle;
            Dispatcher.instance?.InvokeOnMainThread(delegate ()
            {
                if (UserManager.GetInstance() != null && UserManager.GetInstance().GetBattleData() == ended)
                {
                    UserManager.GetInstance().ClearBattleData();
                }
            });
        }
    }

    void OnTriggerClick()
    {
        if (isMoving)
        {
            return;
        }

        if (battle == null)
        {
            trigger.interactable = false;
            StartMove();
            return;
        }

        if (battle.CurrentState != Battle.State.InProgress || battle.IsGotResult() || battle.IsMoveSent())
        {
            return;
        }
        trigger.interactable = false;
        battle.SendMove();
    }

    void Update()
    {
        // Online, when the move time ran out (the battle scene locks the button) with no move
        // sent, the autopilot sends the moving point as it is.
        if (battle == null || isMoving || trigger == null || trigger.interactable)
        {
            return;
        }
        if (battle.CurrentState != Battle.State.InProgress || battle.IsGotResult() || battle.IsMoveSent())
        {
            return;
        }

        PlayerBattleInfo player = battle.GetThisPlayer();
        if (player == null || player.Ship == null)
        {
            return;
        }
        ShipScript ship = player.Ship.GetComponentInChildren<ShipScript>();
        if (ship != null && ship.Autopilot)
        {
            battle.SendMove();
        }
    }

    /// <summary>
    /// Plays one move; a move already playing is not restarted.
    /// </summary>
    public void StartMove()
    {
        if (isMoving)
        {
            return;
        }
        StartCoroutine(CoMove());
    }

    IEnumerator CoMove()
    {
        isMoving = true;
        moveTime = 0f;
        onStartMove.Invoke();

        while (moveTime < MoveDuration)
        {
            yield return null;
            moveTime += Time.deltaTime;
        }

        isMoving = false;
        onStoptMove.Invoke();

        if (battle != null)
        {
            battle.SendDamage();
        }

        if (AutoUnlockMoveBtn && trigger != null && (battle == null || !battle.IsGotResult()))
        {
            trigger.interactable = true;
        }
    }
}
