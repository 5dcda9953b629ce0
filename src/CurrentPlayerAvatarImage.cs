/*
 * Shows the player's avatar sprite from UserManager at start and refreshes it on every
 * OnAvatarChanged event until destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

class CurrentPlayerAvatarImage : MonoBehaviour
{
	public Image AvatarImage;

	// Use this for initialization
	void Start ()
	{
		UpdateAvatar();
		UserManager.GetInstance().OnAvatarChanged += UpdateAvatar;
	}

	void OnDestroy()
	{
		UserManager.GetInstance().OnAvatarChanged -= UpdateAvatar;
	}

	void UpdateAvatar()
	{
		AvatarImage.sprite = UserManager.GetInstance().GetMyAvatarSprite();
	}
}
