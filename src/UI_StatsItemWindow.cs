/*
 * Fills an item-details panel when OpenMe is called. It sets the header texts, picks the price and
 * currency, shows the warning and color-option markers, and builds a row of stat icons. Awake
 * turns the statIcon widget into the hidden StatValue template, so it must run before OpenMe.
 * OpenMe clears the previous icons and then sends the item to one InitByType overload, which adds
 * the ranged, melee, wand-shot, explosion and armor icons to myStatIcons through the shared
 * helpers. ApplyBonusStats adds the card buffs last. CloseMe hides the panel and destroys every
 * icon.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_StatsItemWindow : MonoBehaviour
{
    public Text itemName;
    public Text itemDescription;
    public UI_Ref_Storage statIcon;
    public Text itemSize;
    public Text itemType;
    public Text itemValue;
    public Image iconBG;
    public Image iconSmall;
    /// <summary>
    /// Indexed by fixed position in OpenMe, so it needs at least eleven entries; each entry is
    /// switched on only when its condition holds.
    /// </summary>
    public GameObject[] Warnings = new GameObject[0];
    /// <summary>
    /// Colorizer[0] marks tinting and Colorizer[1] styling; their shared parent is shown when
    /// either one is enabled.
    /// </summary>
    public Text[] Colorizer = new Text[0];
    public GameObject TokenIcon;

    /// <summary>
    /// Kept across calls and handed to UI_StatsColorPicker.UpdateCost with every price update.
    /// </summary>
    private List<GameObject> createdTokens = new List<GameObject>();
    [HideInInspector]
    public Item_Data myItem;
    [HideInInspector]
    public List<StatValue> myStatIcons = new List<StatValue>();
    private StatValue statIconPrefab;
    private Char_Data myUser;
    private UI_PlayerMenu.MenuData myMenuData;

    /// <summary>
    /// Index 0 (green) is for good buffs and index 1 (red) for bad ones and the Heavy penalty.
    /// </summary>
    static UnityEngine.Color[] Color_Bonus = new Color[2] { new Color(0, 1, 0), new Color(1, 0, 0) };
    static UnityEngine.Color Color_MeleeDmg = new Color(1, 0.75f, 0.1f);
    static UnityEngine.Color  Color_BonusShot = new Color(1, 0.1f, 0.75f);
    static UnityEngine.Color Color_Splosive = new Color(1, 0.5f, 0.25f);

    private void Awake()
    {
        // Creates the hidden template once per window; every icon later built in this class is
        // cloned from it.
        statIconPrefab = StatValue.SetOriginalIcon(statIcon);
    }

    /// <summary>
    /// Stores the item, user and menu first, because UpdateCost and the warnings read myItem and
    /// myMenuData.
    /// </summary>
    public void OpenMe(Item_Data inItem, Char_Data inUser, bool amWorn, bool amOwned, UI_PlayerMenu.MenuData inMenu)
    {
        gameObject.SetActive(true);
        myItem = inItem;
        myUser = inUser;
        myMenuData = inMenu;

        // Only used for the size line of items that are not armor; armor shows its slot name
        // instead.
        float weight = inUser.ReturnItemRelativeSize(inItem);

        itemName.text = inItem.myName;
        itemSize.text = inItem.AmType_Armor() ?
            "<size=28>Slot</size>: " + (inItem as Item_Data_Armor).MOD_ReturnSlotName_CustomEnum().ToUpper() :
            "<size=28>Size</size>: " + Item_Data.ReturnSizeString(weight);
        itemType.text = "";
        itemDescription.text = inItem.myCard.Description;
        TokenIcon.SetActive(false);
        UpdateCost(amOwned);
        iconBG.sprite = iconSmall.sprite = inItem.myCard.MenuIcon;
        // A huge weapon gets its own warning (index 8) and is left out of the one-hand warning at
        // index 0.
        bool amHuge = inItem.AmType_Weapon() && (inItem as Item_Data_Held).myWeaponTraits.Contains(WeaponTraits.AmHuge);
        // The one-hand warning is shown only for a weapon that is not huge, is not a thrown
        // grenade-slot item, and that the user cannot wield one-handed.
        Warnings[0].SetActive(inItem.AmType_Weapon() && !amHuge && !(inItem.AmType_Thrown() && inItem.MyCard_Thrown().AmGrenadeSlot()) && !myUser.ReturnCanWieldOneHanded(inItem as Item_Data_Held));
        Warnings[1].SetActive(inItem.ReturnDestroyOnUnequip());
        Warnings[2].SetActive(inItem.AmType_Armor() && (inItem as Item_Data_Armor).myArmorTraits.Contains(ArmorTraits.NeverUnequip));
        Warnings[3].SetActive(inItem.AmType_Weapon() && (inItem as Item_Data_Held).haveBeenModded);
        Warnings[4].SetActive(inItem.AmType_Armor() && (inItem as Item_Data_Armor).haveBeenTinted);
        Warnings[5].SetActive(inItem.AmType_Weapon() && !inItem.amRegistered);
        Warnings[6].SetActive(inItem.AmType_Weapon() && (inItem as Item_Data_Held).myWeaponTraits.Contains(WeaponTraits.NoStow));
        // The unavailable marker appears only in the Buy or Workbench menus, and only when the
        // item has a linked icon flagged AmUnavailable.
        Warnings[7].SetActive((myMenuData.Type == UI_PlayerMenu.MenuTypes.Buy || myMenuData.Type == UI_PlayerMenu.MenuTypes.Workbench) && inItem.linkedIcon && inItem.linkedIcon.AmUnavailable);
        Warnings[8].SetActive(amHuge);
        Warnings[9].SetActive(inItem.AmType_Ranged() && (inItem as Item_Data_RangedWeapon).myInfiniteReload);
        Warnings[10].SetActive(inItem.myCard.Genre == ItemGenre.Magic);
        if (inItem.AmType_Armor())
        {
            Colorizer[0].enabled = (inItem.myCard as StatCard_Armor).CanBeTinted();
            Colorizer[1].enabled = (inItem.myCard as StatCard_Armor).CanBeStyled();
        }
        else
        {
            Colorizer[0].enabled = Colorizer[1].enabled = false;
        }
        // Hides the whole color-option row when neither tinting nor styling is available.
        Colorizer[0].transform.parent.gameObject.SetActive(Colorizer[0].enabled || Colorizer[1].enabled);

        // Old icons must go before the InitByType calls add new ones, or the rows from earlier
        // items would pile up.
        ClearOldIcons();

        // Addons are tested before ranged weapons, so an item that passes both tests takes the
        // addon path. The menu's Target must then be an Item_Data_Held, because InitByType
        // dereferences it.
        if (inItem.AmType_WeaponAddon())
        {
            InitByType(inItem as Item_Data_WeaponAddon, inMenu.Target as Item_Data_Held);
        }
        else if (inItem.AmType_Ranged())
        {
            InitByType(inItem as Item_Data_RangedWeapon);
        }
        else if (inItem.AmType_Armor())
        {
            InitByType(inItem as Item_Data_Armor);
        }
        else
        {
            InitByType(inItem);
        }

        // Runs after the type-specific icons, so bonus rows always come last.
        ApplyBonusStats(inItem);

        // Hides the icon container when no stat produced an icon.
        statIconPrefab.transform.parent.gameObject.SetActive(myStatIcons.Count > 0);
    }

    private void UpdateCost(bool amOwned)
    {
        // Owned items are always priced in cash; otherwise the menu's currency decides.
        Market_Main.Currency mainCost = amOwned ? Market_Main.Currency.Cash : myMenuData.Currency;
        // Cash uses StorePrice with the owned flag, and any other currency uses TokenPrice.
        int rawCost = mainCost == Market_Main.Currency.Cash ? myItem.StorePrice(amOwned) : myItem.TokenPrice();
        UpdateCost(rawCost, mainCost);
    }

    /// <summary>
    /// Always uses the menu's currency, even for an owned item, unlike the private overload that
    /// OpenMe uses.
    /// </summary>
    public void UpdateCost(int inNewCost)
    {
        UpdateCost(inNewCost, myMenuData.Currency);
    }

    private void UpdateCost(int inNewCost, Market_Main.Currency inCurrency)
    {
        // The global free-items switch sets the shown price to 0 whatever price was passed in.
        if (Market_Main.AllItemsFree())
            inNewCost = 0;

        UI_StatsColorPicker.UpdateCost(inNewCost, itemValue, inCurrency, TokenIcon, createdTokens);
    }

    /// <summary>
    /// Fallback used for melee weapons and plain items. A ranged item is sent on to its own
    /// overload, and anything else that is not a weapon only gets the ITEM label.
    /// </summary>
    public void InitByType(Item_Data inItem)
    {
        if (inItem.AmType_Ranged())
        {
            InitByType(inItem as Item_Data_RangedWeapon);
        }
        else if (inItem.AmType_Weapon())
        {
            // Melee damage, type and defense are always shown, even when zero.
            myStatIcons.Add(StatValue.CreateStatIcon("Damage", PriteVan.Round2Decimal((inItem as Item_Data_Held).MyUsedStats_Melee().myDmg), statIconPrefab, UI_Tooltip.StatValues.Damage));
            // Shortens the damage-type name, so "Slashing" shows as "Slash" and "Negative" as
            // "Nega".
            myStatIcons.Add(StatValue.CreateStatIcon("Type", (inItem as Item_Data_Held).MyUsedStats_Melee().myDmgType.ToString().Replace("Slashing", "Slash").Replace("Piercing", "Pierce").Replace("Negative", "Nega"), statIconPrefab, UI_Tooltip.StatValues.MeleeType));
            myStatIcons.Add(StatValue.CreateStatIcon("Defense", PriteVan.Round2Decimal((inItem as Item_Data_Held).MyUsedStats_Melee().myDefense), statIconPrefab, UI_Tooltip.StatValues.Defense));
            // Durability appears only when the melee ammo count is positive.
            if ((inItem as Item_Data_Held).MyUsedStats_Melee().myAmmoMelee > 0)
            {
                myStatIcons.Add(StatValue.CreateStatIcon("Durable", (inItem as Item_Data_Held).MyUsedStats_Melee().myAmmoMelee, statIconPrefab, UI_Tooltip.StatValues.Durability));
            }
            if ((inItem as Item_Data_Held).MyUsedStats_Melee().myArmorPiercing != 0)
            {
                myStatIcons.Add(StatValue.CreateStatIcon("Piercing", PriteVan.Round2Decimal((inItem as Item_Data_Held).MyUsedStats_Melee().myArmorPiercing), statIconPrefab, Color_MeleeDmg, UI_Tooltip.StatValues.Piercing));
            }
            // Melee weapons have no explosion or debuff, so only the card's melee DoT can add an
            // icon here.
            CreateIconsForSplosions(null, inItem.MyCard_Weapon().MeleeDoT, Buffs_Manager.BuffEffects.None);
            itemType.text = (inItem as Item_Data_Held).myWeaponCat == WeaponCategories.Shield ? "SHIELD" : "MELEE";
        }
        else
        {
            itemType.text = "ITEM";
        }
    }

    public void InitByType(Item_Data_RangedWeapon inItem)
    {
        // skipIfZero is false, so a gun shows all of its base stats even when zero. Damage is
        // multiplied by the ammo's shot count, so a rounded per-shot damage of 10 with 8 shots
        // shows 80.
        CreateIconsForRangedAndAddon(inItem.MyUsedStats_Ranged(), inItem.myWeaponCat, inItem.myAmmoData.myShots, false);
        // The wand-style rows (shots, spread, heatseek and so on) appear only for weapons with the
        // CountAllAmmoValues trait.
        if (inItem.myWeaponTraits.Contains(WeaponTraits.CountAllAmmoValues))
            CreatIconsForWandShotBonuses_Gun(inItem.myAmmoData);
        CreateIconsForRangedMeleeVals(inItem.MyUsedStats_Melee(), inItem.myWeaponCat, false);
        // Only thrown weapons get the Shuriken row; the trait alone is not enough.
        if (inItem.myWeaponCat == WeaponCategories.Thrown && inItem.myWeaponTraits.Contains(WeaponTraits.Shuriken))
        {
            myStatIcons.Add(StatValue.CreateStatIcon("Shuriken", "YES!", statIconPrefab, UI_Tooltip.StatValues.Shuriken));
        }
        if (inItem.myWeaponTraits.Contains(WeaponTraits.InstaExecute))
            myStatIcons.Add(StatValue.CreateStatIcon("Improvised", "YES!", statIconPrefab, UI_Tooltip.StatValues.Improvised));
        // Explosion, DoT and debuff come from the ammo card, and each one is shown only when
        // present.
        CreateIconsForSplosions(inItem.myAmmoData.MyCard_Ammo().Explosion, inItem.myAmmoData.MyCard_Ammo().DamageOverTimeEffect, inItem.myAmmoData.MyCard_Ammo().BuffEffect.myEffect);

        itemType.text = inItem.myWeaponCat.ToString().ToUpper();
    }

    public void InitByType(Item_Data_WeaponAddon inItem, Item_Data_Held parentItem)
    {
        // For magazines the loaded ammo's stats are merged into the addon's own stats, so the
        // icons show their combined effect.
        Ranged_Stats usedStats = inItem.myAddonType == WeaponAddons.Magazine ? Ranged_Stats.ReturnMagAndAmmoMerged(inItem.MyCard_WeaponAddon().AmmoType, inItem.MyUsedStats_Ranged()) : inItem.MyUsedStats_Ranged();

        // An addon passes a shot count of 1 so damage is not multiplied. skipIfZero hides any stat
        // the addon leaves unchanged.
        CreateIconsForRangedAndAddon(usedStats, WeaponCategories.None, 1, true);
        // The wand rows depend on the trait of the parent weapon, not of the addon itself.
        if (parentItem.myWeaponTraits.Contains(WeaponTraits.CountAllAmmoValues))
            CreatIconsForWandShotBonuses_Addon(usedStats, inItem.myAddonType);
        CreateIconsForRangedMeleeVals(inItem.MyUsedStats_Melee(), WeaponCategories.None, true);
        // Only magazines carry ammo, so only they can show explosion, DoT or debuff rows.
        if (inItem.myAddonType == WeaponAddons.Magazine)
            CreateIconsForSplosions(inItem.MyCard_WeaponAddon().AmmoType.Explosion, inItem.MyCard_WeaponAddon().AmmoType.DamageOverTimeEffect, inItem.MyCard_WeaponAddon().AmmoType.BuffEffect.myEffect);

        itemType.text = inItem.myAddonType.ToString().ToUpper();
    }

    private void CreateIconsForRangedAndAddon(Ranged_Stats inStats, WeaponCategories inCategory, int inShots, bool skipIfZero)
    {
        // Each base stat is shown unless skipIfZero is set and the value is exactly zero.
        if (!skipIfZero || inStats.myDmg != 0)
            myStatIcons.Add(StatValue.CreateStatIcon("Damage", PriteVan.Round2Decimal(inStats.myDmg) * inShots, statIconPrefab, UI_Tooltip.StatValues.Damage));
        if (!skipIfZero || inStats.myRange != 0)
            myStatIcons.Add(StatValue.CreateStatIcon("Range", PriteVan.Round2Decimal(inStats.myRange), statIconPrefab, UI_Tooltip.StatValues.Range));
        if (!skipIfZero || inStats.myAccuracy != 0)
            myStatIcons.Add(StatValue.CreateStatIcon("Accuracy", PriteVan.Round2Decimal(inStats.myAccuracy), statIconPrefab, UI_Tooltip.StatValues.Accuracy));
        if (!skipIfZero || inStats.myAmmo != 0)
            myStatIcons.Add(StatValue.CreateStatIcon("Ammo", inStats.myAmmo, statIconPrefab, UI_Tooltip.StatValues.Ammo));
        if (!skipIfZero || inStats.myRecoil != 0)
            myStatIcons.Add(StatValue.CreateStatIcon("vs Recoil", PriteVan.Round2Decimal(inStats.myRecoil), statIconPrefab, UI_Tooltip.StatValues.Recoil));
        if (!skipIfZero || inStats.myROF != 0)
        {
            // Thrown weapons never get a RoF row, even when it is nonzero.
            if (inCategory != WeaponCategories.Thrown)
                myStatIcons.Add(StatValue.CreateStatIcon("RoF", PriteVan.Round2Decimal(inStats.myROF), statIconPrefab, UI_Tooltip.StatValues.RoF));
        }
        if (!skipIfZero || inStats.myLoudness != 0)
            myStatIcons.Add(StatValue.CreateStatIcon("Loudness", PriteVan.Round2Decimal(inStats.myLoudness), statIconPrefab, UI_Tooltip.StatValues.Loudness));
        if (!skipIfZero || inStats.myRecovery != 0)
            myStatIcons.Add(StatValue.CreateStatIcon("Recovery", PriteVan.Round2Decimal(inStats.myRecovery), statIconPrefab, UI_Tooltip.StatValues.Recovery));
        // Piercing is left out at zero even when skipIfZero is false, and it is not passed through
        // Round2Decimal.
        if (inStats.myArmorPiercing != 0)
            myStatIcons.Add(StatValue.CreateStatIcon("Piercing", inStats.myArmorPiercing, statIconPrefab, UI_Tooltip.StatValues.Piercing));
    }

    private void CreatIconsForWandShotBonuses_Addon(Ranged_Stats inStats, WeaponAddons inType)
    {
        // The shots row appears for any shot count above 1, or for any nonzero change on an addon
        // that is not a magazine. Such addons show a sign, so a +2 bonus reads "+2", while a
        // magazine with 3 shots reads "3".
        if (inStats.myBonus_Shots > 1 || (inType != WeaponAddons.Magazine && inStats.myBonus_Shots != 0))
            myStatIcons.Add(StatValue.CreateStatIcon("Shots", (inType != WeaponAddons.Magazine && inStats.myBonus_Shots > 0 ? "+" : "") + inStats.myBonus_Shots, statIconPrefab, Color_BonusShot, UI_Tooltip.StatValues.Shots));
        CreatIconsForWandShotBonuses(inStats.myBonus_ShotSpread, inStats.myBonus_Heatseek, inStats.myBonus_GravityMult, inStats.myBonus_Speed, inStats.myBonus_SpeedBoost, inStats.myBonus_AOERange);
    }

    private void CreatIconsForWandShotBonuses_Gun(Item_Data_Ammo inAmmo)
    {
        // A single-shot gun gets no Shots row.
        if (inAmmo.myShots > 1)
            myStatIcons.Add(StatValue.CreateStatIcon("Shots", inAmmo.myShots, statIconPrefab, Color_BonusShot, UI_Tooltip.StatValues.Shots));
        CreatIconsForWandShotBonuses(inAmmo.myShotSpread, inAmmo.myHeatseek, inAmmo.gravity, inAmmo.mySpeed, inAmmo.mySpeedBoost, inAmmo.myAOERange);
    }

    private void CreatIconsForWandShotBonuses(float inSpread, float inHeatseek, float inGrav, float inSpeed, float inSpeedBoost, float inAOERange)
    {
        // Each wand bonus row is added only for a nonzero value, and each uses the bonus-shot
        // tint.
        if (inSpread != 0)
            myStatIcons.Add(StatValue.CreateStatIcon("Spread", PriteVan.Round2Decimal(inSpread), statIconPrefab, Color_BonusShot, UI_Tooltip.StatValues.Spread));
        if (inHeatseek != 0)
            myStatIcons.Add(StatValue.CreateStatIcon("Heatseek", PriteVan.Round2Decimal(inHeatseek), statIconPrefab, Color_BonusShot, UI_Tooltip.StatValues.Heatseek));
        if (inGrav != 0)
            myStatIcons.Add(StatValue.CreateStatIcon("Gravity", PriteVan.Round2Decimal(inGrav), statIconPrefab, Color_BonusShot, UI_Tooltip.StatValues.Gravity));
        if (inSpeed != 0)
            myStatIcons.Add(StatValue.CreateStatIcon("Speed", PriteVan.Round2Decimal(inSpeed), statIconPrefab, Color_BonusShot, UI_Tooltip.StatValues.Speed));
        if (inSpeedBoost != 0)
            myStatIcons.Add(StatValue.CreateStatIcon("Accelerate", PriteVan.Round2Decimal(inSpeedBoost), statIconPrefab, Color_BonusShot, UI_Tooltip.StatValues.Accel));
        if (inAOERange != 0)
            myStatIcons.Add(StatValue.CreateStatIcon("Area", PriteVan.Round2Decimal(inAOERange), statIconPrefab, Color_BonusShot, UI_Tooltip.StatValues.AoE));
    }

    private void CreateIconsForRangedMeleeVals(Melee_Stats inMelee, WeaponCategories inCategory, bool skipIfZero)
    {
        // A null melee block adds no rows.
        if (inMelee == null)
            return;
        if (!skipIfZero || inMelee.myDmg != 0)
        {
            // Thrown weapons skip the melee damage row, but the melee piercing row below still
            // applies.
            if (inCategory != WeaponCategories.Thrown)
                myStatIcons.Add(StatValue.CreateStatIcon("Melee", PriteVan.Round2Decimal(inMelee.myDmg), statIconPrefab, Color_MeleeDmg, UI_Tooltip.StatValues.MeleeDamage));
        }
        if (inMelee.myArmorPiercing != 0)
            myStatIcons.Add(StatValue.CreateStatIcon("M.Pierce", PriteVan.Round2Decimal(inMelee.myArmorPiercing), statIconPrefab, Color_MeleeDmg, UI_Tooltip.StatValues.MeleePiercing));
    }

    private void CreateIconsForSplosions(StatCard_Explosion inSplosive, StatCard_DoT inDoT, Buffs_Manager.BuffEffects inBuff)
    {
        // Uses Unity's object truth test, so a null or destroyed card adds no row.
        if (inSplosive)
        {
            myStatIcons.Add(StatValue.CreateStatIcon("Explosive", PriteVan.Round2Decimal(inSplosive.Damage), statIconPrefab, Color_Splosive, UI_Tooltip.StatValues.Splosive));
        }
        if (inDoT)
        {
            myStatIcons.Add(StatValue.CreateStatIcon("DoT", PriteVan.Round2Decimal(inDoT.Damage), statIconPrefab, Color_Splosive, UI_Tooltip.StatValues.DoT)); ;
        }
        // The debuff row shows the enum name as its value.
        if (inBuff != Buffs_Manager.BuffEffects.None)
        {
            myStatIcons.Add(StatValue.CreateStatIcon("Debuff", inBuff.ToString(), statIconPrefab, Color_Splosive, UI_Tooltip.StatValues.Debuff));
        }
    }

    public void InitByType(Item_Data_Armor inItem)
    {
        // The Armor row needs positive protection, and the shown value is scaled by the global
        // armor multiplier.
        if (inItem.myProtection > 0)
        {
            myStatIcons.Add(StatValue.CreateStatIcon("Armor", PriteVan.Round2Decimal(inItem.myProtection * Combat_CharacterHit.GlobalArmorMult), statIconPrefab, UI_Tooltip.StatValues.Armor));
        }
        // Encumbrance is also shown for armor with nonzero protection, even when the encumbrance
        // itself is zero.
        if (inItem.myProtection != 0 || inItem.myEncumbrance != 0)
        {
            myStatIcons.Add(StatValue.CreateStatIcon("Encumber", PriteVan.Round2Decimal(inItem.myEncumbrance), statIconPrefab, UI_Tooltip.StatValues.Encumber));
        }
        itemType.text = inItem.myArmorSlot.ToString().ToUpper();

    }

    public void ApplyBonusStats(Item_Data inItem)
    {
        // A positive modded weight shows as a red percentage row.
        if (inItem.myWeight_Modded > 0)
        {
            myStatIcons.Add(StatValue.CreateStatIcon("Heavy", PriteVan.Round2Decimal(inItem.myWeight_Modded) + "%", statIconPrefab, Color_Bonus[1], UI_Tooltip.StatValues.Heavy));
        }
        foreach (BonusStats buff in inItem.myCard.myBuffs)
        {
            // Zero-amount buffs are skipped, so the "+" below only ever goes on positive amounts;
            // negative amounts carry their own minus sign.
            if (buff.Amount != 0)
            {
                // Percent buffs are multiplied by 100, so an amount of 0.15 shows "+15%".
                // Non-percent amounts use the default ToString, and the color follows markAsGood.
                myStatIcons.Add(StatValue.CreateStatIcon(buff.ReturnName(true), (buff.Amount < 0 ? "" : "+") + (buff.amPercent ? PriteVan.Round2Decimal(buff.Amount * 100).ToString() + "%" : buff.Amount.ToString()), statIconPrefab,
                    buff.markAsGood ? Color_Bonus[0] : Color_Bonus[1], UI_Tooltip.StatValues.Bonus));
            }
        }
    }

    public void CloseMe()
    {
        gameObject.SetActive(false);
        // Destroys the icons after hiding the panel, so they do not linger until the next OpenMe.
        ClearOldIcons();
    }

    public void ClearOldIcons()
    {
        // Each icon's GameObject is destroyed and its entry removed from the list; Unity carries
        // out Destroy at the end of the frame.
        while (myStatIcons.Count > 0)
        {
            Destroy(myStatIcons[0].gameObject);
            myStatIcons.RemoveAt(0);
        };
        myStatIcons.Clear();
    }
}
