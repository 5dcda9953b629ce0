using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A ship in battle: during each move it flies along its Curve to its moving point and its weapon
/// hits the nearest enemy in range. Online its player's battle info drives its health; in the
/// hangar it only shows (SetShowMode).
/// </summary>
public class ShipScript : ShipActorScript
{
    [Header("Weapon")]
    public float WeaponRange = 15f;
    /// <summary>
    /// Damage of one shot; 0 takes the ship's damage with its installed modules.
    /// </summary>
    public float WeaponDamage;
    public int ShotsPerMove = 2;
    /// <summary>
    /// Added to the crit chance of this ship's shots.
    /// </summary>
    public float CritModifier;
    /// <summary>
    /// Taken from the crit chance of the shots this ship takes.
    /// </summary>
    public float criticalDmgResist;
    /// <summary>
    /// Turned toward each target before a shot; its up axis is the shell's direction.
    /// </summary>
    public Transform WeaponPoint;

    /// <summary>
    /// When on, a player's ship whose move time ran out flies on to its moving point by itself,
    /// and an AI ship steers for the enemy; off while the ship crosses the map border.
    /// </summary>
    public bool Autopilot = true;

    Curve curve;
    Transform movingPoint;
    MoveEventTriger moveEvents;
    ModuleManager modules;
    bool isMoving;
    int shotsDone;
    bool weaponDisabled;
    int collisionsCount;
    float abilityDamage;
    ShipInfo.Armor abilityArmor = new ShipInfo.Armor();

    void Awake()
    {
        // Taken before anything can deactivate the curve's object.
        curve = GetComponentInChildren<Curve>();
        movingPoint = transform.Find("MovingArea/End_C");
        modules = GetComponentInChildren<ModuleManager>();
        if (WeaponPoint == null)
        {
            WeaponPoint = new GameObject("Weapon").transform;
            WeaponPoint.SetParent(transform, false);
        }
    }

    public void SetPlayerBattleInfo(PlayerBattleInfo info)
    {
        PlayerInfo = info;
    }

    new public void Start()
    {
        InitStats();
        base.Start();

        EventSystem event_system = FindObjectOfType<EventSystem>();
        if (event_system != null)
        {
            moveEvents = event_system.GetComponent<MoveEventTriger>();
            if (moveEvents != null)
            {
                moveEvents.onStartMove.AddListener(OnStartMove);
                moveEvents.onStoptMove.AddListener(OnStopMove);
            }
        }

        // Only the player may see and drag its own moving point.
        if (!IsThisPlayerControlled())
        {
            HideMovingPoint();
        }
    }

    new void OnDestroy()
    {
        base.OnDestroy();
        if (moveEvents != null)
        {
            moveEvents.onStartMove.RemoveListener(OnStartMove);
            moveEvents.onStoptMove.RemoveListener(OnStopMove);
        }
    }

    /// <summary>
    /// Base stats of the ship plus its installed modules; abilities act only in their move. Values
    /// set on the prefab are kept; online the health comes from the server.
    /// </summary>
    void InitStats()
    {
        ShipInfo info = GetComponent<ShipInfo>();
        if (info == null)
        {
            return;
        }

        ShipInfo.Armor ship_armor = new ShipInfo.Armor(info.BaseArmor.Front, info.BaseArmor.Side, info.BaseArmor.Rear);
        float ship_health = info.Health;
        float ship_damage = info.Damage;
        if (modules != null)
        {
            foreach (IModule module in modules.FindModules((IModule m) => m.IsEnabled() && !m.GetIsAbility()))
            {
                ShipInfo.Armor diff = module.GetArmorDiff();
                if (diff != null)
                {
                    ship_armor.Front += diff.Front;
                    ship_armor.Side += diff.Side;
                    ship_armor.Rear += diff.Rear;
                }
                ship_health += module.GetHealthImprovement();
                ship_damage += module.GetDamageImprovement();
            }
        }

        if (armor == null || (armor.Front == 0f && armor.Side == 0f && armor.Rear == 0f))
        {
            armor = ship_armor;
        }
        if (health <= 0f)
        {
            health = ship_health;
        }
        if (WeaponDamage <= 0f)
        {
            WeaponDamage = ship_damage;
        }
    }

