using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Puts the localized text of Key into the Text on the same object, and again whenever the
/// language changes.
/// </summary>
public class LocalizedText : MonoBehaviour
{
    public string Key;

    private Text Label;
    private LocalizationManager SubscribedManager;

    void Start()
    {
        Label = GetComponent<Text>();
        // Localization is created by Core; a text that starts before it waits for it.
        if (LocalizationManager.GetInstance() != null)
        {
            Subscribe();
        }
        else
        {
            StartCoroutine(CoWaitLocalization());
        }
    }

    IEnumerator CoWaitLocalization()
    {
        yield return new WaitUntil(() => LocalizationManager.GetInstance() != null);
        Subscribe();
    }

    void Subscribe()
    {
        SubscribedManager = LocalizationManager.GetInstance();
        SubscribedManager.OnLanguageChanged += OnLanguageChanged;
        ApplyText();
    }

    void OnDestroy()
    {
        if (SubscribedManager != null)
        {
            SubscribedManager.OnLanguageChanged -= OnLanguageChanged;
        }
    }

    void OnLanguageChanged()
    {
        ApplyText();
    }

    /// <summary>
    /// Switches to another key and shows its text.
    /// </summary>
    public void UpdateText(string key)
    {
        Key = key;
        ApplyText();
    }

    void ApplyText()
    {
        if (Label == null)
            Label = GetComponent<Text>();

        if (Label == null || string.IsNullOrEmpty(Key) || LocalizationManager.GetInstance() == null)
            return;

        Label.text = LocalizationManager.GetInstance().GetText(Key);
    }
}
