using UnityEngine;
using UnityEngine.SceneManagement;
using AndroidNotificationsPlugin;

/// <summary>
/// The script of the first scene, Loading. Each load of that scene sets the game up: the
/// dispatcher, localization and reminders are made once and kept; the per-account managers and the
/// connection are made fresh, and the user manager starts the login.
/// </summary>
public class Core : MonoBehaviour
{
    const string LoadingSceneName = "Loading";

    void Awake()
    {
        // A reset's session stops here, once the old scenes are gone, so their objects' OnDestroy
        // still find it. The user manager goes first, so closing the connection reaches no live
        // session.
        if (UserManager.GetInstance() != null)
        {
            UserManager.GetInstance().Stop();
            NetworkManager.GetInstance().Stop();
        }

        // Kept across scenes and resets; made only if absent.
        if (Dispatcher.instance == null)
        {
            GameObject dispatcher_object = new GameObject("Dispatcher");
            dispatcher_object.AddComponent<Dispatcher>();
        }
        if (LocalizationManager.GetInstance() == null)
        {
            LocalizationManager.Init();
        }
        if (PendingEventsManager.GetInstance() == null)
        {
            PendingEventsManager.Init();
        }

        // Game data and the user cache belong to the account that is about to log in.
        GameEntryManager.Init();
        CacheManager.Init();
        NetworkManager.GetInstance();

        // Opens the secure connection and logs in (or registers) once it is up.
        UserManager.Init();
    }

    /// <summary>
    /// Drops the session and starts over from the Loading scene: the next Core stops the user
    /// manager and the connection, and sets everything up again. resetAudio also silences the
    /// music now, instead of letting it run on until the scene goes.
    /// </summary>
    public static void ResetGame(bool resetAudio)
    {
        Debug.Log("Core.ResetGame resetAudio: " + resetAudio);

        if (resetAudio)
        {
            foreach (BackgroundAudio music in FindObjectsOfType<BackgroundAudio>())
            {
                music.StopMusic();
            }
        }

        // A slowed-down tutorial move must not carry over.
        Time.timeScale = 1f;
        SceneManager.LoadScene(LoadingSceneName, LoadSceneMode.Single);
    }
}
