/*
 * Sets up a battle scene for either online or offline play. Awake chooses the path: online loads
 * the battle's map additively, fills the map texts and starts CoInit and CoReadyForBattle; offline
 * runs InitOffline with ships already in the loaded scenes. CoInit hooks battle events and spawns
 * every player's ship at respawn points through InitPlayers. Once the battle state becomes
 * InProgress, a 15-second move timer runs between moves, paused by the MoveEventTriger start and
 * stop events. A result or end event opens the result window after a delay, with music and
 * analytics only for a result.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using GameAnalyticsSDK;

public class TestBattleSceneScript : MonoBehaviour
{
    public ShpsList ShipsTypes;
    public AbilitiesPanel AbilitiesPanel;
    public CameraMove MainCamera;
    public TransitionalObject moveBtn;
    public Text mapHeader;
    public Text mapDescription;
    public Transform movesLimitRoot;
    public Text movesLimitText;
    public Text movesLimitNotifyText;
    public TransitionalObject timeHint;
    /// <summary>
    /// Number of OnMoveReady calls that keep timeHint visible. With 2, the first two calls count it
    /// down to 0 and the third hides the hint.
    /// </summary>
    public int timeHintMovesDisplayed = 2;
    public Text criticalDamageDescription;
    public Transform criticalDamageEffect;
    public GameObject criticalEffectsPanel;

    Battle BattleData;
    /// <summary>
    /// Respawn points grouped by command_id, filled by InitPlayers. Each point is removed from its
    /// list when a player takes it.
    /// </summary>
    Dictionary<int, List<BattleStartPosition>> StartPositionsData = new Dictionary<int, List<BattleStartPosition>>();

    /// <summary>
    /// Seconds CoReadyForBattle waits before telling UserManager this client is ready.
    /// </summary>
    const float CameraZoomDelay = 1.9f;

    public ProgressBar MoveTimeProgress;
    public Text Hint1;
    public Text Hint2;
    public Text TimeLeftValue;
    public Transform WaitingControl;
    public Transform AutopilotMsg;
    public Transform UICanvas;
    public ShipDirection PlayerShipMarkerPrefab;
    public ShipDirection FriendShipMarkerPrefab;
    public ShipDirection EnemyShipMarkerPrefab;
    public Transform offlinePlayerShip;
    BackgroundAudio audioScript;
    
    public BattleResultWnd resultWnd;
    [Header("Result window")]
    public float showResultWndDelay = 2f;

    string mapName;
    /// <summary>
    /// True from onStartMove to onStoptMove; it ends the running CoMoveTimeProgress countdown
    /// early.
    /// </summary>
    bool isPlayingMove;
    MoveEventTriger moveEventTriger;

    void InitPlayers()
    {
        // Every child of the "Respawn" object must carry a BattleStartPosition; they are grouped
        // by command_id, which is then matched against player TeamId.
        var respawn_parent = GameObject.FindGameObjectWithTag("Respawn").transform;
        
        for (int i = 0; i < respawn_parent.childCount; i++)
        {
            var respawn = respawn_parent.GetChild(i).GetComponent<BattleStartPosition>();
            var command_id = respawn.command_id;
            if (!StartPositionsData.ContainsKey(command_id))
            {
                StartPositionsData.Add(command_id, new List<BattleStartPosition>());
            }
            StartPositionsData[command_id].Add(respawn);
        }

        foreach (var player in BattleData.Players)
        {
            // Every player's TeamId needs an entry with at least one point left, or the lookup or
            // the modulo throws. RespIdx wraps over the remaining points: with 3 left and RespIdx
            // 4 the index is 1. The point is removed so teammates draw from the rest.
            List<BattleStartPosition> index = StartPositionsData[player.TeamId];
            var resp_index = player.RespIdx % index.Count;
            var respawn = index[resp_index];
            index.RemoveAt(resp_index);

            player.Ship = (GameObject)Instantiate(
                        ShipsTypes.ShipsPrefabls[player.ShipId],
                        respawn.transform.position,
                        respawn.transform.rotation);
            Destroy(respawn.gameObject);
            
            var playerScript = player.Ship.GetComponentInChildren<ShipScript>();
            // The team is copied onto the BaseActor. Only the local player's ship is wired to the
            // camera, abilities panel and critical-damage UI, AI players get an AI component, and
            // other players get neither.
            player.Ship.GetComponentInChildren<BaseActor>().TeamId = player.TeamId;
            playerScript.SetPlayerBattleInfo(player);
            player.Ship.GetComponentInChildren<ModuleManager>().EnableModules(player.InstalledModules);

            if (player.Id == UserManager.GetInstance().GetId())
            {
                MainCamera.ThisPlayerShip = player.Ship.transform;
                AbilitiesPanel.SetShip(player.Ship.GetComponentInChildren<ModuleManager>());
                player.Ship.GetComponentInChildren<BaseActor>().CritDescription = criticalDamageDescription;
                player.Ship.GetComponentInChildren<BaseActor>().CriticalDamageEffect = criticalDamageEffect;
                player.Ship.GetComponentInChildren<BaseActor>().CriticalEffectsPanel = criticalEffectsPanel;
            }
            else if(player.IsAI)
            {
                playerScript.gameObject.AddComponent<AI>().PlayerInfo = player;
            }

            ShipDirection direction;
           // The local player gets its own marker. Others are friends when their TeamId equals
           // BattleData.PlayerTeamId and enemies otherwise.
           if (player.Id == UserManager.GetInstance().GetId()) {
				direction = Instantiate(PlayerShipMarkerPrefab, UICanvas);
			} else {
				direction = Instantiate(
					player.TeamId == BattleData.PlayerTeamId ? FriendShipMarkerPrefab : EnemyShipMarkerPrefab, UICanvas);
			}
            direction.playerShip = player.Ship.transform;
        }

        // Points no player used are destroyed so only spawned ships remain.
        foreach (var respawn_list in StartPositionsData)
        {
            foreach (var respawn in respawn_list.Value)
            {
                if (respawn != null)
                {
                    Destroy(respawn.gameObject);
                }
            }
        }

        MainCamera.FollowingPlayerShip = true;
        MainCamera.transform.SetAsLastSibling();
    }

    IEnumerator InitOffline()
    {
        // Waits one frame before loading anything.
        yield return null;

        byte[] maps = UserManager.GetInstance().GetOfflineBattleMap();
		if (maps != null) {
			List<AsyncOperation> mapsAO = new List<AsyncOperation>();

			foreach (byte map_id in maps) {

				Debug.Log("Battle::Offline: Maps ID: " + map_id.ToString());

				// First throws if an offline map id has no entry in Battle_Constants.
				Battle_Constants.MapEntry map_info =
						Battle_Constants.Instance().Maps.First((Battle_Constants.MapEntry entry) =>
				{
					return entry.Id == map_id;
				});

				AsyncOperation map_ao = SceneManager.LoadSceneAsync(map_info.Name, LoadSceneMode.Additive);
				mapsAO.Add(map_ao);
			}

			// All loads are started before any is awaited, so they run together; awaiting in order
			// just returns once all are done.
			foreach (AsyncOperation ao in mapsAO) {
				ao.allowSceneActivation = true;
				yield return ao;
			}
				
		}

        if(offlinePlayerShip == null)
        {
            // A ship assigned in the inspector wins; otherwise the object tagged "Player" is used.
            offlinePlayerShip = GameObject.FindGameObjectWithTag("Player").transform;
        }

        AbilitiesPanel.SetShip(offlinePlayerShip.GetComponentInChildren<ModuleManager>());

        MainCamera.ThisPlayerShip = offlinePlayerShip;
        MainCamera.FollowingPlayerShip = true;
        MainCamera.transform.SetAsLastSibling();
        
        Destroy(GameObject.FindGameObjectWithTag("Respawn"));

        offlinePlayerShip.GetComponentInChildren<BaseActor>().CritDescription = criticalDamageDescription;
        offlinePlayerShip.GetComponentInChildren<BaseActor>().CriticalDamageEffect = criticalDamageEffect;
        offlinePlayerShip.GetComponentInChildren<BaseActor>().CriticalEffectsPanel = criticalEffectsPanel;

        ShipScript[] ships = FindObjectsOfType<ShipScript>();
        foreach (var ship in ships)
        {
            ShipDirection direction;
            if (ship.gameObject.tag == "Player") {
				direction = Instantiate(PlayerShipMarkerPrefab, UICanvas);
			} else {
				// Offline markers use the tag and a fixed team: "Player" gets the player marker,
				// TeamId 1 a friend marker, any other team an enemy marker.
				direction = Instantiate(ship.TeamId == 1 ? FriendShipMarkerPrefab : EnemyShipMarkerPrefab, UICanvas);
			}
            direction.playerShip = ship.transform;
        }
    }

    IEnumerator CoInit(AsyncOperation operation)
    {
        operation.allowSceneActivation = true;
        yield return operation;
        
        // Making the map the active scene sends objects created afterwards, such as the spawned
        // ships, into the map scene.
        SceneManager.SetActiveScene(SceneManager.GetSceneByName(mapName));

        yield return new WaitForEndOfFrame();

        // Result, end and state-change handlers are hooked only for an online battle.
        if (UserManager.GetInstance().IsOnlineBattle())
        {

			UserManager.GetInstance().GetBattleData().OnBattleResultEvent += OnBattleResultEvent;
			UserManager.GetInstance().GetBattleData().OnBattleEndEvent += OnBattleEndEvent;
			UserManager.GetInstance().OnBattleStateChange += TestBattleSceneScript_OnBattleStateChange; 
        }

		BattleData = UserManager.GetInstance().GetBattleData();
        // Without battle data the scene cannot spawn players, so the error is logged and the game
        // is reset.
        if (BattleData != null)
        {
			BattleData.OnBattleMovesLimit += OnBattleMovesLimit;
            InitPlayers();
        }
        else
        {
            Debug.LogError("No battle data in online battle");
            Core.ResetGame(resetAudio: true);
        }
    }



 	void OnBattleMovesLimit(byte moves_left)
	{
		// Zero hides the limit panel; any other count shows it with the localized text and the
		// bare number. The notify text is only switched on here.
		if(moves_left != 0)
		{
			movesLimitRoot.gameObject.SetActive(true);
			movesLimitText.text = String.Format(LocalizationManager.GetInstance().GetText("MOVE_LIMIT"), moves_left);
			movesLimitNotifyText.text = moves_left.ToString();
			movesLimitNotifyText.gameObject.SetActive(true);
		}
		else
		{
			movesLimitRoot.gameObject.SetActive(false);
		}
	}

    void Awake() 
    {
        if (MainCamera) {
        	audioScript = MainCamera.GetComponentInChildren<BackgroundAudio>();
			audioScript.PlayBattleMusic();
		}


        // Online needs UserManager to exist and report an online battle; anything else takes the
        // offline path.
        if (UserManager.GetInstance() != null && UserManager.GetInstance().IsOnlineBattle())
        {
			byte map_id = UserManager.GetInstance().GetBattleData().MapId;
				
			// First throws if the battle's MapId has no entry in Battle_Constants.
			Battle_Constants.MapEntry map_info = 
				Battle_Constants.Instance().Maps.First((Battle_Constants.MapEntry entry) =>
			{
				return entry.Id == map_id;
			});

            mapName = map_info.Name;
            AsyncOperation operation = SceneManager.LoadSceneAsync(mapName, LoadSceneMode.Additive);
            mapHeader.text = LocalizationManager.GetInstance().GetText(map_info.Header);
            mapDescription.text = LocalizationManager.GetInstance().GetText(map_info.Description);
            // CoInit and CoReadyForBattle run side by side; the ready report is timed by
            // CameraZoomDelay, not by the map load.
            StartCoroutine(CoInit(operation));

            StartCoroutine(CoReadyForBattle());
            GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, "Battle");
        }
        else
        {
            mapHeader.gameObject.SetActive(false);
            mapDescription.gameObject.SetActive(false);
            StartCoroutine(InitOffline());
        }
        
    }

    void OnDestroy()
    {
        // Removes the state-change handler and the move-ready handler that is added once the
        // battle is in progress.
        if(UserManager.GetInstance().IsOnlineBattle())
        {
			UserManager.GetInstance().OnBattleStateChange -= TestBattleSceneScript_OnBattleStateChange;
			UserManager.GetInstance().GetBattleData().OnPlayerMoveReady -= OnMoveReady;
        }
    }


	void TestBattleSceneScript_OnBattleStateChange(Battle.State new_state)
    {
        // Only the switch to InProgress starts the move timer; every other state is ignored.
        if(new_state != Battle.State.InProgress)
        {
            return;
        }

        // Player move timer
		moveEventTriger =  UnityEngine.Object.FindObjectOfType<EventSystem>().GetComponent<MoveEventTriger>();
		if (moveEventTriger != null)
		{
			// While a move plays, the countdown is hidden, the waiting control shows, and the
			// progress bar drops to 0.
			moveEventTriger.onStartMove.AddListener(() => 
				{
					isPlayingMove = true;
					TimeLeftValue.gameObject.SetActive(false);
					WaitingControl.gameObject.SetActive(true);
					MoveTimeProgress.Value = 0f;
					Hint1.text = LocalizationManager.GetInstance().GetText("BATTLE_PLAYING_MOVE_MSG");
					Hint2.text = Hint1.text;
				});
			// When a move stops, the flag is cleared and a new 15-second countdown starts.
			moveEventTriger.onStoptMove.AddListener(() => 
				{
					isPlayingMove = false;
					StartCoroutine(CoMoveTimeProgress());
				});
    	}

		UserManager.GetInstance().GetBattleData().OnPlayerMoveReady += OnMoveReady;
        // The first countdown starts at once, before any move event arrives.
        StartCoroutine(CoMoveTimeProgress());
    }

    void OnMoveReady()
    {
        Hint1.text = LocalizationManager.GetInstance().GetText("BATTLE_WAITING_OTHER");
        Hint2.text = Hint1.text;

        // Hides the time hint once the counter has reached 0; until then each ready move lowers it
        // by one.
        if (timeHintMovesDisplayed == 0)
            timeHint.gameObject.SetActive(false);
        else
            timeHintMovesDisplayed--;
    }

    private bool IsAutopilotOn;
    /// <summary>
    /// Setting this also shows or hides AutopilotMsg. CoMoveTimeProgress reads the backing field to
    /// choose its hint.
    /// </summary>
    public bool Autopilot
    {
        get
        {
            return IsAutopilotOn;
        }
        set
        {
            IsAutopilotOn = value;
            if (AutopilotMsg)
            {
                AutopilotMsg.gameObject.SetActive(value);
            }
        }
    }

    IEnumerator CoMoveTimeProgress()
    {
        WaitingControl.gameObject.SetActive(false);
        TimeLeftValue.gameObject.SetActive(true);

        // Once a result is in, the player is only spectating, so the spectate hint replaces the
        // move prompt.
        if (BattleData.IsGotResult())
        {
            Hint1.text = LocalizationManager.GetInstance().GetText("BATTLE_SPECTATE_MSG");
        }
        else
        {
			Hint1.text = LocalizationManager.GetInstance().GetText(IsAutopilotOn ? "BATTLE_AUTOPILOT_MSG" : "BATTLE_DO_MOVE_MSG");
        }
        Hint2.text = Hint1.text;
        
        const float leftTime = 15f;
        float time_left = leftTime;
        while (time_left > 0f && !isPlayingMove)
        {
            time_left -= Time.deltaTime;
			// The label shows the whole seconds plus one, so 14.3 reads "15" and 0.2 reads "1".
			// The bar is the remaining fraction: 7.5 s left gives 0.5.
			TimeLeftValue.text = (((int)time_left) + 1).ToString();
            MoveTimeProgress.Value = time_left / leftTime;

            yield return null;
        }

        // Time ran out with no move playing, so the move trigger is disabled and the waiting
        // control is shown; the spectate hint is kept after a result.
        if (!isPlayingMove)
        {
			if (moveEventTriger != null)
			{
				moveEventTriger.trigger.interactable = false;
			}
            TimeLeftValue.gameObject.SetActive(false);
            WaitingControl.gameObject.SetActive(true);
            if (!BattleData.IsGotResult())
            {
                Hint1.text = LocalizationManager.GetInstance().GetText("BATTLE_WAITING_OTHER");
                Hint2.text = Hint1.text;
            }
        }

        yield return null;
    }

    public void SetHintText(string text)
    {
        Hint1.text = text;
        Hint2.text = Hint1.text;
    }

    IEnumerator CoReadyForBattle()
    {
        yield return new WaitForSeconds(CameraZoomDelay);
        UserManager.GetInstance().ReadyForBattle();

        // The time hint shows only when UserManager reports the battle result hint as not shown.
        timeHint.gameObject.SetActive(!UserManager.GetInstance().IsBattleResultHintShow());
    }


    /// <summary>
    /// Set by OnBattleResultEvent and read later by CoShowResultWindow; OnBattleEndEvent leaves it
    /// unchanged.
    /// </summary>
    bool IsVictory;

    public void OnBattleResultEvent(Battle.Result result)
    {
        if (moveBtn)
            moveBtn.TriggerFadeOut();
        if (AbilitiesPanel)
            AbilitiesPanel.GetComponent<TransitionalObject>().TriggerFadeOutIfActive();
        if (criticalEffectsPanel)
            criticalEffectsPanel.SetActive(false);

        Battle battle_data = UserManager.GetInstance().GetBattleData();
        uint losses = 0;
        if(battle_data != null)
		{
            try
            {
                // Leaving the battle counts as a defeat with no loss recorded. A missing ship or
                // health at or below 0 counts as a defeat with one loss, and anything else as a
                // victory.
                if (battle_data.LeaveBattlePressed) {
                    IsVictory = false;
                }
                else {
                    PlayerBattleInfo player = battle_data.Players.Find(x => x.Id == UserManager.GetInstance().GetId());
                    if (null == player.Ship || result.health <= 0)
                    {
                        IsVictory = false;
                        losses = 1;
                    }
                    else
                    {
                        IsVictory = true;
                    }
                }
            
                // Update statistics
                UserManager.GetInstance().UpdateUserStatistics(1, result.kills, losses);
                UserManager.GetInstance().BattleRatePoints(result.kills);
            }
            catch(Exception e)
            {
                // Any exception here, for instance when Find returns no player, is logged, and the
                // result window still opens.
                Debug.LogException(e);
            }
		}
        else
        {
            // Without battle data only the reported health decides the outcome.
            IsVictory = result.health > 0;
        }

        resultWnd.SetResult(result);

        StartCoroutine(CoShowResultWindow(play_music: true));
    }

    public void OnBattleEndEvent()
    {
        resultWnd.DisableSpectate();
        StartCoroutine(CoShowResultWindow(play_music: false));
    }

    IEnumerator CoShowResultWindow(bool play_music)
    {
        yield return new WaitForSeconds(showResultWndDelay);

        // Only a result triggers the analytics progression event and the victory or defeat music;
        // a plain battle end shows the window silently.
        if(play_music)
        {
            if (IsVictory)
            {
                GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, "Battle");
                audioScript.PlayVictoryMusic();
            }
            else
            {
                GameAnalytics.NewProgressionEvent(GAProgressionStatus.Fail, "Battle");
                audioScript.PlayDefeatMusic();
            }
        }

        resultWnd.Show(IsVictory);
    }
}
