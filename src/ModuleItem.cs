/*
 * Single module tile in a ship upgrade list that shows the module sprite as unbought, bought or
 * delivering, and animates a progress bar while delivering. SetModule reads the module's
 * availability time for the ship from UserManager and restarts the delivery coroutine when that
 * time lies in the future. Ship-data update events re-run SetModule for the same ship. Toggle
 * changes report the module, or null, through ModuleSelectedCallback. Only while selected does the
 * coroutine push boost price, progress and time left through OnModuleDeliveryProgres.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ModuleItem : MonoBehaviour
{
    public delegate void ModuleDeliveryProgres(uint boost_price, float progres, float time_left);

    public delegate void OnModuleSelected(IModule module);

    public ModuleDeliveryProgres OnModuleDeliveryProgres;

    public Image            BgImage;
    public Sprite           BoughtBg;
    public Color            Normal;
    /// <summary>
    /// Server time at which the module becomes available for this ship; 0 means the ship has no
    /// entry for it.
    /// </summary>
    private long            AvailabilityTime;
    public Image            ModImage;
    private IModule         Module;
    public OnModuleSelected ModuleSelectedCallback;
    public Color            Unbought;
    public Sprite           UnboughtBg;
    public ProgressBar      Progress;

    private bool IsSelected;

    private uint ShipId;

    public IModule GetCurrentModule()
    {
        return Module;
    }

    public void OnToogle(bool is_selected)
    {
        IsSelected = is_selected;
        if (is_selected)
        {
            ModuleSelectedCallback(Module);
        }
        else
        {
            ModuleSelectedCallback(null);
        }
    }

    public void SetModule(IModule module, uint ship_id)
    {
        Module                 = module;
        ShipId                 = ship_id;
        Progress.Value         = 0f;
        ModImage.sprite        = Module.GetSprite();
        ModImage.color         = Unbought;
        BgImage.sprite         = UnboughtBg;
        BgImage.color          = Unbought;
        if (UserManager.GetInstance()
                .GetUserShipData(ship_id)
                .ModulesAvailability.ContainsKey(module.Id))
        {
            AvailabilityTime = UserManager.GetInstance()
                .GetUserShipData(ship_id)
                .ModulesAvailability[module.Id];
        }
        else
        {
            AvailabilityTime = 0;
        }

        // A future time means delivery is in progress, a past non-zero time means the module is
        // available, and 0 keeps the unbought look. The coroutine starts here only while the
        // object is active; otherwise OnEnable starts it.
        if (AvailabilityTime > UserManager.GetInstance().GetServerTime())
        {
            if (gameObject.activeInHierarchy)
            {
                StopAllCoroutines();
                StartCoroutine(CoDeliver());
            }
        }
        else if (AvailabilityTime != 0)
        {
            ModImage.color = Normal;
            BgImage.sprite = BoughtBg;
            BgImage.color  = Normal;
        }
    }

    private void Start()
    {
        UserManager.GetInstance().OnShipDataUpdated += ModuleItem_OnShipDataUpdated;
    }

    private void OnDestroy()
    {
        UserManager.GetInstance().OnShipDataUpdated -= ModuleItem_OnShipDataUpdated;
    }

    private void OnEnable()
    {
        StartCoroutine(CoDeliver());
    }

    private void ModuleItem_OnShipDataUpdated(uint ship_id)
    {
        if (ShipId == ship_id)
        {
            SetModule(Module, ShipId);
        }
    }

    private IEnumerator CoDeliver()
    {
        if (AvailabilityTime == 0)
        {
            yield return null;
        }
        else
        {
            long  last_server_time = 0;
            float delta            = 0;
            // delta counts frame time since the server time last changed, so the countdown moves
            // smoothly between server ticks. Example: AvailabilityTime 100, server time 90 and
            // delta 0.5 give time_left 9.5; with DeliveryTime 20, progress is (20 − 9.5) / 20 =
            // 0.525.
            while (AvailabilityTime > UserManager.GetInstance().GetServerTime())
            {
                var server_time = UserManager.GetInstance().GetServerTime();
                if (last_server_time != server_time)
                {
                    last_server_time = server_time;
                    delta            = 0;
                }

                delta                  += Time.deltaTime;
                var time_left          =  Mathf.Max(0f, AvailabilityTime - server_time - delta);
                var progress           =  (Module.DeliveryTime - time_left) / Module.DeliveryTime;
                Progress.Value         =  progress;
                if (IsSelected)
                {
                    // The boost price shrinks with progress, with 1 added before truncation. For
                    // example, BoostPrice 40 at progress 0.525 gives 40 × 0.475 + 1 = 20.
                    OnModuleDeliveryProgres((uint)(Module.BoostPrice * (1f - progress) + 1), progress, time_left);
                }

                yield return null;
            }

            Progress.Value = 0;
            ModImage.color = Normal;
            BgImage.sprite = BoughtBg;
            BgImage.color  = Normal;
            if (IsSelected)
            {
                // A progress above 1 tells the listener that delivery has finished.
                OnModuleDeliveryProgres(0, 1.1f, 0);
            }
        }

        yield return null;
    }
}
