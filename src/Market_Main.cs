/*
 * Sorts every weapon and armor card marked for sale into per-store dictionaries keyed by tier,
 * builds cached store stock from them, prices items, and checks and spends a character's currency.
 * DefineItemListsByTier fills the tier lists once. The ReturnStoreStock methods then read those
 * lists to fill static ShoppingLists, which are rebuilt only when empty, so ClearStores has to run
 * before stock can change. Pricing methods turn item stats into a float base price and pass it
 * through RoundPriceForStore. AttemptPurchase and SpendCurrency skip all charges when the game
 * mode makes items free.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Market_Main {
  //Static Data
  public static Dictionary<int, List<StatCard_Item>> TierList_Ranged;
  /// <summary>
  /// Each tier list maps a card tier to the cards sold through one store. DefineItemListsByTier
  /// builds all eight together, and a null TierList_Ranged is the sign that they still have to be
  /// built.
  /// </summary>
  public static Dictionary<int, List<StatCard_Item>> TierList_Thrown;
  public static Dictionary<int, List<StatCard_Item>> TierList_Melee;
  public static Dictionary<int, List<StatCard_Item>> TierList_Worn;
  public static Dictionary<int, List<StatCard_Item>> TierList_Exotic;
  public static Dictionary<int, List<StatCard_Item>> TierList_Wizard;
  public static Dictionary<int, List<StatCard_Item>> TierList_Hair;
  public static Dictionary<int, List<StatCard_Item>> TierList_Fence;

  /// <summary>
  /// Cached stock, one per store. Each is null until first requested, then filled lazily and reused
  /// for as long as it holds anything.
  /// </summary>
  public static ShoppingList storeInventory_WeaponsAndArmor;
  public static ShoppingList storeInventory_Exotic;
  public static ShoppingList storeInventory_Hair;
  public static ShoppingList storeInventory_Fence;
  public static ShoppingList storeInventory_ColorSwatches;

  /// <summary>
  /// SpendCurrency deducts only Cash and Tokens, so None passes the affordability check on cash but
  /// takes nothing away.
  /// </summary>
  public enum Currency {None = -100, Cash = -99, Tokens = -98};

  /// <summary>
  /// Picks one name uniformly from the allowed and core addon names combined; a name in both lists
  /// is twice as likely. Returns null when there are no names or no card matches the chosen name.
  /// </summary>
  public static Item_Data_WeaponAddon ReturnRandomAddon(Item_Data_RangedWeapon inWeapon) {
    List<string> validAddonNames = new List<string>();
    validAddonNames.AddRange(inWeapon.addonsAllowed);
    validAddonNames.AddRange(inWeapon.addonsCore);
    if (validAddonNames.Count == 0) { return null; }

    StatCard_WeaponAddon addonData = StatCard_Base.ReturnCardByName<StatCard_WeaponAddon>(validAddonNames.RandomElement());
    if (!addonData) { return null; }

    return addonData.GenerateForStore() as Item_Data_WeaponAddon;
  }

  /// <summary>
  /// Nulling TierList_Ranged alone is enough here, because DefineItemListsByTier checks only that
  /// field before recreating all eight dictionaries.
  /// </summary>
  public static void ClearAllTierLists() {
    TierList_Ranged?.Clear();
    TierList_Thrown?.Clear();
    TierList_Melee?.Clear();
    TierList_Worn?.Clear();
    TierList_Exotic?.Clear();
    TierList_Wizard?.Clear();
    TierList_Hair?.Clear();
    TierList_Fence?.Clear();
    TierList_Ranged = null;
  }

  public static void DefineItemListsByTier() {
    // Already built; a rebuild needs ClearAllTierLists first.
    if (TierList_Ranged != null) { return; }
    TierList_Ranged = new Dictionary<int, List<StatCard_Item>>();
    TierList_Thrown = new Dictionary<int, List<StatCard_Item>>(); 
    TierList_Melee  = new Dictionary<int, List<StatCard_Item>>();
    TierList_Worn   = new Dictionary<int, List<StatCard_Item>>();
    TierList_Exotic = new Dictionary<int, List<StatCard_Item>>();
    TierList_Wizard = new Dictionary<int, List<StatCard_Item>>();
    TierList_Hair   = new Dictionary<int, List<StatCard_Item>>();
    TierList_Fence  = new Dictionary<int, List<StatCard_Item>>();

    //Go over all StatCards for sale and add each to the list
    //for its store, keyed by its tier
    StatCard_Weapon[] unlocalized_Weapons = StatCard_Base.ReturnAllWeapons();
    StatCard_Armor [] unlocalized_Armor   = StatCard_Base.ReturnAllArmor ();

    Dictionary<int, List<StatCard_Item>> currentDict;

    foreach (StatCard_Weapon unlocalized in unlocalized_Weapons) {
      // Store and tier are read from the card OrOverride returns, not from the card in the array.
      StatCard_Weapon current = unlocalized.OrOverride();
      if (current.ForSale == StatCard_Item.Store.NONE ||
          current.ForSale == StatCard_Item.Store.ArenaWave) { continue; }

      // The store is checked before the category, so a Melee card marked Blackmarket lands in
      // TierList_Exotic, not TierList_Melee; only cards from other stores are split by category.
      if (current.ForSale == StatCard_Item.Store.Fence) { currentDict = TierList_Fence; }
      else if (current.ForSale == StatCard_Item.Store.Blackmarket) { currentDict = TierList_Exotic; }
      else if (current.ForSale == StatCard_Item.Store.Arcane) { currentDict = TierList_Wizard; }
      else if (current.Category == WeaponCategories.Melee ||
               current.Category == WeaponCategories.Shield) { currentDict = TierList_Melee; }
      else if (current.Category == WeaponCategories.Thrown) { currentDict = TierList_Thrown; }
      else { currentDict = TierList_Ranged; }

      // A tier's list is created the first time a card of that tier appears.
      if (!currentDict.ContainsKey(current.Tier)) { currentDict.Add(current.Tier, new List<StatCard_Item>()); }
      currentDict[current.Tier].Add(current);
    }

    foreach (StatCard_Armor unlocalized in unlocalized_Armor) {
      StatCard_Armor current = unlocalized.OrOverride();

      // Only NONE is skipped for armor; any store not matched below lands in TierList_Worn.
      if (current.ForSale == StatCard_Item.Store.NONE) { continue; }

      if (current.ForSale == StatCard_Item.Store.Fence) { currentDict = TierList_Fence; }
      else if (current.ForSale == StatCard_Item.Store.Hairstyles) { currentDict = TierList_Hair; }
      else if (current.ForSale == StatCard_Item.Store.Arcane) { currentDict = TierList_Wizard; }
      else if (current.ForSale == StatCard_Item.Store.Blackmarket) { currentDict = TierList_Exotic; }
      else { currentDict = TierList_Worn; }

      if (!currentDict.ContainsKey(current.Tier)) { currentDict.Add(current.Tier, new List<StatCard_Item>()); }
      currentDict[current.Tier].Add(current);
    }
  }

  /// <summary>
  /// Emptying a list is what makes its ReturnStoreStock method generate fresh stock on the next
  /// call.
  /// </summary>
  public static void ClearStores() {
    storeInventory_WeaponsAndArmor?.myContents.Clear();
    storeInventory_Exotic?.myContents.Clear();
    storeInventory_Hair?.myContents.Clear();
    storeInventory_ColorSwatches?.myContents.Clear();
  }

  public static ShoppingList ReturnStoreStock_WeaponsAndArmor(Career_Data inCareer, bool amBlackmarket) {
    // The normal store is created with DoNotRemoveOnBuy and EnforceTier both set, the black market
    // with EnforceTier only.
    storeInventory_WeaponsAndArmor = storeInventory_WeaponsAndArmor ?? new ShoppingList(true, true);
    storeInventory_Exotic = storeInventory_Exotic ?? new ShoppingList(false, true);

    ShoppingList chosenList = amBlackmarket ? storeInventory_Exotic : storeInventory_WeaponsAndArmor;
    return ReturnStoreStock_WeaponsAndArmor(inCareer, chosenList, amBlackmarket);
  }

  /// <summary>
  /// A list that already has contents is returned untouched, so stock is rolled once per clear.
  /// </summary>
  public static ShoppingList ReturnStoreStock_WeaponsAndArmor(Career_Data inCareer, ShoppingList inShoppingList, bool amBlackmarket) {
    if (inShoppingList.myContents.Count > 0) { return inShoppingList; }

    DefineItemListsByTier();

    //Set tier restrictions based on if we're Normal or Black Market
    int minTier = amBlackmarket ? StatCard_Stage.ReturnHighestTier(inCareer.careerGameMode) : 0;
    // minTier is 0 for the normal store and the highest stage tier of the career's mode for the
    // black market; maxTier is the career's highest tier.
    int maxTier = inCareer.highestTier;

    List<Dictionary< int, List<StatCard_Item>>> searchDicts;

    // The normal store offers ranged, thrown, melee and worn cards; the black market draws from
    // exotic and ranged cards.
    if (!amBlackmarket) {
      searchDicts = new List<Dictionary<int, List<StatCard_Item>>>();
      searchDicts.Add(TierList_Ranged);
      searchDicts.Add(TierList_Thrown);
      searchDicts.Add(TierList_Melee);
      searchDicts.Add(TierList_Worn);
    } else {
      searchDicts = new List<Dictionary<int, List<StatCard_Item>>>() { TierList_Exotic, TierList_Ranged };
    }

    List<StatCard_Item> availableStatCards = new List<StatCard_Item>();
    foreach (Dictionary<int, List<StatCard_Item>> listDict in searchDicts) {
      foreach (int inKey in listDict.Keys) {

        // Tiers up to maxTier are always kept. A higher tier is kept only when maxTier >= minTier
        // and the tier is valid for the store. Example: black market with minTier 5 and maxTier 3
        // keeps tier 2 and skips tier 4; the normal store with maxTier 2 keeps tier 4 if
        // TierValidForStore(4).
        if (inKey > maxTier &&
           (maxTier < minTier || !StatCard_Item.TierValidForStore(inKey))) { continue; }

        for (int i = 0; i < listDict[inKey].Count; i++) {
          if (amBlackmarket) { //We don't want to generate any blackmarket guns until we roll their price
            availableStatCards.Add(listDict[inKey][i]);
          } else { //We can generate non-blackmarket weapons already
            inShoppingList.AddItem(listDict[inKey][i].GenerateForStore());
          }
        }
      }
    }

    //If we didn't put in any set of weapons, no blackmarket loot for you!
    while (availableStatCards.Count > 0 && inShoppingList.myContents.Count < 3 + maxTier / 2) {
      // This runs only for the black market, since the normal store leaves availableStatCards
      // empty. Cards are drawn without replacement until they run out or the list reaches 3 +
      // maxTier / 2 items in integer division, e.g. 5 items at maxTier 5.
      StatCard_Item statCard = availableStatCards.RandomElement();
      availableStatCards.Remove(statCard);
      Item_Data newItem = statCard.GenerateForStore(maxTier);

      //Try to generate some addons for fully modded weapon!
      if (statCard.ForSale != StatCard_Item.Store.Blackmarket && newItem.AmType_Ranged() && ((newItem as Item_Data_RangedWeapon).WeaponTakesAddons())) {
        // Ranged cards that are not Blackmarket cards, and that take addons, get ten attempts at a
        // random addon; any success marks the weapon as modded.
        for (int i = 0; i < 10; i++) {
          if ((newItem as Item_Data_RangedWeapon).AttachAddon(ReturnRandomAddon(newItem as Item_Data_RangedWeapon))) {
            (newItem as Item_Data_RangedWeapon).haveBeenModded = true;
          }
        }
      }

      // A drawn item is kept only if it is a Blackmarket card or a ranged weapon that ended up
      // with two or more addons; all others are discarded.
      if (statCard.ForSale == StatCard_Item.Store.Blackmarket || (newItem.AmType_Ranged() && ((newItem as Item_Data_RangedWeapon).myAddons.Count >= 2))) {
        newItem.SetPrice();
        // The discounted value is not rounded again, so a price of 1230 becomes floor(861.0) =
        // 861.
        newItem.myPrice = Mathf.FloorToInt(newItem.myPrice * 0.7f); //DISCOUNTED FROM THE MOD
        inShoppingList.AddItem(newItem);
      }
    }
    return inShoppingList;
  }

  /// <summary>
  /// Stocks every hair card whose tier is valid for the store, with no limit from the career's
  /// tier.
  /// </summary>
  public static ShoppingList ReturnStoreStock_Hair(Career_Data inCareer) {
    storeInventory_Hair = storeInventory_Hair ?? new ShoppingList(true, true);
    if (storeInventory_Hair.myContents.Count > 0) { return storeInventory_Hair; }

    DefineItemListsByTier();

    foreach (int inKey in TierList_Hair.Keys) {
      if (!StatCard_Item.TierValidForStore(inKey)) { continue; }
      for (int i = 0; i < TierList_Hair[inKey].Count; i++) {
        storeInventory_Hair.AddItem(TierList_Hair[inKey][i].GenerateForStore());
      }
    }
    return storeInventory_Hair;
  }

  /// <summary>
  /// Same pattern as hair, but from the fence list; its list is created with DoNotRemoveOnBuy set
  /// and EnforceTier off.
  /// </summary>
  public static ShoppingList ReturnStoreStock_Fence(Career_Data inCareer) {
    storeInventory_Fence = storeInventory_Fence ?? new ShoppingList(true, false);
    if (storeInventory_Fence.myContents.Count > 0) { return storeInventory_Fence; }

    DefineItemListsByTier();

    foreach (int inKey in TierList_Fence.Keys) {
      if (!StatCard_Item.TierValidForStore(inKey)) { continue; }
      for (int i = 0; i < TierList_Fence[inKey].Count; i++) {
        storeInventory_Fence.AddItem(TierList_Fence[inKey][i].GenerateForStore());
      }
    }
    return storeInventory_Fence;
  }

  /// <summary>
  /// Every swatch card with CanBuy set is stocked, with no tier filter.
  /// </summary>
  public static ShoppingList ReturnStoreStock_ColorSwatches() {
    storeInventory_ColorSwatches = storeInventory_ColorSwatches ?? new ShoppingList();
    if (storeInventory_ColorSwatches.myContents.Count > 0) { return storeInventory_ColorSwatches; }

    foreach (StatCard_Swatch swatchStat in StatCard_Base.ReturnAllCardsByType<StatCard_Swatch>()) {
      if (!swatchStat.CanBuy) { continue; }

      storeInventory_ColorSwatches.AddItem(DataObject.NewData<SwatchData>(swatchStat));
    }
    return storeInventory_ColorSwatches;
  }
  
  public static int ReturnPrice(Item_Data_Armor inData) {
    if (inData.myCard.CustomPrice > 0) { return inData.myCard.CustomPrice; }
    // This returns 0 directly, skipping RoundPriceForStore, which would otherwise raise it to 1.
    if (inData.myArmorTraits.Contains(ArmorTraits.DestroyOnUnequip)) { return 0; }

    float basePrice = 100f * (1 + inData.myCard.Tier / (inData.myArmorSlot == Catalog_Armor.ArmorSlots.Hair ? 2f : 5f))
                    + Mathf.Pow(inData.myProtection, armorExpVal);

    //Armor Rating: Protection / Encumbrance, how expensive is Protection increase for you?
    float statMult = (0.5f + 0.1f * ((1.5f + inData.myProtection * 2f) / (inData.myEncumbrance + 0.1f)));
    
    // Example with tier 5 non-hair armor, protection 2, encumbrance 1 and a cost multiplier of 1:
    // base = 100 * (1 + 5/5) + 2^3.25 ≈ 209.51, statMult = 0.5 + 0.1 * (5.5 / 1.1) = 1.0, ceil
    // gives 210, and rounding keeps 210.
    return RoundPriceForStore(Mathf.CeilToInt(basePrice * statMult * Bonus_Manager.CostMult(inData.myCard.myBuffs)));
  }

  public static int ReturnPrice(Item_Data_Held inData) {
    if (inData.myCard.CustomPrice > 0) { return inData.myCard.CustomPrice; }

    float basePrice = 25f;
    // The weighted sum 2·damage + defense + armor piercing is squared; e.g. 5, 2, 1 gives 25 + 13²
    // = 194.
    basePrice += Mathf.Pow(inData.MyUsedStats_Melee().myDmg * 2 + inData.MyUsedStats_Melee().myDefense + inData.MyUsedStats_Melee().myArmorPiercing, 2);
    // At damage 5 or more the price is scaled by melee ammo / 100, or by 5 when there is no melee
    // ammo, so 194 becomes 970.
    if (inData.MyUsedStats_Melee().myDmg >= 5) {
      basePrice *= (inData.MyUsedStats_Melee().myAmmoMelee > 0) ? inData.MyUsedStats_Melee().myAmmoMelee / 100f : 5f;
    }
    // (4·base)^0.9 is the larger term for any base below about 262,000; e.g. 100 rises to about
    // 220.
    if (inData.myCard.ForSale == StatCard_Item.Store.Blackmarket) {
      basePrice = Mathf.Max(basePrice, Mathf.Pow(basePrice * 4f, 0.9f));
    }

    if ((inData.MyCard_Weapon().BrokenReplacement) && !inData.MyCard_Weapon().BrokenReplacement.Traits.Contains(WeaponTraits.DecayOnFloor)) {
      basePrice *= 1.5f; //Lil markup for free repair after combat, gorgeous!
    }

    // Weight only ever lowers the price.
    AlterPriceByWeight(inData, ref basePrice);
    
    return RoundPriceForStore(Mathf.CeilToInt(basePrice));
  }

  public static int ReturnPrice(Item_Data_RangedWeapon inData) {
    // The custom price still has each addon's price added, and those addon prices are refreshed as
    // a side effect.
    if (inData.myCard.CustomPrice > 0) { return inData.myCard.CustomPrice + SetAndReturnAddonPrices(inData.myAddons); }

    // Tier / 5 divides integers here, so tiers 0–4 give 10 and tiers 5–9 give 20.
    float basePrice = 10 * (1 + inData.myCard.Tier / 5);

    float statMult = 0.5f;

    if (inData.amAutomatic) { basePrice += 400; }

    // Category scales statMult before the asset bonus is added to it.
    if      (inData.myWeaponCat == WeaponCategories.Thrown)  { statMult *= 0.25f; }
    else if (inData.myWeaponCat == WeaponCategories.Heavy)   { statMult *= 0.85f; }

    // Example: damage 10, one shot, 200 ammo, ROF 10 gives 100 × 1 × 1 × 1 = 100.
    basePrice += Mathf.Pow(inData.myRangedStats_Modded.myDmg, 2f) //Damage Squared
               * (inData.myAmmoData != null ? inData.myAmmoData.myShots : 1) //Bullets Added-In, If Ammo != Null
               * Mathf.Pow(inData.myRangedStats_Modded.myAmmo / 200f, 0.9f) //Ammo Count / 200, to a minor degree
               * (inData.myRangedStats_Modded.myROF / 10f); //ROF / 10

    // Explosive damage adds 50 per point only for weapons holding more than one round;
    // non-explosive thrown ammo instead cuts the whole price so far to 18%.
    if (inData.myAmmoData != null) {      
      //Add cost of explosives
      if (inData.myAmmoData.myCard_Explosion != null) {
        if (inData.myRangedStats_Modded.myAmmo > 1) { basePrice += inData.myAmmoData.myCard_Explosion.Damage * 50; }
        if (inData.myAmmoData.myCard_Explosion.DamageOverTimeEffect) { basePrice += inData.myAmmoData.myCard_Explosion.DamageOverTimeEffect.Damage * 5; }
      } else if (inData.myWeaponCat == WeaponCategories.Thrown) { //Just to make throwing weapon more affordable late-game
        basePrice *= 0.18f;
      }

      //DoT Effects
      if (inData.myAmmoData.myCard_DoT) { basePrice += inData.myAmmoData.myCard_DoT.Damage * 50; }
    }

    //Add cost of Melee Damage
    if (inData.myWeaponCat != WeaponCategories.Thrown) { basePrice += ReturnRangedMeleeDamageCost(inData.myMeleeStats_Modded.myDmg - inData.myMeleeStats.myDmg
                                                                                                + (inData.myMeleeStats_Modded.myArmorPiercing - inData.myMeleeStats.myArmorPiercing)); }

    //Add Asset Mult
    statMult += StatMult(inData.myRangedStats_Modded);

    // The price is shaped after the additive steps: a base of 500 with statMult 1 gives 500^1.25 ≈
    // 2364, then 1182 after halving.
    basePrice *= statMult;
    basePrice = Mathf.Pow(basePrice, 1.25f);
    basePrice *= 0.5f; //Tuning Constant

    //Make Blackmarket Stuff Expensive
    if (inData.myCard.ForSale == StatCard_Item.Store.Blackmarket) { basePrice *= 2.5f; }

    // Addon prices are added after the curve and the black market multiplier, so neither of those
    // scales them.
    basePrice += SetAndReturnAddonPrices(inData.myAddons); //Addon Prices

    AlterPriceByWeight(inData, ref basePrice);

    return RoundPriceForStore(Mathf.CeilToInt(basePrice));
  }

  /// <summary>
  /// Divides by 1 + weight^1.85 / 1500; weight 10 gives 70.8 / 1500 ≈ 0.047, about a 4.5% cut. A
  /// weight of zero or less leaves the price unchanged.
  /// </summary>
  static void AlterPriceByWeight(Item_Data inItem, ref float inPrice) {
    if (inItem.myWeight_Modded <= 0) { return; }

    inPrice /= 1 + Mathf.Pow(inItem.myWeight_Modded, 1.85f)/15f/100f;
  }

  /// <summary>
  /// Loudness lowers the result and ammo counts only when positive; e.g. 30 ammo adds 30^0.8 ×
  /// 0.025 ≈ 0.38.
  /// </summary>
  static float StatMult(Ranged_Stats inStats) {
    float returnVal = inStats.myAccuracy * 0.01f + inStats.myRecoil * 0.005f
                    - inStats.myLoudness * 0.005f + inStats.myRecovery * 0.005f
                    + ((inStats.myAmmo > 0) ? Mathf.Pow(inStats.myAmmo, .8f) * 0.025f : 0)
                    + inStats.myBonus_AOERange * 0.005f + inStats.myBonus_Heatseek * 0.005f + inStats.myBonus_Shots * 0.005f + inStats.myBonus_Speed * 0.005f + inStats.myBonus_SpeedBoost * 0.005f;
    return returnVal;
  }

  /// <summary>
  /// Same first terms as the ranged-stats version, but the bonus stats carry far larger weights,
  /// and only the x component of SpeedBoost counts.
  /// </summary>
  static float StatMult(StatCard_WeaponStats_Additional inStats) {
    float returnVal = inStats.Accuracy * 0.01f + inStats.Recoil * 0.005f
                    - inStats.Loudness * 0.005f + inStats.Recovery * 0.005f
                    + ((inStats.Ammo > 0) ? Mathf.Pow(inStats.Ammo, .8f) * 0.025f : 0)
                    + inStats.Bonus_AOERange * 0.5f + inStats.Bonus_Heatseek * 0.1f + inStats.Bonus_Shots * 0.5f + inStats.Bonus_Speed * 0.1f + inStats.Bonus_SpeedBoost.x * 0.05f;
    return returnVal;
  }

  /// <summary>
  /// Example: 4 gives (3)^2.5 ≈ 15.6.
  /// </summary>
  static float ReturnRangedMeleeDamageCost(float inVal) {
    return Mathf.Pow(inVal * 0.75f, 2.5f);
  }

  /// <summary>
  /// Each addon's myPrice is set as a side effect; an empty dictionary returns 0.
  /// </summary>
  static int SetAndReturnAddonPrices(Dictionary<AddonLocations, Item_Data_WeaponAddon> inAddons) {
    int returnVal = 0;
    foreach (Item_Data_WeaponAddon addon in inAddons.Values) {
      addon.SetPrice();
      returnVal += addon.myPrice;
    }
    return returnVal;
  }

  public static int ReturnPrice(Item_Data_WeaponAddon inData) {
    if (inData.myCard.CustomPrice > 0) { return inData.myCard.CustomPrice; }

    float basePrice = 50f * (1f + inData.myCard.Tier / 5f)
                    + ReturnRangedMeleeDamageCost(inData.MyUsedStats_Melee().myDmg + inData.MyUsedStats_Melee().myArmorPiercing)
                    + Mathf.Pow(inData.MyUsedStats_Ranged().myDmg, 2);
    // A negative stat mix is clamped, so statMult never drops below 1.
    float statMult = 1f + Mathf.Max(0, StatMult(inData.myRangedStats)) * 10f;

    // Magazines also add the stat mix of their card and (Damage / 10)².
    if (inData.myAddonType == WeaponAddons.Magazine) {
      statMult += Mathf.Max(0, StatMult(inData.MyCard_WeaponAddon()));
      statMult += Mathf.Pow((inData.myCard as StatCard_WeaponAddon).Damage / 10f, 2);
    }

    basePrice *= statMult;

    //500 extra for arcane-enforced weapons
    if (inData.myCard.ForSale == StatCard_Item.Store.Arcane) { basePrice += 500f; }

    // The Arcane surcharge is added after statMult, so it isn't scaled.
    return RoundPriceForStore(Mathf.CeilToInt(basePrice));
  }

  public static int ReturnModifiedPlayerResale(Char_Data inChar, bool itemResold, int inCost) {
    // A resold item returns a quarter of its cost, rounded down: 1000 gives 250.
    if (itemResold) { return Mathf.FloorToInt((float)inCost * 0.25f); }
    return inCost;
  }

  /// <summary>
  /// Moves the item from seller to buyer; either side may be null. No currency changes here;
  /// charging goes through AttemptPurchase.
  /// </summary>
  public static void MakePurchase(Item_Data inPurchase, Inventory_Main inBuyer, ShoppingList inSeller) {
    if (inSeller != null) { inSeller.RemoveItem(inPurchase); }
    if (inBuyer != null)  { inBuyer.AddItem(inPurchase); }

    inPurchase.FixFromStorage();
  }

  public static void MakePurchase(Item_Data inPurchase, Inventory_Main inBuyer, Inventory_Main inSeller) {
    if (inSeller != null) { inSeller.RemoveItem(inPurchase); }
    if (inBuyer != null)  { inBuyer.AddItem(inPurchase); }

    inPurchase.FixFromStorage();
  }

  public static bool CanAfford(Char_Data inChar, int inCost, Currency inCurrency) {
    if (AllItemsFree()) { return true; }
    // Tokens checks myTokens; every other currency, None included, checks myCash.
    return (inCurrency == Currency.Tokens ? inChar.myTokens : inChar.myCash) >= inCost;
  }

  public static bool CanAfford(Career_Data inCareer, int inCost) {
    // Career checks use the first core character's funds.
    return CanAfford(inCareer.chars_Core[0], inCost);
  }

  public static bool CanAfford(Char_Data inChar, int inCost) { //Changed to operate on Cash Only
    if (AllItemsFree()) { return true; }
    return inChar.myCash >= inCost;
  }

  public static bool AttemptPurchase(Char_Data inChar, int inCost) { //Changed to operate on Cash Only
    return AttemptPurchase(inChar, inCost, Currency.Cash);
  }

  /// <summary>
  /// Spends only after the check passes; when all items are free the check passes and SpendCurrency
  /// deducts nothing.
  /// </summary>
  public static bool AttemptPurchase(Char_Data inChar, int inCost, Currency inCurrency) {
    if (!CanAfford(inChar, inCost, inCurrency)) { return false; }

    SpendCurrency(inChar, inCost, inCurrency);
    return true;
  }

  public static bool AttemptPurchase(Career_Data inCareer, int inCost) {
    return AttemptPurchase(inCareer.chars_Core[0], inCost);
  }

  public static void SpendCurrency(Char_Data inChar, int inCost, Currency inCurrency) {
    if (AllItemsFree()) { return; }

    switch (inCurrency) {
      case Currency.Cash:   inChar.myCash   -= inCost; break;
      case Currency.Tokens: inChar.myTokens -= inCost; break;
    }
  }

  //TRANSACTION BASED STUFF

  public static int ReturnHireCost(Char_Data inDude, bool countArmor) {
    // Example with 3 skills: skillMult = 0.25 + 0.6 = 0.85, (200 × 0.85)^1.1 ≈ 284.2. With
    // countArmor, 10% of each worn armor piece's price is added; ceil gives 285, which rounding
    // keeps.
    float hireCost = 200;

    float skillMult = 0.25f;
    skillMult += inDude.mySkills.Count / 5f;

    hireCost = Mathf.Pow(hireCost * skillMult, 1.1f);
    
    if (countArmor) {
      foreach (Item_Data_Armor armor in inDude.armorSlots.Values) {
        hireCost += ReturnPrice(armor) * 0.1f;
      }
    }
    return RoundPriceForStore(Mathf.CeilToInt(hireCost));
  }

  public static int ReturnBribeCost(Target_Object inDude) {
    return ReturnBribeCost(inDude.MyLevel);
  }

  public static int ReturnBribeCost(StatCard_Character inDude) {
    return ReturnBribeCost(inDude.Level);
  }

  /// <summary>
  /// A level 10 target costs 40.
  /// </summary>
  public static int ReturnBribeCost(int inLevel) {
    return inLevel * 4;
  }

  /// <summary>
  /// Prices below 1 become 1, prices up to 99 stay exact, prices up to 999 round down to a multiple
  /// of 5 (347 gives 345), and larger ones round down to a multiple of 10 (1234 gives 1230).
  /// </summary>
  public static int RoundPriceForStore(int inPrice) {
    if (inPrice < 1) { return 1; }
    if (inPrice <= 99) { return inPrice; }
    if (inPrice <= 999) { return Mathf.FloorToInt(inPrice / 5f) * 5;}
    return Mathf.FloorToInt(inPrice / 10f) * 10;
  }

  public static bool AllItemsFree() {
    return Game_Manager.IsGameModeFeature(Game_Manager.ModeFeatures.Market_ItemsFree);
  }

  public static bool AllItemsAccessible() {
    return Game_Manager.IsGameModeFeature(Game_Manager.ModeFeatures.Market_ItemsAvailable);
  }

  /// <summary>
  /// Exponent applied to armor protection in the armor base price.
  /// </summary>
  static float armorExpVal = 3.25f;

  /// <summary>
  /// Store stock as a list of DataObjects, optionally mirrored into a linked inventory on every add
  /// and remove. The two flags are only stored here for callers to read.
  /// </summary>
  public class ShoppingList {
    public bool DoNotRemoveOnBuy;
    public bool EnforceTier;
    public List<DataObject> myContents = new List<DataObject>();

    public int Count { get {  return myContents.Count ; } }

    private Inventory_Main linkedInventory;

    public ShoppingList() { }
    public ShoppingList(bool inDoNotRemove, bool inEnforceTier) : this() { DoNotRemoveOnBuy = inDoNotRemove; EnforceTier = inEnforceTier; }
    /// <summary>
    /// Links at construction so items added later also reach the inventory.
    /// </summary>
    public ShoppingList(Inventory_Main inInventory) : this() { LinkToInventory(inInventory); }

    public void LinkToInventory(Inventory_Main inInventory) { linkedInventory = inInventory; }

    public void AddItem    (DataObject              inItem ) { myContents.Add(inItem); if (linkedInventory != null) { linkedInventory.AddItem(inItem as Item_Data); } }
    /// <summary>
    /// The inventory gets only the Item_Data elements, as a HashSet, so duplicates collapse there
    /// while myContents keeps them.
    /// </summary>
    public void AddItems   (IEnumerable<DataObject> inItems) { myContents.AddRange(inItems); if (linkedInventory != null) { linkedInventory.AddItems(new HashSet<Item_Data>(inItems.OfType<Item_Data>())); } }
    public void RemoveItem (DataObject              inItem ) { myContents.Remove(inItem); if (linkedInventory != null) { linkedInventory.RemoveItem(inItem as Item_Data); } }
  }
}
