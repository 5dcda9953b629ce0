/*
 * Opens the user's mail client with a support message. The subject comes from localization, and
 * the body is prefilled with the user id, OS, device model and client version.
 */
using UnityEngine;
using UnityEngine.Networking;

public class SettingsHelpPanel : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SendSupportEmail()
    {
        // EscapeURL turns spaces into '+', which mailto links do not read as spaces, so each '+'
        // is rewritten as %20.
        string Subject = UnityWebRequest.EscapeURL(LocalizationManager.GetInstance().GetText("EMAIL_HEADER_TEXT")).Replace("+", "%20");
        string Body = string.Empty;

        // The body lines are joined with the platform newline before escaping. The version parts
        // are literal constants.
        Body = string.Format(
            "UserID: {0}{1}Android ver: {2}{3}Device: {4}{5}Client ver: {6}.{7}.{8}.{9}",
            UserManager.GetInstance().GetId(),
            System.Environment.NewLine,
            SystemInfo.operatingSystem,
            System.Environment.NewLine,
            SystemInfo.deviceModel,
            System.Environment.NewLine,
            1,
            12,
            0,
            32);
        string address = LocalizationManager.GetInstance().GetText("EMAIL_ADDRESS");
        Body = UnityWebRequest.EscapeURL(Body).Replace("+", "%20");

        Application.OpenURL("mailto:" + address + "?subject=" + Subject + "&body=" + Body);
    }
}
