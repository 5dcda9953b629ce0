// The battle scenes: `Controller` (the battle's camera, controls, markers, result and hint
// windows) and the maps of Battle_Constants, which Controller loads additively.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>Half sizes of every map; the teams start on either side of its centre.</summary>
    public static readonly Vector2 MapSize = new Vector2(60f, 40f);
    /// <summary>
    /// Each team's start points sit this far from the centre on x: team 0 at x = -25 and team 1 at
    /// x = 25, well inside the half width of 60 in MapSize.
    /// </summary>
    public const float TeamStartX = 25f;
    /// <summary>
    /// Start points per team; Map spaces them 8 apart on y around 0, and TeamStartPoints / 2 is
    /// integer division, so with 5 the y values are -16, -8, 0, 8 and 16.
    /// </summary>
    public const int TeamStartPoints = 5;

    /// <summary>
    /// Hook called last in Map with the map's id and root, so any content it adds lands under the
    /// same root after the respawn points, border and meteors already exist.
    /// </summary>
    static partial void AddMapContent(byte mapId, Transform mapRoot);

    /// <summary>
    /// Registers the Controller scene and one scene per map entry under the entry's Name, so the
    /// scripts can load each of them by name.
    /// </summary>
    static partial void RegisterBattle()
    {
        Engine.RegisterScene("Controller", Controller);
        foreach (Battle_Constants.MapEntry entry in Battle_Constants.Instance().Maps)
        {
            // Each registered builder lambda captures this entry, so loading a map by its name
            // builds that map and no other.
            Battle_Constants.MapEntry map = entry;
            Engine.RegisterScene(map.Name, () => Map(map));
        }
    }

    static void Controller()
    {
        GameObject camera = Ui.Obj("Main Camera");
        // The tag lets Camera.main return this camera, which the mouse command in Commands needs
        // in order to turn an object's position into a screen point.
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        // Sits 30 units in front of the z = 0 plane where Map places the start points.
        camera.transform.position = new Vector3(0f, 0f, -30f);
        CameraMove cameraMove = camera.AddComponent<CameraMove>();
        Ui.Add<BackgroundAudio>("Music", camera.transform).gameObject.AddComponent<AudioSource>();

        // The EventSystem's object also carries MoveEventTriger, and the Move button made below
        // becomes its trigger.
        MoveEventTriger moves = Ui.Add<EventSystem>("EventSystem").gameObject.AddComponent<MoveEventTriger>();
        Transform canvas = Canvas("HangarUI");

        GameObject root = Ui.Obj("Battle");
        TestBattleSceneScript battle = root.AddComponent<TestBattleSceneScript>();
        battle.ShipsTypes = ShipsList(root.transform);
        battle.MainCamera = cameraMove;
        battle.UICanvas = canvas;

        Controls controls = Ui.Add<Controls>("Controls", canvas);
        controls.gameObject.tag = "Controls";
        controls.ControlPanel = Ui.Add<TransitionalObject>("ControlPanel", controls.transform).transform;
        Transform panel = controls.ControlPanel;

        Button move = Ui.Button("MoveButton", panel);
        move.GetComponentInChildren<Text>().text = "Move";
        // One Move button is shared by three owners: the battle script holds a TransitionalObject
        // added to it, the MoveEventTriger uses it as its trigger, and Controls holds the Button
        // itself.
        battle.moveBtn = move.gameObject.AddComponent<TransitionalObject>();
        moves.trigger = move;
        controls.MoveButton = move;
        controls.MoveBtnHighlight = Ui.Obj("MoveBtnHighlight", move.transform, false).transform;

        AbilitiesPanel abilities = Ui.Add<AbilitiesPanel>("Abilities", panel);
        abilities.gameObject.AddComponent<TransitionalObject>();
        abilities.AbilityItemPrefab = Ui.Prefab<AbilityItem>("AbilityItem");
        battle.AbilitiesPanel = abilities;
        controls.AbiltiesPanel = abilities;

        controls.TimerControl = Ui.Obj("Timer", panel).transform;
        Transform timer = controls.TimerControl;
        // Commands.Screen lists this bar as "[progress N]", so the move timer can be read from the
        // typed host.
        battle.MoveTimeProgress = Ui.Fill(Ui.Add<ProgressBar>("MoveTime", timer));
        battle.TimeLeftValue = Ui.Text("TimeLeft", timer);
        battle.WaitingControl = Ui.Obj("Waiting", timer, false).transform;
        battle.Hint1 = Ui.Text("Hint1", timer);
        battle.Hint2 = Ui.Text("Hint2", timer);
        controls.TimerControlHighlight = Ui.Obj("TimerHighlight", timer, false).transform;

        // Leaving only acts when the user manager has battle data; when GetBattleData returns null
        // the click does nothing.
        controls.LeaveBtn = Ui.Button("LeaveBtn", panel, () =>
        {
            Battle data = UserManager.GetInstance().GetBattleData();
            if (data != null)
                data.LeaveBattle();
        });
        controls.LeaveBtn.GetComponentInChildren<Text>().text = "Leave";

        controls.MapHeader = Ui.Obj("MapHeader", controls.transform).transform;
        battle.mapHeader = Ui.Text("Header", controls.MapHeader);
        battle.mapDescription = Ui.Text("Description", controls.MapHeader);
        controls.zoomToShipHint = Ui.Obj("ZoomToShipHint", controls.transform, false).transform;
        // The only action of this button is to set FollowingPlayerShip on the CameraMove built
        // above.
        Ui.Button("ZoomToShip", panel, () => cameraMove.FollowingPlayerShip = true);

        battle.movesLimitRoot = Ui.Obj("MovesLimit", canvas, false).transform;
        battle.movesLimitText = Ui.Text("Text", battle.movesLimitRoot);
        battle.movesLimitNotifyText = Ui.Text("MovesLimitNotify", canvas);
        // The notify text is made active like the other texts and then switched off here, so it
        // stays hidden until the battle script shows it.
        battle.movesLimitNotifyText.gameObject.SetActive(false);
        battle.timeHint = Ui.Add<TransitionalObject>("TimeHint", canvas, false);
        Ui.Text("Text", battle.timeHint.transform, "15 s");
        battle.AutopilotMsg = Ui.Obj("AutopilotMsg", canvas, false).transform;

        battle.criticalEffectsPanel = Ui.Obj("CriticalEffects", canvas, false);
        battle.criticalDamageDescription = Ui.Text("Description", battle.criticalEffectsPanel.transform);
        battle.criticalDamageEffect = Ui.Obj("CriticalDamageEffect", canvas, false).transform;

        battle.PlayerShipMarkerPrefab = Marker("PlayerMarker");
        battle.FriendShipMarkerPrefab = Marker("FriendMarker");
        battle.EnemyShipMarkerPrefab = Marker("EnemyMarker");

        // The result window gets the same ship list that was made under the Battle root for the
        // battle script.
        battle.resultWnd = ResultWindow(canvas, battle.ShipsTypes);

        // As in the hangar: the text and button inside the window, so hiding it hides them.
        HintWndMainScript hint = Ui.Add<HintWndMainScript>("HintWnd", canvas);
        RectTransform window = Ui.Obj("Window", hint.transform, false).AddComponent<RectTransform>();
        Set(hint, "HintWnd", window);
        Set(hint, "HintText", Ui.Text("Text", window));
        Set(hint, "HintButton", Ui.Button("Next", window));
        // The message box is added last, on the same canvas.
        MessageBox(canvas);
    }

    static ShipDirection Marker(string name)
    {
        // The marker is a prefab holding an Arrow image child, and the ShipDirection added to it
        // is what the battle script keeps as the marker prefab.
        GameObject marker = Engine.MakePrefab(name);
        Ui.Add<Image>("Arrow", marker.transform);
        marker.AddComponent<RectTransform>();
        return marker.AddComponent<ShipDirection>();
    }

    static BattleResultWnd ResultWindow(Transform canvas, ShpsList ships)
    {
        // Ui.Fill runs before the lines below because they read ToHangarBtn, SpectateBtn,
        // LootInfoPanel and NoLootMsg from the window.
        BattleResultWnd window = Ui.Fill(Ui.Add<BattleResultWnd>("ResultWnd", canvas));
        window.ShipList = ships;
        window.ToHangarBtn.GetComponentInChildren<Text>().text = "To hangar";
        window.SpectateBtn.GetComponentInChildren<Text>().text = "Spectate";
        // Spectate only hides the result window, so the battle stays on screen behind it.
        window.SpectateBtn.onClick.AddListener(() => window.gameObject.SetActive(false));
        window.LootInfoPanel.gameObject.SetActive(false);
        Ui.Text("Text", window.NoLootMsg, "No loot");

        PlayerShortInfoItem row = Ui.Prefab<PlayerShortInfoItem>("PlayerRow");
        GameObject avatar = Ui.Obj("AvatarNickname", row.transform);
        // The nickname object lives inside the row prefab, so every row copy carries its own.
        Ui.Fill(avatar.AddComponent<AvatarNicknameScript>());
        row.AvatarNicknamePrefab = avatar;
        window.PlayerShortInfoPrefab = row;
        window.BattleStatsPrefab = Ui.Prefab<BattleStats>("Stats");

        LootItem loot = Ui.Prefab<LootItem>("LootItem");
        // Loot items are given a Button so that they can be clicked.
        loot.gameObject.AddComponent<Button>();
        window.LootItemPrefab = loot;
        return window;
    }

    /// <summary>
    /// A map: the start points of both teams (Respawn), the border, its meteors, and what the
    /// training adds.
    /// </summary>
    static void Map(Battle_Constants.MapEntry entry)
    {
        Transform root = Ui.Obj(entry.Name).transform;
        Transform respawn = Ui.Obj("Respawn", root).transform;
        // The Respawn tag marks the holder of every start point on the map.
        respawn.gameObject.tag = "Respawn";
        for (int team = 0; team < 2; team++)
        {
            for (int i = 0; i < TeamStartPoints; i++)
            {
                BattleStartPosition point = Ui.Add<BattleStartPosition>("Team" + team + "_" + i, respawn);
                // Team 0 starts on the left and team 1 on the right; the two teams get opposite
                // rotations of -90 and 90 degrees about z.
                point.command_id = team;
                point.transform.position = new Vector3(team == 0 ? -TeamStartX : TeamStartX, 8f * (i - TeamStartPoints / 2), 0f);
                point.transform.rotation = Quaternion.Euler(0f, 0f, team == 0 ? -90f : 90f);
            }
        }

        MapLimit limit = Ui.Add<MapLimit>("MapLimit", root);
        // The border uses the same half sizes for every map, and the LineRenderer added below is
        // what draws it.
        limit.MapLimits = MapSize;
        limit.LineRenderer = limit.gameObject.AddComponent<LineRenderer>();

        // Map id 0 gets 3 meteors, map id 3 gets 2, and every other id gets 1.
        int meteors = entry.Id == 0 ? 3 : entry.Id == 3 ? 2 : 1;
        for (int i = 0; i < meteors; i++)
        {
            EnvironmentActorScript meteor = Ui.Add<EnvironmentActorScript>("Meteor" + i, root);
            // Each later meteor gets a wider, more tilted ellipse: i = 0 gives radii 30 and 18
            // with tilt 0 and start angle 0.5, i = 1 gives 40, 24, 0.3 and 2.5, and i = 2 gives
            // 50, 30, 0.6 and 4.5.
            meteor.EllipseBigRadius = 30f + 10f * i;
            meteor.EllipseSmallRadius = 18f + 6f * i;
            meteor.EllipseTilt = 0.3f * i;
            meteor.InitialEllipseAngle = 2f * i + 0.5f;
            // Speed, spin and collision damage are the same for every meteor.
            meteor.MeteorVelocity = 0.05f;
            meteor.MeteorRotationSpeed = 20f;
            meteor.DamageOnCollision = 10f;
        }

        AddMapContent(entry.Id, root);
    }
}