    void HideMovingPoint()
    {
        if (movingPoint != null)
        {
            SpriteRenderer sprite = movingPoint.GetComponent<SpriteRenderer>();
            if (sprite != null)
            {
                sprite.enabled = false;
            }
            DragAndDrop drag = movingPoint.GetComponent<DragAndDrop>();
            if (drag != null)
            {
                drag.enabled = false;
            }
        }
        if (curve != null)
        {
            curve.hide = true;
        }
    }

    public bool IsAI()
    {
        if (PlayerInfo != null)
        {
            return PlayerInfo.IsAI;
        }
        return GetComponent<AI>() != null;
    }

    /// <summary>
    /// True while the ship touches something, e.g. a meteor.
    /// </summary>
    public bool IsCollided()
    {
        return collisionsCount > 0;
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        collisionsCount++;
    }

    void OnCollisionExit2D(Collision2D collision)
    {
        collisionsCount = Mathf.Max(0, collisionsCount - 1);
    }

    /// <summary>
    /// The weapon stays silent until the end of the current move (or of the next one, between
    /// moves).
    /// </summary>
    public void DisableWeapon()
    {
        weaponDisabled = true;
    }

    /// <summary>
    /// Shell owner index of this ship's shots: the player index online; offline 1 for the player's
    /// ship and 0 for the others.
    /// </summary>
    public byte GetShellOwnerIdx()
    {
        if (PlayerInfo != null)
        {
            return PlayerInfo.Idx;
        }
        return (byte)(IsThisPlayerControlled() ? 1 : 0);
    }

    /// <summary>
    /// This ship's move for CPlayerMove: its moving point and the ability it uses.
    /// </summary>
    public CPlayerMove.Move GetMove()
    {
        CPlayerMove.Move move = new CPlayerMove.Move();
        move.Idx = GetShellOwnerIdx();
        Vector3 point = movingPoint != null ? movingPoint.position : transform.position;
        move.X = point.x;
        move.Y = point.y;
        move.Ability = -1;
        if (modules != null)
        {
            List<IModule> active = modules.FindModules((IModule m) => m.GetIsAbility() && m.IsAbilityActivated());
            if (active.Count != 0)
            {
                move.Ability = active[0].Id;
            }
        }
        return move;
    }

    /// <summary>
    /// Applies a move another client sent for this ship.
    /// </summary>
    public void SetMove(CPlayerMove.Move move)
    {
        if (movingPoint != null)
        {
            movingPoint.position = new Vector3(move.X, move.Y, movingPoint.position.z);
        }
        if (move.Ability >= 0 && modules != null)
        {
            foreach (IModule module in modules.FindModules((IModule m) => m.GetIsAbility() && m.Id == move.Ability))
            {
                if (!module.IsAbilityActivated())
                {
                    module.ActivateAbility();
                }
            }
        }
    }

    void OnStartMove()
    {
        if (this == null)
        {
            return;
        }

        isMoving = true;
        shotsDone = 0;
        if (curve != null)
        {
            curve.BeginMove(movingPoint != null ? movingPoint.position : transform.position + transform.up);
        }
        UseAbilities();
    }

    /// <summary>
    /// Active abilities act for this move: repair at once, extra damage and armour until it ends.
    /// </summary>
    void UseAbilities()
    {
        abilityDamage = 0f;
        abilityArmor = new ShipInfo.Armor();
        if (modules == null)
        {
            return;
        }

        foreach (IModule module in modules.FindModules((IModule m) => m.GetIsAbility() && m.IsEnabled() && m.IsAbilityActivated()))
        {
            if (module.GetHealthImprovement() > 0f)
            {
                AddHealth(module.GetHealthImprovement());
            }
            abilityDamage += module.GetDamageImprovement();
            ShipInfo.Armor diff = module.GetArmorDiff();
            if (diff != null)
            {
                abilityArmor.Front += diff.Front;
                abilityArmor.Side += diff.Side;
                abilityArmor.Rear += diff.Rear;
            }
        }

        armor.Front += abilityArmor.Front;
        armor.Side += abilityArmor.Side;
        armor.Rear += abilityArmor.Rear;
    }

