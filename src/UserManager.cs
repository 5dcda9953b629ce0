using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Purchasing;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GameAnalyticsSDK;
using AndroidNotificationsPlugin;

public class UserManager
{
    public delegate void BatlleStart(byte map_id);
    public delegate void BattleState(Battle.State new_state);    
    /// <summary>
    /// OnBatlleStart carries the map id of the battle given to GoBattle, and OnBattleStateChange
    /// carries each state passed to SetBattleState; both are raised through the main-thread
    /// dispatcher.
    /// </summary>
    public event BatlleStart OnBatlleStart;
    public event BattleState OnBattleStateChange;

    /// <summary>
    /// Null means no online battle is in progress; IsOnlineBattle tests exactly this, and
    /// ClearBattleData brings it back to null.
    /// </summary>
    private Battle BattleData = null;

    /// <summary>
    /// Points toward showing the rate prompt, persisted in user.xml as battlesAfterRate. The value
    /// -1 means the prompt is turned off for good, and every method that changes the counter keeps
    /// that value.
    /// </summary>
    int battlesAfterRate = 0;

    public bool IsOnlineBattle()
    {
        return BattleData != null;
    }

    public void GoBattle(Battle battle)
    {
        // The battle is stored before the start event is queued, so a handler that calls
        // GetBattleData already sees it. The handler gets the map id from the argument it was
        // given.
        BattleData = battle;
        Dispatcher.instance.InvokeOnMainThread(
        delegate ()
        {
            if (OnBatlleStart != null)
            {
                OnBatlleStart(battle.MapId);
            }
        });
    }

    public Battle GetBattleData()
    {
        return BattleData;
    }

    public void SetBattleState(Battle.State new_state)
    {
        // GoBattle must have stored a battle first; with BattleData still null this line throws a
        // NullReferenceException before any event is queued.
        BattleData.CurrentState = new_state;
        Dispatcher.instance.InvokeOnMainThread(
        delegate ()
        {
            if (OnBattleStateChange != null)
            {
                OnBattleStateChange(new_state);
            }
        });
    }

    public void ClearBattleData()
    {
        BattleData = null;
    }

    public void ReadyForBattle()
    {
        // The ready signal goes over the Control connection, as do most requests in this class.
        NetworkManager.GetInstance().Send(new CReadyForBattleCmd(), (byte)NetworkManager.ConnectionType.Control);
    }

    public bool Need2ShowRate()
    {
        // Fifteen points or more asks for the prompt; the -1 sentinel set by DisableRateWnd is
        // below the threshold, so a disabled prompt never returns true.
        return (battlesAfterRate >= 15);
    }

    public void ResetBattleCountAfterRate()
    {
        // Resetting keeps the -1 sentinel, so a user who turned the prompt off is not counted
        // again after a reset.
        if (battlesAfterRate != -1)
        {
            battlesAfterRate = 0;
            SaveUserData();
        }
    }

    public void BattleRatePoints(int points)
    {
        if (battlesAfterRate == -1)
        {
            return;
        }
        // Points may be negative, and the clamp keeps the total at 0 or above so it can never fall
        // onto the -1 sentinel. For example, 3 plus -5 gives -2, which becomes 0; 14 plus 2 gives
        // 16, and Need2ShowRate then returns true.
        battlesAfterRate += points;
        if (battlesAfterRate < 0) battlesAfterRate = 0;
        SaveUserData();
    }

    public void DisableRateWnd()
    {
        // Setting -1 stops BattleRatePoints and ResetBattleCountAfterRate from changing the
        // counter. The value is saved at once, so the choice survives a restart.
        battlesAfterRate = -1;
        SaveUserData();
    }
    //==============================

    private byte[] OfflineBattleMap = new byte[0];
    /// <summary>
    /// SaveUserData writes nothing while this is false. LoadUserData sets it back to true once the
    /// critical fields have been read.
    /// </summary>
    public bool IsSavingEnabled = true;

    public byte[] GetOfflineBattleMap()
    {
        // Returns the stored array itself, so a caller that changes its bytes changes the map held
        // here.
        return OfflineBattleMap;
    }

    public void SetOfflineBattleMap(byte[] map)
    {
        OfflineBattleMap = map;
    }

    /// <summary>
    /// All real setup happens in InitInstance, which Init calls right after construction; the field
    /// initializers below run here, including the file paths built from
    /// Application.persistentDataPath.
    /// </summary>
    public UserManager()
    { }

    /// <summary>
    /// The singleton. It is null before Init and after Stop, and each Init call replaces it with a
    /// fresh object.
    /// </summary>
    private static UserManager Instance = null;

    /// <summary>
    /// Static, so it survives Stop followed by Init; Play Games and GameAnalytics are therefore
    /// configured only the first time InitInstance runs in the process.
    /// </summary>
    private static bool is_play_games_init = false;

    public void Stop()
    {
        Debug.Log("UM stoped");
        // Only the static reference is dropped; GetInstance returns null until Init runs again.
        Instance = null;
    }

    public byte ReferrerCount { get; set; }
    public byte ReferrerRewardCount { get; set; }

    //==============================

    public delegate void LoginSucceded();
    public delegate void NameChanged(QueryStatusCode status);
    public event LoginSucceded OnLoginSucceded;
    public event NameChanged OnNameChanged;

    //==============================

    public delegate void UserManagerInitDone();
    public event UserManagerInitDone OnUserManagerInitDone;

    public delegate void OnbalanceUpdate(int money, int gold, uint exp);
    public event OnbalanceUpdate OnbalanceUpdateEvent;

    public delegate void NewLevelEvent(byte new_lvl, int money_reward, int gold_reward, uint next_lvl_exp);
    public event NewLevelEvent OnNewLevelEvent;

    public delegate void AvatarChanged();
    public event AvatarChanged OnAvatarChanged;

    public delegate void SoundsVolumeChanged(float new_volume, bool is_temp = false);
    public event SoundsVolumeChanged OnSoundsVolumeChanged;
    public delegate void MusicVolumeChanged(float new_volume);
    public event MusicVolumeChanged OnMusicVolumeChanged;

    public delegate void CallsignChanged(byte id);
    public event CallsignChanged OnCallsignChanged;

    public delegate void LootValUpdated(byte id);
    public event LootValUpdated OnLootValUpdated;
    //==============================

    public static UserManager GetInstance()
    {
        return Instance;
    }

    public static void Init()
    {
        // The instance is assigned before InitInstance runs, so any code reached during
        // initialization that calls GetInstance gets this object and not null or an older one.
        Instance = new UserManager();
        Instance.InitInstance();
    }

    //==============================
    private bool IsClientVersionActual = true;
    //==============================

    private void InitInstance()
    {
        // Caps rendering at 30 frames per second for the whole application.
        Application.targetFrameRate = 30;

        if (!is_play_games_init)
        {
            is_play_games_init = true;
            // The Play Games client is built to request a server auth code and an ID token;
            // GoogleLoginCallback and GoogleAutenticateCallback later fetch server auth codes from
            // it.
            PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
                .RequestServerAuthCode(false)
                .RequestIdToken()
                .Build();
            PlayGamesPlatform.InitializeInstance(config);
            PlayGamesPlatform.DebugLogEnabled = true;
            PlayGamesPlatform.Activate();

            GameAnalytics.Initialize();
        }

        // Pending completions before init is done. SubsystemInitStart adds one, SubsystemInitEnd
        // removes one, and InitDone fires when the count reaches zero. For a stored login: 4, then
        // 6 after the two starts in LoginSuceededHandler, then 4 after its two ends when no game
        // data is loading; the remaining ends come from sources such as LeaderBoardUpdated and
        // AchievementDataLoaded. Registration lowers the start to 2.
        SubsystemsInitializing = 4;
        // The handler is attached before InitSecureConnection starts, so it is already in place
        // when the connection reports encryption.
        NetworkManager.GetInstance().OnConnectionEncrypted += OnConnectionEncrypted;
        NetworkManager.GetInstance().InitSecureConnection();
    }

    //==============================
    private byte CurrentAvatarID = 0xFF;
    /// <summary>
    /// 0xFF marks no callsign; PendingCallsign holds 0xFF except while a ChangeCallsign request
    /// waits for CallsigninChangeConfirmed.
    /// </summary>
    private byte CallsignId = 0xFF;
    private byte PendingCallsign = 0xFF;
    /// <summary>
    /// Loot counts by loot type id; GetLoot reports 0 for a type that has no entry.
    /// </summary>
    private Dictionary<byte, int> Loot = new Dictionary<byte, int>();
    //==============================

    private List<AvatarResourceDescription> AvatarsData = new List<AvatarResourceDescription>();

    /// <summary>
    /// Both volumes default to full; SetTempSoundVolume can replace SoundsVolume for a while and
    /// keeps the real value in TempSoundVolume.
    /// </summary>
    private float MusicVolume = 1.0f;
    private float SoundsVolume = 1.0f;
    /// <summary>
    /// Unknown means no language has been chosen yet; IsLanguageSet tests it, and
    /// GetCurrentLanguage fills it in lazily.
    /// </summary>
    private SystemLanguage UserLanguage = SystemLanguage.Unknown;

    /// <summary>
    /// Account data lives in user.xml, and SwitchUser keeps a stashed guest copy in local_user.xml.
    /// </summary>
    private string UserdataFile = Application.persistentDataPath + "/user.xml";
    private string LocalUserdataFile = Application.persistentDataPath + "/local_user.xml";
    private string IapDataFile = Application.persistentDataPath + "/iap.xml";

    private void OnConnectionEncrypted()
    {
        // Empty marks no pending name change for the new session.
        PendingName = string.Empty;
        if (Application.platform == RuntimePlatform.WindowsPlayer)
        {
            // On the Windows player the account file is a relative path in the working directory;
            // local_user.xml still points under persistentDataPath.
            UserdataFile = "user.xml";
        }
        // This subscribes once per call, so the login-success event from SetLogged or
        // SetRegistrationData runs the post-login setup.
        OnLoginSucceded += LoginSuceededHandler;

        // IsGoogleAccount is static and outlives Core.ResetGame, so a session flagged as Google
        // goes straight to Google login without reading the file.
        if (IsGoogleAccount)
        {
            Debug.Log("UM Google login1");
            LoginWithGoogle();
        }
        else
        {
            // False means there is no file or a critical field is missing, and the client
            // registers as a new user.
            if (!LoadUserData())
            {
                Debug.Log("UM Reg");
                // Registration follows a shorter path than a stored login, so two fewer
                // completions are expected.
                SubsystemsInitializing -= 2;

                initSceneFinished = false;

                // The password is made here once and reaches user.xml only when
                // SetRegistrationData saves after the server replies; the register command uses
                // channel byte 255, like Login and CLoginWithGoogle.
                Password = GeneratePassword();
                CRegister cmd = new CRegister(Password);
                NetworkManager.GetInstance().Send(cmd, (byte)255);
            }
            else
            {
                // LoadUserData may have read GoogleSignIn as true from the file, so the flag is
                // checked again after loading.
                if (IsGoogleAccount)
                {
                    Debug.Log("UM Google login2");
                    LoginWithGoogle();
                }
                else
                {
                    Debug.Log("UM login");
                    Login();
                }
                // Only a stored profile has a saved language to apply; a new registration keeps
                // Unknown until the user picks one.
                LocalizationManager.GetInstance().ChangeLanguage(UserLanguage);
            }
        }
    }

    //==============================
    private float TempSoundVolume = 1.0f;

    /// <summary>
    /// Swaps which account file is active and restarts the game. Switching to Google saves the
    /// guest profile and moves it to local_user.xml. Switching back deletes the Google user.xml and
    /// moves the guest file back. A failed File.Move, for example when the destination already
    /// exists or the source is missing, is only logged.
    /// </summary>
    public void SwitchUser(bool is_google)
    {
        Debug.Log("UM SwitchUser " + is_google);
        // The Google account's file is removed first, so the guest file can be moved back into its
        // place.
        if (IsGoogleAccount)
        {
            Debug.Log("UM SwitchUser delete acc data");
            File.Delete(UserdataFile);
        }
        // Saving first makes the stashed guest file hold the current values; SaveUserData returns
        // false and writes nothing when saving is off, in which case the move below may fail and
        // be logged.
        if (is_google)
        {
            Debug.Log("UM SwitchUser saving acc data");
            SaveUserData();
            Debug.Log("UM SwitchUser move to local " + UserdataFile + " " + LocalUserdataFile + " " + File.Exists(UserdataFile) + " " + File.Exists(LocalUserdataFile));
            try
            {
                File.Move(UserdataFile, LocalUserdataFile);
            }
            catch (System.Exception ex)
            {
                Debug.LogError("SwitchUser exception: " + ex.Message);
            }
        }
        else
        {
            Debug.Log("UM SwitchUser restoring acc data" + UserdataFile + " " + LocalUserdataFile + " " + File.Exists(UserdataFile) + " " + File.Exists(LocalUserdataFile));
            try
            {
                File.Move(LocalUserdataFile, UserdataFile);
            }
            catch (System.Exception ex)
            {
                Debug.LogError("SwitchUser exception: " + ex.Message);
            }
        }
        // The flag is set before ResetGame, and being static it decides the login path when the
        // reset game reaches OnConnectionEncrypted again.
        IsGoogleAccount = is_google;
        Core.ResetGame(false);
    }

    private static bool IsGoogleAccount = false;

    /// <summary>
    /// Uses the Id and Password read by LoadUserData or set during registration.
    /// </summary>
    public void Login()
    {
        CLogin cmd = new CLogin(Id, Password);
        NetworkManager.GetInstance().Send(cmd, (byte)255);
    }

