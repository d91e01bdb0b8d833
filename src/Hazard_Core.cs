using System.Linq;
using UnityEngine;


// bare bones Hazard
// Unit_Main class to stick on anything
// custom-created explosion effects can be handled by Effect_Cycler scripts from the effect library, and are triggered on a per-object basis
public class Hazard_Core : Hazard_Main
{
    // ====== STANDARD HAZARD

    // is a dot on hit?
    public string DoT = "";

    // hit avoidance (-1: undodgable, 0: sweetspot, 1: normal, 2: graze)
    public AttackQuality HitAvoid = AttackQuality.Undodgable;

    /// <summary>
    /// Values are cast straight into hitRange, so the numbers matter. For example, Graze gives 2
    /// and Undodgable gives -1.
    /// </summary>
    public enum AttackQuality
    {
        Undodgable = -1,
        SweetSpot = 0,
        Normal = 1,
        Graze = 2,
    }



    // hazard initialization
    protected override void Init()
    {
        // base
        base.Init();


        // DoT
        if (DoT != null && DoT != "")
        {
            // Runs after base.Init, so a named DoT replaces whatever the base set.
            myDoT = Converter_SC.ConvertToStatCard<StatCard_DoT>(DoT);
        }


        // attack hit type
        hitRange = (int)HitAvoid;
    }
}
