using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Anything on a battle map that can be shot: ships, meteors and practice targets.
/// </summary>
public abstract class BaseActor : MonoBehaviour
{
    public float health;
    /// <summary>
    /// Health at the start, set in Start; crit chances are measured against it.
    /// </summary>
    public float initialHealth;
    public int TeamId;
    /// <summary>
    /// Armour in percent by hit side.
    /// </summary>
    public ShipInfo.Armor armor = new ShipInfo.Armor();

    /// <summary>
    /// The battle scene's critical effect texts and panel; only the player's own ship gets them.
    /// </summary>
    public Text CritDescription;
    public Transform CriticalDamageEffect;
    public GameObject CriticalEffectsPanel;

    /// <summary>
    /// True with no online battle: health changes locally instead of through the server.
    /// </summary>
    public bool IsOffline
    {
        get
        {
            return UserManager.GetInstance() == null || !UserManager.GetInstance().IsOnlineBattle();
        }
    }

    public void Start()
    {
        initialHealth = health;
    }

    /// <summary>
    /// A shot hits this actor; hit_by points (its up axis) the way the shell flew.
    /// </summary>
    public abstract void Hit(float dmg, float crit_mod, byte shell_owner_idx, Transform hit_by);
}
