/*
 * Builds one AbilityItem from the prefab for each enabled ability module of a ship, and locks or
 * unlocks them all as the battle moves on. A move's start locks the panel, and so does the
 * battle's player move being ready. Both events are found on the EventSystem's MoveEventTriger and
 * on UserManager's battle in Start, and removed in OnDestroy. When a move stops, the panel unlocks
 * if IsAutoUnlock is on and no battle result has come. The panel remembers its lock state, so
 * items that SetShip creates later start in that state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The player's ship's abilities, one AbilityItem each. Locked while a move plays and after the
/// move is sent; unlocked after each move when IsAutoUnlock.
/// </summary>
public class AbilitiesPanel : MonoBehaviour
{
    /// <summary>
    /// The template that SetShip clones; with none set, SetShip only clears the old items.
    /// </summary>
    public AbilityItem AbilityItemPrefab;
    /// <summary>
    /// Parent of the items; this object when not set.
    /// </summary>
    public Transform ItemsRoot;
    public bool IsAutoUnlock = true;

    List<AbilityItem> items = new List<AbilityItem>();
    bool isLocked;
    MoveEventTriger moveEvents;
    Battle battle;

    void Start()
    {
        EventSystem event_system = FindObjectOfType<EventSystem>();
        if (event_system != null)
        {
            moveEvents = event_system.GetComponent<MoveEventTriger>();
            if (moveEvents != null)
            {
                moveEvents.onStartMove.AddListener(LockAbilities);
                moveEvents.onStoptMove.AddListener(OnStopMove);
            }
        }

        if (UserManager.GetInstance() != null)
        {
            battle = UserManager.GetInstance().GetBattleData();
        }
        if (battle != null)
        {
            // The sent move already carries the ability.
            battle.OnPlayerMoveReady += LockAbilities;
        }
    }

    void OnDestroy()
    {
        if (moveEvents != null)
        {
            moveEvents.onStartMove.RemoveListener(LockAbilities);
            moveEvents.onStoptMove.RemoveListener(OnStopMove);
        }
        if (battle != null)
        {
            battle.OnPlayerMoveReady -= LockAbilities;
        }
    }

    void OnStopMove()
    {
        // Once the battle has a result, the panel stays locked. Without a battle, it unlocks after
        // each move.
        if (IsAutoUnlock && (battle == null || !battle.IsGotResult()))
        {
            UnlockAbilities();
        }
    }

    /// <summary>
    /// Shows the enabled abilities of the ship.
    /// </summary>
    public void SetShip(ModuleManager ship_modules)
    {
        // Destroy takes effect at the end of the frame, but the list is emptied now, so the old
        // items get no further lock calls.
        foreach (AbilityItem item in items)
        {
            if (item != null)
            {
                Destroy(item.gameObject);
            }
        }
        items.Clear();

        if (ship_modules == null || AbilityItemPrefab == null)
        {
            return;
        }

        Transform root = ItemsRoot != null ? ItemsRoot : transform;
        foreach (IModule module in ship_modules.FindModules((IModule m) => m.GetIsAbility() && m.IsEnabled()))
        {
            AbilityItem item = Instantiate(AbilityItemPrefab, root);
            // The clone is activated, so the prefab itself can be kept inactive.
            item.gameObject.SetActive(true);
            item.SetModule(module);
            // New items take the panel's current lock state, so a ship set in the middle of a move
            // shows locked buttons.
            item.SetLocked(isLocked);
            items.Add(item);
        }
    }

    public void LockAbilities()
    {
        isLocked = true;
        foreach (AbilityItem item in items)
        {
            // Items destroyed outside the panel compare equal to null and are skipped.
            if (item != null)
            {
                item.SetLocked(true);
            }
        }
    }

    public void UnlockAbilities()
    {
        isLocked = false;
        foreach (AbilityItem item in items)
        {
            if (item != null)
            {
                item.SetLocked(false);
            }
        }
    }
}
