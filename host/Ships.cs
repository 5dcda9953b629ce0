// The ship prefabs of ShpsList.ShipsPrefabls, one per ship id of the server's catalogue
// (stubs/GameServer/Catalogue.cs: ships 0 to 5, each with modules 0 to 5).
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// The length of ShipNames sets how many prefabs ShipPrefabs builds; ShipTypes is read with the
    /// same id, so it needs at least as many entries. Types cycle Fighter, HeavyFighter, Attacker,
    /// twice.
    /// </summary>
    static readonly string[] ShipNames = { "Falcon", "Bison", "Wasp", "Kestrel", "Rhino", "Scorpion" };
    static readonly ShipInfo.Type[] ShipTypes =
    {
        ShipInfo.Type.Fighter, ShipInfo.Type.HeavyFighter, ShipInfo.Type.Attacker,
        ShipInfo.Type.Fighter, ShipInfo.Type.HeavyFighter, ShipInfo.Type.Attacker,
    };
    // Module ids 0 to 5: 0, 1 and 2 are abilities (shield, precise fire, afterburner), as the hangar
    // tutorial opens them from the abilities category; 3 armor, 4 engine, 5 weapon.
    static readonly ShipModule.Type[] ModuleTypes =
    {
        ShipModule.Type.Ability, ShipModule.Type.Ability, ShipModule.Type.Ability,
        ShipModule.Type.Armor, ShipModule.Type.Engine, ShipModule.Type.Weapon,
    };

    /// <summary>An object "ShipsList" under parent with the ShpsList of every ship prefab.</summary>
    public static ShpsList ShipsList(Transform parent)
    {
        GameObject list = Ui.Obj("ShipsList", parent);
        // The array of prefabs is built once here and handed to the list.
        ShpsList ships = list.AddComponent<ShpsList>();
        ships.ShipsPrefabls = ShipPrefabs();
        return ships;
    }

    /// <summary>New ship prefabs, indexed by ship id.</summary>
    public static GameObject[] ShipPrefabs()
    {
        // Array index equals ship id, so ShipsPrefabls[id] is the ship with that id.
        GameObject[] prefabs = new GameObject[ShipNames.Length];
        for (ushort id = 0; id < ShipNames.Length; ++id)
            prefabs[id] = ShipPrefab(id);
        return prefabs;
    }

    /// <summary>
    /// Builds one ship prefab: its six modules, moving area, curve, stats and info panel. Example:
    /// id 4 is Rhino, a HeavyFighter of tier 1, so Health is 160 + 30 = 190, Damage 15 + 5 = 20,
    /// Speed 5, Turn 0.6 and armor (30, 20, 10).
    /// </summary>
    static GameObject ShipPrefab(ushort id)
    {
        GameObject root = Engine.MakePrefab(ShipNames[id]);
        Ui.Text("model", root.transform, ShipNames[id]);
        ShipInfo.Type type = ShipTypes[id];
        // Integer division gives tier 0 for ids 0 to 2 and tier 1 for ids 3 to 5.
        int tier = id / 3;

        Transform modules = Ui.Obj("Modules", root.transform).transform;
        modules.gameObject.AddComponent<ModuleManager>();
        // Every ship gets all six modules, each with ModuleId equal to its index.
        for (byte m = 0; m < ModuleTypes.Length; ++m)
        {
            GameObject item = Ui.Obj("Module" + m, modules);
            ShipModule module = item.AddComponent<ShipModule>();
            module.ModuleId = m;
            module.ModuleType = ModuleTypes[m];
            module.IsAbility = module.ModuleType == ShipModule.Type.Ability;
            switch (module.ModuleType)
            {
                case ShipModule.Type.Weapon:
                    // Weapon damage gives 5 at tier 0 and 10 at tier 1.
                    module.DamageImprovement = 5f + 5f * tier;
                    break;
                case ShipModule.Type.Armor:
                    module.ArmorImprovement = new ShipInfo.Armor(5f, 5f, 5f);
                    // Armor modules add health: 20 at tier 0 and 40 at tier 1.
                    module.HealthImprovement = 20f + 20f * tier;
                    break;
                case ShipModule.Type.Engine:
                    module.SpeedImprovement = 1f;
                    module.TurnImprovement = 0.2f;
                    break;
                case ShipModule.Type.Ability:
                    module.ReloadTurns = 2;
                    // These branches depend on the ability ids being 0, 1 and 2; any other ability
                    // id would fall to the speed branch.
                    if (m == 0)
                        module.ArmorImprovement = new ShipInfo.Armor(30f, 30f, 30f);
                    else if (m == 1)
                        module.DamageImprovement = 10f;
                    else
                        module.SpeedImprovement = 3f;
                    break;
            }
        }

        Transform area = Ui.Obj("MovingArea", root.transform).transform;
        // The outline lies in the area's local space, from the base point (0, 2) to the tip (0,
        // 10).
        PolygonCollider2D polygon = area.gameObject.AddComponent<PolygonCollider2D>();
        // Point 3 is the forward tip; 1, 2 and 4, 5 are the sides MobilityCrit narrows and widens.
        polygon.points = new Vector2[]
        {
            new Vector2(0f, 2f), new Vector2(-4f, 5f), new Vector2(-3f, 8f),
            new Vector2(0f, 10f), new Vector2(3f, 8f), new Vector2(4f, 5f),
        };
        GameObject end = Ui.Obj("End_C", area);
        // The moving point starts at (0, 6), inside the outline; its 0.7 circle collider is the
        // part that can be dragged.
        end.transform.localPosition = new Vector3(0f, 6f, 0f);
        end.AddComponent<SpriteRenderer>();
        end.AddComponent<CircleCollider2D>().radius = 0.7f;
        end.AddComponent<DragAndDrop>();

        GameObject curve = Ui.Obj("Curve", root.transform);
        curve.AddComponent<LineRenderer>();
        // A HeavyFighter turns with a 0.7 multiplier; the other types use 1.
        curve.AddComponent<Curve>().turnMultyplier = type == ShipInfo.Type.HeavyFighter ? 0.7f : 1f;

        // Off until the training turns it on: an enabled MoveController records moves to a file.
        MoveController move = Ui.Obj("MoveController", root.transform).AddComponent<MoveController>();
        move.enabled = false;

        ShipInfo info = root.AddComponent<ShipInfo>();
        info.Id = id;
        info.ShipType = type;
        // Health, speed, turn and damage come from the type, and only health and damage grow with
        // tier: 30 and 5 per tier.
        info.Health = (type == ShipInfo.Type.HeavyFighter ? 160f : type == ShipInfo.Type.Attacker ? 110f : 100f) + 30f * tier;
        info.Speed = type == ShipInfo.Type.Fighter ? 8f : type == ShipInfo.Type.HeavyFighter ? 5f : 6f;
        info.Turn = type == ShipInfo.Type.Fighter ? 1f : type == ShipInfo.Type.HeavyFighter ? 0.6f : 0.8f;
        info.Damage = (type == ShipInfo.Type.Attacker ? 20f : type == ShipInfo.Type.HeavyFighter ? 15f : 10f) + 5f * tier;
        info.BaseArmor = type == ShipInfo.Type.HeavyFighter ? new ShipInfo.Armor(30f, 20f, 10f) : new ShipInfo.Armor(15f, 10f, 5f);

        ShipScript ship = root.AddComponent<ShipScript>();
        Transform info_panel = Ui.Obj("InfoPanel", root.transform).transform;
        ship.Nickname = Ui.Text("Nickname", info_panel);
        ship.Callsign = Ui.Text("Callsign", info_panel);
        ship.RaitingImg = Ui.Add<Image>("RaitingImg", info_panel);
        // The critical marker and the critical damage effect start inactive; the texts and the
        // effects panel start active.
        ship.CriticalMarker = Ui.Obj("CriticalMarker", info_panel, false).transform;
        ship.CritDescription = Ui.Text("CritDescription", info_panel);
        ship.CriticalDamageEffect = Ui.Obj("CriticalDamageEffect", root.transform, false).transform;
        ship.CriticalEffectsPanel = Ui.Obj("CriticalEffectsPanel", info_panel);
        ship.WeaponPoint = Ui.Obj("Weapon", root.transform).transform;

        // The crits look for MovingArea and the curve from their own object: the ship's root.
        CritController crits = root.AddComponent<CritController>();
        // The crit controller gets the ship script directly.
        crits.shipController = ship;
        return root;
    }
}
