/*
 * Describes a ranged weapon card: firearm flags, reload rules and three tiers of permitted addons
 * (allowed, default and core), each given as single addons plus addon groups. Store generation
 * builds the weapon, may roll extra random addons by tier, prices each addon and then the weapon,
 * and registers it. ReturnAddonCards flattens all three tiers into one set, expanding each group
 * through its stockpile.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class StatCard_Ranged : StatCard_WeaponStats_Additional
{
    // ADDITIONAL FIELDS

    [Header(" >> VALUES: FIREARM")]
    public bool Automatic;  // Has to do with inputs!
    public bool Breach;
    public float AutofireWarmup; // Reset after each trigger release, or expires on its own.
    [Space(10)]
    [Header("\tRELOAD RULES")]
    public ReloadRules ReloadRule;
    public bool InfiniteReloads;
    
    [Space(10)]
    [Header("\tADDONS")]
    public AddonConfiguration AddonConfig;
    public List<StatCard_WeaponAddon> AllowedAddons = new List<StatCard_WeaponAddon>();
    public List<StatCard_WeaponAddonGroup> AllowedGroups = new List<StatCard_WeaponAddonGroup>();

    public List<StatCard_WeaponAddon> DefaultAddons = new List<StatCard_WeaponAddon>();
    public List<StatCard_WeaponAddonGroup> DefaultGroups = new List<StatCard_WeaponAddonGroup>();

    public List<StatCard_WeaponAddon> CoreAddons = new List<StatCard_WeaponAddon>();
    public List<StatCard_WeaponAddonGroup> CoreGroups = new List<StatCard_WeaponAddonGroup>();

    // METHODS

    public override Item_Data GenerateMe()
    {
        return Catalog_Weapons.GenerateWeapon_Ranged(this);
    }
    public override Item_Data GenerateForStore(int inTier)
    {
        // Generate my item.
        Item_Data_RangedWeapon newWeapon = GenerateMe() as Item_Data_RangedWeapon;
        if (newWeapon.WeaponTakesAddons())
        {
            // The probability passed each roll is Lerp(0, 0.2, (tier - 4) / 10), and Mathf.Lerp
            // clamps t to 0..1: tier 4 or lower gives 0, tier 9 gives 0.1, and tier 14 or higher
            // gives 0.2. Each success attaches one addon and rolls again, so several addons can
            // stack.
            while (inTier > 0 && PriteVan.RandomChance(Mathf.Lerp(0, 0.2f, ((float)inTier - 4) / 10))) //Attach random addons for my tier.
            {
                newWeapon.AttachAddon(Market_Main.ReturnRandomAddon(newWeapon), false);
                newWeapon.haveBeenModded = true;
            }
        }
        if (newWeapon.myAddons.Count > 0)
        {
            foreach (Item_Data_WeaponAddon addon in newWeapon.myAddons.Values)
            {
                addon.SetPrice();
            }
        }
        newWeapon.SetPrice();
        newWeapon.RegisterMe();
        return newWeapon;
    }
    public override bool CanTakeAttachments()
    {
        // This is true when any of the six addon lists has an entry, even if the listed groups are
        // themselves empty.
        return (AllowedAddons.Count + AllowedGroups.Count + DefaultAddons.Count + DefaultGroups.Count + CoreAddons.Count + CoreGroups.Count > 0);
    }

    public HashSet<StatCard_WeaponAddon> ReturnAddonCards()
    {
        HashSet<StatCard_WeaponAddon> result = new HashSet<StatCard_WeaponAddon>();
        result.UnionWith(ExtractAddonsFromGroups(AllowedAddons, AllowedGroups));
        result.UnionWith(ExtractAddonsFromGroups(DefaultAddons, DefaultGroups));
        result.UnionWith(ExtractAddonsFromGroups(CoreAddons, CoreGroups));
        return result;
    }

    private static HashSet<StatCard_WeaponAddon> ExtractAddonsFromGroups(List<StatCard_WeaponAddon> inAddons, List<StatCard_WeaponAddonGroup> inGroup)
    {
        // The set starts with the single addons, then adds each group's stockpile after
        // OrOverride, and the HashSet drops addons shared across groups or tiers.
        HashSet<StatCard_WeaponAddon> result = new HashSet<StatCard_WeaponAddon>(inAddons);
        for (int i = 0; i < inGroup.Count; i++)
        {
            result.UnionWith(inGroup[i].OrOverride().ReturnStockpile());
        }
        return result;
    }

    // SOUNDS
    [FMODUnity.EventRef] public string Sound_EmptyMag = "";
}
