/*
 * Shows queued message boxes one at a time. Update polls UserManager's queue only while no box is
 * current: a dequeued box is drawn by ShowMsgBox, and an empty queue hides the window. Current is
 * the state the methods share. A button handler runs the box's callback and then clears Current,
 * which lets the next Update dequeue the following box. CloseMessageBox handles a click outside
 * the box by routing it to the whatever or the no handler.
 */
using UnityEngine;
using UnityEngine.UI;

public class MessageBox : MonoBehaviour
{
    public Transform MsgBoxWindow;
    public Text Header;
    public Text Message;
    public Image HeaderSeparator;
    public Button YesBtn;
    public Button NoBtn;
    public Button WhatEverBtn;
    /// <summary>
    /// While this is non-null, Update does not dequeue, so a second box never replaces one still on
    /// screen.
    /// </summary>
    UserManager.MsgBoxData Current = null;
    void Start()
    {
        YesBtn.onClick.AddListener(OnYesBtnClicked);
        NoBtn.onClick.AddListener(OnNoBtnClicked);
        WhatEverBtn.onClick.AddListener(OnWhateverBtnClicked);        
    }

    void ShowMsgBox()
    {
        if (Current == null)
            return;
        MsgBoxWindow.gameObject.SetActive(true);
        // Moving the box to the end of its parent's children draws it above its sibling UI.
        transform.SetAsLastSibling();
        YesBtn.gameObject.SetActive(Current.IsYes);
        NoBtn.gameObject.SetActive(Current.IsNo);
        // The whatever button is also shown when neither yes nor no is enabled, so a box with no
        // flags set still has a button that closes it.
        WhatEverBtn.gameObject.SetActive(Current.IsWhatEver || (!Current.IsYes && !Current.IsNo));
        // The labels of the buttons just hidden are set too, so inactive children are searched.
        YesBtn.GetComponentInChildren<Text>(true).text = Current.YesText != string.Empty ? Current.YesText : LocalizationManager.GetInstance().GetText("MB_DEFAULT_YES_BTN");
        NoBtn.GetComponentInChildren<Text>(true).text = Current.NoText != string.Empty ? Current.NoText : LocalizationManager.GetInstance().GetText("MB_DEFAULT_NO_BTN");
        WhatEverBtn.GetComponentInChildren<Text>(true).text = Current.WhatEverText != string.Empty ? Current.WhatEverText : LocalizationManager.GetInstance().GetText("MB_DEFAULT_WHATEVER_BTN");
        // An empty header hides both the header text and its separator line.
        if (Current.Header == string.Empty)
        {
            HeaderSeparator.gameObject.SetActive(false);
            Header.gameObject.SetActive(false);
        }
        else
        {
            HeaderSeparator.gameObject.SetActive(true);
            Header.gameObject.SetActive(true);
            Header.text = Current.Header;
        }
        Message.text = Current.Message;
    }

    public void CloseMessageBox()
    {
        // Only boxes flagged CloseOnOutsideClicked react, and the whatever handler wins over the
        // no handler. A box that has only a yes button stays open.
        if (Current.CloseOnOutsideClicked)
        {
            if (Current.IsWhatEver)
                OnWhateverBtnClicked();
            else if (Current.IsNo)
                OnNoBtnClicked();
        }
    }

    void OnYesBtnClicked()
    {
        if (Current.OnYes != null)
            Current.OnYes();
        // Current is cleared after the callback. The window stays visible until an Update finds
        // the queue empty.
        Current = null;
    }

    void OnNoBtnClicked()
    {
        if (Current.OnNo != null)
            Current.OnNo();
        Current = null;
    }

    void OnWhateverBtnClicked()
    {
        if (Current.OnWhatEver != null)
            Current.OnWhatEver();
        Current = null;
    }

    void Update()
    {
        if (Current != null)
            return;
        if (UserManager.GetInstance() == null)
            return;
        if(UserManager.GetInstance().TryDequeueMsgBox(ref Current))
        {
            ShowMsgBox();
        }
        else
            MsgBoxWindow.gameObject.SetActive(false);
    }
}
