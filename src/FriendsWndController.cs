using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The social window. It opens in one of three modes: Normal (from the avatar: the player's own
/// panels with the friends), Friends (from the friends button: friends, requests and search) and
/// Squad (choosing online friends to invite). Each mode shows its own panels; the friend list gets
/// the mode too.
/// </summary>
public class FriendsWndController : MonoBehaviour
{
    public enum WindowMode
    {
        Normal,
        Friends,
        Squad
    }

    public FriendsListPanel FriendsList;
    public GameObject[] NormalModePanels;
    public GameObject[] FriendsModePanels;
    public GameObject[] SquadModePanels;
    public Button CloseButton;

    private WindowMode Mode = WindowMode.Normal;

    void Start()
    {
        if (CloseButton)
        {
            CloseButton.onClick.AddListener(OnCloseClick);
        }
    }

    public void SetMode(WindowMode mode)
    {
        Mode = mode;

        // A panel used by several modes is hidden first and shown again below.
        SetPanelsActive(NormalModePanels, false);
        SetPanelsActive(FriendsModePanels, false);
        SetPanelsActive(SquadModePanels, false);
        SetPanelsActive(GetModePanels(Mode), true);

        if (FriendsList)
        {
            FriendsList.SetMode(Mode);
        }
    }

    private GameObject[] GetModePanels(WindowMode mode)
    {
        switch (mode)
        {
            case WindowMode.Friends:
                return FriendsModePanels;
            case WindowMode.Squad:
                return SquadModePanels;
            default:
                return NormalModePanels;
        }
    }

    private void SetPanelsActive(GameObject[] panels, bool is_active)
    {
        if (panels == null)
            return;

        foreach (GameObject panel in panels)
        {
            if (panel)
            {
                panel.SetActive(is_active);
            }
        }
    }

    private void OnCloseClick()
    {
        // Kept for the next open, which sets the mode again.
        gameObject.SetActive(false);
    }
}
