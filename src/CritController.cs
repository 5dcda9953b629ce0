/*
 * Gives a ship random critical effects when it is hit. On Start it adds one component each for the
 * weapon, moving and mobility effects, plus one ability effect per enabled ability module. Each
 * effect's weight per hit direction becomes a range in that direction's list. OnHit rolls whether
 * a crit happens and then draws a weighted effect for the hit's direction. Offline the effect is
 * applied at once. Online its index is sent through the battle data, and the effect is applied
 * when CritController_OnCriticalEffectEvent receives the index back. At most two effects run at
 * once, in active_effects, and WriteCritDescription rebuilds the UI text after each change and
 * after each move.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;


public class CritController : MonoBehaviour {
    public ShipScript shipController;

    /// <summary>
    /// Running totals of weight per direction; each equals the end of the last range in its list
    /// and is the upper bound of the random draw in OnHit.
    /// </summary>
    private float frontEndEffectsWeight = 0.0f;
    private float sideEndEffectsWeight = 0.0f;
    private float rearEndEffectsWeight = 0.0f;
    /// <summary>
    /// Counts list entries, not effects, so an effect with weight in two directions gets a
    /// different index in each list.
    /// </summary>
    private byte totalEffectsCount;

    /// <summary>
    /// One range [startValue, endValue] of a direction's total weight; Idx identifies the entry in
    /// crit events.
    /// </summary>
    private struct CriticalEffectEntry
    {
        public ICritical Effect;
        public float startValue;
        public float endValue;
        public byte Idx;
    }
    
    private List<CriticalEffectEntry> frontEffectsData = new List<CriticalEffectEntry>();
    private List<CriticalEffectEntry> sideEffectsData  = new List<CriticalEffectEntry>();
    private List<CriticalEffectEntry> rearEffectsData  = new List<CriticalEffectEntry>();
    /// <summary>
    /// Two slots for effects running at the same time; while both are filled, OnHit ignores hits.
    /// </summary>
    private ICritical[] active_effects = new ICritical[2];


    private T InitCrit<T>() where T : ICritical
    {
        return InitCrit<T>(t => { });
    }

    /// <summary>
    /// Both references and init_action are set before GetWeight, because AbilityCrit's weight comes
    /// from the module that init_action assigns. Example with the three fixed effects: side ranges
    /// become WeaponCrit [0,1], MovingCrit [1,2], MobilityCrit [2,4].
    /// </summary>
    private T InitCrit<T>(System.Action<T> init_action) where T : ICritical
    {
        T crit = gameObject.AddComponent<T>();
        crit.critController = this;
        crit.shipController = shipController;
        init_action(crit);

        ICritical.Weight weights = crit.GetWeight();

        // A zero weight adds no entry, so the effect can never be drawn for hits from that side.
        if (weights.Front > 0f)
        {
            var prevValue = frontEndEffectsWeight;
            frontEndEffectsWeight += weights.Front;
            frontEffectsData.Add(new CriticalEffectEntry { Effect = crit, startValue = prevValue, endValue = frontEndEffectsWeight, Idx = totalEffectsCount });
            totalEffectsCount++;
        }
        if (weights.Side > 0f)
        {
            var prevValue = sideEndEffectsWeight;
            sideEndEffectsWeight += weights.Side;
            sideEffectsData.Add(new CriticalEffectEntry { Effect = crit, startValue = prevValue, endValue = sideEndEffectsWeight, Idx = totalEffectsCount });
            totalEffectsCount++;
        }
        if (weights.Rear > 0f)
        {
            var prevValue = rearEndEffectsWeight;
            rearEndEffectsWeight += weights.Rear;
            rearEffectsData.Add(new CriticalEffectEntry { Effect = crit, startValue = prevValue, endValue = rearEndEffectsWeight, Idx = totalEffectsCount });
            totalEffectsCount++;
        }

        return crit;
    }

    /// <summary>
    /// Without a ModuleManager no effect is created, all totals stay 0, and every later draw finds
    /// nothing.
    /// </summary>
    private void Init()
    {
        IModule[] critable_modules = null;

        var moduleManager = shipController.GetComponentInChildren<ModuleManager>();
        if (moduleManager)
        {
            critable_modules = moduleManager.FindModules((IModule module) => module.GetIsAbility() && module.IsEnabled()).ToArray();
        }
        else
        {
            Debug.LogError("CritController::Start: no ModuleManager found");
            return;
        }

        // Idx values follow this call order: WeaponCrit gets 0 (front) and 1 (side), MovingCrit 2
        // and 3, MobilityCrit 4 and 5, and ability entries follow.
        InitCrit<WeaponCrit>();
        InitCrit<MovingCrit>();
        InitCrit<MobilityCrit>();
        
        foreach(IModule module in critable_modules)
        {
            InitCrit<AbilityCrit>((AbilityCrit ability_crit) =>
            {
                ability_crit.damagedAbility = module;
            });
        }
    }

    /// <summary>
    /// Every ship listens for online crit events. Only own, AI or offline ships go on to roll crits
    /// from hits.
    /// </summary>
    void Start ()
    {
        Init();
        if (UserManager.GetInstance().IsOnlineBattle())
        {
            UserManager.GetInstance().GetBattleData().OnCriticalEffectEvent += CritController_OnCriticalEffectEvent;
        }

        // A human player's ship controlled from elsewhere stops here, so it never rolls crits
        // itself and only gets them through the event.
        if (!shipController.IsAI() && UserManager.GetInstance().IsOnlineBattle() && !shipController.IsThisPlayerControlled())
        {
            return;
        }

        var eventSisyem = FindObjectOfType<EventSystem>();
        if (eventSisyem)
        {
            MoveEventTriger trigers = eventSisyem.GetComponent<MoveEventTriger>();
            if (trigers != null)
            {
                trigers.onStoptMove.AddListener(OnStopMove);
            }
        }

        shipController.OnHitEvent += OnHit;

        if (shipController.CriticalEffectsPanel != null)
            shipController.CriticalEffectsPanel.SetActive(false);
    }

    private void OnDestroy()
    {
        var eventSisyem = FindObjectOfType<EventSystem>();
        if (eventSisyem)
        {
            MoveEventTriger trigers = eventSisyem.GetComponent<MoveEventTriger>();
            {
                if (trigers != null)
                {
                    trigers.onStoptMove.RemoveListener(OnStopMove);
                }
            }
        }

        if (UserManager.GetInstance().IsOnlineBattle())
        {
            UserManager.GetInstance().GetBattleData().OnCriticalEffectEvent -= CritController_OnCriticalEffectEvent;
        }
    }

    /// <summary>
    /// Example: dmg 50, initialHealth 500, crit_mod 0.1, criticalDmgResist 0.05 gives 0.2 + 0.1 -
    /// 0.05 = 0.25, so a crit happens when the roll is at most 0.25.
    /// </summary>
    void OnHit(float dmg, float crit_mod, HitDirection direction, byte shell_owner_idx)
    {
        if (active_effects[0] != null && active_effects[1] != null)
        {
            return;
        }

        var critChance = 2 * dmg / shipController.initialHealth + crit_mod - shipController.criticalDmgResist;

        // A chance of 1 or more always passes, because Random.Range with floats returns values
        // from 0 to 1 inclusive.
        if (critChance < Random.Range(0.0f, 1.0f))
        {
            return;
        }

        var maxWeight  = 0f;
        List<CriticalEffectEntry> criticalList = null;

        switch (direction)
        {
            case HitDirection.Front:
                maxWeight = frontEndEffectsWeight;
                criticalList = frontEffectsData;
                break;
            case HitDirection.Side:
                maxWeight = sideEndEffectsWeight;
                criticalList = sideEffectsData;
                break;
            case HitDirection.Rear:
                maxWeight = rearEndEffectsWeight;
                criticalList = rearEffectsData;
                break;
        }

        // Example: with side ranges [0,1], [1,2] and [2,4], a roll of 1.5 picks MovingCrit. Find
        // returns the first match, so a roll of exactly 1.0 goes to the earlier entry.
        var effectVal = UnityEngine.Random.Range(0.0f, maxWeight);

        var critEffect = criticalList.Find((CriticalEffectEntry efect) => efect.startValue <= effectVal && efect.endValue >= effectVal);
        
        // If nothing matches, Find returns a default entry whose Effect is null, which happens
        // when maxWeight is 0.
        if (critEffect.Effect == null) return;

        // Offline passes player index 0, which the handler ignores offline. Online, the own ship
        // and AI ships send through separate calls, and nothing is applied until the event
        // returns.
        if (!UserManager.GetInstance().IsOnlineBattle())
        {
            CritController_OnCriticalEffectEvent(0, critEffect.Idx);
        }
        else if (shipController.IsThisPlayerControlled())
        {
            UserManager.GetInstance().GetBattleData().SendCriticalData(critEffect.Idx);
        }
        else
        {
            UserManager.GetInstance().GetBattleData().SendAICriticalData((byte)shipController.GetPlayerIdx(), critEffect.Idx);
        }
    }
    
    /// <summary>
    /// Online, events for other players' ships are skipped. Each Idx belongs to one list only, so
    /// the three lists are searched in turn until a match is found.
    /// </summary>
    private void CritController_OnCriticalEffectEvent(int player_idx, byte effect)
    {
        if (UserManager.GetInstance().IsOnlineBattle() && player_idx != shipController.GetPlayerIdx())
        {
            return;
        }

        var critEffect = frontEffectsData.Find((CriticalEffectEntry crit) => crit.Idx == effect);
        if (critEffect.Effect == null)
        {
            critEffect = sideEffectsData.Find((CriticalEffectEntry crit) => crit.Idx == effect);
        }
        if (critEffect.Effect == null)
        {
            critEffect = rearEffectsData.Find((CriticalEffectEntry crit) => crit.Idx == effect);
        }
        EnableCriticalEffect(critEffect.Effect);
    }

    /// <summary>
    /// Only an effect that is not already running (0 moves left) is queued. The slot update and
    /// Enable run on the main thread through Dispatcher, where the check is repeated.
    /// </summary>
    public void EnableCriticalEffect(ICritical effect)
    {
        if (effect.GetMovesLeft() == 0)
        {
            Dispatcher.instance.InvokeOnMainThread(() =>
            {
                // Calls queued before this one ran may have started the effect or filled both slots.
                if (effect == null || effect.GetMovesLeft() != 0 || (active_effects[0] != null && active_effects[1] != null)) return;

                effect.Enable();

                // Fills the first free slot.
                if (active_effects[0] == null)
                {
                    active_effects[0] = effect;
                }
                else
                {
                    active_effects[1] = effect;
                }

                if (shipController.CriticalDamageEffect)
                {
                    shipController.CriticalDamageEffect.gameObject.SetActive(true);
                }

                // The description is written a frame later, after Enable has set the move count
                // that it shows.
                StartCoroutine(WriteCritDescription());
            });
        }
    }
    /// <summary>
    /// Clears the marker first and sets it again for each filled slot. Each slot adds its
    /// description plus its moves left, formatted into MOVES_LEFT_CRIT_HINT, and the panel is shown
    /// only if some text resulted.
    /// </summary>
    private IEnumerator WriteCritDescription()
    {
        yield return new WaitForEndOfFrame();
        shipController.SetCriticalMarkerVisible(false);

        string description = string.Empty;
        if (active_effects[0] != null)
        {
            shipController.SetCriticalMarkerVisible(true);
            description += active_effects[0].GetDescription();
            description += string.Format(LocalizationManager.GetInstance().GetText("MOVES_LEFT_CRIT_HINT"), active_effects[0].GetMovesLeft());
        }

        if (active_effects[1] != null)
        {
            shipController.SetCriticalMarkerVisible(true);
            description += active_effects[1].GetDescription();
            description += string.Format(LocalizationManager.GetInstance().GetText("MOVES_LEFT_CRIT_HINT"), active_effects[1].GetMovesLeft());
        }

        if (shipController.CritDescription != null)
        {
            shipController.CritDescription.text = description;
        }
        if (shipController.CriticalEffectsPanel != null)
        {
            shipController.CriticalEffectsPanel.gameObject.SetActive(description != string.Empty);
        }
    }

    /// <summary>
    /// StopEffect reverts each effect and reports back through EffectFinished, which also clears
    /// the slot and queues a description refresh.
    /// </summary>
    public void StopCritEffects()
    {
        if (active_effects[0] != null)
        {
            active_effects[0].StopEffect();
            active_effects[0] = null;
        }
        if (active_effects[1] != null)
        {
            active_effects[1].StopEffect();
            active_effects[1] = null;
        }
    }

    /// <summary>
    /// Any effect that is not in slot 0 is taken to be in slot 1.
    /// </summary>
    public void EffectFinished(ICritical finished_effect)
    {
        if (active_effects[0] == finished_effect)
        {
            active_effects[0] = null;
        }
        else // active_effects[1] == finished_effect
        {
            active_effects[1] = null;
        }

        StartCoroutine(WriteCritDescription());
    }

    /// <summary>
    /// Refreshes after every move so that the moves left shown in the panel stay current.
    /// </summary>
    private void OnStopMove()
    {
        StartCoroutine(WriteCritDescription());
    }
}
