// The stand-in for Unity's scene assets: the code that creates each scene's objects, registered
// by the names the scripts load. Each area of the game adds its windows and prefabs in its own
// file through the partial methods below.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>What the hangar's area builders hang their objects on.</summary>
    public class HangarParts
    {
        /// <summary>
        /// Hangar sets Canvas, Lobby, MainCamera, Profile, Avatar and Balance before it calls any
        /// area builder, so AddSocial, AddProfile and AddShips can use each of them.
        /// </summary>
        public Transform Canvas;
        public LobbyScript Lobby;
        public GameObject MainCamera;
        public ProfilePanel Profile;
        public AvatarController Avatar;
        public BalancePanel Balance;
    }

    /// <summary>
    /// The names given here are the names the scripts load; the battle scene registers itself
    /// through RegisterBattle, after the three scenes built in this file.
    /// </summary>
    public static void RegisterAll()
    {
        Engine.RegisterScene("Loading", Loading);
        Engine.RegisterScene("LockScreen", LockScreen);
        Engine.RegisterScene("Hangar", Hangar);
        RegisterBattle();
    }

    /// <summary>Seconds a lock screen waits for the server's answer before the game resets.</summary>
    public const float LockRestartTime = 30;

    /// <summary>
    /// These are partial methods, so a call to one that no file implements does nothing; the hangar
    /// builders run in the order Social, Profile, Ships.
    /// </summary>
    static partial void RegisterBattle();
    static partial void AddSocial(HangarParts hangar);
    static partial void AddProfile(HangarParts hangar);
    static partial void AddShips(HangarParts hangar);

    /// <summary>The canvas with the event system and the UI sound source every scene has.</summary>
    public static Transform Canvas(string tag = "Untagged")
    {
        // The two find checks keep the scene at one EventSystem and one tagged UI audio source,
        // even when this method runs more than once in the same scene.
        Transform canvas = Ui.Obj("Canvas").transform;
        canvas.gameObject.tag = tag;
        if (Object.FindObjectOfType<EventSystem>() == null)
            Ui.Add<EventSystem>("EventSystem");
        if (GameObject.FindWithTag("UIAudioSource") == null)
            Ui.Add<AudioSource>("UIAudioSource").gameObject.tag = "UIAudioSource";
        return canvas;
    }

    /// <summary>The message box of a scene (MessageBox shows the boxes queued for its scene).</summary>
    public static MessageBox MessageBox(Transform canvas)
    {
        // The window starts inactive, so the box is hidden until shown; the Background button is
        // the window's first child and draws beneath the header, texts and buttons added after it.
        MessageBox box = Ui.Add<MessageBox>("MessageBox", canvas);
        box.MsgBoxWindow = Ui.Obj("Window", box.transform, false).transform;
        // The dimmed background behind the box: a click outside the box.
        Ui.Add<Button>("Background", box.MsgBoxWindow).onClick.AddListener(box.CloseMessageBox);
        box.Header = Ui.Text("Header", box.MsgBoxWindow);
        box.HeaderSeparator = Ui.Add<Image>("Separator", box.MsgBoxWindow);
        box.Message = Ui.Text("Message", box.MsgBoxWindow);
        box.YesBtn = Ui.Button("Yes", box.MsgBoxWindow);
        box.NoBtn = Ui.Button("No", box.MsgBoxWindow);
        box.WhatEverBtn = Ui.Button("Ok", box.MsgBoxWindow);
        return box;
    }

    /// <summary>
    /// The camera is tagged MainCamera so Unity's Camera.main finds it; the canvas and its message
    /// box come before the loading script's UI fields are set.
    /// </summary>
    static void Loading()
    {
        GameObject camera = Ui.Obj("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        Ui.Add<Core>("Core");
        Transform canvas = Canvas();
        MessageBox(canvas);
        LoadingScene loading = camera.AddComponent<LoadingScene>();
        ParralaxItem parralax = camera.AddComponent<ParralaxItem>();
        parralax.enabled = false;
        // Ui.Fill creates blank children for the progress bar's empty UI fields, under the bar's
        // own object.
        loading.progessBar = Ui.Add<ProgressBar>("ProgressBar", canvas);
        Ui.Fill(loading.progessBar);
        loading.progressText = Ui.Text("Tip", canvas);
        // LanguageWindow returns the Panel script, whose parent is the outer LanguageWnd object,
        // created inactive; LoadingScene gets that hidden outer object, with no game reset on a
        // language change.
        loading.LanguageWnd = LanguageWindow(canvas, false).transform.parent;
    }

    /// <summary>The language window: a panel with one button for each language.</summary>
    public static LanguageWndScript LanguageWindow(Transform parent, bool resetGame)
    {
        // The outer window starts inactive, so the labels below pass true to
        // GetComponentInChildren; without it the search would skip the inactive Text and return
        // null.
        Transform window = Ui.Obj("LanguageWnd", parent, false).transform;
        LanguageWndScript script = Ui.Add<LanguageWndScript>("Panel", window);
        script.EnglishButton = Ui.Button("English", script.transform);
        script.EnglishButton.GetComponentInChildren<Text>(true).text = "English";
        script.RussianButton = Ui.Button("Russian", script.transform);
        script.RussianButton.GetComponentInChildren<Text>(true).text = "Русский";
        script.ResetgameOnLangChange = resetGame;
        return script;
    }

    /// <summary>
    /// The lock screen builds its own root instead of calling Canvas, so this scene gets no
    /// EventSystem or UI audio source from here; RestartTime is LockRestartTime, 30 seconds.
    /// </summary>
    static void LockScreen()
    {
        Transform canvas = Ui.Obj("LockCanvas").transform;
        LockScreen script = Ui.Add<LockScreen>("LockScreen", canvas);
        script.RestartTime = LockRestartTime;
        Ui.Text("Wait", script.transform, "...");
    }

    static void Hangar()
    {
        var hangar = new HangarParts();
        hangar.MainCamera = Ui.Obj("Main Camera");
        hangar.MainCamera.tag = "MainCamera";
        hangar.MainCamera.AddComponent<Camera>();
        // BackgroundAudio and its AudioSource sit on one child of the camera.
        Ui.Add<BackgroundAudio>("Music", hangar.MainCamera.transform).gameObject.AddComponent<AudioSource>();
        Ui.Obj("Scene");
        hangar.Canvas = Canvas("HangarUI");
        Transform canvas = hangar.Canvas;

        // Lobby is not passed to Ui.Fill, so only the fields set here and below get values.
        hangar.Lobby = Ui.Add<LobbyScript>("Lobby", canvas);
        hangar.Lobby.mainCamera = hangar.MainCamera;
        hangar.Lobby.UICanvas = canvas;
        hangar.Lobby.JoinButton = Ui.Button("Join", canvas);
        // The Join label is the Text child that Ui.Button creates; LocalizedText gives it the
        // JOIN_BTN key.
        hangar.Lobby.JoinButton.GetComponentInChildren<Text>().gameObject.AddComponent<LocalizedText>().Key = "JOIN_BTN";
        hangar.Lobby.SquadBattleTimer = Ui.Text("SquadBattleTimer", canvas);

        // Ui.Fill returns the script it filled, so the result can be stored directly.
        hangar.Balance = Ui.Fill(Ui.Add<BalancePanel>("Balance", canvas));
        hangar.Profile = Ui.Fill(Ui.Add<ProfilePanel>("Profile", canvas));
        hangar.Profile.LevelProgess = Ui.Fill(Ui.Add<ProgressBar>("LevelProgress", hangar.Profile.transform));
        hangar.Avatar = Ui.Add<AvatarController>("Avatar", canvas);
        hangar.Avatar.HangarUI = canvas;
        // HangarUI is set before Fill, and Fill skips fields that already hold a value, so it
        // keeps the hangar canvas.
        Ui.Fill(hangar.Avatar);
        // CurrentPlayerAvatarImage sits on the avatar's object, so its filled children land under
        // Avatar too.
        Ui.Fill(hangar.Avatar.gameObject.AddComponent<CurrentPlayerAvatarImage>());
        Ui.Fill(Ui.Add<HangarInfoPanel>("Info", canvas));

        NewLevelWnd level = Ui.Add<NewLevelWnd>("NewLevel", canvas);
        Ui.Fill(level);
        // Fill created these four parts under the window's own object; they are moved into Panel
        // with their local positions kept, and a null among them would throw here.
        foreach (Component part in new Component[] { level.LevelVal, level.MoneyReward, level.GoldReward, level.GoldText })
            part.transform.SetParent(level.Panel, false);
        // Close hides only Panel; the NewLevel object itself stays active.
        Ui.Button("Close", level.Panel, () => level.Panel.gameObject.SetActive(false));

        AddSocial(hangar);
        AddProfile(hangar);
        AddShips(hangar);
        // The message box is added last, so it is the canvas's last child and draws over the rest
        // of the hangar's UI.
        MessageBox(canvas);
    }
}
