using UnityEngine;

// generates explosion waves at regular intervals
public class Effect_ExplosionGenerator : Hazard_ExplodeArea
{
    // explosion StatCard
    public string Explosion = "";



    // check if we're all set to explode
    protected override void CheckExplode()
    {
        // Converts on the first check only, while myExplosion is still null. After that the card
        // is reused.
        if (myExplosion == null && Explosion != null && Explosion != "")
        {
            myExplosion = Converter_SC.ConvertToStatCard<StatCard_Explosion>(Explosion);
        }
        base.CheckExplode();
    }
}
