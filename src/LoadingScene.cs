/*
 * Drives the loading screen: a coroutine waits for the user manager to initialise, picks the next
 * scene, loads it in the background and activates it only once the bar is nearly full and the
 * language window is closed. Update eases the visible bar toward targetProgressVal, which the
 * coroutine sets, shows one random localized tip, and disables the camera parallax after 15
 * seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadingScene : MonoBehaviour
{
    public ProgressBar progessBar;
    public Text progressText;
    public float maxProgresDiffPerSecond = 0.5f;
    public Transform LanguageWnd;

    private bool ShowUpdateMsgBox = true;
    private float targetProgressVal;
    private float MainCameraParralaxTime = 15.0f;
    private ParralaxItem MainCameraParralaxComponent;
    private bool IsTipShown;

    private void Start()
    {
        MainCameraParralaxComponent = GetComponent<ParralaxItem>();
        MainCameraParralaxComponent.enabled = true;
        Camera[] cams = FindObjectsOfType<Camera>();
        foreach (Camera cam in cams)
            cam.gameObject.SetActive(this.gameObject == cam.gameObject);
        StartCoroutine (CoLoading());
        progessBar.Value = 0;
    }

    private void Update()
    {
        if (progessBar.Value < targetProgressVal)
        {
            float ProgresDiff = targetProgressVal - progessBar.Value;
            // Growth is capped at maxProgresDiffPerSecond per second; e.g. with 0.5 and a gap of
            // 0.2, the bar rises 0.2 per second, slowing as the gap shrinks.
            progessBar.Value += Mathf.Min(maxProgresDiffPerSecond, ProgresDiff) * Time.deltaTime;
            if (progessBar.Value > 1.0f)
                progessBar.Value = 1.0f;
        }
        else if (progessBar.Value < 0.9f)
        {
            // make sure loading bar is not stuck
            targetProgressVal += maxProgresDiffPerSecond / 2 * Time.deltaTime;
        }
        if (!IsTipShown)
            if (LocalizationManager.GetInstance() != null)
            {
                IsTipShown = true;
                // Range with integer arguments excludes the upper bound, so the keys run from
                // LS_TIP_0 to LS_TIP_4.
                string TipKey = "LS_TIP_" + (UnityEngine.Random.Range(0, 5)).ToString();
                progressText.text = LocalizationManager.GetInstance().GetText(TipKey);
            }
        MainCameraParralaxTime -= Time.deltaTime;
        if (MainCameraParralaxTime <= 0)
            MainCameraParralaxComponent.enabled = false;
    }

    private IEnumerator CoLoading()
    {
		while (UserManager.GetInstance()==null||!UserManager.GetInstance().IsUserManagerInitDone())
		{
			// The update prompt is shown once; GoToPlayMarket sets the flag back so it can appear
			// again.
			if (ShowUpdateMsgBox && UserManager.GetInstance() != null&&!UserManager.GetInstance().GetIsClientVersionActual())
			       {
				       ShowUpdateMsgBox = false;
                       Debug.Log("Unsupported client version");
				       string header = LocalizationManager.GetInstance().GetText("UNSUPPORTED_CLIENT_VERSION_HEADER");
				       string msg = LocalizationManager.GetInstance().GetText("UNSUPPORTED_CLIENT_VERSION_MSG");
				       string GoButton = LocalizationManager.GetInstance().GetText("GO_TO_PLAYSTORE_BTN");
				       UserManager.GetInstance().ShowMessage(header, msg, true, false, false, GoButton, "", "", 
					       delegate() { GoToPlayMarket(); }, null, null, 
				       	   SceneManager.GetActiveScene().name, true);      
			       }
			yield return null;
		}

        string scene_name = string.Empty;

        // Only a finished init scene leads to the hangar; otherwise the controller scene starts
        // with an offline battle map set.
        if (UserManager.GetInstance().IsInitSceneFinished())
            scene_name = "Hangar";
        else
        {
            scene_name = "Controller";

            UserManager.GetInstance().SetOfflineBattleMap(new byte[] { 2, 4 });
        }

        AsyncOperation AO = SceneManager.LoadSceneAsync(scene_name, LoadSceneMode.Single);
        // Activation is held back so the scene switch waits for the bar and the language window;
        // Unity reports progress stopping at 0.9 while held.
        AO.allowSceneActivation = false;

        while (AO.progress < 0.9f)
        {
            targetProgressVal = AO.progress;
            yield return null;
        }

        if (!UserManager.GetInstance().IsLanguageSet())
        {
            LanguageWnd.GetComponentInChildren<LanguageWndScript>(true).ResetgameOnLangChange = false;
            LanguageWnd.gameObject.SetActive(true);
        }

        targetProgressVal = 1.0f;
        // Wait until the bar reaches 0.95 and the language window, if it was opened, has been
        // closed.
        while (progessBar.Value < 0.95f || LanguageWnd.gameObject.activeSelf)
            yield return null;

        Debug.Log("Loading scene: starting activation");
        AO.allowSceneActivation = true;
        yield return AO;
    }

    private void GoToPlayMarket()
    {
		ShowUpdateMsgBox = true;
        Application.OpenURL("https://play.google.com/store/apps/details?id=YOUR_APP_ID");
    }

    private IEnumerator CoDestory()
    {
        yield return null;
    }
}