    private void LoginSuceededHandler()
    {
        IsLoggedIn = true;

        // The post-login requests go out before the init counter is touched: message history,
        // friends, offline messages, then avatar and rating sprites.
        MessageHistoryManager.Init();
        LoadFriendsList();
        GetOfflineMessages();

        PreloadAvatarSprites();
        InitRaitingResources();
        // This start is matched by an end at the bottom of this method.
        SubsystemInitStart();

        NetworkManager.GetInstance().Send(new CGetLeaderBoard(), (int)NetworkManager.ConnectionType.Control);

        Debug.Log("Core.Init IAPManager");
        // IAPManager is initialized on each login, and PurchaseFinished is attached to it, before
        // the non-consumable list is requested.
        IAPManager.Init();
        IAPManager.GetInstance().OnIAPPurchaseCompleted += PurchaseFinished;
        CGetNonconsumableIAPs get_non_conss = new CGetNonconsumableIAPs();
        NetworkManager.GetInstance().Send(get_non_conss, (int)NetworkManager.ConnectionType.Control);
        // This second start is matched either by the OnDataLoadDone event or, when no game data is
        // loading, by the end called right below.
        SubsystemInitStart();

        GameEntryManager.GetInstance().OnDataLoadDone += SubsystemInitEnd;
        if (!GameEntryManager.GetInstance().IsDataLoading())
            SubsystemInitEnd();
        SubsystemInitEnd();
    }

    /// <summary>
    /// The flag makes only the first call count, so repeated achievement loads take one completion
    /// off the counter and no more.
    /// </summary>
    public void AchievementDataLoaded()
    {
        if (isAvhievementsInit)
            return;
        isAvhievementsInit = true;
        SubsystemInitEnd();
    }

    private bool isAvhievementsInit = false;
    private int SubsystemsInitializing = 0;
    /// <summary>
    /// Once the counter is at zero, initialization is treated as finished, and a late start is
    /// refused instead of reopening it.
    /// </summary>
    public void SubsystemInitStart()
    {
        if (SubsystemsInitializing == 0)
        {
            Debug.LogWarning("SubsystemInitStart: SubsystemsInitializing is 0. UM is fully initialized");
            return;
        }
        SubsystemsInitializing++;
        Debug.Log("SubsystemInitStart: " + SubsystemsInitializing.ToString());
    }

    /// <summary>
    /// Extra ends at zero are ignored, so the counter never goes negative; InitDone fires only on
    /// the step from 1 to 0.
    /// </summary>
    public void SubsystemInitEnd()
    {
        if (SubsystemsInitializing == 0)
        {
            Debug.LogWarning("SubsystemInitEnd: SubsystemsInitializing is 0 already");
            return;
        }
        SubsystemsInitializing--;
        Debug.Log("SubsystemInitEnd: " + SubsystemsInitializing.ToString());
        if (SubsystemsInitializing == 0)
        {
            InitDone();
        }
    }

    bool IsInitializationDone = false;
    /// <summary>
    /// Marks initialization done and raises OnUserManagerInitDone on the main thread; it runs
    /// whenever SubsystemInitEnd brings the counter to zero.
    /// </summary>
    void InitDone()
    {
        Debug.Log("LoginSuceededHandler: Initialization done");
        IsInitializationDone = true;
        Dispatcher.instance.InvokeOnMainThread(
        delegate ()
        {
            if (OnUserManagerInitDone != null)
            {
                OnUserManagerInitDone();
            }
        });
    }


    /// <summary>
    /// Set by SetLogged from the server status and by LoginSuceededHandler.
    /// </summary>
    bool IsLoggedIn = false;

    // File functions
    //==============================

    string Name = "";
    /// <summary>
    /// The name sent by ChangeUserName; UpdateName copies it into Name only on an Ok status.
    /// </summary>
    string PendingName = null;

    byte PendingAvatar = 0;

    /// <summary>
    /// A random 64-bit value from GeneratePassword, sent with Id in CLogin and stored in user.xml.
    /// </summary>
    long Password = 0;
    /// <summary>
    /// Zero means not registered; see IsRegistered.
    /// </summary>
    int Id = 0;
    int Money = 0;
    int Gold = 0;
    byte CurrentLevel = 0;
    uint Expirience = 0;
    uint NextLevelExp = 0;

    //==============
    uint FlightsCount = 0;
    uint KillsCount = 0;
    uint DeathsCount = 0;

    /// <summary>
    /// Local clock minus server clock in seconds, set by SetServerTime and taken away in
    /// GetServerTime.
    /// </summary>
    long TimeDiff = 0;

    /// <summary>
    /// Reads user.xml in two stages. The first stage needs Id and Name, and may read the optional
    /// GoogleSignIn and Password; any exception there returns false, so the caller registers a new
    /// user. The second stage reads settings and progress, and any failure there keeps the data
    /// already loaded and returns true.
    /// </summary>
    private bool LoadUserData()
    {
        Debug.Log("LoadUserData " + UserdataFile);
        XDocument xdoc = null;
        XElement xse_data;
        try
        {
            if (File.Exists(UserdataFile))
            {
                xdoc = XDocument.Load(UserdataFile);
            }
            else
            {
                throw new Exception("No user data");
            }

            // Missing body or UserData elements throw a NullReferenceException here, which the
            // catch below turns into a false result.
            xse_data = xdoc.Element("body").Element("UserData");
            Id = int.Parse(xse_data.Element("Id").Value);
            Name = xse_data.Element("Name").Value;

            // GoogleSignIn and Password are optional, so a file without them still loads.
            if (xse_data.Element("GoogleSignIn") != null)
                IsGoogleAccount = bool.Parse(xse_data.Element("GoogleSignIn").Value);

            if (xse_data.Element("Password") != null)
                Password = long.Parse(xse_data.Element("Password").Value);
        }
        catch (Exception)
        {
            Debug.Log("LoadUserData::No user.xml or no critical data");
            return false;
        }

        // Saving is switched on only after the critical data loaded, so the file is not rewritten
        // from an empty profile.
        IsSavingEnabled = true;

        try
        {
            // Fields are read in order, so a missing element stops at that point. Values read
            // before it stay, and those after it keep their defaults. The Language element holds
            // the enum's number, matching the "D" format used when saving.
            MusicVolume = float.Parse(xse_data.Element("MusicVolume").Value);
            SoundsVolume = float.Parse(xse_data.Element("SoundsVolume").Value);
            UserLanguage = (SystemLanguage)int.Parse(xse_data.Element("Language").Value);

            //tutorial saving way
            initSceneFinished = bool.Parse(xse_data.Element("IsInitSceneFinished").Value);
            trainingStep = int.Parse(xse_data.Element("TrainingStep").Value);
            hangarHintId = int.Parse(xse_data.Element("HangarHintId").Value);
            isBattleHintShown = bool.Parse(xse_data.Element("IsBattleHintShown").Value);
            isTrainingBattleDone = bool.Parse(xse_data.Element("isTrainingBattleDone").Value);

            //rate saving way
            battlesAfterRate = int.Parse(xse_data.Element("battlesAfterRate").Value);
        }
        catch (Exception)
        {
            // A file without the full progress set is treated as a player who has passed the
            // tutorial. For example, a file with volumes and language but no IsInitSceneFinished
            // keeps those settings, gets the tutorial marked passed, and leaves battlesAfterRate
            // at its current value.
            Debug.Log("LoadUserData::Non-critical data not found. Using default values");
            SetTutorialPassedValues();
            return true;
        }

        return true;
    }

    /// <summary>
    /// Rewrites the whole file from the current fields each time, and returns false only when
    /// saving is disabled.
    /// </summary>
    public bool SaveUserData()
    {
        if (!IsSavingEnabled)
        {
            return false;
        }

        // While a temporary sound volume is active, the saved value is the one kept in
        // TempSoundVolume, so the override never reaches the file.
        XDocument xdoc = new XDocument(new XElement("body",
                                new XElement("UserData",
                                    new XElement("Id", Id.ToString()),
                                    new XElement("Name", Name),
                                    new XElement("GoogleSignIn", IsGoogleAccount),
                                    new XElement("Password", Password),
                                    new XElement("MusicVolume", MusicVolume.ToString()),
                                    new XElement("SoundsVolume", IsTempSoundEnable ? TempSoundVolume.ToString() : SoundsVolume.ToString()),
                                    new XElement("Language", UserLanguage.ToString("D")),

                                    new XElement("IsInitSceneFinished", initSceneFinished),
                                    new XElement("TrainingStep", trainingStep),
                                    new XElement("HangarHintId", hangarHintId),
                                    new XElement("IsBattleHintShown", isBattleHintShown),
                                    new XElement("isTrainingBattleDone", isTrainingBattleDone),

                                    new XElement("battlesAfterRate", battlesAfterRate)
                                    )));

        xdoc.Save(UserdataFile);
        return true;
    }
    //==============================

    public bool isLockScreenTimeout
    {
        get
        {
            return lockScreenTimeoutEnabled;
        }
        // Every assignment raises OnLockScreenTimeoutVal, even when the value does not change.
        set
        {
            lockScreenTimeoutEnabled = value;
            if (OnLockScreenTimeoutVal != null)
            {
                OnLockScreenTimeoutVal(value);
            }
        }
    }

    public delegate void LockScreenTimeoutVal(bool enabled);
    public event LockScreenTimeoutVal OnLockScreenTimeoutVal;

    /// <summary>
    /// Only the counter is zeroed; a LockScreen scene that is already loaded is not unloaded here.
    /// </summary>
    public static void ResetLockScreenCount()
    {
        LockScreenCount = 0;
    }

    private bool lockScreenTimeoutEnabled = true;
    //==============================

    private static volatile int LockScreenCount = 0;

    /// <summary>
    /// Locks are nested: the LockScreen scene is loaded additively on the first lock and unloaded
    /// only when UnLockScreen brings the count back to zero. The timeout flag is set on the calling
    /// thread at once, but the counter changes on the main thread.
    /// </summary>
    public void LockScreen(bool enable_timeout = true)
    {
        isLockScreenTimeout = enable_timeout;
        Dispatcher.instance.InvokeOnMainThread(
        delegate ()
        {
            // The counter is static and volatile and changes only inside main-thread callbacks, so
            // it is shared across instances created by Init.
            LockScreenCount++;

            if (LockScreenCount == 1)
            {
                Debug.Log("LockScreen");
                SceneManager.LoadScene("LockScreen", LoadSceneMode.Additive);
            }
        });
    }

