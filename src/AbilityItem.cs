/*
 * Shows one ability module as a button, with its sprite and its reload count. UpdateState runs
 * every frame as well as after each change, so the button's state and the count follow changes
 * made elsewhere. The button can be clicked only when the panel has not locked it and the module
 * is enabled, not activated and done reloading. A click activates the module once; after that,
 * IsAbilityActivated keeps the button off.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One ability of the player's ship in the abilities panel: a click uses it for the next move;
/// while it reloads the button is off and shows the moves left.
/// </summary>
public class AbilityItem : MonoBehaviour
{
    public Button AbilityButton;
    public Image AbilityImage;
    public Text ReloadText;

    IModule module;
    bool isLocked;

    public void SetModule(IModule ability)
    {
        module = ability;
        if (AbilityImage != null)
        {
            AbilityImage.sprite = module.GetAbilitySprite();
        }
        UpdateState();
    }

    public IModule GetModule()
    {
        return module;
    }

    public void SetLocked(bool is_locked)
    {
        isLocked = is_locked;
        UpdateState();
    }

    void Start()
    {
        // When no button is set, a Button on the item's own object is used.
        if (AbilityButton == null)
        {
            AbilityButton = GetComponent<Button>();
        }
        if (AbilityButton != null)
        {
            AbilityButton.onClick.AddListener(OnClick);
        }
        UpdateState();
    }

    bool IsReady()
    {
        return module != null && module.IsEnabled() && !module.IsAbilityActivated() && module.AbilityReloadTurnsLeft <= 0;
    }

    void OnClick()
    {
        // Both conditions are checked again at click time, not only through the button's
        // interactable state.
        if (isLocked || !IsReady())
        {
            return;
        }
        module.ActivateAbility();
        UpdateState();
    }

    void Update()
    {
        UpdateState();
    }

    void UpdateState()
    {
        // Until SetModule runs, the button and text keep their state.
        if (module == null)
        {
            return;
        }
        if (AbilityButton != null)
        {
            AbilityButton.interactable = !isLocked && IsReady();
        }
        if (ReloadText != null)
        {
            int left = module.AbilityReloadTurnsLeft;
            // For example, 2 reload moves left shows "2"; 0 or less shows an empty text.
            ReloadText.text = left > 0 ? left.ToString() : string.Empty;
        }
    }
}
