/*
 * Plays the training scene and the tutorial battle through the real client, driving it with
 * simulated mouse, touches, keys and direct pointer clicks, and uses hint texts to tell which step
 * it has reached. The helpers build on each other: Hint waits for a text and presses the hint
 * window's button, DragPoint and SteerToEnemy choose a target that Drag pulls the ship's End_C
 * point to, and Move presses the move button and waits for the move to end. Further tests check
 * that training progress resumes, the rewards the server gives after the battle, the recording and
 * screenshot tools, crit handling and particle clean-up.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class TrainingTests
{
    /// <summary>
    /// Hint checks compare localized text, so they follow whatever language the client is set to.
    /// </summary>
    static string Text(string key)
    {
        return LocalizationManager.GetInstance().GetText(key);
    }

    static void WaitHint(Game game, string key)
    {
        game.Until(() => game.Shows(Text(key)), "the hint " + key);
    }

    static void Press(GameObject target)
    {
        // Calls OnPointerClick on every click handler on the object directly, with no raycast,
        // then runs one frame so the handlers' effects show.
        foreach (IPointerClickHandler handler in target.GetComponents<IPointerClickHandler>())
            handler.OnPointerClick(new PointerEventData(EventSystem.current));
        Engine.Frame();
    }

    /// <summary>Waits for the hint and presses its button.</summary>
    static void Hint(Game game, string key)
    {
        WaitHint(game, key);
        HintWndMainScript window = Object.FindObjectOfType<HintWndMainScript>();
        // HintButton is a private field read by reflection, so renaming it in HintWndMainScript
        // breaks every test that presses a hint.
        var button = (Button)typeof(HintWndMainScript).GetField("HintButton", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(window);
        Press(button.gameObject);
    }

    static void Mouse(Vector3 world, bool down)
    {
        // Converts a world point to screen space with the main camera, so a moving camera would
        // shift the point; callers settle the camera first.
        Engine.SetMouse(Camera.main.WorldToScreenPoint(world), down);
        Engine.Frame();
    }

    /// <summary>Drags the player's moving point into the marked target.</summary>
    static void DragPoint(Game game)
    {
        // The active marker shows the target is ready, and the camera is settled before the
        // target's position is turned into screen space.
        game.Until(() => Commands.Find("MovingTarget/Marker").activeInHierarchy, "the marked target");
        Settle(game);
        Drag(Commands.Find("MovingTarget").transform.position);
    }

    /// <summary>Drags the moving point to where, in the moving area, the ship gets nearest the enemy.</summary>
    static void SteerToEnemy(Game game)
    {
        Settle(game);
        Transform ship = GameObject.FindWithTag("Player").transform;
        Vector3 enemy = Object.FindObjectsOfType<ShipScript>().First(s => s.TeamId != 1).transform.position;
        Collider2D area = ship.Find("MovingArea").GetComponent<Collider2D>();
        // Starts from End_C, the point's current place, so if no grid point is inside the area and
        // closer, the drag ends where it began.
        Vector3 best = ship.Find("MovingArea/End_C").position;
        // Tries a 7 by 7 grid in ship units, with x from -3 to 3 and y from 3 to 9, and keeps each
        // point inside MovingArea that is nearer the enemy than the best so far. For example, (0,
        // 9) replaces (0, 6) only if it is both in the area and closer.
        for (int x = -3; x <= 3; x++)
            for (int y = 3; y <= 9; y++)
            {
                Vector3 point = ship.TransformPoint(new Vector3(x, y, 0f));
                if (area.OverlapPoint(point) && Vector3.Distance(point, enemy) < Vector3.Distance(best, enemy))
                    best = point;
            }
        Drag(best);
    }

    static void Settle(Game game)
    {
        Vector3 last = Vector3.zero;
        // Each poll compares the camera with its position at the previous poll and counts it as
        // settled once it moved less than 0.01. last starts at zero, so the first poll passes only
        // for a camera already near the origin.
        game.Until(() =>
        {
            Vector3 now = Camera.main.transform.position;
            bool still = (now - last).magnitude < 0.01f;
            last = now;
            return still;
        }, "the camera to settle");
    }

    static void Drag(Vector3 target)
    {
        // Presses at End_C, moves there with the button held, then releases at the target, with
        // one frame for each step.
        Vector3 point = GameObject.FindWithTag("Player").transform.Find("MovingArea/End_C").position;
        Mouse(point, true);
        Mouse(target, true);
        Mouse(target, false);
    }

    static MoveEventTriger Moves()
    {
        // The MoveEventTriger that owns the move button sits on the EventSystem object.
        return Object.FindObjectOfType<EventSystem>().GetComponent<MoveEventTriger>();
    }

    static void Move(Game game)
    {
        // The button must be both interactable and active before the press; after pressing, the
        // wait ends once IsMoving reads false.
        game.Until(() => Moves().trigger.interactable && Moves().trigger.gameObject.activeInHierarchy, "the move button");
        Press(Moves().trigger.gameObject);
        game.Until(() => !Moves().IsMoving, "the move's end");
    }

    static void Training(Game game)
    {
        // A new account may see the language window first, and English is picked if so; otherwise
        // the training scene is already there.
        game.Until(() => game.Scene() == "Controller" || game.Has("LanguageWnd/Panel"), "the training scene");
        if (game.Scene() != "Controller")
            game.Click("LanguageWnd/Panel/English");
        game.Until(() => game.Scene() == "Controller", "the training scene");
    }

    [Fact]
    public void NewAccountPlaysTheTrainingToTheHangar()
    {
        using var game = new Game();
        Training(game);
        Hint(game, "IS_0_HINT_1");
        Hint(game, "IS_0_HINT_2");
        Assert.True(Commands.Find("ShipHighlight").activeInHierarchy);

        WaitHint(game, "IS_1_HINT_1");
        // Holding the button at the screen centre and moving 200 pixels right is the drag that the
        // first camera hint waits for.
        Vector3 center = new Vector3(Screen.width / 2f, Screen.height / 2f);
        Engine.SetMouse(center, true);
        Engine.Frame();
        Engine.SetMouse(center + new Vector3(200f, 0f), true);
        Engine.Frame();
        Engine.SetMouse(center, false);
        WaitHint(game, "IS_1_HINT_2");
        // Two fingers 280 pixels apart each move 60 pixels outward in one frame, a spreading
        // gesture for the next hint; the empty SetTouches then lifts them.
        Engine.SetTouches(
            new Touch { position = center - new Vector3(140f, 0f), deltaPosition = new Vector2(-60f, 0f), phase = TouchPhase.Moved },
            new Touch { fingerId = 1, position = center + new Vector3(140f, 0f), deltaPosition = new Vector2(60f, 0f), phase = TouchPhase.Moved });
        Engine.Frame();
        Engine.SetTouches();
        WaitHint(game, "IS_1_HINT_3");
        Press(ZoomToShipButton());

        Hint(game, "IS_2_HINT_1");
        // Four moves in all: the first follows IS_2_HINT_2, IS_3_HINT_0 is pressed once before the
        // second, and the last three wait for IS_3_HINT_1.
        for (int point = 0; point < 4; point++)
        {
            if (point == 1)
                Hint(game, "IS_3_HINT_0");
            WaitHint(game, point == 0 ? "IS_2_HINT_2" : "IS_3_HINT_1");
            DragPoint(game);
            Move(game);
        }
        game.Until(() => game.Has("EndWnd/ToHangar"), "the end window");
        game.Click("EndWnd/ToHangar");
        game.Until(() => game.Scene() == "Hangar", "the hangar");
        // Reaching the hangar from the end window must mark the initial scene finished.
        Assert.True(UserManager.GetInstance().IsInitSceneFinished());
    }

    static GameObject ZoomToShipButton()
    {
        return Commands.Find("ZoomToShip");
    }

    [Fact]
    public void TrainingResumesAtTheSavedStep()
    {
        using var game = new Game();
        Training(game);
        Hint(game, "IS_0_HINT_1");
        Hint(game, "IS_0_HINT_2");
        WaitHint(game, "IS_1_HINT_1");

        // Restarting after IS_1_HINT_1 has shown must reopen at that hint, with the saved training
        // step at 2.
        game.Start();
        Training(game);
        WaitHint(game, "IS_1_HINT_1");
        Assert.Equal(2, UserManager.GetInstance().GetTrainingStep());
    }

    [Fact]
    public void StepCounterNeverDropsBelowMinusOne()
    {
        using var game = new Game();
        Training(game);
        WaitHint(game, "IS_0_HINT_1");
        // The first step's start saves -1 (0 less one) before the step runs; a run stopped there
        // starts again from -1, which would go one lower.
        UserManager.GetInstance().UpdateTrainingStep(-1);

        game.Start();
        Training(game);
        WaitHint(game, "IS_0_HINT_1");
        // Starting from the forced -1 must land on step 0 and show the first hint again.
        Assert.Equal(0, UserManager.GetInstance().GetTrainingStep());
    }

    /// <summary>From the hangar to the free fight of the tutorial battle.</summary>
    static void PlayTutorialBattle(Game game)
    {
        game.ToHangar();
        // The first ship's modules 0 and 2 owned: the hangar tutorial sends the player to battle.
        lock (game.Server.Sync)
        {
            // These are the modules whose abilities the TB_6 and TB_5 steps press later. They are
            // changed in the server's account data and saved while the Sync lock is held.
            Dictionary<byte, long> modules = game.Server.FindAccount(UserManager.GetInstance().GetId()).Ships[0].Modules;
            modules[0] = 0;
            modules[2] = 0;
            game.Server.Save();
        }
        // Setting the saved hint to 0 and restarting makes the hangar tutorial run from its start,
        // so HH_1_8 appears and leads to Join.
        UserManager.GetInstance().SaveCurrentHint(0);
        game.Start();
        game.ToHangar();
        WaitHint(game, "HH_1_8");
        game.Click("Canvas/Join");
        Hint(game, "TB_0");
        Hint(game, "TB_0_1");
        // Each step waits for its hint and makes one move. TB_10 instead only has its button
        // pressed, and TB_5 and TB_6 first fire the ability of module 2 or 0 and wait for the
        // matching _1 hint.
        foreach (string key in new[] { "TB_1", "TB_2", "TB_3", "TB_4", "TB_5", "TB_6", "TB_7", "TB_8", "TB_9", "TB_10", "TB_11" })
        {
            if (key == "TB_10")
            {
                Hint(game, key);
                continue;
            }
            WaitHint(game, key);
            if (key == "TB_5" || key == "TB_6")
            {
                byte ability = (byte)(key == "TB_5" ? 2 : 0);
                AbilityItem item = Object.FindObjectsOfType<AbilityItem>().First(i => i.GetModule().Id == ability);
                game.Until(() => item.AbilityButton.interactable, "the ability " + ability);
                Press(item.AbilityButton.gameObject);
                WaitHint(game, key + "_1");
            }
            DragPoint(game);
            Move(game);
        }
        Hint(game, "TB_12");
        WaitHint(game, "IS_FREE_FIGHT");
    }

    static void ResultHints(Game game)
    {
        Hint(game, "BATTLE_RESULT_HINT_1");
        Hint(game, "BATTLE_RESULT_HINT_2");
        // After the two result hints, both the hint-shown flag and the training-battle-done flag
        // must turn true.
        game.Until(() => UserManager.GetInstance().IsBattleResultHintShow(), "the result hints shown");
        game.Until(() => UserManager.GetInstance().IsTrainingBattleDone(), "the training battle confirmed");
    }

    [Fact]
    public void TutorialBattleEndsWithTheLastEnemy()
    {
        using var game = new Game();
        PlayTutorialBattle(game);
        // Makes at most 30 moves, stopping early once no ship outside team 1 is left; each move
        // steers toward an enemy.
        for (int move = 0; move < 30 && Object.FindObjectsOfType<ShipScript>().Any(s => s.TeamId != 1); move++)
        {
            SteerToEnemy(game);
            Move(game);
        }
        Assert.DoesNotContain(Object.FindObjectsOfType<ShipScript>(), s => s.TeamId != 1);
        Assert.NotNull(GameObject.FindWithTag("Player"));
        ResultHints(game);
        lock (game.Server.Sync)
        {
            // The only account must be marked trained, with StartCredits + 200 credits (a start of
            // 1000 becomes 1200) and 50 experience.
            GameServer.Account account = game.Server.State.Accounts.Values.Single();
            Assert.True(account.TrainingDone);
            Assert.Equal(GameServer.Catalogue.StartCredits + 200, account.Credits);
            Assert.Equal(50u, account.Exp);
        }
    }

    [Fact]
    public void FreeFightEndsWithThePlayersDeath()
    {
        using var game = new Game();
        PlayTutorialBattle(game);
        ShipScript player = GameObject.FindWithTag("Player").GetComponent<ShipScript>();
        ShipScript enemy = Object.FindObjectsOfType<ShipScript>().First(s => s.TeamId != 1);
        // One hit of 1000 from the enemy's weapon point is meant to end the player's ship; the
        // result hints must still follow while an enemy remains.
        player.Hit(1000f, 0f, 0, enemy.WeaponPoint);
        ResultHints(game);
        Assert.Contains(Object.FindObjectsOfType<ShipScript>(), s => s.TeamId != 1);
    }

    [Fact]
    public void ToolsRecordMovesTakeScreenshotsAndShowEffects()
    {
        using var game = new Game();
        string dir = Directory.GetCurrentDirectory();
        // The recorder and the screenshot write to relative paths, so the working directory
        // becomes the client directory. It and RecordMoves are restored in finally so that later
        // tests start clean.
        Directory.SetCurrentDirectory(game.ClientDir);
        Scenes.RecordMoves = true;
        try
        {
            Training(game);
            game.Until(() => File.Exists("TrainingFalcon.txt"), "the recorder");
            Move(game);
            // The first recorded move is one line of four comma-separated fields; the culture
            // check below shows them as End_C x, End_C y, -1 and 120.
            Assert.Equal("0,6,-1,120", File.ReadAllText("TrainingFalcon.txt").Trim());

            // A machine whose culture writes decimal commas records a point between whole units.
            CultureInfo culture = CultureInfo.CurrentCulture;
            // This culture writes ',' as the decimal separator. If the recorder used it, 0.5 would
            // become 0,5 and split into extra fields, so the invariant parse below expects dots.
            CultureInfo comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            comma.NumberFormat.NumberDecimalSeparator = ",";
            CultureInfo.CurrentCulture = comma;
            try
            {
                Transform ship = GameObject.FindWithTag("Player").transform;
                Settle(game);
                // A target of (0.5, 6.5) in ship units gives coordinates with fractions to record.
                Drag(ship.TransformPoint(new Vector3(0.5f, 6.5f, 0f)));
                Vector3 point = ship.Find("MovingArea/End_C").position;
                Move(game);
                string[] fields = File.ReadAllLines("TrainingFalcon.txt")[1].Split(',');
                Assert.Equal(new[] { point.x, point.y, -1f, 120f }, fields.Select(f => float.Parse(f, CultureInfo.InvariantCulture)));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }

            // F12 held for one frame and released on the next must save screenshot1.png in the
            // client directory.
            Engine.SetKey(KeyCode.F12, true);
            Engine.Frame();
            Engine.SetKey(KeyCode.F12, false);
            Engine.Frame();
            Assert.True(File.Exists("screenshot1.png"));

            Light light = Commands.Find("Light").GetComponent<Light>();
            // Samples the light over ten frames; seeing it both on and off shows that it flickers.
            bool[] states = Enumerable.Range(0, 10).Select(i => { Engine.Frame(); return light.enabled; }).ToArray();
            Assert.Contains(true, states);
            Assert.Contains(false, states);

            // A click on the effects wall must spawn Sparks(Clone) with a particle system.
            Mouse(Commands.Find("EffectsWall").transform.position, true);
            Mouse(Commands.Find("EffectsWall").transform.position, false);
            Assert.NotNull(Commands.Find("Sparks(Clone)").GetComponent<ParticleSystem>());
        }
        finally
        {
            Scenes.RecordMoves = false;
            Directory.SetCurrentDirectory(dir);
        }
    }

    [Fact]
    public void CritRolledTwiceInOneFrameActsOnce()
    {
        using var game = new Game();
        Training(game);
        WaitHint(game, "IS_0_HINT_1");
        ShipScript ship = GameObject.FindWithTag("Player").GetComponent<ShipScript>();
        game.Until(() => ship.GetComponent<MovingCrit>() != null, "the ship's crits");
        PolygonCollider2D area = ship.transform.Find("MovingArea").GetComponent<PolygonCollider2D>();
        // reach is the y of the fourth point of MovingArea's first path, read before the hits.
        float reach = area.GetPath(0)[3].y;

        // Two shells from behind in one frame: this seed rolls a moving crit for both.
        Random.InitState(321);
        ship.Hit(1f, 1f, 0, BattleTests.Shell(ship.transform.up));
        ship.Hit(1f, 1f, 0, BattleTests.Shell(ship.transform.up));
        game.Until(() => ship.CritDescription.text.Length > 0, "the crit shown");
        // The reach is halved only once, so a reach of 8 must read 4 to three decimals, and the
        // crit hint text must appear only once in the description.
        Assert.Equal(reach * 0.5f, area.GetPath(0)[3].y, 3);
        string text = ship.CritDescription.text;
        Assert.Equal(text.IndexOf(Text("MOVE_CRIT_HINT")), text.LastIndexOf(Text("MOVE_CRIT_HINT")));
    }

    [Fact]
    public void FinishedParticlesGoAsOnlyDeactivateSays()
    {
        using var game = new Game();
        Training(game);
        game.Until(() => Object.FindObjectOfType<WFX_Demo_Wall>() != null, "the effects wall");
        GameObject wall = Object.FindObjectOfType<WFX_Demo_Wall>().gameObject;
        Mouse(wall.transform.position, true);
        Mouse(wall.transform.position, false);
        // exampleIndex 1 makes the second click spawn Smoke rather than Sparks.
        wall.GetComponent<WFX_Demo_New>().exampleIndex = 1;
        Mouse(wall.transform.position, true);
        Mouse(wall.transform.position, false);
        GameObject sparks = Commands.Find("Sparks(Clone)");
        GameObject smoke = Commands.Find("Smoke(Clone)");
        // After 2.5 seconds the sparks must be destroyed, which Unity's == null reports, while the
        // smoke must still exist but be inactive.
        Engine.RunSeconds(2.5f);
        Assert.True(sparks == null);
        Assert.True(smoke != null && !smoke.activeSelf);
    }
}
