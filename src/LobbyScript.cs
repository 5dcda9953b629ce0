/*
 * Runs the lobby screen: the join button, the squad battle countdown, the market window and a
 * captured-screen background behind open windows. Start subscribes to three UserManager events and
 * OnDestroy removes the same three, so the singleton stops calling a destroyed lobby. A join click
 * branches on this player's squad status, sends CJoin or CJoinSquadBattle through NetworkManager,
 * and relabels or locks the button; CoWaitSquadBattle later unlocks it or keeps it locked.
 * WndShown and WndHiden keep a count of open windows: the first window asks the ScreenShotPlacer
 * on the main camera for a capture, and the last one to close turns "Scene" back on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Playables;
using UnityEngine.UI;
using GameAnalyticsSDK;
using Obdelio.JSON;

public class LobbyScript : MonoBehaviour 
{
    public Button JoinButton;
    private Text JoinButtonText;
    public GameObject mainCamera;
    public Text SquadBattleTimer;
    ScreenShotPlacer screenShotPlacer;
    GameObject Scene;
    /// <summary>
    /// Number of windows open now. A screenshot is requested only on the step from 0 to 1, and the
    /// scene is restored only on the step back to 0.
    /// </summary>
    int openWndCount = 0;
    /// <summary>
    /// Set when the squad leader enters WaitingSquadBattle and cleared on any other leader status;
    /// CoTimer's loop ends as soon as it is false, and repeated waiting updates do not start a
    /// second timer.
    /// </summary>
    bool isWaitingSquadBattleStart = false;
    public Transform UICanvas;

    public Transform MarketPrefab;
    /// <summary>
    /// Built from MarketPrefab under UICanvas on the first ShowMarket and reused after that, so
    /// market state survives hiding.
    /// </summary>
    Transform MarketInstance;

    public void WndShown(WndController controller)
    {
        // Looked up on the first shown window and kept; WndHiden only reactivates it if the lookup
        // found something.
        if (!Scene)
        {
            Scene = GameObject.Find("Scene");
        }
        Debug.Log("WndShown: " + openWndCount + controller.gameObject.name);
        // Nested windows get no new capture and reuse what is already behind them.
        // screenShotPlacer is assigned in Start, so a window shown before Start gets no capture.
        // The capture itself happens in ScreenShotPlacer.OnPostRender, which also hides Scene.
        if (screenShotPlacer && openWndCount == 0)
        {
            screenShotPlacer.Display = controller.GetBackground();
            screenShotPlacer.takeScreen = true;
        }
        openWndCount++;
    }

    public void WndHiden()
    {
        Debug.Log("WndHiden: " + openWndCount);
        openWndCount--;
        if (openWndCount == 0)
        {
            // Clearing the flag cancels a capture that has not rendered yet. Reactivating Scene
            // undoes the deactivation done after the screenshot.
            screenShotPlacer.takeScreen = false;
            if (Scene)
            {
                Scene.SetActive(true);
            }
        }
    }

    public bool IsWndShowing()
    {
        return openWndCount != 0;
    }

    /// <summary>
    /// Locks the button with the waiting label. Only CoWaitSquadBattle turns it back on, and only
    /// when the status leaves waiting without reaching InSquadBattle.
    /// </summary>
    void StartWaitBattle()
    {
        JoinButton.interactable = false;
        JoinButtonText.text = LocalizationManager.GetInstance().GetText("JOIN_WAIT_BTN");
    }

    void OnClickJoin()
    {
        // The order of the SquadMemberStatus values matters here. Any status that sorts below
        // WaitingSquadBattle counts as a plain solo join: CJoin is sent and the button locks at
        // once.
        if (UserManager.GetInstance().GetThisPlayerSquadStatus() < SquadMemberStatus.WaitingSquadBattle)
        {
            CJoin cmd = new CJoin();
            NetworkManager.GetInstance().Send(cmd, GAPacket.Type.COMMAND_TYPE);
            StartWaitBattle();
        }
        else if (UserManager.GetInstance().GetThisPlayerSquadStatus() == SquadMemberStatus.Leader)
        {
            // A leader opts the squad in with an Ok reply. The button then reads as cancel, and
            // CoWaitSquadBattle watches for the status to leave WaitingSquadBattle.
            NetworkManager.GetInstance().Send(
                new CJoinSquadBattle(QueryStatusCode.Ok),
                GAPacket.Type.COMMAND_TYPE);
            JoinButtonText.text = LocalizationManager.GetInstance().GetText("JOIN_CANCEL_BTN");
            UserManager.GetInstance().ThisPlayerGoSquadBattle();
            StartCoroutine(CoWaitSquadBattle());
        }
        else
        {
            // Any other member acts on the leader's recorded status. With no info for the leader
            // id, only the reconnect message is shown.
            int squad_leader_id = UserManager.GetInstance().GetSquadLeaderId();
            UserManager.SquadMemberInfo squad_leader_info = UserManager.GetInstance().GetSquadMemberInfo(squad_leader_id);
            if (squad_leader_info != null)
            {
                // The leader is not waiting for a squad battle, so a message offers solo play or
                // waiting. The callback sends a solo CJoin and locks the button. Which button
                // fires it is decided inside ShowMessage.
                if (squad_leader_info.status != SquadMemberStatus.WaitingSquadBattle)
                {
                    string header = LocalizationManager.GetInstance().GetText("SQUAD_MESSAGE_HEADER_DEFAULT");
                    string text = LocalizationManager.GetInstance().GetText("SQ_SQUAD_NOT_IN_BATTLE");
                    UserManager.GetInstance().ShowMessage(header, text, true, false, true,
                        LocalizationManager.GetInstance().GetText("SQ_MB_PLAY_SOLO"), string.Empty,
                        LocalizationManager.GetInstance().GetText("SQ_MB_WAIT_SQUAD"), () =>
                        {
                            StartWaitBattle();
                            NetworkManager.GetInstance().Send(new CJoin(), GAPacket.Type.COMMAND_TYPE);
                        }, null, null, "Hangar");
                }
                else
                {
                    // The leader is waiting. A first click joins with Ok; a click while this
                    // member is already waiting sends Fail and restores the join label, so the
                    // same button toggles in and out.
                    if (UserManager.GetInstance().GetThisPlayerSquadStatus() != SquadMemberStatus.WaitingSquadBattle)
                    {
                        NetworkManager.GetInstance().Send(
                            new CJoinSquadBattle(QueryStatusCode.Ok),
                            GAPacket.Type.COMMAND_TYPE);
                        JoinButtonText.text = LocalizationManager.GetInstance().GetText("JOIN_CANCEL_BTN");
                        UserManager.GetInstance().ThisPlayerGoSquadBattle();
                        StartCoroutine(CoWaitSquadBattle());
                    }
                    else
                    {
                        NetworkManager.GetInstance().Send(
                            new CJoinSquadBattle(QueryStatusCode.Fail),
                            GAPacket.Type.COMMAND_TYPE);
                        JoinButtonText.text = LocalizationManager.GetInstance().GetText("JOIN_BTN");
                    }
                }
            }
            else
            {
                UserManager.GetInstance().ShowReconnectMb();
            }
        }
    }

    IEnumerator CoWaitSquadBattle()
    {
        // Checked every frame. The coroutine continues as soon as the status is anything other
        // than WaitingSquadBattle.
        yield return new WaitWhile(() => { return UserManager.GetInstance().GetThisPlayerSquadStatus() == SquadMemberStatus.WaitingSquadBattle; });

        // Leaving the wait for anything but InSquadBattle, such as a cancel, reopens the button.
        // Entering the battle keeps it locked.
        if (UserManager.GetInstance().GetThisPlayerSquadStatus() != SquadMemberStatus.InSquadBattle)
        {
            JoinButton.interactable = true;
            JoinButtonText.text = LocalizationManager.GetInstance().GetText("JOIN_BTN");
        }
        else
        {
            StartWaitBattle();
        }
    }

    void OnBatlleStart(byte map_id)
    {
        // map_id is not used; every battle start loads the "Controller" scene.
        SceneManager.LoadScene("Controller");
    }

    void Start()
    {
        if (mainCamera)
        {
            // Assumes a BackgroundAudio component sits under mainCamera; the camera reference
            // itself is optional.
            BackgroundAudio audioScript = mainCamera.GetComponentInChildren<BackgroundAudio>();
            audioScript.PlayHangarMusic();
        }

        // Added to Camera.main so that its OnPostRender runs after that camera draws.
        screenShotPlacer = Camera.main.gameObject.AddComponent<ScreenShotPlacer>();

        JoinButton.onClick.AddListener(OnClickJoin);
        // Cached here and used by every join path, so those handlers rely on Start having run.
        JoinButtonText = JoinButton.GetComponentInChildren<Text>();
        UserManager.GetInstance().OnBatlleStart += OnBatlleStart;
        UserManager.GetInstance().OnSquadMemberUpdate += OnSquadMemberUpdate;
        UserManager.GetInstance().OnNeedShowMarket += ShowMarketEvent;

    }

    void OnDestroy()
    {
        UserManager.GetInstance().OnBatlleStart -= OnBatlleStart;
        UserManager.GetInstance().OnSquadMemberUpdate -= OnSquadMemberUpdate;
        UserManager.GetInstance().OnNeedShowMarket -= ShowMarketEvent;
    }

    void OnSquadMemberUpdate(int user_id, SquadMemberStatus status)
    {
        // Reads this player's current status from UserManager instead of the status argument, so
        // the label follows the stored value.
        if(user_id == UserManager.GetInstance().GetId())
        {
            if (UserManager.GetInstance().GetThisPlayerSquadStatus() == SquadMemberStatus.Active)
            {
                JoinButtonText.text = LocalizationManager.GetInstance().GetText("JOIN_BTN");
            }
            else if (UserManager.GetInstance().GetThisPlayerSquadStatus() == SquadMemberStatus.WaitingSquadBattle)
            {
                JoinButtonText.text = LocalizationManager.GetInstance().GetText("JOIN_CANCEL_BTN");
            }
            else if (UserManager.GetInstance().GetThisPlayerSquadStatus() == SquadMemberStatus.InSquadBattle)
            {
                StartWaitBattle();
            }
        }

        // When this player is the leader, both blocks run for the same update.
        if(user_id == UserManager.GetInstance().GetSquadLeaderId())
        {
            if (status == SquadMemberStatus.WaitingSquadBattle)
            {
                // A repeated waiting update keeps the countdown already running.
                if (!isWaitingSquadBattleStart)
                {
                    isWaitingSquadBattleStart = true;
                    StartCoroutine(CoTimer());
                }
            }
            else
            {
                // Hides the timer at once. The running CoTimer sees the cleared flag on its next
                // frame and exits.
                isWaitingSquadBattleStart = false;
                SquadBattleTimer.gameObject.SetActive(false);
            }
        }
    }

    IEnumerator CoTimer()
    {
        // Counts down from 30 seconds by frame time. At 60 fps each frame removes about 0.0167, so
        // the timer closes after roughly 1800 frames unless the leader leaves waiting first.
        float time_left = 30f;
        SquadBattleTimer.gameObject.SetActive(true);
        while (time_left > 0f && isWaitingSquadBattleStart == true)
        {
            time_left -= Time.deltaTime;
            SquadBattleTimer.text = Utils.FormateDate(time_left);
            yield return null;
        }

        SquadBattleTimer.gameObject.SetActive(false);
    }


    public void ShowMarket()
    {
        // MarketInstance is null only before the first call, so the prefab is instantiated once.
        if(MarketInstance == null)
        {
            MarketInstance = Instantiate(MarketPrefab, UICanvas);
        }
        MarketInstance.gameObject.SetActive(true);
    }

    public void ShowMarketEvent(MarketWnd.IAPWindowMode mode = MarketWnd.IAPWindowMode.Gold)
    {
        // After ShowMarket the instance exists. SetAsLastSibling draws it above the other UICanvas
        // children, and the mode defaults to Gold when no mode is passed.
        ShowMarket();
        if (MarketInstance != null)
        {
            MarketInstance.GetComponent<MarketWnd>().SetWindowMode(mode);
            MarketInstance.SetAsLastSibling();
        }
    }

    /// <summary>
    /// Camera component that copies a rendered frame into a reusable sprite and fades it from black
    /// to a dark tint, used as a window background.
    /// </summary>
    public class ScreenShotPlacer : MonoBehaviour
    {
        Color end_color = new Color(0.14f, 0.19f, 0.185f, 1f);
        Color start_color = new Color(0f, 0f, 0f, 1f);

        public bool takeScreen;
        public Image Display;
        GameObject Scene;

        private Texture2D tex;
        Sprite sp;

        void Start()
        {
            Scene = GameObject.Find("Scene");
            // Texture and sprite are sized once from the screen size at Start and reused for every
            // capture.
            tex = new Texture2D(Screen.width, Screen.height);
            sp = Sprite.Create(tex, new Rect(0, 0, Screen.width, Screen.height), new Vector2(0.5f, 0.5f));
        }

        /// <summary>
        /// Unity runs this after the camera renders, so ReadPixels copies the finished frame. The
        /// flag is consumed first, so each request gives one capture.
        /// </summary>
        IEnumerator OnPostRender()
        {
            if (takeScreen)
            {
                takeScreen = false;
                if (Display)
                {
                    Display.sprite = sp;
                    Display.type = Image.Type.Simple;
                    Display.color = start_color;

                    Debug.Log("takeScreen");
                    tex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0, false);
                    yield return null;
                    // The pixels are uploaded a frame after reading; only then is Scene hidden,
                    // leaving just the screenshot behind the window.
                    tex.Apply();
                    Scene.SetActive(false);

                    yield return null;
                    float time = 0f;
                    while (time <= 1)
                    {
                        // Multiplying by 4 makes the fade last about 0.25 s. At 60 fps time grows
                        // about 0.067 per frame, which is around 15 frames.
                        time += Time.deltaTime * 4; 
                        Display.color = Color.Lerp(start_color, end_color, time);
                        yield return null;
                    }
                    // Color.Lerp clamps its factor, so this only makes the final tint explicit
                    // once the loop has passed 1.
                    Display.color = end_color;
                }
            }
        }
    }
}
