using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The language choice: a button per language. A choice is saved for the user and closes the
/// window; with ResetgameOnLangChange the game restarts in the new language (the loading screen
/// clears it, since it is still loading).
/// </summary>
public class LanguageWndScript : MonoBehaviour
{
    public bool ResetgameOnLangChange = true;
    public Button EnglishButton;
    public Button RussianButton;

    void Start()
    {
        EnglishButton.onClick.AddListener(() => OnLanguageSelected(SystemLanguage.English));
        RussianButton.onClick.AddListener(() => OnLanguageSelected(SystemLanguage.Russian));
    }

    void OnLanguageSelected(SystemLanguage lang)
    {
        CloseWnd();
        UserManager.GetInstance().SetCurrentLanguage(lang, ResetgameOnLangChange);
    }

    /// <summary>
    /// The window is this panel, or the backdrop that holds nothing but this panel (the object the
    /// loading screen shows and waits on).
    /// </summary>
    void CloseWnd()
    {
        Transform parent = transform.parent;
        if (parent != null && parent.childCount == 1)
        {
            parent.gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
