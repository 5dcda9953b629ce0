using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Put on a hangar window: tells the lobby when the window opens and closes, so the lobby can
/// capture the scene as the window's backdrop and count the open windows.
/// </summary>
public class WndController : MonoBehaviour
{
    /// <summary>
    /// The image that gets the captured scene behind this window.
    /// </summary>
    public Image Background;

    private LobbyScript Lobby;
    private bool IsShownToLobby = false;

    public Image GetBackground()
    {
        return Background;
    }

    void OnEnable()
    {
        StartCoroutine(CoShown());
    }

    /// <summary>
    /// Reported one frame later, so the lobby has started by then; a window that is hidden again
    /// within the same frame (a scene window put away while the scene loads) reports nothing.
    /// </summary>
    IEnumerator CoShown()
    {
        yield return null;
        if (!Lobby)
        {
            Lobby = FindObjectOfType<LobbyScript>();
        }
        if (Lobby && !IsShownToLobby)
        {
            IsShownToLobby = true;
            Lobby.WndShown(this);
        }
    }

    void OnDisable()
    {
        // Each WndHiden pairs with one WndShown; a lobby already gone (scene unload) gets none.
        if (IsShownToLobby)
        {
            IsShownToLobby = false;
            if (Lobby)
            {
                Lobby.WndHiden();
            }
        }
    }
}
