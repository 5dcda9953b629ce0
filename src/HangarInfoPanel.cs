/*
 * Fills two UI labels once at startup: the user id from the UserManager singleton, and, on Android
 * only, the app's version info; other platforms get a fixed placeholder.
 */
using UnityEngine;
using UnityEngine.UI;

public class HangarInfoPanel : MonoBehaviour {

    public Text UserIDText;
    public Text VersionText;

	// Use this for initialization
	void Start () 
	{
        UserIDText.text = string.Format("User ID: " + UserManager.GetInstance().GetId().ToString());

        if (Application.platform == RuntimePlatform.Android)
        {
            var info = AndroidNativeFunctions.GetAppInfo();
            // For example, versionName "1.2" with versionCode 5 gives "1.2 bundle 5".
            VersionText.text = info.versionName + " bundle " + info.versionCode;
        }
        else
        {
            VersionText.text = "###";
        }
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
