/*
 * Fills one chat message item with its text, the sender's nickname, a time label and an alignment
 * set by direction. When the sender is not the given user and their info is not yet known, the
 * item listens for OnGetShortInfo. It fills the nickname when that user's info arrives and then
 * stops listening. Items are reused, so each SetMessageData call resets the text color and
 * nickname visibility first.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MessageItemScript : MonoBehaviour
{
    public Text MessageText;
    public Text Nickname;
    public Text MessageTime;
    RectTransform MyRectTransform;
    int UserId;


    private void Awake()
    {
        MyRectTransform = GetComponent<RectTransform>();
    }

	// Update is called once per frame
	void Update ()
    {
		
	}

    private void OnDestroy()
    {
        UserManager.GetInstance().OnGetShortInfo -= MessageItemScript_OnGetShortInfo;
    }

    public void SetMessageData(UserMessage message, ShortUserInfo user_info)
    {
        // Resets the text to white because a recycled item may last have shown a system message in
        // its own color.
        Color tmp_color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        MessageText.color = tmp_color;
        MessageText.text = message.Text;
        if (message.SenderId == user_info.Id)
        {
            Nickname.text = user_info.Name;
        }
        else
        {
            UserManager.GetInstance().OnGetShortInfo += MessageItemScript_OnGetShortInfo;
            UserId = message.SenderId;
            // If the sender's info is already available it is used at once and the listener
            // removed; otherwise the nickname fills in when OnGetShortInfo brings it.
            ShortUserInfo? sender_info = UserManager.GetInstance().GetUserShortInfo(message.SenderId);
            if (sender_info != null)
            {
                UserManager.GetInstance().OnGetShortInfo -= MessageItemScript_OnGetShortInfo;
                Nickname.text = ((ShortUserInfo)sender_info).Name;
            }
        }
        Nickname.gameObject.SetActive(true);
        FormatDateTimeText(message.Time);

        if (message.Direction == UserMessageDirection.Incoming)
        {
            GetComponent<VerticalLayoutGroup>().childAlignment = TextAnchor.UpperLeft;
        }
        else if (message.Direction == UserMessageDirection.Outgoing)
        {
            // Outgoing messages always show the player's own name, overriding whatever was set
            // above.
            Nickname.text = UserManager.GetInstance().GetName();
            GetComponent<VerticalLayoutGroup>().childAlignment = TextAnchor.UpperRight;
        }
        if (message.Direction == UserMessageDirection.System)
        {
            GetComponent<VerticalLayoutGroup>().childAlignment = TextAnchor.UpperLeft;
            Nickname.gameObject.SetActive(false);
            tmp_color = new Color(0.25f, 0.75f, 0.75f, 1.0f);
            MessageText.color = tmp_color;
        }
        // MyRectTransform is set in Awake; the immediate rebuild sizes the item to its new text.
        if (MyRectTransform != null)
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(MyRectTransform);
        }
    }

    private void MessageItemScript_OnGetShortInfo(ShortUserInfo info)
    {
        // The event carries info for any user, so only the awaited sender's id is applied.
        if (UserId != info.Id)
        {
            return;
        }
        Nickname.text = info.Name;
        UserManager.GetInstance().OnGetShortInfo -= MessageItemScript_OnGetShortInfo;
    }

    void FormatDateTimeText(DateTime message_time)
    {
        string r = string.Empty;
        // A message from another year shows day, month and year, and one from another day this
        // year shows day and month. One from today shows only the time, so the label is a leading
        // space followed by the short time.
        if (message_time.Year != DateTime.Today.Year)
        {
            r = message_time.ToString("d MMMM yyyy");
        }
        else if (message_time.Date != DateTime.Today)
        {
            r = message_time.ToString("d MMMM");
        }
        r += " ";
        r += message_time.ToShortTimeString();
        MessageTime.text = r;
    }
}
