/*
 * Fills a player detail panel. PlayerFullInfo_SetInfo shows rating and position, passes the short
 * info to a PlayerShortInfoItem and requests extended info from UserManager. The OnGetExtInfo
 * reply for the bound user id then fills flights, kills, deaths and the current ship image.
 * ShipsList is found in OnEnable and used when that reply is handled.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerFullInfoScript : MonoBehaviour
{
    public Image ShipImage;
    public Text FlightsCountText;
    public Text KillsCountText;
    public Text DeathsCountText;
    public Image RaitingImg;
    public Text PositionText;

    ExtendedUserInfo ExtUserInfo;
    
    int UserId;
    ShpsList ShipsList;

	public PlayerShortInfoItem ShortInfoItemScript;

	// Use this for initialization
	void Start ()
	{
	}

    public void SetExtInfo(ExtendedUserInfo info)
    {
        ExtUserInfo = info;


        FlightsCountText.text = info.UserFlightsStats.ToString();
        KillsCountText.text = info.UserKillsStats.ToString();
        DeathsCountText.text = info.UserDeathsStats.ToString();

        // If no ship matches the user's current ship id, the image falls back to the ship with id
        // 0.
        var ships_list = ShipsList.SelectShipsIds(ship => ship.Id == info.UserCurrentShipId);

        if (ships_list.Count > 0)
            ShipImage.sprite = ships_list[0].GetSprite();
        else
        {
            var ship_list = ShipsList.SelectShipsIds(ship => ship.Id == 0);
            ShipImage.sprite = ship_list[0].GetSprite();
        }

    }


    /// <summary>
	/// Sets the player info.
	/// </summary>
	/// <param name="info">Short user info.</param>
	/// <param name="is_battle_statistics">If set to <c>true</c> shown in battle statistics.</param>
	public void PlayerFullInfo_SetInfo(ShortUserInfo info,
            bool is_battle_statistics = false)
	{
		// Bind to user id.
		UserId = info.Id;
       
       

       
        RaitingImg.sprite = UserManager.GetInstance().GetRaitingIcon(info.Position);		
        PositionText.text = info.Position.ToString();

        ShortInfoItemScript.SetShortInfo(
			info, 
			can_show_full_info: false,
			show_avatar_rating_img: false,
            is_battle_statistics: is_battle_statistics);

		// Get extended info.
		UserManager.GetInstance().OnGetExtInfo += PlayerShortInfoItem_OnGetExtInfo;
		// The handler is subscribed before the request is sent; all replies share one event, so
		// the handler filters them by UserId.
		UserManager.GetInstance().GetUserExtendedInfo(info.Id);

    }

	void PlayerShortInfoItem_OnGetExtInfo(ExtendedUserInfo info)
    {
		// Requests made by other panels raise the same event, so replies for other ids are dropped
		// here.
		if (info.Id != UserId) return;

        SetExtInfo(info);
	}

    void OnEnable()
    {
        ShipsList = FindObjectOfType<ShpsList>();
       
    }

    void OnDestroy()
	{
		UserManager.GetInstance().OnGetExtInfo -= PlayerShortInfoItem_OnGetExtInfo;
	}

    public void OnClose()
    {      
       Destroy(this.transform.gameObject);
    }
}
