/*
 * Runs the training free fight. It gives the battle result its starting rewards, subscribes to the
 * destroy and hit events of every ShipScript, counts ships off team 1 as enemies, adds AI to every
 * ship not tagged Player, enables controls, and hides the hint once the first move starts. Hits
 * from shell owner 1 add to the result's damage and kills. The first death of the Player ship, or
 * of the last enemy, reports the result and marks training done. Team2Count is only filled in
 * Performe, so Performe has to run before any ship can die.
 */
using Loot;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class FreeFight : ITransition
{
    Battle.Result result = new Battle.Result();
    int Team2Count;
    MoveEventTriger EventTrigger;
    bool IsFinished;

    /// <summary>
    /// The destroy event passes no arguments, so the lambda captures the ship that tells the shared
    /// handler which ship died.
    /// </summary>
    ShipActorScript.OnShipDestoryed CreateHandler(ShipScript s)
    {
        return () => { this.OnShipDestroyed(s); };
    }

    ShipActorScript.OnHit CreateHitHandler(ShipScript s)
    {
        // Wraps the hit event the same way, adding the captured ship as a last argument so OnHit
        // can read its health.
        return (dmg, crit_mod, direction, shell_owner_idx) => { this.OnHit(dmg, crit_mod, direction, shell_owner_idx, s); };
    }

    public override void Performe()
    {
        FindObjectOfType<TestBattleSceneScript>().SetHintText(LocalizationManager.GetInstance().GetText("BATTLE_TRAINING_BATTLE_MSG"));

        UserManager.GetInstance().SetCurrentUserOfflineShip(0); // select start ship for training

        // These are base values. OnHit then adds to kills and dmg, so a win with no player hits
        // still reports 1 kill and 7.5 damage.
        result.kills = 1;
        result.dmg = 7.5f;
        result.money = 200;
        result.exp = 50;
        result.score_diff = 10;
        result.loot = new LootCount[] {
            new LootCount() {id=0, value= 50},
            new LootCount() {id=2, value= 50},
            new LootCount() {id=3, value= 50}
        };


        ShipScript[] ships = FindObjectsOfType<ShipScript>();
        foreach (var s in ships)
        {
            s.OnShipDestoryedEvent += CreateHandler(s);

            s.OnHitEvent += CreateHitHandler(s);
            // Any team id other than 1 counts as an enemy. OnShipDestroyed uses the same test, so
            // the count goes down exactly as it went up.
            if (s.TeamId != 1)
            {
                Team2Count++;
            }

            // Every ship not tagged Player gets an AI, including ships on team 1.
            if (s.gameObject.tag != "Player")
            {
                s.gameObject.AddComponent<AI>();
            }
        }

        Debug.Log("FreeFight: Enemies count: " + Team2Count.ToString());

        HintWnd.ShowHint("IS_FREE_FIGHT", () => {
        }).SetHintPivot(new Vector2(0.5f, 1));

        StartFreeFight();
        // CoHidehint reads EventTrigger, which StartFreeFight sets, so this order must stay.
        StartCoroutine(CoHidehint());
    }

    void StartFreeFight()
    {
        GameControls.SetContolsEnabled(true, true);
        GameControls.SetControlIteractable(true, true);
        GameControls.SetPlayerMovingPointEnabled(true, true);

        GameControls.MoveBtnHighlight.gameObject.SetActive(false);

        EventTrigger = FindObjectOfType<EventSystem>().GetComponent<MoveEventTriger>();
        // s3_Moving turns this off during its guided moves, and free fight turns it back on.
        EventTrigger.AutoUnlockMoveBtn = true;
    }

    System.Collections.IEnumerator CoHidehint()
    {
        yield return new WaitUntil(() => EventTrigger.IsMoving);
        HintWnd.HideHint();
    }

    void OnShipDestroyed(ShipScript ship)
    {
        Debug.Log("OnShipDestroyed: " + ship.name);
        if (ship.TeamId != 1)
        {
            Team2Count--;
        }

        Debug.Log("OnShipDestroyed: Enemies count: " + Team2Count.ToString());

        // Runs once per ship death; only the first end condition reports the result and marks
        // training done, so the player dying after all enemies changes nothing.
        if (!IsFinished && (ship.gameObject.tag == "Player" || Team2Count == 0))
        {
            IsFinished = true;
            // Health 1 means every enemy is gone. Health 0 means the Player ship died with enemies
            // left.
            result.health = Team2Count > 0 ? 0 : 1;
            TestBattleSceneScript b = FindObjectOfType<TestBattleSceneScript>();
            b.OnBattleResultEvent(result);
            b.OnBattleEndEvent();

            BattleResultHint res = FindObjectOfType<BattleResultHint>();
            res.OnBattleResultEvent(result);

            UserManager.GetInstance().TrainingBattleDone();
        }
    }

    void OnHit(float dmg, float crit_mod, HitDirection direction, byte shell_owner_idx, ShipScript damaged_ship)
    {
        Debug.Log("OnHit: " + damaged_ship.name + ". Shell owner: " + shell_owner_idx.ToString() + ". Dmg: "+ dmg.ToString());

        // Only shells with owner index 1 count toward the result.
        if (shell_owner_idx != 1)
        {
            // Not a player's shot. Training only for player.
            return;
        }

        // Damage is scaled down tenfold. For example, a 20 damage hit adds 2, so 7.5 becomes 9.5.
        result.dmg += dmg / 10.0f;
        // A kill counts when this hit's damage is at least the ship's health as read here. For
        // example, health 15 and dmg 20 counts a kill, and health 25 does not.
        if (damaged_ship.health <= dmg)
        {
            result.kills++;
        }
    }
}
