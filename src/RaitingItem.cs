/*
 * Displays one leaderboard entry. SetUser stores the entry, subscribes to short-info events and
 * requests the user's info; the row is hidden if no info is returned. The row's texts and icon are
 * filled only in the event handler, which then unsubscribes.
 */
using UnityEngine;
using UnityEngine.UI;

public class RaitingItem : MonoBehaviour
{
    [SerializeField] AvatarNicknameScript   AvatarNickname;
    [SerializeField] Text                   PositionText;
    [SerializeField] Text                   ScoreText;
    [SerializeField] Image                  RaitingIcon;
    [SerializeField] Transform              CurrentPlayerHighlight;

    public void SetUser(LeaderBoardItem item)
    {
        Item = item;
        UserManager.GetInstance().OnGetShortInfo += RaitingItem_OnGetShortInfo;
        ShortUserInfo? info = UserManager.GetInstance().GetUserShortInfo(item.UserId);
        if (info == null)
            this.gameObject.SetActive(false);
        else
            this.gameObject.SetActive(true);
        // The highlight marks the entry belonging to the local player.
        CurrentPlayerHighlight.gameObject.SetActive(item.UserId == UserManager.GetInstance().GetId());
    }

    private LeaderBoardItem Item;

    void OnDestroy()
    {
        UserManager.GetInstance().OnGetShortInfo -= RaitingItem_OnGetShortInfo;
    }

    void RaitingItem_OnGetShortInfo(ShortUserInfo info)
    {
        // Every row listens to the same event, so each row keeps only the info for its own user.
        if (info.Id != Item.UserId)
            return;        
        this.gameObject.SetActive(true);
        UserManager.GetInstance().OnGetShortInfo -= RaitingItem_OnGetShortInfo;
        AvatarNickname.SetInfo(info, true, false, false);
        PositionText.text = Item.Position.ToString();
        ScoreText.text = Item.Score.ToString();
        RaitingIcon.sprite = UserManager.GetInstance().GetRaitingIcon(Item.Position);
    }
}
