using System.Linq;
using UnityEngine;


public class Hazard_AutoShooter : Effect_WeaponAutoShooter
{
    // attack patterns, fire rates, projectile effects, and burst automation

    // this will set the values from the specified card, which will override everything else
    public string RangedWeapon = "";


    protected override void Init(string inDebug)
    {
        // if no attachedWeapon - ie cards not loaded yet
        if (attachedWeapon == null && RangedWeapon != null && RangedWeapon != "")
        {
            // get the card - if inValidParentCards is null, any card category (Monobehaviour type) and subcategory is accepted
            StatCard_Weapon findCard = Converter_SC.ConvertToStatCard<StatCard_Weapon>(RangedWeapon);
            // A missing card returns early, and base.Init is then never called.
            if (findCard == null) { return; }

            // check if the found StatCard is an Additional
            if (!typeof(StatCard_WeaponStats_Additional).IsAssignableFrom(findCard.GetType())) { return; }
            // A card of another weapon type also returned early above, again skipping base.Init.
            attachedWeapon = findCard as StatCard_WeaponStats_Additional;
        }
        base.Init(inDebug);
    }
}
