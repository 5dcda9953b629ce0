using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// One cell of the avatar selection window; it shows lock state, unlock condition and the buy
/// button for a single avatar.
/// </summary>
public class AvatarWndItemScript : MonoBehaviour
{
  public Image AvatarImage;
  public GameObject UnavailablePanel;
  public GameObject SelectedIconPanel;
  public Text AvailableLevelText;
  public GameObject BonusHintPanel;
  public Text BonusHintText;
  public Button BuyAvatarBtn;
  public Text BuyAvatarBtnText;

  // ID of Avatar.
  private byte AvatarID;

  // Avatar type. Bonus avatars are unlocked with achievements.
  private AvatarType Type;

  // The minimal player's level with which avatar is available.
  private byte AvailableLevel;

  // Achievement id. Only for bonus avatars.
  private byte AchievementID;

  // Minimal progress of achievement. Only for bonus avatars.
  private int AchievementValue;

  // Is this avatar available.
  private bool IsAvailble = true;

  // Is this avatar selected. Available avatar can be selected.
  private bool IsSelected;

  // Cached link.
  private AvatarSelectWndScript ParentWndScript;

  // Is the hint about bonus avatar is shown.
  private bool HintIsShown;

  // IAP product id for this avatar.
  private string IAPProductId = string.Empty;

  public enum AchievementType
  {
    Ace = 0,
    Pilot = 3,
    Ninja = 6,
    Shadow = 7,
    Unstoppable = 8,
    FastestGun = 11,
    Goliath = 20
  }

  // Use this for initialization
  void Start()
  {
    // Cached once here because ItemClicked and the sound call rely on it; the item must sit under
    // an AvatarSelectWndScript.
    ParentWndScript = GetComponentInParent<AvatarSelectWndScript>();
    BuyAvatarBtn.onClick.AddListener(OnBuyAvatarClicked);
  }

  // Update is called once per frame
  void Update()
  {
  }

  /// <summary>
  /// The purchase handler is only added when a purchase starts, so removing it here keeps the IAP
  /// manager from calling into a destroyed item.
  /// </summary>
  void OnDestroy()
  {
    IAPManager.GetInstance().OnIAPNonConsumablePurchaseValidated -= OnPurchaseSucceeded;
  }

  /// <summary>
  /// A bonus avatar toggles its hint on each click; any available avatar that is not yet selected
  /// is then passed to the window to select.
  /// </summary>
  public void ItemClicked()
  {
    if (IsAvailble && (Type == AvatarType.Bonus))
    {
      if (IsSelected)
      {
        ParentWndScript.PlayUISound();
      }

      if (HintIsShown)
      {
        BonusHintPanel.SetActive(false);
      }
      else
      {
        string key = GameEntryManager.GetInstance().GetAchivementDefaultDescription(AchievementID);
        string val = string.Format(LocalizationManager.GetInstance().GetText(key), AchievementValue);

        BonusHintPanel.SetActive(true);
        BonusHintText.text = val;
      }

      // The flag is flipped after the panel is updated, so it always matches the panel's visible
      // state.
      HintIsShown = !HintIsShown;
    }

    // Locked avatars and the one already selected are ignored, so a click never reselects the
    // current avatar.
    if (IsAvailble && !IsSelected)
    {
      ParentWndScript.SelectAvatar(AvatarID);
    }
  }

  private void OnBuyAvatarClicked()
  {
    // An empty product id means the avatar cannot be bought, and an item already owned is not
    // bought twice.
    if ((IAPProductId != string.Empty) 
      && (!IAPManager.GetInstance().IsNonconsumableAlreadyBought(IAPProductId)))
    {
      // The subscription happens before the purchase starts so that a result arriving right away
      // is not missed.
      IAPManager.GetInstance().OnIAPNonConsumablePurchaseValidated += OnPurchaseSucceeded;
      IAPManager.GetInstance().BuyProduct(IAPProductId);
    }
  }

  private void OnPurchaseSucceeded(string product_id)
  {
    // The event fires for every validated non-consumable, so results for other products are
    // ignored.
    if (product_id.Equals(IAPProductId))
    {
      SetAvailableState(true);
      UserManager.GetInstance().AddShownAvatar(AvatarID);

      // Unsubscribe from the event.
      IAPManager.GetInstance().OnIAPNonConsumablePurchaseValidated -= OnPurchaseSucceeded;
    }
  }

  /// <summary>
  /// Sets the selected state.
  /// </summary>
  /// <param name="is_selected">If set to <c>true</c> is selected.</param>
  public void SetSelectedState(bool is_selected)
  {
    IsSelected = is_selected;

    // Deselecting a bonus avatar also closes its hint and resets the flag, so the next click opens
    // the hint again.
    if ((Type == AvatarType.Bonus) && (!IsSelected))
    {
      BonusHintPanel.SetActive(false);
      HintIsShown = false;
    }

    SelectedIconPanel.SetActive(is_selected);
  }

