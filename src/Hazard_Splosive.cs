using System.Collections.Generic;
using UnityEngine;

// add-on for explosive hazards
// exhaust (explosion) and debris (and debris-like children) generated may have custom StatCards in addition to the existing ones
public class Hazard_Splosive : Hazard_Explosive
{
    // attach an Explosion card
    public string Explosion = "";

    // attach "debris"
    public List<Obj_Debris> Debris = new List<Obj_Debris>();


    // initialize
    protected override void Init()
    {
        // Explosion card
        if (Explosion != null && Explosion != "")
        {
            // The card and the appended debris are set before base.Init so the base sees both. An
            // empty name keeps myExplosion as it was.
            myExplosion = Converter_SC.ConvertToStatCard<StatCard_Explosion>(Explosion);
        }

        // adds Debris to the existing list (includes pre-loaded default debris)
        myDebris.AddRange(Debris);


        // continue as usual!
        base.Init();
    }
}