    /// <summary>
    /// Waits two end-of-frame points before unloading the LockScreen scene.
    /// </summary>
    IEnumerator CoUnlock()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        Debug.Log("UnLockScreen");
        SceneManager.UnloadSceneAsync("LockScreen");
    }

    /// <summary>
    /// Each call releases one lock, and a call at zero is ignored. Example: Lock, Lock, Unlock
    /// leaves 1 and the scene stays; a second Unlock reaches 0 and starts CoUnlock.
    /// </summary>
    public void UnLockScreen()
    {
        Dispatcher.instance.InvokeOnMainThread(
        delegate ()
        {
            if (LockScreenCount == 0)
            {
                return;
            }
            LockScreenCount--;
            if (LockScreenCount == 0)
            {
                Dispatcher.instance.StartCoroutine(CoUnlock());
            }
        });
    }

    //==============================
    public void PurchaseFinished(string prod_id, string transaction_id, ProductType type)
    {
        // Int16.MaxValue means not converted, which also covers product types other than
        // consumable and non-consumable; those purchases are not sent to the server.
        short convertedProductId = Int16.MaxValue;
        if (type == UnityEngine.Purchasing.ProductType.Consumable)
        {
            convertedProductId = IAPManager.GetInstance().ConvertConsumableProduct(prod_id);
        }
        else if (type == UnityEngine.Purchasing.ProductType.NonConsumable)
        {
            convertedProductId = IAPManager.GetInstance().ConvertNonConsumableProduct(prod_id);
        }
        if (convertedProductId != Int16.MaxValue)
        {
            Debug.Log("IAP:UM::PurchaseFinished " + prod_id);
            // The screen stays locked while the server handles the purchase; this method does not
            // unlock it.
            UserManager.GetInstance().LockScreen(true);
            if (type == ProductType.Consumable)
            {
                NetworkManager.GetInstance().Send(new CIAP(convertedProductId, transaction_id), (int)NetworkManager.ConnectionType.Control);
            }
            else if (type == ProductType.NonConsumable)
            {
                NetworkManager.GetInstance().Send(new CAddNonconsumableIAP(convertedProductId, transaction_id), (int)NetworkManager.ConnectionType.Control);
            }
        }
    }

    //==============================
    public static Dictionary<RaitingIcons_Constants.RaitingGroup, Sprite> RaitingIcons = new Dictionary<RaitingIcons_Constants.RaitingGroup, Sprite>();

    /// <summary>
    /// RaitingIcons is static and only missing keys are loaded, so logging in again keeps the
    /// sprites already loaded.
    /// </summary>
    void InitRaitingResources()
    {
        foreach (KeyValuePair<RaitingIcons_Constants.RaitingGroup, string> item in RaitingIcons_Constants.RaitingIconsResources)
        {
            if (!RaitingIcons.ContainsKey(item.Key))
            {
                RaitingIcons.Add(item.Key, Resources.Load<Sprite>("Raiting/" + item.Value));
            }
        }
    }

    /// <summary>
    /// Maps a leaderboard position to an icon group. 1, 2 and 3 get their own groups; otherwise the
    /// first range that fits wins. For example 7 goes to Top10, 57 to Top100, 10001 to All, and 0
    /// or a negative number matches the position &lt;= 10 test and goes to Top10.
    /// </summary>
    public Sprite GetRaitingIcon(int position)
    {
        if (position == 1)
            return GetRaitingIcon(RaitingIcons_Constants.RaitingGroup.I);
        if (position == 2)
            return GetRaitingIcon(RaitingIcons_Constants.RaitingGroup.II);
        if (position == 3)
            return GetRaitingIcon(RaitingIcons_Constants.RaitingGroup.III);
        if (position <= 10)
            return GetRaitingIcon(RaitingIcons_Constants.RaitingGroup.Top10);
        if (position <= 100)
            return GetRaitingIcon(RaitingIcons_Constants.RaitingGroup.Top100);
        if (position <= 1000)
            return GetRaitingIcon(RaitingIcons_Constants.RaitingGroup.Top1000);
        if (position <= 10000)
            return GetRaitingIcon(RaitingIcons_Constants.RaitingGroup.Top10000);

        return GetRaitingIcon(RaitingIcons_Constants.RaitingGroup.All);
    }

    /// <summary>
    /// The indexer throws KeyNotFoundException if InitRaitingResources has not loaded this group.
    /// </summary>
    public Sprite GetRaitingIcon(RaitingIcons_Constants.RaitingGroup group)
    {
        return RaitingIcons[group];
    }

    //==============================

    public void SetCallsign(byte id)
    {
        CallsignId = id;
    }

    public byte GetCallsignId()
    {
        return CallsignId;
    }

    /// <summary>
    /// The lock and PendingCallsign stay in place until CallsigninChangeConfirmed applies the new
    /// id and unlocks.
    /// </summary>
    public void ChangeCallsign(byte id)
    {
        LockScreen(true);
        PendingCallsign = id;
        NetworkManager.GetInstance().Send(new CChangeCallsign(id), (int)NetworkManager.ConnectionType.Control);
    }

    /// <summary>
    /// Applies the pending id and resets PendingCallsign to 0xFF. Unlike most events here,
    /// OnCallsignChanged runs directly on the calling thread.
    /// </summary>
    public void CallsigninChangeConfirmed()
    {
        UnLockScreen();
        CallsignId = PendingCallsign;
        PendingCallsign = 0xFF;
        if (OnCallsignChanged != null)
        {
            OnCallsignChanged(CallsignId);
        }
    }

    /// <summary>
    /// Builds AvatarsData from AvatarResources_Constants, loading each sprite from the folder for
    /// its type. Ids already present are skipped, so repeated logins add no duplicates.
    /// Custom-event checks follow once the list is filled, because they read its bonus avatars.
    /// </summary>
    private void PreloadAvatarSprites()
    {
        foreach (AvatarResourceDescription entry in AvatarResources_Constants.AvatarResources)
        {
            if (AvatarsData.Exists(x => x.ID == entry.ID))
            {
                continue;
            }

            string path = string.Empty;
            // Only Default and Bonus have a folder; any other type keeps an empty path and loads
            // from "/" plus the resource name.
            switch (entry.AvatarType)
            {
                case AvatarType.Default:
                    {
                        path = "Avatars";
                        break;
                    }
                case AvatarType.Bonus:
                    {
                        path = "Avatars/Bonus";
                        break;
                    }
            }

            Sprite sprite = Resources.Load<Sprite>(path + "/" + entry.AvatarResourceName);
            AvatarsData.Add(new AvatarResourceDescription(
                entry.ID,
                entry.AvatarType,
                sprite,
                entry.AvatarResourceName,
                entry.AvatarAvailableLevel,
                entry.AchievementId,
                entry.AchievementValue,
                entry.ProductID));
        }

        // A handler is attached to OnAchievementUpdate on each call.
        InitCustomEvents();
        GameEntryManager.GetInstance().OnAchievementUpdate += OnAchievementProgressUpdated;
    }


    /// <summary>
    /// Both lists are new lists filtered from AvatarsData by type, in catalogue order.
    /// </summary>
    public List<AvatarResourceDescription> GetPreloadedDefaultAvatars()
    {
        return AvatarsData.FindAll(x => x.AvatarType == AvatarType.Default);
    }

    public List<AvatarResourceDescription> GetPreloadedBonusAvatars()
    {
        return AvatarsData.FindAll(x => x.AvatarType == AvatarType.Bonus);
    }

    //==============================
    public byte GetMyAvatarID()
    {
        return CurrentAvatarID;
    }

    public Sprite GetMyAvatarSprite()
    {
        // An unset avatar, 0xFF, is turned into avatar 0 and stays that way, so GetMyAvatarID also
        // reports 0 afterwards.
        if (CurrentAvatarID == 0xFF)
        {
            CurrentAvatarID = 0;
        }
        if (AvatarsData == null)
        {
            return Resources.Load<Sprite>("Avatars/" + AvatarResources_Constants.AvatarResources.Find(x => x.ID == 0).AvatarResourceName);
        }

        return AvatarsData.Find(x => x.ID == CurrentAvatarID).AvatarSprite;
    }

    public Sprite GetAvatarSprite(byte id)
    {
        if (AvatarsData == null)
        {
            return Resources.Load<Sprite>("Avatars/" + AvatarResources_Constants.AvatarResources.Find(x => x.ID == 0).AvatarResourceName);
        }

        return AvatarsData.Find(x => x.ID == id).AvatarSprite;
    }

    /// <summary>
    /// Used when the server reports the current avatar, whereas ChangeAvatarResp answers a change
    /// this client asked for with SetNewAvatar.
    /// </summary>
    public void AvatarDataFromServer(byte id)
    {
        CurrentAvatarID = id;
        Dispatcher.instance.InvokeOnMainThread(
        delegate ()
        {
            if (OnAvatarChanged != null)
            {
                OnAvatarChanged();
            }
        });
    }

    /// <summary>
    /// Only Ok applies PendingAvatar and raises OnAvatarChanged; any other status leaves the avatar
    /// as it was and raises nothing.
    /// </summary>
    public void ChangeAvatarResp(QueryStatusCode status)
    {
        if (status == QueryStatusCode.Ok)
        {
            CurrentAvatarID = PendingAvatar;
            Dispatcher.instance.InvokeOnMainThread(
            delegate ()
            {
                if (OnAvatarChanged != null)
                {
                    OnAvatarChanged();
                }
            });
        }
    }

    /// <summary>
    /// The id waits in PendingAvatar until ChangeAvatarResp applies it.
    /// </summary>
    public void SetNewAvatar(byte id)
    {
        PendingAvatar = id;
        CChangeUserAvatar cmd = new CChangeUserAvatar(id);
        NetworkManager.GetInstance().Send(cmd, (int)NetworkManager.ConnectionType.Control);
    }
    //==============================

    //==============================
    public void SetName(string name)
    {
        Name = name;
    }

    public string GetName()
    {
        return Name;
    }

    //==============================
    public void SetId(int id)
    {
        Id = id;
    }

    public int GetId()
    {
        return Id;
    }

    //==============================

    public bool IsRegistered()
    {
        return Id != 0;
    }

    /// <summary>
    /// Fills eight bytes from the system cryptographic random generator and reads them as a long,
    /// so the result can be negative.
    /// </summary>
    private long GeneratePassword()
    {
        byte[] bytes = new byte[8];
        using (var rng = new System.Security.Cryptography.RNGCryptoServiceProvider())
        {
            rng.GetBytes(bytes);
        }
        return BitConverter.ToInt64(bytes, 0);
    }

    public void SetServerTime(long server_time)
    {
        // Stores local Unix seconds minus server seconds. For example, local 1000 and server 990
        // give 10, and a later GetServerTime at local 1100 returns 1090.
        TimeDiff = (long)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds - server_time;
        Debug.LogFormat("Diff with server time is {0}s", TimeDiff);
    }

    public long GetServerTime()
    {
        return (long)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds - TimeDiff;
    }

    /// <summary>
    /// Handles the registration reply. An unsupported client version sets IsClientVersionActual to
    /// false and returns without saving or raising OnLoginSucceded. Otherwise the name and id are
    /// stored with the generated password and login success is raised.
    /// </summary>
    public void SetRegistrationData(QueryStatusCode status, string name, int id)
    {

        if (status == QueryStatusCode.UnsupportedClientVersion)
        {
            IsClientVersionActual = false;
            return;
        }

        Name = name;
        Id = id;
        SaveUserData();
        Dispatcher.instance.InvokeOnMainThread(
        delegate ()
        {
            if (OnLoginSucceded != null)
            {
                OnLoginSucceded();
            }
        });
    }

    /// <summary>
    /// The request is sent at once; UpdateName handles the reply.
    /// </summary>
    public void ChangeUserName(string new_name)
    {
        PendingName = new_name;

        CChangeUserName cmd = new CChangeUserName(new_name);
        NetworkManager.GetInstance().Send(cmd, (int)NetworkManager.ConnectionType.Control);

    }

    /// <summary>
    /// Name changes only on Ok, but OnNameChanged is raised for every status so listeners can
    /// report a failure.
    /// </summary>
    public void UpdateName(QueryStatusCode status)
    {
        if (status == QueryStatusCode.Ok)
        {
            Name = PendingName;
            SaveUserData();
        }
        Dispatcher.instance.InvokeOnMainThread(
        delegate ()
        {
            if (OnNameChanged != null)
            {
                OnNameChanged(status);
            }
        });
    }

    public bool IsLogged()
    {
        return IsLoggedIn;
    }

    public bool IsUserManagerInitDone()
    {
        return IsInitializationDone;
    }

    public bool GetIsClientVersionActual()
    {
        return IsClientVersionActual;
    }

    //==============================
    public void SetUserStatistics(uint flights, uint kills, uint deaths)
    {
        FlightsCount = flights;
        KillsCount = kills;
        DeathsCount = deaths;
    }

    /// <summary>
    /// Adds the per-battle differences to the totals that SetUserStatistics set.
    /// </summary>
    public void UpdateUserStatistics(uint flights_diff, uint kills_diff, uint deaths_diff)
    {
        FlightsCount += flights_diff;
        KillsCount += kills_diff;
        DeathsCount += deaths_diff;
    }

    public uint GetFlightsCount()
    {
        return FlightsCount;
    }

    public uint GetKillsCount()
    {
        return KillsCount;
    }

    public uint GetDeathsCount()
    {
        return DeathsCount;
    }
    //==============================

    public void SetLoot(byte type, int val)
    {
        Debug.LogFormat("UM SetLoot type: {0}, val: {1}", type, val);
        // Overwrites any earlier count for the type. OnLootValUpdated runs directly on the calling
        // thread, not through the dispatcher.
        Loot[type] = val;
        if (OnLootValUpdated != null)
        {
            OnLootValUpdated(type);
        }
    }

    public int GetLoot(byte type)
    {
        if (Loot.ContainsKey(type))
        {
            return Loot[type];
        }
        return 0;
    }

    /// <summary>
    /// Returns the LootEntry for the first requirement the player cannot cover, or null when all
    /// are met or the array is empty. For example, needing 2 of type 3 while owning 1 returns
    /// LootData[3].
    /// </summary>
    public LootEntry HasLoot(LootCount[] lootCount)
    {
        for (int i = 0; i < lootCount.Length; ++i)
        {
            if (GetLoot(lootCount[i].id) < lootCount[i].value)
            {
                return GameEntryManager.GetInstance().LootData[lootCount[i].id];
            }
        }
        return null;
    }
    //==============================

    public void SetBalance(int money, int gold, uint expirience)
    {
        // The queued handler reads the fields when it runs, so if a second SetBalance lands before
        // the dispatcher runs, both events report the later values.
        Money = money;
        Gold = gold;
        Expirience = expirience;
        Dispatcher.instance.InvokeOnMainThread(
        delegate ()
        {
            if (OnbalanceUpdateEvent != null)
            {
                OnbalanceUpdateEvent(Money, Gold, Expirience);
            }
        });
    }

    /// <summary>
    /// Sets level data without raising any event; OnNewLevel is the path that notifies.
    /// </summary>
    public void SetLvlInfo(byte lvl, uint next_level_exp)
    {
        CurrentLevel = lvl;
        NextLevelExp = next_level_exp;
    }

    /// <summary>
    /// OnNewLevel sets these for later readers, and nothing in this class clears them.
    /// </summary>
    public bool HasNewLevel = false;
    public int MoneyReward = 0;
    public int GoldReward = 0;

    public void OnNewLevel(byte new_lvl, int money_reward, int gold_reward, uint next_lvl_exp)
    {
        CurrentLevel = new_lvl;
        NextLevelExp = next_lvl_exp;
        MoneyReward = money_reward;
        GoldReward = gold_reward;
        // The flag and rewards are stored before the event is queued, so the level-up can still be
        // read by code that was not listening.
        HasNewLevel = true;
        Dispatcher.instance.InvokeOnMainThread(
        delegate ()
        {
            if (OnNewLevelEvent != null)
            {
                OnNewLevelEvent(new_lvl, money_reward, gold_reward, next_lvl_exp);
            }
        });
    }

    public int GetMoney()
    {
        return Money;
    }

    public int GetGold()
    {
        return Gold;
    }

    public byte GetLevel()
    {
        return CurrentLevel;
    }

    public uint GetExpirience()
    {
        return Expirience;
    }

    public uint GetNextLvlExpirience()
    {
        return NextLevelExp;
    }
    //==============================

    public void SetLogged(QueryStatusCode status)
    {
        // Only Ok counts as logged in; any other status, including an unsupported client version,
        // leaves IsLoggedIn false.
        bool IsSuccess = (status == QueryStatusCode.Ok);
        Debug.LogFormat("User logged val: {0}", IsSuccess.ToString());
        IsLoggedIn = IsSuccess;
        if (status == QueryStatusCode.UnsupportedClientVersion)
        {
            IsClientVersionActual = false;
        }

        // Login success runs LoginSuceededHandler through the OnLoginSucceded subscription made in
        // OnConnectionEncrypted.
        if (IsLoggedIn)
        {
            Dispatcher.instance.InvokeOnMainThread(
            delegate ()
            {
                if (OnLoginSucceded != null)
                {
                    OnLoginSucceded();
                }
            });
        }
    }


    public float GetMusicVolume()
    {
        return MusicVolume;
    }

    public float GetSoundsVolume()
    {
        return SoundsVolume;
    }

    /// <summary>
    /// The value is saved before listeners are told.
    /// </summary>
    public void SetMusicVolume(float volume)
    {
        MusicVolume = volume;
        SaveUserData();
        Dispatcher.instance.InvokeOnMainThread(
        delegate ()
        {
            if (OnMusicVolumeChanged != null)
            {
                OnMusicVolumeChanged(MusicVolume);
            }
        });
    }

    /// <summary>
    /// This is the lasting volume; it is saved before the event is queued.
    /// </summary>
    public void SetSoundsVolume(float volume)
    {
        SoundsVolume = volume;
        SaveUserData();
        Debug.Log("SetSoundsVolume " + volume + " " + SoundsVolume);
        Dispatcher.instance.InvokeOnMainThread(
        delegate ()
        {
            if (OnSoundsVolumeChanged != null)
            {
                OnSoundsVolumeChanged(SoundsVolume);
            }
        });
    }

    /// <summary>
    /// True between SetTempSoundVolume and RevertTempSoundVolume; while it is set, SaveUserData
    /// writes TempSoundVolume.
    /// </summary>
    private bool IsTempSoundEnable = false;

    /// <summary>
    /// Applies a temporary sound volume and keeps the real one for RevertTempSoundVolume. Calls
    /// must alternate: a second call before reverting stores the first temporary value as the one
    /// to restore. Example: volume 0.8, temp 0.2 leaves TempSoundVolume 0.8 and SoundsVolume 0.2; a
    /// save meanwhile writes 0.8, and revert brings back 0.8.
    /// </summary>
    public void SetTempSoundVolume(float volume)
    {
        IsTempSoundEnable = true;
        TempSoundVolume = SoundsVolume;
        SoundsVolume = volume;
        Debug.Log("SetTempSoundVolume " + SoundsVolume + " temp " + TempSoundVolume);
        Dispatcher.instance.InvokeOnMainThread(
        delegate ()
        {
            if (OnSoundsVolumeChanged != null)
            {
                OnSoundsVolumeChanged(SoundsVolume, true);
            }
        });
    }

    /// <summary>
    /// Restores the kept volume and clears the flag; the event is raised without the is_temp
    /// marker.
    /// </summary>
    public void RevertTempSoundVolume()
    {
        IsTempSoundEnable = false;
        Debug.Log("RevertTempSoundVolume " + SoundsVolume + " temp " + TempSoundVolume);
        SoundsVolume = TempSoundVolume;
        Dispatcher.instance.InvokeOnMainThread(
        delegate ()
        {
            if (OnSoundsVolumeChanged != null)
            {
                OnSoundsVolumeChanged(SoundsVolume);
            }
        });
    }

    /// <summary>
    /// The language is applied and saved before an optional full game reset.
    /// </summary>
    public void SetCurrentLanguage(SystemLanguage lang, bool reset_game)
    {
        UserLanguage = lang;
        LocalizationManager.GetInstance().ChangeLanguage(UserLanguage);
        SaveUserData();
        if (reset_game)
        {
            Core.ResetGame(true);
        }
    }

    public SystemLanguage GetCurrentLanguage()
    {
        // The first read adopts the localization manager's language and keeps it, so IsLanguageSet
        // returns true afterwards even though nothing was saved.
        if (UserLanguage == SystemLanguage.Unknown)
        {
            UserLanguage = LocalizationManager.GetInstance().GetCurrentLanguage();
        }
        return UserLanguage;
    }

    public bool IsLanguageSet()
    {
        return (UserLanguage != SystemLanguage.Unknown);
    }
    //==============================

    private void SetTutorialPassedValues()
    {
        // Marks the intro scene, training steps, hangar hints and battle hint as done, using
        // int.MaxValue as past any step; isTrainingBattleDone is left as it is.
        initSceneFinished = true;
        trainingStep = int.MaxValue;
        hangarHintId = int.MaxValue;
        isBattleHintShown = true;
    }

    //==============================
    //custom events
    //==============================

    public delegate void CustomEventStateChanged(CustomEventType event_type, bool is_new_event);
    public event CustomEventStateChanged OnCustomEventStateChanged;

    //==============================

    private const string BonusAvatarsPrefsKeyTemplate = "{0}.BonusAvatarsPrefs";
    /// <summary>
    /// Keys are made per user id from the templates above, so each account has its own lists. Each
    /// list is stored as ids joined by '|'; for example, ids 3 and 7 give "3|7".
    /// </summary>
    private string BonusAvatarsPrefsKey;
    private List<byte> ShownAvatarsList = new List<byte>();
    private const string BonusNicknamesPrefsKeyTemplate = "{0}.BonusNicknamesPrefs";
    private string BonusNicknamesPrefsKey;
    private List<byte> ShownNicknamesList = new List<byte>();

    /// <summary>
    /// Empty pieces are filtered out, so a stored empty string gives an empty list. When a key is
    /// absent, the list keeps whatever it held before.
    /// </summary>
    public void LoadBonusPrefs()
    {
        BonusAvatarsPrefsKey = string.Format(BonusAvatarsPrefsKeyTemplate, Id);
        if (PlayerPrefs.HasKey(BonusAvatarsPrefsKey))
            ShownAvatarsList = PlayerPrefs.GetString(BonusAvatarsPrefsKey).Split('|').Where(i => i != string.Empty).Select<string, byte>(byte.Parse).ToList();
        foreach (byte id in ShownAvatarsList)
            Debug.Log("ShownAvatarsList " + id);

        BonusNicknamesPrefsKey = string.Format(BonusNicknamesPrefsKeyTemplate, Id);
        if (PlayerPrefs.HasKey(BonusNicknamesPrefsKey))
            ShownNicknamesList = PlayerPrefs.GetString(BonusNicknamesPrefsKey).Split('|').Where(i => i != string.Empty).Select<string, byte>(byte.Parse).ToList();
        foreach (byte id in ShownNicknamesList)
            Debug.Log("ShownNicknamesList " + id);
    }

    /// <summary>
    /// Writes both lists under keys that LoadBonusPrefs computed, so LoadBonusPrefs must have run
    /// for this user first.
    /// </summary>
    public void SaveBonusPrefs()
    {
        foreach (byte id in ShownAvatarsList)
            Debug.Log("SaveBonusAvatarsPrefs " + id);
        PlayerPrefs.SetString(BonusAvatarsPrefsKey, string.Join("|", ShownAvatarsList.Select(i => i.ToString()).ToArray()));
        PlayerPrefs.SetString(BonusNicknamesPrefsKey, string.Join("|", ShownNicknamesList.Select(i => i.ToString()).ToArray()));
    }

    /// <summary>
    /// An id already in the list is skipped, and PlayerPrefs is written only when something was
    /// added.
    /// </summary>
    public void AddShownAvatar(byte avatar_id)
    {
        Debug.Log("AddShownAvatar " + avatar_id);
        if (!ShownAvatarsList.Contains(avatar_id))
        {
            ShownAvatarsList.Add(avatar_id);
            SaveBonusPrefs();
        }
    }

    public void AddShownNickname(byte id)
    {
        Debug.Log("AddShownNickname " + id);
        if (!ShownNicknamesList.Contains(id))
        {
            ShownNicknamesList.Add(id);
            SaveBonusPrefs();
        }
    }

    /// <summary>
    /// Every entry equal to the id is removed, and the prefs are saved even if none matched.
    /// </summary>
    public void RemoveShownAvatar(int avatar_id)
    {
        ShownAvatarsList.RemoveAll(i => i == avatar_id);
        SaveBonusPrefs();
    }

    /// <summary>
    /// These flags are only ever raised by the checks below and cleared by the Reset methods;
    /// listeners hear about both changes through OnCustomEventStateChanged.
    /// </summary>
    private bool IsNewAvatarEvent = false;
    private bool IsNewNicknameEvent = false;

    public bool GetIsAnyCustomEvent()
    {
        return IsNewNicknameEvent || IsNewAvatarEvent;
    }

    public bool GetIsNewAvatarEvent()
    {
        return IsNewAvatarEvent;
    }

    public bool GetIsNewNicknameEvent()
    {
        Debug.Log("GetIsNewNicknameEvent " + IsNewNicknameEvent);
        return IsNewNicknameEvent;
    }

    public void ResetIsNewAvatarEvent()
    {
        IsNewAvatarEvent = false;
        Dispatcher.instance.InvokeOnMainThread(
        delegate ()
        {
            if (OnCustomEventStateChanged != null)
            {
                OnCustomEventStateChanged(CustomEventType.NewBonusAvatar, IsNewAvatarEvent);
            }
        });
    }

    public void ResetIsNewNickNamesEvent()
    {
        IsNewNicknameEvent = false;
        Dispatcher.instance.InvokeOnMainThread(
        delegate ()
        {
            if (OnCustomEventStateChanged != null)
            {
                OnCustomEventStateChanged(CustomEventType.NewNickname, IsNewNicknameEvent);
            }
        });
    }

    private List<AvatarResourceDescription> BonusAvatars = new List<AvatarResourceDescription>();
    public void InitCustomEvents()
    {
        // Loads the shown lists for the current Id first, because both checks below depend on
        // them.
        LoadBonusPrefs();
        BonusAvatars = GetPreloadedBonusAvatars();
        foreach (AvatarResourceDescription avatar in BonusAvatars)
        {
            // A bonus avatar counts as new when it has not been marked shown and its achievement
            // progress has reached the required value.
            if (!ShownAvatarsList.Contains(avatar.ID) && GameEntryManager.GetInstance().GetAchievementProgress(avatar.AchievementId) >= avatar.AchievementValue)
            {
                IsNewAvatarEvent = true;
            }
        }
        if (IsNewAvatarEvent)
        {
            Dispatcher.instance.InvokeOnMainThread(
            delegate ()
            {
                if (OnCustomEventStateChanged != null)
                {
                    OnCustomEventStateChanged(CustomEventType.NewBonusAvatar, IsNewAvatarEvent);
                }
            });
        }
        // A callsign counts as new when it has not been marked shown and GameEntryManager reports
        // it available.
        if (Callsign_Constants.CallsignsItems.Exists(item => !ShownNicknamesList.Contains(item.ID) && GameEntryManager.GetInstance().IsCallsignAvailable(item.ID)))
        {
            IsNewNicknameEvent = true;
            Dispatcher.instance.InvokeOnMainThread(
            delegate ()
            {
                if (OnCustomEventStateChanged != null)
                {
                    OnCustomEventStateChanged(CustomEventType.NewNickname, IsNewNicknameEvent);
                }
            });
        }
    }

    /// <summary>
    /// Repeats the custom-event checks for one changed achievement. While a flag stays true, every
    /// update raises its event again, even when this achievement unlocked nothing.
    /// </summary>
    public void OnAchievementProgressUpdated(Achievement achievement)
    {
        Debug.Log("OnAchievementProgressUpdated " + achievement.Id);
        if (BonusAvatars.Exists(x => x.AchievementId == achievement.Id))
        {
            List<AvatarResourceDescription> avatars = BonusAvatars.FindAll(x => x.AchievementId == achievement.Id);
            foreach (AvatarResourceDescription avatar in avatars)
            {
                if (!ShownAvatarsList.Contains(avatar.ID) && achievement.Progress >= avatar.AchievementValue)
                {
                    IsNewAvatarEvent = true;
                }
            }
        }
        if (IsNewAvatarEvent)
        {
            Dispatcher.instance.InvokeOnMainThread(
            delegate ()
            {
                if (OnCustomEventStateChanged != null)
                {
                    OnCustomEventStateChanged(CustomEventType.NewBonusAvatar, IsNewAvatarEvent);
                }
            });
        }
        // Callsigns tied to this achievement count as new once progress reaches ach_value and they
        // are not marked shown.
        if (Callsign_Constants.CallsignsItems.Exists(item => item.achivement_id == achievement.Id && !ShownNicknamesList.Contains(item.ID) && item.ach_value <= achievement.Progress))
        {
            Debug.Log("OnAchievementProgressUpdated IsNewNicknameEvent true");
            IsNewNicknameEvent = true;
        }
        if (IsNewNicknameEvent)
        {
            Dispatcher.instance.InvokeOnMainThread(
            delegate ()
            {
                if (OnCustomEventStateChanged != null)
                {
                    OnCustomEventStateChanged(CustomEventType.NewNickname, IsNewNicknameEvent);
                }
            });
        }
    }

    //==============================
    //Daily Bonus
    //==============================

    private DailyBonus DailyBonusData;

    public delegate void DailyBonusClaimedServerResp();
    public event DailyBonusClaimedServerResp OnDailyBonusClaimedServerResp;
    public delegate void DailyBonusAvailableOnServer();
    public event DailyBonusAvailableOnServer OnDailyBonusAvailableOnServer;

    public DailyEventsStatus GetDailyBonusAvailableStatus()
    {
        return DailyBonusData.AvailableStatus;
    }

    public byte GetCurrentDailyBonusID()
    {
        return DailyBonusData.ID;
    }

    public int GetDailyBonusCreditsReward()
    {
        return DailyBonusData.Credits;
    }

    public int GetDailyBonusGoldReward()
    {
        return DailyBonusData.Gold;
    }

    public Dictionary<byte, int> GetDailyBonusLootReward()
    {
        return DailyBonusData.LootItems;
    }

    /// <summary>
    /// Schedules the next daily-bonus reminder one day and ten minutes after AvailableTime; for a
    /// time T in epoch seconds, that is T + 86400 + 600. The server's rewards are stored and the
    /// bonus is marked claimed.
    /// </summary>
    public void ClaimDailyBonusResp(int credits, int gold, Dictionary<byte, int> loot_items)
    {
        DateTime next_time_available = Utils.DateTimeFromEpoch(DailyBonusData.AvailableTime);
        next_time_available = next_time_available.AddDays(1);
        next_time_available = next_time_available.AddMinutes(10);

        PendingEventsManager.GetInstance().AddPendingEvent(new PendingEvent(PendingEventType.DailyBonus, next_time_available));

        DailyBonusData.Credits = credits;
        DailyBonusData.Gold = gold;
        DailyBonusData.LootItems = loot_items;
        DailyBonusData.AvailableStatus = DailyEventsStatus.AlreadyClaimed;

        Dispatcher.instance.InvokeOnMainThread(
        delegate ()
        {
            if (OnDailyBonusClaimedServerResp != null)
            {
                OnDailyBonusClaimedServerResp();
            }
        });
    }

    public void CheckDailyBonusResp(byte bonus_id, byte already_available, long available_time)
    {
        DailyBonusData.ID = bonus_id;
        DailyBonusData.AvailableTime = available_time;

        // The byte 1 means the bonus can be claimed now; any other value means waiting.
        if (already_available == 1)
        {
            DailyBonusData.AvailableStatus = DailyEventsStatus.Available;
            Dispatcher.instance.InvokeOnMainThread(
            delegate ()
            {
                if (OnDailyBonusAvailableOnServer != null)
                {
                    OnDailyBonusAvailableOnServer();
                }
            });
        }
        else
        {
            DailyBonusData.AvailableStatus = DailyEventsStatus.WaitingAvailability;
        }
    }

    /// <summary>
    /// Compares against the server-adjusted clock from GetServerTime, reached through the
    /// singleton.
    /// </summary>
    public bool IsDailyBonusTimeElapsed()
    {
        return (DailyBonusData.AvailableTime <= GetInstance().GetServerTime());
    }

    public void CheckDailyBonusRequest()
    {
        CCheckDailyBonus cmd = new CCheckDailyBonus();
        NetworkManager.GetInstance().Send(cmd, (int)NetworkManager.ConnectionType.Control);
    }

    public void ClaimDailyBonusRequest()
    {
        CClaimDailyBonus cmd = new CClaimDailyBonus();
        NetworkManager.GetInstance().Send(cmd, (int)NetworkManager.ConnectionType.Control);
    }

    private bool isTrainingBattleDone = false;

    public void ShowReconnectMb()
    {
        Debug.Log("ShowReconnectMb");
        // The box is skipped while any screen lock is held.
        if (LockScreenCount != 0)
        {
            Debug.Log("Screen is locked. no reconnect MB");
            return;
        }
        Debug.Log("Message box for reconnect");
        string header = LocalizationManager.GetInstance().GetText("CONNECTION_ERROR_HEADER");
        string message = LocalizationManager.GetInstance().GetText("CONNECTION_ERROR_MESSAGE");
        string btn_text = LocalizationManager.GetInstance().GetText("CONNECTION_ERROR_BUTTON");

        // The box is queued for whichever scene is active when the main-thread callback runs; its
        // only button resets the game.
        Dispatcher.instance.InvokeOnMainThread(
        delegate ()
        {
            GameAnalytics.NewErrorEvent(GAErrorSeverity.Warning, "UserManager:ShowReconnectMb");
            ShowMessage(
                header,
                message,
                true,
                false,
                false,
                btn_text,
                string.Empty,
                string.Empty,
                delegate () { Debug.Log("Rest game on reconnect"); Core.ResetGame(true); },
                null,
                null,
                SceneManager.GetActiveScene().name,
                true);
        });
    }

    public void LoadFriendsList()
    {
        // A valid cache answers at once with Ok; otherwise the list is requested and UpdateFriends
        // raises the event when the reply comes.
        if (CacheManager.GetInstance().GetFriendsData().IsDataValid())
        {
            Dispatcher.instance.InvokeOnMainThread(
            delegate ()
            {
                if (OnFriendsLoaded != null)
                {
                    OnFriendsLoaded(QueryStatusCode.Ok);
                }
            });
        }
        else
        {
            CGetFriendsList cmd = new CGetFriendsList();
            NetworkManager.GetInstance().Send(cmd, (int)NetworkManager.ConnectionType.Control);
        }
    }

    /// <summary>
    /// Returns the cached set even when stale and requests a refresh at the same time, so callers
    /// may see old data until OnFriendsLoaded fires.
    /// </summary>
    public HashSet<int> GetFriendsList()
    {
        if (!CacheManager.GetInstance().GetFriendsData().IsDataValid())
        {
            CGetFriendsList cmd = new CGetFriendsList();
            NetworkManager.GetInstance().Send(cmd, (int)NetworkManager.ConnectionType.Control);
        }

        return CacheManager.GetInstance().GetFriendsData().GetFriendsList();
    }

    public HashSet<int> GetPendingInFriendsList()
    {
        if (!CacheManager.GetInstance().GetFriendsData().IsDataValid())
        {
            CGetFriendsList cmd = new CGetFriendsList();
            NetworkManager.GetInstance().Send(cmd, (int)NetworkManager.ConnectionType.Control);
        }

        return CacheManager.GetInstance().GetFriendsData().GetPendingInFriendsList();
    }

    public HashSet<int> GetPendingOutFriendsList()
    {
        if (!CacheManager.GetInstance().GetFriendsData().IsDataValid())
        {
            CGetFriendsList cmd = new CGetFriendsList();
            NetworkManager.GetInstance().Send(cmd, (int)NetworkManager.ConnectionType.Control);
        }

        return CacheManager.GetInstance().GetFriendsData().GetPendingOutFriendsList();
    }

    /// <summary>
    /// The cache is written only on Ok, but listeners get the status in every case.
    /// </summary>
    public void UpdateFriends(QueryStatusCode status, HashSet<int> friends_list, HashSet<int> pending_in, HashSet<int> pending_out)
    {
        if (status == QueryStatusCode.Ok)
        {
            CacheManager.GetInstance().SaveFriendLists(friends_list, pending_in, pending_out);
        }

        Dispatcher.instance.InvokeOnMainThread(
        delegate ()
        {
            if (OnFriendsLoaded != null)
            {
                OnFriendsLoaded(status);
            }
        });
    }

    /// <summary>
    /// Updates the local lists before the server replies. A pending incoming request becomes a
    /// friendship; otherwise the id goes to pending outgoing. The event carries the new relation,
    /// and AddFriendResponse shows the reconnect box if the server rejects it.
    /// </summary>
    public void AddFriend(int friend_id)
    {
        var new_relation = RelationCode.None;
        if (CacheManager.GetInstance().GetFriendsData().GetPendingInFriendsList().Contains(friend_id))
        {
            CacheManager.GetInstance().GetFriendsData().GetPendingInFriendsList().Remove(friend_id);
            CacheManager.GetInstance().GetFriendsData().GetFriendsList().Add(friend_id);
            new_relation = RelationCode.Friend;
        }
        else
        {
            CacheManager.GetInstance().GetFriendsData().GetPendingOutFriendsList().Add(friend_id);
            new_relation = RelationCode.PendingOut;
        }
        Dispatcher.instance.InvokeOnMainThread(
        delegate ()
        {
            if (OnAddFriendEvent != null)
            {
                OnAddFriendEvent(friend_id, new_relation);
            }
        });

        CAddFriend cmd = new CAddFriend(friend_id);
        NetworkManager.GetInstance().Send(cmd, (int)NetworkManager.ConnectionType.Control);
    }

    public void AddFriendResponse(QueryStatusCode status, int friend_id)
    {
        if (status != QueryStatusCode.Ok)
        {
            ShowReconnectMb();
        }
    }

    /// <summary>
    /// Applies a relation change pushed by the server. It is ignored when the user is already a
    /// friend and the code is Friend, or already in pending incoming. A Friend answer to an
    /// outgoing request makes a friendship, and PendingIn adds an incoming request. Any other
    /// combination shows the reconnect box, and the event is raised in every case that gets past
    /// the first check.
    /// </summary>
    public void IncomingAddFriendRequest(int friend_id, RelationCode code)
    {
        if ((CacheManager.GetInstance().GetFriendsData().GetFriendsList().Contains(friend_id) && (code == RelationCode.Friend)) ||
            (CacheManager.GetInstance().GetFriendsData().GetPendingInFriendsList().Contains(friend_id)))
        {
            return;
        }

        if (CacheManager.GetInstance().GetFriendsData().GetPendingOutFriendsList().Contains(friend_id) &&
            (code == RelationCode.Friend))
        {
            CacheManager.GetInstance().GetFriendsData().GetPendingOutFriendsList().Remove(friend_id);
            CacheManager.GetInstance().GetFriendsData().GetFriendsList().Add(friend_id);
        }
        else if (code == RelationCode.PendingIn)
        {
            CacheManager.GetInstance().GetFriendsData().GetPendingInFriendsList().Add(friend_id);
        }
        else
        {
            ShowReconnectMb();
        }

        Dispatcher.instance.InvokeOnMainThread(
        delegate ()
        {
            if (OnAddFriendEvent != null)
            {
                OnAddFriendEvent(friend_id, code);
            }
        });
    }

    /// <summary>
    /// The id is removed from whichever lists hold it, listeners are told, and then the server is
    /// asked to delete it.
    /// </summary>
    public void DeleteFriend(int friend_id)
    {
        if (CacheManager.GetInstance().GetFriendsData().GetPendingInFriendsList().Contains(friend_id))
        {
            CacheManager.GetInstance().GetFriendsData().GetPendingInFriendsList().Remove(friend_id);
        }
        if (CacheManager.GetInstance().GetFriendsData().GetPendingOutFriendsList().Contains(friend_id))
        {
            CacheManager.GetInstance().GetFriendsData().GetPendingOutFriendsList().Remove(friend_id);
        }
        if (CacheManager.GetInstance().GetFriendsData().GetFriendsList().Contains(friend_id))
        {
            CacheManager.GetInstance().GetFriendsData().GetFriendsList().Remove(friend_id);
        }
        Dispatcher.instance.InvokeOnMainThread(
        delegate ()
        {
            if (OnDeleteFriendEvent != null)
            {
                OnDeleteFriendEvent(friend_id);
            }
        });

        CDeleteFriend cmd = new CDeleteFriend(friend_id);
        NetworkManager.GetInstance().Send(cmd, (int)NetworkManager.ConnectionType.Control);
    }

    public void DeleteFriendResponse(QueryStatusCode status, int friend_id)
    {
        if (status != QueryStatusCode.Ok)
        {
            ShowReconnectMb();
        }
    }

    /// <summary>
    /// Same cleanup as DeleteFriend, triggered by the server, so no command is sent back.
    /// </summary>
    public void IncomingDeleteFriendRequest(int friend_id)
    {
        if (CacheManager.GetInstance().GetFriendsData().GetPendingInFriendsList().Contains(friend_id))
        {
            CacheManager.GetInstance().GetFriendsData().GetPendingInFriendsList().Remove(friend_id);
        }
        if (CacheManager.GetInstance().GetFriendsData().GetPendingOutFriendsList().Contains(friend_id))
        {
            CacheManager.GetInstance().GetFriendsData().GetPendingOutFriendsList().Remove(friend_id);
        }
        if (CacheManager.GetInstance().GetFriendsData().GetFriendsList().Contains(friend_id))
        {
            CacheManager.GetInstance().GetFriendsData().GetFriendsList().Remove(friend_id);
        }
        Dispatcher.instance.InvokeOnMainThread(
        delegate ()
        {
            if (OnDeleteFriendEvent != null)
            {
                OnDeleteFriendEvent(friend_id);
            }
        });
    }

    public void FindUserAndStatus(string name)
    {
        // Searching for one's own name is answered locally with RelationCode.Me and no request.
        if (string.Compare(name, Name) == 0)
        {
            Dispatcher.instance.InvokeOnMainThread(
            delegate ()
            {
                if (OnFindUser != null)
                {
                    OnFindUser(Id, RelationCode.Me);
                }
            });
        }
        else
        {
            CFindUserAndStatus cmd = new CFindUserAndStatus(name);
            NetworkManager.GetInstance().Send(cmd, (int)NetworkManager.ConnectionType.Control);
        }
    }

    /// <summary>
    /// Passes the server's search result on to OnFindUser.
    /// </summary>
    public void FindUserResp(int id, RelationCode code)
    {

        Dispatcher.instance.InvokeOnMainThread(
        delegate ()
        {
            if (OnFindUser != null)
            {
                OnFindUser(id, code);
            }
        });
    }

    /// <summary>
    /// Filled from this user's row in AddLeaderBoardItem or from SetLeaderBoardData.
    /// </summary>
    private int Score = 0;
    private int LeaderBoardPosition = 0;

    public ShortUserInfo GetMyShortInfo()
    {
        var userInfo = new ShortUserInfo(Id, Name, CurrentLevel, QueryStatusCode.Ok, CurrentAvatarID, Score, LeaderBoardPosition, CallsignId, true);
        return userInfo;
    }

    /// <summary>
    /// Answers at once when the data is local: this user's own info, or a cached entry, for which
    /// the online status is also requested. Either way OnGetShortInfo is raised too. Otherwise it
    /// sends a request and returns null, and GetShortInfoResp raises the event later. Callers that
    /// need the answer should subscribe before calling; id 0 returns null without any request.
    /// </summary>
    public ShortUserInfo? GetUserShortInfo(int id)
    {
        if (id == 0) return null;

        if (id == Id)
        {
            var my_info = GetMyShortInfo();

            Dispatcher.instance.InvokeOnMainThread(
            delegate ()
            {
                if (OnGetShortInfo != null)
                {
                    OnGetShortInfo(my_info);
                }
            });
            return my_info;
        }
        else
        {
            // The cache reports an unknown user as an entry with Id 0.
            var info = CacheManager.GetInstance().GetUserShortInfo(id);
            if (info.Id != 0)
            {
                CGetUserOnlineStatus cmd = new CGetUserOnlineStatus(id);
                NetworkManager.GetInstance().Send(cmd, (int)NetworkManager.ConnectionType.Control);
                Dispatcher.instance.InvokeOnMainThread(
                delegate ()
                {
                    if (OnGetShortInfo != null)
                    {
                        OnGetShortInfo(info);
                    }
                });

                return info;
            }
        }

        CGetUserShortInfo cmd1 = new CGetUserShortInfo(id);
        NetworkManager.GetInstance().Send(cmd1, (int)NetworkManager.ConnectionType.Control);
        return null;
    }

    /// <summary>
    /// The reply is cached first, so the next GetUserShortInfo for this id is answered locally.
    /// </summary>
    public void GetShortInfoResp(ShortUserInfo info)
    {
        CacheManager.GetInstance().AddUserShortInfo(info);
        Dispatcher.instance.InvokeOnMainThread(
        delegate ()
        {
            if (OnGetShortInfo != null)
            {
                OnGetShortInfo(info);
            }
        });
    }

    /// <summary>
    /// Same flow as GetUserShortInfo for extended info, except that a cache hit does not ask for
    /// the online status.
    /// </summary>
    public ExtendedUserInfo? GetUserExtendedInfo(int id)
    {
        if (id == 0) return null;

        if (id == Id)
        {
            // CurrentShip holds 0xFFFF until a ship is chosen.
            var my_info = new ExtendedUserInfo(Id, (ushort)CurrentShip, FlightsCount, KillsCount, DeathsCount);

            Dispatcher.instance.InvokeOnMainThread(
            delegate ()
            {
                if (OnGetExtInfo != null)
                {
                    OnGetExtInfo(my_info);
                }
            });
            return my_info;
        }
        else
        {
            var info = CacheManager.GetInstance().GetUserExtendedInfo(id);
            if (info.Id != 0)
            {
                Dispatcher.instance.InvokeOnMainThread(
                delegate ()
                {
                    if (OnGetExtInfo != null)
                    {
                        OnGetExtInfo(info);
                    }
                });

                return info;
            }
        }

        CGetUserExtendedInfo cmd1 = new CGetUserExtendedInfo(id);
        NetworkManager.GetInstance().Send(cmd1, (int)NetworkManager.ConnectionType.Control);
        return null;
    }

    public void GetExtendedInfoResp(ExtendedUserInfo info)
    {
        CacheManager.GetInstance().AddUserExtendedInfo(info);
        Dispatcher.instance.InvokeOnMainThread(
        delegate ()
        {
            if (OnGetExtInfo != null)
            {
                OnGetExtInfo(info);
            }
        });
    }

    public void GetUserOnlineStatusResp(int user_id, bool is_online)
    {
        CacheManager.GetInstance().UpdateUserOnlineStatus(user_id, is_online);
    }

    public RelationCode GetUserFriendshipStatus(int user_id)
    {
        if (user_id == Id)
        {
            return RelationCode.Me;
        }
        // Ids 1 and 2 are always reported as Friend, whatever the lists say.
        if (user_id == 1 || user_id == 2)
        {
            return RelationCode.Friend;
        }

        // The lists are checked in order, pending incoming, pending outgoing, friends, so an id
        // found in more than one list gets the first match.
        if (CacheManager.GetInstance().GetFriendsData().GetPendingInFriendsList().Contains(user_id))
        {
            return RelationCode.PendingIn;
        }
        else if (CacheManager.GetInstance().GetFriendsData().GetPendingOutFriendsList().Contains(user_id))
        {
            return RelationCode.PendingOut;
        }
        else if (CacheManager.GetInstance().GetFriendsData().GetFriendsList().Contains(user_id))
        {
            return RelationCode.Friend;
        }
        else
        {
            return RelationCode.None;
        }
    }

    /// <summary>
    /// Before MessageHistoryManager finishes initializing, these chat accessors return an empty
    /// list or null instead of history.
    /// </summary>
    public List<UserMessage> GetUserChatHistory(int user_id)
    {
        if (MessageHistoryManager.GetInstance().GetIsInitDone())
        {
            var history = MessageHistoryManager.GetInstance().GetHistoryForUser(user_id);
            return history;
        }
        return new List<UserMessage>();
    }

    public UserMessage? GetHistoryMessageItem(int user_id, int index)
    {
        if (MessageHistoryManager.GetInstance().GetIsInitDone())
        {
            var item = MessageHistoryManager.GetInstance().GetHistoryMessageItem(user_id, index);

            return item;
        }
        return null;
    }

    public List<UserHistorySummary> GetChatsSummary()
    {
        if (MessageHistoryManager.GetInstance().GetIsInitDone())
        {
            var summary = MessageHistoryManager.GetInstance().GetSummary();
            return summary;
        }
        return new List<UserHistorySummary>();
    }

    public int GetUnreadChatsCount()
    {
        // This accessor also tolerates a missing MessageHistoryManager, returning 0.
        if (MessageHistoryManager.GetInstance() != null)
        {
            if (MessageHistoryManager.GetInstance().GetIsInitDone())
            {
                return MessageHistoryManager.GetInstance().GetUnreadChatsCount();
            }
        }
        return 0;
    }

    public void SetUserChatRead(int user_id)
    {
        if (MessageHistoryManager.GetInstance().GetIsInitDone())
        {
            MessageHistoryManager.GetInstance().SetUserChatRead(user_id);
        }
    }

    public delegate void FriendsLoaded(QueryStatusCode status);
    public event FriendsLoaded OnFriendsLoaded;

    public delegate void FindUser(int FriendId, RelationCode code);
    public event FindUser OnFindUser;

    public delegate void AddFriendEvent(int FriendId, RelationCode code);
    public event AddFriendEvent OnAddFriendEvent;

    public delegate void DeleteFriendEvent(int FriendId);
    public event DeleteFriendEvent OnDeleteFriendEvent;

    public delegate void GetShortInfo(ShortUserInfo info);
    public event GetShortInfo OnGetShortInfo;

    public delegate void GetExtInfo(ExtendedUserInfo info);
    public event GetExtInfo OnGetExtInfo;

    //==============
    public delegate void NewMessage(UserMessage message);
    public event NewMessage OnNewMessage;

    public delegate void SummaryUpdated(UserHistorySummary summary);
    public event SummaryUpdated OnSummaryUpdated;

    public delegate void MessageHistoryDeleted(int friend_id);
    public event MessageHistoryDeleted OnMessageHistoryDeleted;

    public delegate void NeedOpenChatWithUser(int friend_id);
    public event NeedOpenChatWithUser OnNeedOpenChatWithUser;

    public void SendMessageToUser(int reciever_id, string message)
    {
        // The receiver id (int)RelationCode.Squad addresses the squad chat instead of a single
        // user.
        if (reciever_id == (int)RelationCode.Squad)
        {
            CSquadMessage cmd = new CSquadMessage(message);
            NetworkManager.GetInstance().Send(cmd, (int)NetworkManager.ConnectionType.Control);
        }
        else
        {
            CSendUserMessage cmd = new CSendUserMessage(reciever_id, message);
            NetworkManager.GetInstance().Send(cmd, (int)NetworkManager.ConnectionType.Control);
        }
        // The sent message is echoed locally as outgoing, stamped with the local DateTime.Now.
        Dispatcher.instance.InvokeOnMainThread(
        delegate ()
        {
            if (OnNewMessage != null)
            {
                OnNewMessage(new UserMessage(reciever_id, DateTime.Now, message, UserMessageDirection.Outgoing));
            }
        });
    }

    public void RecievedNewMessage(int sender_id, DateTime recieved_time, string message)
    {
        Dispatcher.instance.InvokeOnMainThread(
        delegate ()
        {
            if (OnNewMessage != null)
            {
                OnNewMessage(new UserMessage(sender_id, recieved_time, message, UserMessageDirection.Incoming));
            }
        });
    }

    public void RecieveSquadMessage(int sender_id, DateTime recieved_time, string message)
    {
        var user_message = new UserMessage((int)RelationCode.Squad, recieved_time, message, UserMessageDirection.Incoming);
        // The chat key is the squad code, and SenderId keeps the real sender for display.
        user_message.SenderId = sender_id;
        Dispatcher.instance.InvokeOnMainThread(
        delegate ()
        {
            if (OnNewMessage != null)
            {
                OnNewMessage(user_message);
            }
        });
    }

    public void GetOfflineMessages()
    {
        CRecieveUserMessage cmd = new CRecieveUserMessage();
        NetworkManager.GetInstance().Send(cmd, (int)NetworkManager.ConnectionType.Control);
    }

    public void SummaryUpdatedCallback(UserHistorySummary summary_item)
    {
        Dispatcher.instance.InvokeOnMainThread(
        delegate ()
        {
            if (OnSummaryUpdated != null)
            {
                // Listeners get a new summary built from the item's last message and unread flag.
                OnSummaryUpdated(new UserHistorySummary(summary_item.GetLastMessage(), summary_item.GetHasUnreadMessages()));
            }
        });
    }

    public void DeleteChat(int friend_id)
    {
        MessageHistoryManager.GetInstance().DeleteChat(friend_id);

        Dispatcher.instance.InvokeOnMainThread(
        delegate ()
        {
            if (OnMessageHistoryDeleted != null)
            {
                OnMessageHistoryDeleted(friend_id);
            }
        });
    }

    public void OpenChatWithUser(int friend_id)
    {
        Dispatcher.instance.InvokeOnMainThread(
        delegate ()
        {
            if (OnNeedOpenChatWithUser != null)
            {
                OnNeedOpenChatWithUser(friend_id);
            }
        });
    }

    //==========================

    public bool GetIsGoogleAccount()
    {
        return IsGoogleAccount;
    }

    /// <summary>
    /// Clearing the flag makes the next OnConnectionEncrypted read user.xml instead of going
    /// straight to Google login.
    /// </summary>
    public void EnableGoogleRelogin()
    {
        IsGoogleAccount = false;
    }

    public bool GetIsGoogleSignedIn()
    {
        return PlayGamesPlatform.Instance.IsAuthenticated();
    }

    /// <summary>
    /// When Play Games is not authenticated yet, authentication starts and finishes in
    /// GoogleLoginCallback. When it already is, the callback runs at once with success, so both
    /// paths end the same way.
    /// </summary>
    public void LoginWithGoogle()
    {
        if (!GetIsGoogleSignedIn())
        {
            Debug.Log("UM LoginWithGoogle auth start");
            // Set for the time the Play Games sign-in is open and cleared at the top of the
            // callback.
            Dispatcher.instance.isIAPShown = true;
            PlayGamesPlatform.Instance.Authenticate(GoogleLoginCallback, false);
        }
        else
        {
            Debug.Log("UM LoginWithGoogle before callback");
            GoogleLoginCallback(true, string.Empty);
        }
    }

    public string GetGoogleDisplayName()
    {
        return PlayGamesPlatform.Instance.GetUserDisplayName();
    }

    /// <summary>
    /// On failure, the reconnect box is shown. On success, a fresh server auth code is requested
    /// and sent as CLoginWithGoogle; GoogleLoginHandle handles the server's answer. If no code
    /// comes back, the failure is only logged, and any exception resets the game.
    /// </summary>
    private void GoogleLoginCallback(bool success, string error)
    {
        try
        {
            Dispatcher.instance.isIAPShown = false;
            if (!success)
            {
                Debug.LogError("UM GoogleLoginCallback fail: " + error);
                GetInstance().ShowReconnectMb();
            }
            else
            {
                Debug.Log("UM GoogleLoginCallback sending login with google");

                PlayGamesPlatform.Instance.GetAnotherServerAuthCode(
                true,
                (another_auth_code) =>
                {
                    try
                    {
                        if (another_auth_code == null)
                        {
                            Debug.LogError("GoogleLoginCallback: fail to get another auth code");
                        }
                        else
                        {
                            CLoginWithGoogle cmd = new CLoginWithGoogle(another_auth_code);
                            NetworkManager.GetInstance().Send(cmd, (byte)255);
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                        Core.ResetGame(true);
                    }
                });
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            Core.ResetGame(true);
        }
    }

    /// <summary>
    /// Ok marks the session as Google, treats the tutorial as passed and saves; SetLogged then runs
    /// for every result, so success takes the usual login path.
    /// </summary>
    public void GoogleLoginHandle(QueryStatusCode result)
    {
        Debug.Log("UM GoogleLoginHandle " + (result == QueryStatusCode.Ok) + " " + IsGoogleAccount);
        if (result == QueryStatusCode.Ok)
        {
            IsGoogleAccount = true;
            SetTutorialPassedValues();
            SaveUserData();
        }
        SetLogged(result);
    }

    /// <summary>
    /// Links the current player to Google. The screen is locked without a timeout while the Play
    /// Games UI is open, and GoogleAutenticateCallback unlocks it on failure.
    /// </summary>
    public void SignInWithGoogle()
    {
        if (!GetIsGoogleSignedIn())
        {
            Debug.Log("Sign In");
            GameAnalytics.NewDesignEvent("UserManager:SignInWithGoogle");
            Dispatcher.instance.isIAPShown = true;
            LockScreen(false);
            PlayGamesPlatform.Instance.Authenticate(GoogleAutenticateCallback);
        }
    }

    /// <summary>
    /// Signing out returns to the guest profile: SwitchUser restores local_user.xml and resets the
    /// game.
    /// </summary>
    public void SignOutGoogle()
    {
        if (GetIsGoogleSignedIn())
        {
            Debug.Log("Sign Out");
            PlayGamesPlatform.Instance.SignOut();
            SwitchUser(false);
        }
    }

    /// <summary>
    /// Failure unlocks and queues an error box for the Hangar scene. Success turns the lock timeout
    /// back on and sends CGoogleSignIn with the server auth code, fetching another code when the
    /// first is empty.
    /// </summary>
    private void GoogleAutenticateCallback(bool success, string error)
    {
        Dispatcher.instance.isIAPShown = false;
        if (!success)
        {
            UnLockScreen();
            Debug.Log("GoogleAutenticateCallback Error " + error);
            ShowMessage(
                LocalizationManager.GetInstance().GetText("GOOGLE_SIGN_IN_ERROR_HEADER"),
                LocalizationManager.GetInstance().GetText("GOOGLE_SIGN_IN_ERROR_MESSAGE"),
                false,
                false,
                true,
                string.Empty,
                string.Empty,
                string.Empty,
                 null,
                 null,
                 null,
                SceneName: "Hangar",
                CloseOnOutsideClicked: true);
        }
        else
        {
            isLockScreenTimeout = true;
            Debug.Log("GoogleAutenticateCallback succeded");
            string auth_code = PlayGamesPlatform.Instance.GetServerAuthCode();
            if (auth_code != null && auth_code.Length > 0)
            {
                CGoogleSignIn cmd = new CGoogleSignIn(auth_code);
                NetworkManager.GetInstance().Send(cmd, (int)NetworkManager.ConnectionType.Control);
            }
            else
            {
                PlayGamesPlatform.Instance.GetAnotherServerAuthCode(
                true,
                (another_auth_code) =>
                {
                    if (another_auth_code == null)
                    {
                        Debug.LogError("GoogleAutenticateCallback::GetAnotherServerAuthCode: fail to get another auth code");
                    }
                    else
                    {
                        CGoogleSignIn cmd = new CGoogleSignIn(another_auth_code);
                        NetworkManager.GetInstance().Send(cmd, (int)NetworkManager.ConnectionType.Control);
                    }
                });
            }
        }
    }

    //=============================================
    //Tutorial
    //=============================================

    private bool initSceneFinished = false;
    /// <summary>
    /// A step of -1 is the lowest value UpdateTrainingStep keeps, and int.MaxValue from
    /// SetTutorialPassedValues means every step is done.
    /// </summary>
    private int trainingStep = 0;
    private int hangarHintId = 0;
    private bool isBattleHintShown = false;

    public bool IsInitSceneFinished()
    {
        return initSceneFinished;
    }

    /// <summary>
    /// The progress is saved before the game resets, so the restarted game reads the finished intro
    /// scene.
    /// </summary>
    public void InitSceneFinished()
    {
        initSceneFinished = true;
        SaveUserData();
        Core.ResetGame(true);
    }

    public int GetTrainingStep()
    {
        return trainingStep;
    }

    public void UpdateTrainingStep(int step)
    {
        trainingStep = step;
        // Steps below -1 are raised to -1; for example, UpdateTrainingStep(-5) stores -1.
        if (trainingStep < -1)
        {
            trainingStep = -1;
        }
        SaveUserData();
    }

    public int GetHangarCurrentHint()
    {
        return hangarHintId;
    }

    public void SaveCurrentHint(int hint_id)
    {
        hangarHintId = hint_id;
        SaveUserData();
    }

    public bool IsBattleResultHintShow()
    {
        return isBattleHintShown;
    }

    public void SetBattleHintShown()
    {
        isBattleHintShown = true;
        SaveUserData();
    }

    public bool IsTrainingBattleDone()
    {
        return isTrainingBattleDone;
    }

    /// <summary>
    /// Only tells the server; the flag is set and saved when TrainingBattleDoneConfirmed arrives.
    /// </summary>
    public void TrainingBattleDone()
    {
        CTrainingDone cmd = new CTrainingDone();
        NetworkManager.GetInstance().Send(cmd, (int)NetworkManager.ConnectionType.Control);
    }

    public void TrainingBattleDoneConfirmed()
    {
        isTrainingBattleDone = true;
        SaveUserData();
    }

    //=============================================
    //LeaderBoard
    //=============================================

    public delegate void LeaderBoardDataUpdated();
    public event LeaderBoardDataUpdated OnLeaderBoardDataUpdated;

    /// <summary>
    /// Makes only the first LeaderBoardUpdated take one completion off the init counter.
    /// </summary>
    private bool isLeaderBoardInit = false;
    private List<LeaderBoardItem> LeaderBoard = new List<LeaderBoardItem>();

    /// <summary>
    /// Replaces the list rather than emptying it, so a list already returned by GetLeaderBoard
    /// keeps its old rows.
    /// </summary>
    public void ClearLeaderBoard()
    {
        LeaderBoard = new List<LeaderBoardItem>();
    }

    public void AddLeaderBoardItem(LeaderBoardItem item)
    {
        // This user's own row also updates Score and LeaderBoardPosition, which GetMyShortInfo
        // reports.
        if (item.UserId == Id)
        {
            Score = item.Score;
            LeaderBoardPosition = item.Position;
        }
        LeaderBoard.Add(item);
    }

    public void LeaderBoardUpdated()
    {
        // Sorts ascending by Position, so row 1 comes first.
        LeaderBoard.Sort(
        delegate (LeaderBoardItem left, LeaderBoardItem right)
        {
            return left.Position - right.Position;
        });

        // This event runs directly on the calling thread, not through the dispatcher.
        if (OnLeaderBoardDataUpdated != null)
        {
            OnLeaderBoardDataUpdated();
        }
        if (!isLeaderBoardInit)
        {
            isLeaderBoardInit = true;
            SubsystemInitEnd();
        }
    }

    public List<LeaderBoardItem> GetLeaderBoard()
    {
        return LeaderBoard;
    }

    public int GetScore()
    {
        return Score;
    }

    public int GetLeaderBoardPosition()
    {
        return LeaderBoardPosition;
    }

    public void SetLeaderBoardData(int score, int position)
    {
        Score = score;
        LeaderBoardPosition = position;
    }

    //==========================================
    public delegate void GameDataLoaded();
    public event GameDataLoaded OnGameDataLoaded;

    private int shipsModulesInitializingCount = 0;

    /// <summary>
    /// Adds one pending completion per ship module to the init counter, skipping
    /// SubsystemInitStart's zero check. Only a call made while shipsModulesInitializingCount is 0
    /// applies; the count is never set back here, so later calls do nothing. Example: 5 modules
    /// need five more SubsystemInitEnd calls.
    /// </summary>
    public void StartShipsModulesInit(int total_count)
    {
        if (shipsModulesInitializingCount != 0)
        {
            return;
        }
        shipsModulesInitializingCount = total_count;
        SubsystemsInitializing += total_count;
    }

    /// <summary>
    /// Ends one init completion and tells listeners the game data is loaded.
    /// </summary>
    public void GameDataLoadDone()
    {
        SubsystemInitEnd();
        Dispatcher.instance.InvokeOnMainThread(
        delegate ()
        {
            if (OnGameDataLoaded != null)
            {
                OnGameDataLoaded();
            }
        });
    }

    /// <summary>
    /// The screen stays locked until the server's reply is handled; this method does not unlock it.
    /// </summary>
    public void BuyShip(ushort ship_id)
    {
        LockScreen();
        CBuyShip cmd = new CBuyShip();
        cmd.ShipId = ship_id;
        NetworkManager.GetInstance().Send(cmd, (int)NetworkManager.ConnectionType.Control);
    }

    public void BuyModule(ushort ship_id, byte module_id)
    {
        LockScreen();
        CBuyShipModule cmd = new CBuyShipModule();
        cmd.ShipId = ship_id;
        cmd.ModuleId = module_id;
        NetworkManager.GetInstance().Send(cmd, (int)NetworkManager.ConnectionType.Control);
    }

    public UserShip GetUserShipData(uint ship_id)
    {
        // An unknown id gets a new UserShip with AvailabilityTime 0, stored in Ships, so every
        // queried id has an entry afterwards.
        if (!Ships.ContainsKey(ship_id))
        {
            UserShip tmp = new UserShip();
            tmp.AvailabilityTime = 0;
            Ships.Add(ship_id, tmp);
        }

        return Ships[ship_id];
    }

    private Dictionary<uint, UserShip> Ships = new Dictionary<uint, UserShip>();

    public delegate void ShipDataUpdated(uint ship_id);
    public event ShipDataUpdated OnShipDataUpdated;

    public void ShipDataUpdate(uint ship_id)
    {
        Dispatcher.instance.InvokeOnMainThread(
        delegate ()
        {
            if (OnShipDataUpdated != null)
            {
                OnShipDataUpdated(ship_id);
            }
        });
    }

    /// <summary>
    /// 0xFFFF means no ship; PendingShip holds it except while a CSetCurrentShip request waits for
    /// ConfirmePendingShip.
    /// </summary>
    private ushort CurrentOfflineShip = 0xFFFF;
    private ushort CurrentShip = 0xFFFF;
    private ushort PendingShip = 0xFFFF;

    public uint GetCurrentUserOfflineShip()
    {
        return CurrentOfflineShip;
    }

    public void SetCurrentUserOfflineShip(ushort ship_id)
    {
        CurrentOfflineShip = ship_id;
    }

    public uint GetCurrentUserShip()
    {
        return CurrentShip;
    }

    public void SetCurrentUserShip(ushort ship_id, bool notify_server = true)
    {
        // With notify_server the choice waits behind a lock for ConfirmePendingShip. Without it,
        // the ship is applied at once and one lock is released; a release with no lock held does
        // nothing.
        if (notify_server)
        {
            LockScreen();
            PendingShip = ship_id;
            CSetCurrentShip cmd = new CSetCurrentShip(PendingShip);
            NetworkManager.GetInstance().Send(cmd, (int)NetworkManager.ConnectionType.Control);
        }
        else
        {
            UnLockScreen();
            CurrentShip = ship_id;
        }
    }

    /// <summary>
    /// Releases one lock before checking for a pending ship, so each confirmation unlocks even when
    /// nothing was pending. On success the pending ship becomes current. Update events go to both
    /// the previous and the current ship; on failure both are the same previous ship.
    /// </summary>
    public void ConfirmePendingShip(bool is_success)
    {
        UnLockScreen();
        ushort previous_ship = CurrentShip;
        if (PendingShip == 0xFFFF)
        {
            return;
        }

        if (is_success)
        {
            CurrentShip = PendingShip;
        }
        PendingShip = 0xFFFF;
        ShipDataUpdate(previous_ship);
        ShipDataUpdate(CurrentShip);
    }

    public delegate void NeedShowMarket(MarketWnd.IAPWindowMode mode);
    public event NeedShowMarket OnNeedShowMarket;

    public void ShowMarket(MarketWnd.IAPWindowMode mode)
    {
        Dispatcher.instance.InvokeOnMainThread(
        delegate ()
        {
            if (OnNeedShowMarket != null)
            {
                OnNeedShowMarket(mode);
            }
        });
    }

    //==========================================

    public delegate void SquadMemberUpdate(int user_id, SquadMemberStatus status);
    public event SquadMemberUpdate OnSquadMemberUpdate;

    /// <summary>
    /// Status of this player in a squad; LeaderId is 0 until this player becomes leader or receives
    /// an invite.
    /// </summary>
    private SquadMemberStatus ThisPlayerSquadStatus = SquadMemberStatus.None;
    private int LeaderId = 0;
    public SquadMemberStatus GetThisPlayerSquadStatus()
    {
        return ThisPlayerSquadStatus;
    }

    public void ThisPlayerGoSquadBattle()
    {
        ThisPlayerSquadStatus = SquadMemberStatus.WaitingSquadBattle;
    }

    public int GetSquadLeaderId()
    {
        return LeaderId;
    }

    /// <summary>
    /// One squad entry: user id, status, and ship id, which is stored only once the status is above
    /// Invited.
    /// </summary>
    public class SquadMemberInfo
    {
        public int user_id;
        public SquadMemberStatus status;
        public ushort ship_id;
    }

    public SquadMemberInfo GetSquadMemberInfo(int user_id)
    {
        int index = SquadInfo.FindIndex(info => info.user_id == user_id);
        if (index == -1)
        {
            return null;
        }
        else
        {
            return SquadInfo[index];
        }
    }

    private List<SquadMemberInfo> SquadInfo = new List<SquadMemberInfo>();

    /// <summary>
    /// Only a player with no squad, who becomes leader with LeaderId set to its own Id, or an
    /// existing leader may invite. Other statuses get a NotSquadLeader box. Invites stop at 5
    /// entries in SquadInfo, and an id already listed gets an AlreadyInSquad box. Both boxes appear
    /// only if the invitee's short info is known locally.
    /// </summary>
    public void InviteToSquad(int user_id)
    {
        switch (ThisPlayerSquadStatus)
        {
            case SquadMemberStatus.None:
                ThisPlayerSquadStatus = SquadMemberStatus.Leader;
                Dispatcher.instance.InvokeOnMainThread(
                delegate ()
                {
                    if (OnSquadMemberUpdate != null)
                    {
                        OnSquadMemberUpdate(Id, SquadMemberStatus.Leader);
                    }
                });
                LeaderId = Id;
                break;

            case SquadMemberStatus.Leader:
                break;

            default:
                {
                    string message = Squad.GetLocalizedError(QueryStatusCode.NotSquadLeader, string.Empty);
                    GetInstance().ShowMessage(
                        string.Empty,
                        message,
                        false,
                        false,
                        false,
                        string.Empty,
                        string.Empty,
                        string.Empty,
                         null,
                         null,
                         null,
                        SceneName: "Hangar",
                        CloseOnOutsideClicked: true);
                    return;
                }
        }

        // May send a short-info request; the name is needed only for the error messages below.
        var info = GetUserShortInfo(user_id);
        if (SquadInfo.Count == 5)
        {
            if (info != null)
            {
                string message = Squad.GetLocalizedError(QueryStatusCode.SquadIsFull, info.Value.Name);
                GetInstance().ShowMessage(
                        string.Empty,
                        message,
                        false,
                        false,
                        false,
                        string.Empty,
                        string.Empty,
                        string.Empty,
                         null,
                         null,
                         null,
                        SceneName: "Hangar",
                        CloseOnOutsideClicked: true);
            }
            return;
        }
        if (SquadInfo.FindAll(member => member.user_id == user_id).Count == 0)
        {
            // The invitee is listed as Invited before the server confirms anything.
            SquadInfo.Add(new SquadMemberInfo() { user_id = user_id, status = SquadMemberStatus.Invited });
            CInviteSquad cmd = new CInviteSquad(user_id);
            NetworkManager.GetInstance().Send(cmd, (int)NetworkManager.ConnectionType.Control);
            Dispatcher.instance.InvokeOnMainThread(
            delegate ()
            {
                if (OnSquadMemberUpdate != null)
                {
                    OnSquadMemberUpdate(user_id, SquadMemberStatus.Invited);
                }
            });
        }
        else
        {
            if (info != null)
            {
                string message = Squad.GetLocalizedError(QueryStatusCode.AlreadyInSquad, info.Value.Name);
                GetInstance().ShowMessage(
                        string.Empty,
                        message,
                        false,
                        false,
                        false,
                        string.Empty,
                        string.Empty,
                        string.Empty,
                         null,
                         null,
                         null,
                        SceneName: "Hangar",
                        CloseOnOutsideClicked: true);
            }
        }
    }

    /// <summary>
    /// Applies a status change for one squad member. It also posts a system chat line naming the
    /// member once their short info arrives, for example with the text key
    /// "SQUAD_STATUS_WAITINGSQUADBATTLE". For this user, a status below Invited in the enum
    /// dissolves the local squad. Other members are updated, added or removed, and prompts follow
    /// for the leader's battle states.
    /// </summary>
    public void UpdateSquadMemberInfo(int user_id, SquadMemberStatus status, ushort ship_id)
    {
        GetShortInfo proxy = null;
        proxy = (ShortUserInfo info) =>
        {
            if (info.Id == user_id)
            {
                // The proxy removes itself from OnGetShortInfo once the matching user arrives, so
                // it fires once whether the info came from cache or from the server.
                OnGetShortInfo -= proxy;
                string message = LocalizationManager.GetInstance().GetText("SQUAD_STATUS_" + status.ToString().ToUpper());
                message = string.Format(message, info.Name);
                UserMessage user_message = new UserMessage((int)RelationCode.Squad, DateTime.Now, message, UserMessageDirection.System);
                user_message.SenderId = (int)RelationCode.Squad;
                Dispatcher.instance.InvokeOnMainThread(
                  delegate ()
                  {
                      // The line is posted only if this player is still in a squad when the
                      // main-thread callback runs.
                      if (OnNewMessage != null && ThisPlayerSquadStatus != SquadMemberStatus.None)
                      {
                          OnNewMessage(user_message);
                      }
                  });
            }
        };
        // Subscribing before GetUserShortInfo lets the proxy catch the answer when it is already
        // known and raised at once.
        OnGetShortInfo += proxy;
        GetUserShortInfo(user_id);
        Debug.Log("UpdateSquadMemberInfo start");
        if (user_id == Id)
        {
            Debug.Log("UpdateSquadMemberInfo status ME");
            // Read before the status is overwritten, to tell a cancelled invitation apart from
            // leaving a squad.
            bool is_invite_cancel = (ThisPlayerSquadStatus == SquadMemberStatus.Invited);
            ThisPlayerSquadStatus = status;
            // Statuses ordered below Invited mean this player is out, so every member is reset to
            // None, the squad chat is deleted and the list is cleared.
            if (ThisPlayerSquadStatus < SquadMemberStatus.Invited)
            {
                ThisPlayerSquadStatus = SquadMemberStatus.None;
                foreach (SquadMemberInfo member in SquadInfo)
                {
                    member.status = SquadMemberStatus.None;
                    Dispatcher.instance.InvokeOnMainThread(
                      delegate ()
                      {
                          if (OnSquadMemberUpdate != null)
                          {
                              OnSquadMemberUpdate(member.user_id, SquadMemberStatus.None);
                          }
                      });
                }
                GetInstance().DeleteChat((int)RelationCode.Squad);
                SquadInfo.Clear();
                if (is_invite_cancel)
                {
                    string header = LocalizationManager.GetInstance().GetText("SQUAD_MESSAGE_HEADER_DEFAULT");
                    string message = LocalizationManager.GetInstance().GetText("SQ_INVITE_CANCELED");
                    ShowMessage(header, message);
                }
                else
                {
                    string header = LocalizationManager.GetInstance().GetText("SQUAD_MESSAGE_HEADER_DEFAULT");
                    string message = LocalizationManager.GetInstance().GetText("SQ_MB_NO_SQUAD");
                    ShowMessage(header, message);
                }
            }
        }

        int index = SquadInfo.FindIndex(info => info.user_id == user_id);
        if (index != -1)
        {
            SquadInfo[index].status = status;
            // The ship id is stored only for statuses above Invited.
            if (status > SquadMemberStatus.Invited)
            {
                Debug.Log("UpdateSquadMemberInfo ship info");
                SquadInfo[index].ship_id = ship_id;
            }
        }

        if (status < SquadMemberStatus.Invited)
        {
            Debug.Log("UpdateSquadMemberInfo removing");
            // The leader's entry is kept when it drops below Invited; other members are removed.
            if (user_id != LeaderId)
            {
                SquadInfo.RemoveAll(info => info.user_id == user_id);
            }
        }
        else
        {
            Debug.Log("UpdateSquadMemberInfo adding");
            if (SquadInfo.FindAll(info => info.user_id == user_id).Count == 0)
            {
                Debug.Log("UpdateSquadMemberInfo add");
                SquadInfo.Add(new SquadMemberInfo() { user_id = user_id, status = status, ship_id = ship_id });
                Debug.Log("UpdateSquadMemberInfo added");
            }
        }

        // The leader started a squad battle that this player has not joined or queued for, so a
        // notice is queued.
        if (user_id == LeaderId && status == SquadMemberStatus.InSquadBattle
            && ThisPlayerSquadStatus != SquadMemberStatus.InSquadBattle
            && ThisPlayerSquadStatus != SquadMemberStatus.WaitingSquadBattle)
        {
            ShowMessage(string.Empty, LocalizationManager.GetInstance().GetText("SQ_MB_SQUAD_BATTLE_SKIP"), false);
        }

        if (status == SquadMemberStatus.WaitingSquadBattle)
        {
            Debug.Log("UpdateSquadMemberInfo waiting battle");
            // Only members who are not the leader are asked. Yes and No send CJoinSquadBattle with
            // Ok or Fail, and the third button sends nothing.
            if (user_id == LeaderId && Id != user_id)
            {
                string header = LocalizationManager.GetInstance().GetText("SQUAD_MESSAGE_HEADER_DEFAULT");
                string message = LocalizationManager.GetInstance().GetText("SQ_MB_LEADER_INIT_BATTLE");
                ShowMessage(header,
                    message,
                    true,
                    true,
                    true,
                    LocalizationManager.GetInstance().GetText("SQ_MB_JOIN_YES"),
                    LocalizationManager.GetInstance().GetText("SQ_MB_JOIN_NO"),
                    LocalizationManager.GetInstance().GetText("SQ_MB_LATER_SQUAD"),
                    delegate ()
                    {
                        NetworkManager.GetInstance().Send(new CJoinSquadBattle(QueryStatusCode.Ok), (int)NetworkManager.ConnectionType.Control);
                    },
                    delegate ()
                    {
                        NetworkManager.GetInstance().Send(new CJoinSquadBattle(QueryStatusCode.Fail), (int)NetworkManager.ConnectionType.Control);
                    },
                    null,
                    SceneName: "Hangar",
                    CloseOnOutsideClicked: false);
            }
        }

        Dispatcher.instance.InvokeOnMainThread(
        delegate ()
        {
            if (OnSquadMemberUpdate != null)
            {
                OnSquadMemberUpdate(user_id, status);
            }
        });
    }

    /// <summary>
    /// A leader may remove anyone; any other status may only remove itself, and other targets get a
    /// NotSquadLeader box.
    /// </summary>
    public void RemoveFromSquad(int user_id, SquadMemberStatus reason)
    {
        switch (ThisPlayerSquadStatus)
        {
            case SquadMemberStatus.Leader:
                break;

            default:
                {
                    if (user_id != Id)
                    {
                        string message = Squad.GetLocalizedError(QueryStatusCode.NotSquadLeader, "UserManager");
                        GetInstance().ShowMessage(
                        string.Empty,
                        message,
                        false,
                        false,
                        false,
                        string.Empty,
                        string.Empty,
                        string.Empty,
                         null,
                         null,
                         null,
                        SceneName: "Hangar",
                        CloseOnOutsideClicked: true);
                        return;
                    }
                    break;
                }
        }

        CLeaveSquad cmd = new CLeaveSquad(user_id);
        NetworkManager.GetInstance().Send(cmd, (int)NetworkManager.ConnectionType.Control);
    }

    /// <summary>
    /// Records the invitation and its leader, then waits for the leader's short info so the prompt
    /// can show the name. Yes and No send CJoinSquad with Ok or Fail.
    /// </summary>
    public void OnJoinSquadRequest(int leader_id)
    {
        ThisPlayerSquadStatus = SquadMemberStatus.Invited;
        LeaderId = leader_id;
        string header = LocalizationManager.GetInstance().GetText("SQUAD_MESSAGE_HEADER_DEFAULT");
        string message = LocalizationManager.GetInstance().GetText("SQ_JOIN_MESSAGE");
        Action<QueryStatusCode> SendJoinSquadResponce = (status) =>
        {
            CJoinSquad cmd = new CJoinSquad(status);
            NetworkManager.GetInstance().Send(cmd, (int)NetworkManager.ConnectionType.Control);
        };
        GetShortInfo proxy = null;
        proxy = (ShortUserInfo info) =>
        {
            if (info.Id == leader_id)
            {
                OnGetShortInfo -= proxy;
                // The localized text takes the leader's name as its first format argument.
                message = String.Format(message, info.Name);
                ShowMessage(header,
                       message,
                       true,
                       true,
                       false,
                       LocalizationManager.GetInstance().GetText("SQ_MB_JOIN_YES"),
                       LocalizationManager.GetInstance().GetText("SQ_MB_JOIN_NO"),
                       string.Empty,
                       delegate () { SendJoinSquadResponce(QueryStatusCode.Ok); },
                       delegate () { SendJoinSquadResponce(QueryStatusCode.Fail); },
                       null,
                       SceneName: "Hangar",
                       CloseOnOutsideClicked: false);
            }
        };
        // Subscribed before the request, so a leader already in cache is caught by the immediate
        // event.
        OnGetShortInfo += proxy;
        GetUserShortInfo(LeaderId);
    }

    /// <summary>
    /// Matches any entry, whatever its status, including Invited.
    /// </summary>
    public bool IsInSquad(int user_id)
    {
        return (SquadInfo.FindIndex(info => info.user_id == user_id) != -1);
    }

    public IEnumerable<SquadMemberInfo> GetSquadInfo()
    {
        return SquadInfo;
    }

    //============================================

    public class MsgBoxData
    {
        /// <summary>
        /// Holds one queued message box: texts, which of the three buttons are shown, their
        /// callbacks, and whether clicking outside closes it.
        /// </summary>
        public string Header;
        public string Message;
        public bool IsYes;
        public bool IsNo;
        public bool IsWhatEver;
        public string YesText;
        public string NoText;
        public string WhatEverText;
        public OnMessageBoxBtn OnYes;
        public OnMessageBoxBtn OnNo;
        public OnMessageBoxBtn OnWhatEver;
        public bool CloseOnOutsideClicked;
    }

    public delegate void OnMessageBoxBtn();

    Queue<MsgBoxData> MsgBoxQueue = new Queue<MsgBoxData>();
    /// <summary>
    /// Message boxes waiting for each scene, keyed by scene name, in FIFO order.
    /// </summary>
    Dictionary<string, Queue<MsgBoxData>> QueueDict = new Dictionary<string, Queue<MsgBoxData>>();

    /// <summary>
    /// Only queues the box, under SceneName, which defaults to "Hangar"; it is shown when
    /// TryDequeueMsgBox is called while that scene is active.
    /// </summary>
    public void ShowMessage(string Header, string Message,
        bool IsYes = false, bool IsNo = false, bool IsWhatEver = false,
        string YesText = "", string NoText = "", string WhatEverText = "",
        OnMessageBoxBtn OnYes = null, OnMessageBoxBtn OnNo = null, OnMessageBoxBtn OnWhatEver = null,
        string SceneName = "Hangar", bool CloseOnOutsideClicked = true)
    {

        MsgBoxData data = new MsgBoxData();
        data.Header = Header;
        data.Message = Message;
        data.IsYes = IsYes;
        data.IsNo = IsNo;
        data.IsWhatEver = IsWhatEver;
        data.YesText = YesText;
        data.NoText = NoText;
        data.WhatEverText = WhatEverText;
        data.OnYes = OnYes;
        data.OnNo = OnNo;
        data.OnWhatEver = OnWhatEver;
        data.CloseOnOutsideClicked = CloseOnOutsideClicked;

        if (!QueueDict.ContainsKey(SceneName))
            QueueDict.Add(SceneName, new Queue<MsgBoxData>());
        QueueDict[SceneName].Enqueue(data);
    }

    /// <summary>
    /// Takes the oldest box queued for the active scene. It returns false, leaving data unchanged,
    /// when that scene has no queue or the queue is empty; boxes queued for other scenes stay until
    /// their scene is active.
    /// </summary>
    public bool TryDequeueMsgBox(ref MsgBoxData data)
    {
        string CurrentSceneName = SceneManager.GetActiveScene().name;
        if (!QueueDict.ContainsKey(CurrentSceneName))
            return false;
        if (QueueDict[CurrentSceneName].Count == 0)
            return false;

        data = QueueDict[CurrentSceneName].Dequeue();
        return true;
    }
}