  /// <summary>
  /// Sets the available state. If avatar is available it can be selected.
  /// </summary>
  /// <param name="is_available">If set to <c>true</c> is available.</param>
  public void SetAvailableState(bool is_available)
  {
    IsAvailble = is_available;
    UnavailablePanel.SetActive(!IsAvailble);

    if (Type == AvatarType.Bonus)
    {
      // The buy button is shown only while a bonus avatar is locked.
      BuyAvatarBtn.gameObject.SetActive(!IsAvailble);

      if (!IsAvailble)
      {
        BuyAvatarBtnText.text = string.Format(LocalizationManager.GetInstance().GetText("UNLOCK_AVATAR_TEXT"),
          IAPManager.GetInstance().GetProductPrice(IAPProductId));
      }
    }

    UpdateUnavailableText();
  }

  /// <summary>
  /// Updates the unavailable text.
  /// </summary>
  private void UpdateUnavailableText()
  {
    if (Type == AvatarType.Level)
    {
      AvailableLevelText.resizeTextForBestFit = false;
      AvailableLevelText.fontSize = 20;
      AvailableLevelText.alignment = TextAnchor.MiddleCenter;

      // The localized format gets the level as its argument, for example level 5 gives the text
      // for "level 5".
      AvailableLevelText.text = string.Format(
        LocalizationManager.GetInstance().GetText("SHIP_MIN_LEVEL"),
        AvailableLevel);
    }
    else if (Type == AvatarType.Bonus)
    {
      AvailableLevelText.resizeTextForBestFit = true;
      AvailableLevelText.resizeTextMinSize = 10;
      AvailableLevelText.resizeTextMaxSize = 12;
      AvailableLevelText.alignment = TextAnchor.MiddleCenter;

      var achievement_progress = GameEntryManager.GetInstance().GetAchievementProgress(AchievementID);

      string key = GameEntryManager.GetInstance().GetAchivementDefaultDescription(AchievementID);
      string val = string.Format(LocalizationManager.GetInstance().GetText(key), AchievementValue);

      // The progress is appended on a new line, for example "(3/10)" when the progress is 3 of a
      // needed 10.
      val += string.Format(
        "\r\n(" + achievement_progress  + "/" + AchievementValue + ")");

      AvailableLevelText.text = val;
    }
  }

  /// <summary>
  /// Update availability status. Based on information about user stats.
  /// </summary>
  private void UpdateAvailableState()
  {
    // Default avatars are always available; level and bonus ones are checked below.
    bool is_available = Type == AvatarType.Default;

    // A level avatar unlocks once the player's level reaches AvailableLevel, for example level 7
    // unlocks it at 7 or more.
    if (Type == AvatarType.Level)
    {
      is_available = (AvailableLevel <= UserManager.GetInstance().GetLevel());
    }
    else if (Type == AvatarType.Bonus)
    {
      // A bonus avatar unlocks by reaching the achievement value or by a past purchase of its
      // product.
      if ((GameEntryManager.GetInstance().GetAchievementProgress(AchievementID) >= AchievementValue) ||
        IAPManager.GetInstance().IsNonconsumableAlreadyBought(IAPProductId))
      {
        is_available = true;
        UserManager.GetInstance().AddShownAvatar(AvatarID);
      }
    }

    SetAvailableState(is_available);
  }

  /// <summary>
  /// Sets the info about this avatar. Based on this info this scripts will generate all
  /// required UI things like sprite, texts, start availability state and so on.
  /// </summary>
  /// <param name="id">Identifier.</param>
  /// <param name="avatarType">Type.</param>
  /// <param name="available_level">Available level.</param>
  /// <param name="avatar_sprite">Avatar sprite.</param>
  /// <param name="achievement_id">Achievement identifier.</param>
  /// <param name="achievement_value">Achievement value.</param>
  /// <param name="is_selected">If set to <c>true</c> is selected.</param>
  public void SetInfo(byte id, AvatarType avatarType, byte available_level,
      Sprite avatar_sprite, byte achievement_id, int achievement_value,
      bool is_selected, string iap_product_id)
  {
    // The hint is reset first because this item can be filled again with another avatar's data.
    BonusHintPanel.SetActive(false);
    HintIsShown = false;

    AvatarID = id;
    Type = avatarType;
    AvatarImage.sprite = avatar_sprite;
    AvailableLevel = available_level;
    AchievementID = achievement_id;
    AchievementValue = achievement_value;
    IAPProductId = iap_product_id;

    // Without a product id the avatar has no buy option, so the button stays hidden.
    if (IAPProductId == string.Empty)
    {
      BuyAvatarBtn.gameObject.SetActive(false);
    }

    // Selection is set before availability because SetAvailableState builds the texts from the
    // fields assigned above.
    SetSelectedState(is_selected);
    UpdateAvailableState();
  }
}
