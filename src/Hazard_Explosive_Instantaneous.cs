/*
 * Fires one area explosion at its own position when enabled, then disables this component so
 * nothing runs until it is re-enabled.
 */
using UnityEngine;

public class Hazard_Explosive_Instantaneous : Static_Object
{
    public StatCard_Explosion myExplosion;
    public bool ignoreInvincible;

    void Awake()
    {
        Init_StaticObject();
        FindRoom();
    }

    void OnEnable()
    {
        if (myExplosion)
            Bullet_Main.CreateAOE(myTransform.position, Vector3.up, myExplosion, myRoom, null, ignoreInvincible);
        enabled = false;
    }
}