    void OnStopMove()
    {
        if (this == null || !isMoving)
        {
            return;
        }

        // The last frame may fall short of the end: the ship arrives and fires its remaining shots.
        MoveAlongCurve(1f);
        Fire(1f);
        isMoving = false;
        weaponDisabled = false;

        armor.Front -= abilityArmor.Front;
        armor.Side -= abilityArmor.Side;
        armor.Rear -= abilityArmor.Rear;
        abilityArmor = new ShipInfo.Armor();
        abilityDamage = 0f;
    }

    new public void Update()
    {
        base.Update();

        if (!isMoving || moveEvents == null)
        {
            return;
        }

        float t = moveEvents.GetMoveProgress();
        MoveAlongCurve(t);
        Fire(t);
    }

    void MoveAlongCurve(float t)
    {
        if (curve == null)
        {
            return;
        }

        Vector3 position = curve.GetPoint(t);
        position.z = transform.position.z;
        transform.position = position;

        Vector3 direction = curve.GetDirection(t);
        direction.z = 0f;
        if (direction.magnitude > 0.0001f)
        {
            transform.rotation = Quaternion.LookRotation(Vector3.forward, direction);
        }
    }

    /// <summary>
    /// The shots of a move are spread evenly over it, e.g. two shots at a quarter and three
    /// quarters.
    /// </summary>
    void Fire(float t)
    {
        while (ShotsPerMove > 0 && shotsDone < ShotsPerMove && t >= (shotsDone + 0.5f) / ShotsPerMove)
        {
            shotsDone++;
            Shoot();
        }
    }

    void Shoot()
    {
        if (weaponDisabled || health <= 0f)
        {
            return;
        }

        BaseActor target = FindTarget();
        if (target == null)
        {
            return;
        }

        Vector3 direction = target.transform.position - WeaponPoint.position;
        direction.z = 0f;
        WeaponPoint.rotation = Quaternion.LookRotation(Vector3.forward, direction);
        target.Hit(WeaponDamage + abilityDamage, CritModifier, GetShellOwnerIdx(), WeaponPoint);
    }

    /// <summary>
    /// The nearest living actor of another team within range; meteors are no one's enemy.
    /// </summary>
    BaseActor FindTarget()
    {
        BaseActor nearest = null;
        float nearest_distance = WeaponRange;
        foreach (BaseActor actor in FindObjectsOfType<BaseActor>())
        {
            if (actor == this || actor is EnvironmentActorScript || actor.TeamId == TeamId || actor.health <= 0f)
            {
                continue;
            }

            Vector3 offset = actor.transform.position - transform.position;
            offset.z = 0f;
            float distance = offset.magnitude;
            if (distance <= nearest_distance)
            {
                nearest_distance = distance;
                nearest = actor;
            }
        }
        return nearest;
    }

    /// <summary>
    /// The hangar shows the ship only: nothing of the battle runs or shows.
    /// </summary>
    public void SetShowMode()
    {
        enabled = false;

        foreach (CritController crit in GetComponentsInChildren<CritController>(true))
        {
            crit.enabled = false;
        }
        foreach (MoveController move in GetComponentsInChildren<MoveController>(true))
        {
            move.enabled = false;
        }
        foreach (AI ai in GetComponentsInChildren<AI>(true))
        {
            ai.enabled = false;
        }
        foreach (TrailScript trail in GetComponentsInChildren<TrailScript>(true))
        {
            trail.enabled = false;
        }
        foreach (DragAndDrop drag in GetComponentsInChildren<DragAndDrop>(true))
        {
            drag.enabled = false;
        }

        if (curve != null)
        {
            curve.hide = true;
            curve.gameObject.SetActive(false);
        }

        Transform moving_area = transform.Find("MovingArea");
        if (moving_area != null)
        {
            moving_area.gameObject.SetActive(false);
        }

        if (Nickname != null)
        {
            Nickname.gameObject.SetActive(false);
        }
        if (Callsign != null)
        {
            Callsign.gameObject.SetActive(false);
        }
        if (RaitingImg != null)
        {
            RaitingImg.gameObject.SetActive(false);
        }
        if (CriticalMarker != null)
        {
            CriticalMarker.gameObject.SetActive(false);
        }
    }
}
