/*
 * Ship actor that sorts each hit by angle into front, side or rear, reduces the damage by that
 * side's armor, and raises OnHitEvent with the reduced damage. Offline it then lowers health and
 * destroys the ship at zero. Online it only adds the damage to PlayerInfo.DamageData under the
 * shooter's index, and Update copies health from PlayerInfo.ShipHealth. It also colors the
 * nickname and fills in the name and rating once the player's profile arrives.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using SimpleJSON;

public class ShipActorScript : BaseActor 
{
    public delegate void OnDamage();
    public event OnDamage OnDamageEvent;

    public delegate void OnHit(float dmg, float crit_mod, HitDirection direction, byte shell_owner_idx);
    public event OnHit OnHitEvent;

    public delegate void OnShipDestoryed();
    public event OnShipDestoryed OnShipDestoryedEvent;

    protected PlayerBattleInfo PlayerInfo;
    public bool DirectControl = false;

    public Text Nickname;
    public Text Callsign;
    public Image RaitingImg;
    public Transform CriticalMarker;

    Color friend_color = new Color(0.2f, 0.8f, 0.2f);
    Color enemy_color = new Color(0.8f, 0.0f, 0.08f);
    Color me_color = new Color(0.0f, 0.76f, 0.8f);

    public override void Hit(float dmg, float crit_mod, byte shell_owner_idx, Transform hit_by)
    {
        if (health <= 0) return;

        // The angle between the shell's and the ship's up vectors runs from 0 to 180. At 135 or
        // more they point roughly against each other, so the hit is frontal. Example: 170 is
        // front, 90 is side, 30 is rear.
        Vector2 bulletDir = hit_by.transform.up;
        Vector2 shipDir = transform.up;
        float singedAngle = Vector3.Angle(bulletDir, shipDir);

        HitDirection dir;
        if (singedAngle >= 135)
        {
            // Armor is a percentage. Example: front armor 25 turns 40 damage into 30.
            dmg *= 1.0f - armor.Front / 100.0f;
            dir = HitDirection.Front;
        }
        else if (singedAngle <= 45)
        {
            dmg *= 1.0f - armor.Rear / 100.0f;
            dir = HitDirection.Rear;
        }
        else
        {
            dmg *= 1.0f - armor.Side / 100.0f;
            dir = HitDirection.Side;
        }

        // Subscribers get damage after armor, before any health change.
        if (OnHitEvent != null)
        {
            OnHitEvent(dmg, crit_mod, dir, shell_owner_idx);
        }

        if (IsOffline)
        {
            health -= dmg;
            if (OnDamageEvent != null)
            {
                OnDamageEvent();
            }

            if (health <= 0)
            {
                if (OnShipDestoryedEvent != null)
                {
                    OnShipDestoryedEvent();
                }

                Destroy(transform.root.gameObject);
            }
        }
        else
        {
            // Online damage is summed per shooter index rather than applied here; health follows
            // later from PlayerInfo.ShipHealth.
            if (!PlayerInfo.DamageData.ContainsKey(shell_owner_idx))
            {
                PlayerInfo.DamageData.Add(shell_owner_idx, 0f);
            }
            PlayerInfo.DamageData[shell_owner_idx] += dmg;
        }
    }

    /// <summary>
    /// Online, a repair is recorded as negative damage under the ship's own player index.
    /// </summary>
    public void AddHealth(float repair)
    {
        if (IsOffline)
        {
            health += repair;
        }
        else
        {
            if (!PlayerInfo.DamageData.ContainsKey(PlayerInfo.Idx))
            {
                PlayerInfo.DamageData.Add(PlayerInfo.Idx, 0f);
            }
            PlayerInfo.DamageData[PlayerInfo.Idx] -= repair;
        }
    }

    public void Start()
    {
        if (PlayerInfo != null)
        {
            health = PlayerInfo.ShipHealth;
        }
        base.Start();
        
        if (PlayerInfo != null)
        {
            UserManager.GetInstance().OnGetShortInfo += OnGetShortInfo;
            UserManager.GetInstance().GetUserShortInfo(PlayerInfo.Id);
        }

        // Team 1 is used when there is no battle data.
        byte playerTeamId = 1;
        Battle battle_data = UserManager.GetInstance().GetBattleData();
        if (battle_data != null)
        {
            playerTeamId = battle_data.PlayerTeamId;
        }

        if (Nickname)
        {
            if (IsThisPlayerControlled())
            {
                Nickname.color = me_color;
            }
            else
            {
                Nickname.color = (TeamId == playerTeamId) ? friend_color : enemy_color;
            }
        }
    }

    public void OnDestroy()
    {
        if (PlayerInfo != null)
        {
            UserManager.GetInstance().OnGetShortInfo -= OnGetShortInfo;
        }
    }

    /// <summary>
    /// Offline control depends on the "Player" tag or DirectControl. Online it compares the
    /// player's account id with the current user's.
    /// </summary>
    public bool IsThisPlayerControlled()
    {
        if (IsOffline)
        {
            return gameObject.tag == "Player" || DirectControl;
        }
        return PlayerInfo.Id == UserManager.GetInstance().GetId();
    }

    /// <summary>
    /// Replies for other players are ignored. After the first matching reply the handler
    /// unsubscribes. A rating icon is shown only for positions 1 to 9999.
    /// </summary>
    private void OnGetShortInfo(ShortUserInfo info)
    {
        if (info.Id == PlayerInfo.Id)
        {
            UserManager.GetInstance().OnGetShortInfo -= OnGetShortInfo;
            Nickname.text = info.Name;
            if (info.Position < 10000 && info.Position != 0)
            {
                RaitingImg.gameObject.SetActive(true);
                RaitingImg.sprite = UserManager.GetInstance().GetRaitingIcon(info.Position);
            }
            else
                RaitingImg.gameObject.SetActive(false);
            Callsign.text = GameEntryManager.GetInstance().GetCallsignName(info.Callsign, false);
        }
    }

    /// <summary>
    /// Online, any difference from last frame's health counts as a hit and raises OnDamageEvent,
    /// and health at or below 0 destroys the whole ship.
    /// </summary>
    public void Update()
    {
        if (!IsOffline)
        {
            bool isHit = health != PlayerInfo.ShipHealth;
            health = PlayerInfo.ShipHealth;

            if (isHit && OnDamageEvent != null)
            {
                OnDamageEvent();
            }

            if (PlayerInfo.ShipHealth <= 0f)
            {
                if (OnShipDestoryedEvent != null)
                {
                    OnShipDestoryedEvent();
                }

                Destroy(transform.root.gameObject);
            }
        }
    }

    public int GetPlayerIdx()
    {
        return PlayerInfo.Idx;
    }

    public void SetCriticalMarkerVisible(bool is_visible)
    {
         CriticalMarker.gameObject.SetActive(is_visible);
    }
}
