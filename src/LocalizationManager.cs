/*
 * Loads UI strings for one language from an XML TextAsset in Resources and serves them by key.
 * Init loads English. ChangeLanguage replaces the table only when the new file parses completely,
 * and only then updates the language and raises OnLanguageChanged through the Dispatcher. GetText
 * returns a fixed marker for any key that is missing from the table.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class LocalizationManager
{
    public static LocalizationManager Instance;
    /// <summary>
    /// Returned by GetText for a missing key so the gap shows on screen instead of failing.
    /// </summary>
    const string NoLocalizationError = "###NO_LOCALIZATION###";

    SystemLanguage CurrentLanguage;
    Dictionary<string, string> LocalizedStrings;

    public delegate void LanguageChanged();
    public event LanguageChanged OnLanguageChanged;   

    public static LocalizationManager GetInstance()
    {
        return Instance;
    }
    
    public static void Init()
    {
        Instance = new LocalizationManager();
        Instance.InitInstance();
    }

    void InitInstance()
    {
        LocalizedStrings = new Dictionary<string, string>();
        CurrentLanguage = SystemLanguage.English;        
        // If this load fails, the table stays empty and every GetText call returns the marker.
        LoadLanguageFile(GetLanguageFileName(CurrentLanguage));
    }

    public SystemLanguage GetCurrentLanguage()
    {
        return CurrentLanguage;
    }

    public void ChangeLanguage(SystemLanguage lang)
    {
        // Unknown has no file to load, so it is ignored before any lookup happens.
        if (lang == SystemLanguage.Unknown)
            return;

        if (CurrentLanguage != lang)
        {
            // A file that fails to load keeps the old language and its table, so a later change
            // to the same language tries again.
            bool is_changed = LoadLanguageFile(GetLanguageFileName(lang));

            if (is_changed)
            {
                CurrentLanguage = lang;
                Dispatcher.instance.InvokeOnMainThread(() => {
                    if (OnLanguageChanged != null)
                        OnLanguageChanged();
                });
            }
        }
    }

    bool LoadLanguageFile(string file_name)
    {
        // The path comes from the enum name, so English resolves to "Localization/English". A
        // missing asset makes xmlText null, and reading .text then throws inside the try, so the
        // method returns false.
        TextAsset xmlText = (TextAsset)Resources.Load("Localization/" + file_name);
        XmlDocument xmlDoc = new XmlDocument();
        // With no resolver, DTDs and external entities named in the file are not fetched.
        xmlDoc.XmlResolver = null;
        try
        {
            xmlDoc.LoadXml(xmlText.text);

            XmlNodeList text_nodes = xmlDoc.GetElementsByTagName("text");
            Dictionary<string, string> strings = new Dictionary<string, string>();

            for (int i = 0; i < text_nodes.Count; i++)
            {
                XmlElement textElement = (XmlElement)text_nodes.Item(i);

                XmlAttribute keyAttribute = textElement.GetAttributeNode("key");                

                // A duplicate key or a text element without a key throws here. That keeps the old
                // table and returns false.
                strings.Add(keyAttribute.InnerText, textElement.InnerText);
            }

            // The new table replaces the old one only after every element was added, so a failure
            // partway through leaves the previous strings in use.
            LocalizedStrings = strings;
        }
        catch(System.Exception ex)
        {
            Debug.LogErrorFormat("LoadLanguageFile {0}", ex.ToString());
            return false;
        }

        return true;
    }

    string GetLanguageFileName(SystemLanguage lang)
    {
        return System.Enum.GetName(typeof(SystemLanguage), lang);                   
    }

    public string  GetText(string key)
    {
        // Unknown keys get NoLocalizationError, so callers always receive a string.
        if (LocalizedStrings.ContainsKey(key))
            return LocalizedStrings[key];

        return NoLocalizationError;
    }
}
