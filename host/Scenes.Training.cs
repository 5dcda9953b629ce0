// The training content of the battle maps: the first-run training (map 4, with map 2 as its
// backdrop), the tutorial battle (map 5, with map 0), and the level-design tools and effects.
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// The level designer's mode: the training maps' ships record their moves to "<ship name>.txt"
    /// in the working directory (MoveController's recording) and no training runs.
    /// </summary>
    public static bool RecordMoves = System.Environment.GetEnvironmentVariable("GAME_RECORD_MOVES") == "1";

    static partial void AddMapContent(byte mapId, Transform mapRoot)
    {
        if (mapId == 4)
            AddTraining(mapRoot);
        else if (mapId == 5)
            AddTutorialBattle(mapRoot);
    }

    static void AddTraining(Transform map)
    {
        GameObject[] prefabs = ShipPrefabs();
        ShipScript player = TrainingShip(prefabs[0], "TrainingFalcon", new Vector3(0f, 0f), 0f, 1, true);
        ShipScript enemy = TrainingShip(prefabs[2], "TrainingWasp", new Vector3(30f, 30f), 180f, 2, false);
        Target(new Vector3(4f, 14f));
        AddEffects(map);
        if (RecordMoves)
            return;

        GameObject training = Ui.Obj("Training", map);
        InititalSceneScript script = training.AddComponent<InititalSceneScript>();
        script.HintWnd = HintWindow();
        Transform hints = Ui.Obj("Hints", map).transform;

        s1_Ship ship_step = training.AddComponent<s1_Ship>();
        ship_step.HintText = Ui.Obj("ShipHintText", hints, false).transform;
        ship_step.ShipHighlight = Ui.Obj("ShipHighlight", hints, false).transform;
        ship_step.ShipHighlight.position = player.transform.position;

        s2_Look look = training.AddComponent<s2_Look>();
        look.moveDiff = 3f;
        look.zoomDiff = 3f;

        s3_Moving moving = training.AddComponent<s3_Moving>();
        moving.CurveHint = Ui.Add<TransitionalObject>("CurveHint", hints, false).transform;
        moving.ShipHint = Ui.Obj("ShipHint", hints).transform;
        moving.MovingPointHint = Ui.Obj("MovingPointHint", hints, false).transform;
        moving.MovingTarget = MovingTarget(map);
        moving.PlayerShip = player.transform;
        moving.HintData = new[] { "IS_2_HINT_2", "IS_3_HINT_1", "IS_3_HINT_1", "IS_3_HINT_1" };
        moving.FollowObject = new Transform[] { null, null, enemy.transform };
        moving.freeFight = training.AddComponent<FreeFight>();

        Transform canvas = Ui.Obj("TrainingCanvas", map).transform;
        moving.EndWnd = Ui.Obj("EndWnd", canvas, false).transform;
        Ui.Text("Header", moving.EndWnd, "Training complete");
        moving.EndWndTOHangar = Ui.Button("ToHangar", moving.EndWnd);

        script.TrainingSteps = new ITransition[] { training.AddComponent<s1_Welcome>(), ship_step, look, moving };
    }

    static void AddTutorialBattle(Transform map)
    {
        GameObject[] prefabs = ShipPrefabs();
        ShipScript player = TrainingShip(prefabs[0], "TutorialFalcon", new Vector3(0f, -32f), 0f, 1, true);
        foreach (ShipScript enemy in new[]
        {
            TrainingShip(prefabs[2], "TutorialWasp", new Vector3(40f, 35f), 180f, 2, false),
            TrainingShip(prefabs[3], "TutorialKestrel", new Vector3(-40f, 35f), 180f, 2, false),
        })
            enemy.WeaponDamage = 5f;
        Target(new Vector3(6f, -17f));
        Target(new Vector3(-6f, 1f));
        if (RecordMoves)
            return;

        GameObject tutorial = Ui.Obj("Tutorial", map);
        InititalSceneScript script = tutorial.AddComponent<InititalSceneScript>();
        script.HintWnd = HintWindow();
        TrainingBattle2 battle = tutorial.AddComponent<TrainingBattle2>();
        Set(battle, "freeFightController", tutorial.AddComponent<FreeFight>());
        Set(battle, "PlayerShip", player);
        Transform hint = Engine.MakePrefab("AbilityHint").transform;
        hint.gameObject.AddComponent<Image>();
        Ui.Text("Text", hint, "highlighted"); // what the player sees of the highlight on the ability to use
        Set(battle, "AbilityHintPrefab", hint);
        Set(battle, "MovingTarget", MovingTarget(map));
        // The saved step of a finished training (3, its last) indexes this list, so each slot
        // starts the tutorial battle.
        script.TrainingSteps = new ITransition[] { battle, battle, battle, battle };
        tutorial.AddComponent<BattleResultHint>().HintWnd = script.HintWnd;
    }

    /// <summary>
    /// A ship made from a ship prefab, a scene root (a destroyed ship takes its root with it),
    /// its MoveController replaying InitScene/name.txt, or recording in the designer's mode.
    /// </summary>
    static ShipScript TrainingShip(GameObject prefab, string name, Vector3 position, float angle, int team, bool isPlayer)
    {
        GameObject ship = Object.Instantiate(prefab, position, Quaternion.Euler(0f, 0f, angle));
        ship.name = name;
        if (isPlayer)
            ship.tag = "Player";
        ShipScript script = ship.GetComponent<ShipScript>();
        script.TeamId = team;
        MoveController moves = ship.GetComponentInChildren<MoveController>(true);
        Set(moves, "PlayMoves", !RecordMoves);
        moves.enabled = true;
        // TrainingBattle2 takes the player's CritController (and its crits) from the ship's root.
        CritController crits = ship.GetComponentInChildren<CritController>(true);
        if (isPlayer && crits != null && crits.gameObject != ship)
        {
            Object.DestroyImmediate(crits.gameObject);
            ship.AddComponent<CritController>().shipController = script;
        }
        return script;
    }

    /// <summary>The area the player drags the moving point into, with its fading marker.</summary>
    static Collider2D MovingTarget(Transform map)
    {
        CircleCollider2D target = Ui.Add<CircleCollider2D>("MovingTarget", map);
        target.radius = 1.5f;
        Ui.Add<TransitionalObject>("Marker", target.transform).gameObject.AddComponent<Image>();
        return target;
    }

    /// <summary>The battle scene's hint window, which the map's training steps show.</summary>
    static HintWndMainScript HintWindow()
    {
        return Object.FindObjectOfType<HintWndMainScript>();
    }

    /// <summary>A practice target, a scene root (it takes its root with it when shot down).</summary>
    static void Target(Vector3 position)
    {
        TargetActorScript target = Ui.Add<TargetActorScript>("Target");
        target.transform.position = position;
        target.health = 40f;
    }

    /// <summary>
    /// The level-design tools and effects: F12 screenshots, a flickering light, a meteor whose
    /// collision shows sparks, a trail, and the effects wall: a click on it spawns an effect.
    /// </summary>
    static void AddEffects(Transform map)
    {
        GameObject tools = Ui.Obj("LevelDesign", map);
        tools.AddComponent<Screenshot>();
        Ui.Add<WFX_LightFlicker>("Light", map).time = 0.1f;

        GameObject sparks = Particles("Sparks", false);
        sparks.AddComponent<WFX_Demo_RandomDir>().max = new Vector3(0f, 0f, 360f);
        GameObject smoke = Particles("Smoke", true);

        EnvironmentActorScript meteor = Ui.Add<EnvironmentActorScript>("Meteor");
        meteor.EllipseCenterY = 30f;
        meteor.EllipseBigRadius = 40f;
        meteor.EllipseSmallRadius = 20f;
        meteor.MeteorVelocity = 0.1f;
        meteor.MeteorRotationSpeed = 20f;
        meteor.collisionVisualPrefab = sparks.transform;

        TrailScript trail = Ui.Add<TrailScript>("Trail");
        trail.LifeTime = 4f;
        trail.gameObject.AddComponent<Animation>();

        GameObject wall = Ui.Obj("EffectsWall", map);
        wall.transform.position = new Vector3(0f, -14f, 5f);
        wall.AddComponent<BoxCollider>().size = new Vector3(12f, 4f, 1f);
        WFX_Demo_New demo = wall.AddComponent<WFX_Demo_New>();
        demo.ParticleExamples = new[] { sparks, smoke };
        wall.AddComponent<WFX_Demo_Wall>().demo = demo;
    }

    static GameObject Particles(string name, bool onlyDeactivate)
    {
        GameObject prefab = Engine.MakePrefab(name);
        ParticleSystem particles = prefab.AddComponent<ParticleSystem>();
        ParticleSystem.MainModule main = particles.main;
        main.duration = 1f;
        main.startLifetime = 0.5f;
        prefab.AddComponent<CFX_AutoDestructShuriken>().OnlyDeactivate = onlyDeactivate;
        return prefab;
    }

    static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }
}
