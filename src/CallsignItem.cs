using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One callsign in the name window: its localized name and the achievement that earns it with the
/// progress. A callsign is available once the user's progress in that achievement reaches the
/// callsign's value (the "none" entry, id 255, always is); a click on an available one makes it the
/// window's choice.
/// </summary>
public class CallsignItem : MonoBehaviour
{
    public Text CallsignName;
    public Text Description;
    public Button SelectButton;
    public GameObject SelectedMark;
    public GameObject LockedMark;

    private byte CallsignId = 0xFF;
    private NameWnd ParentWnd;
    private bool IsAvailable = false;

    void Start()
    {
        SelectButton.onClick.AddListener(OnItemClick);
    }

    public void SetCallsignData(byte id, NameWnd name_wnd)
    {
        CallsignId = id;
        ParentWnd = name_wnd;

        CallsignName.text = GameEntryManager.GetInstance().GetCallsignName(id, true);
        if (Description)
        {
            Description.text = id == 0xFF ? string.Empty : GameEntryManager.GetInstance().GetCallsignDescriptionWithProgress(id);
        }
        UpdateAvailability();
    }

    public void SetSelectedState(bool is_selected)
    {
        if (SelectedMark)
        {
            SelectedMark.SetActive(is_selected);
        }
    }

    private void UpdateAvailability()
    {
        IsAvailable = GameEntryManager.GetInstance().IsCallsignAvailable(CallsignId);
        SelectButton.interactable = IsAvailable;
        if (IsAvailable)
        {
            UserManager.GetInstance().AddShownNickname(CallsignId);
        }
        if (LockedMark)
        {
            LockedMark.SetActive(!IsAvailable);
        }
    }

    private void OnItemClick()
    {
        // Progress may have moved on since the window opened.
        UpdateAvailability();
        if (!IsAvailable)
            return;

        ParentWnd.PlayUISound();
        ParentWnd.CallSignItemSelected(CallsignId);
    }
}
