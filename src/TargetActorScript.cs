/*
 * Subtracts raw damage on each hit, with no armor or crit roll, and destroys its root at zero
 * health.
 */
using UnityEngine;

public class TargetActorScript : BaseActor 
{
    public override void Hit(float dmg, float crit_mod, byte shell_owner_idx, Transform hit_by)
    {
        health -= dmg;
        if(health <= 0)
        {
            Destroy(transform.root.gameObject);
        }
    }
}
