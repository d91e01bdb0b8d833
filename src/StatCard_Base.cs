/*
 * Stat cards are ScriptableObject assets looked up by name in a fixed order: a mod card from
 * Converter_SC, then a static registry of built-in cards filled from Resources, then a direct
 * Resources.Load under "Stats/". RegisterAllUnmoddedCardCatalogs has to run first, because the
 * lookup and list methods read the registry without a null check. When Game_Manager.ModsEnabled is
 * set, override cards replace built-in cards that have the same name. Resource folders come from
 * the type name, with "StatCard_" removed and each underscore turned into a slash.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class StatCard_Base : ScriptableObject
{
	#region ######################### OVERRIDES #########################

	/// <summary>
	/// Replaces the caller's reference with an override card that has the same name and catalog
	/// type. The ?? keeps the original when no override exists, and a null card or disabled mods
	/// leave the reference as it was.
	/// </summary>
	public static void FixForOverride<T> (ref T inCard) where T : StatCard_Base
	{
		if (inCard == null || !Game_Manager.ModsEnabled)
		{
			return;
		}

		inCard = Converter_SC.ReturnModdedCard_Override<T>(inCard.name, inCard.ReturnCatalogType()) ?? inCard;

	}

	/// <summary>
	/// Does the same lookup as FixForOverride, but returns the result instead of writing it through
	/// the reference.
	/// </summary>
	public static T ReturnCardOrOverride<T> (T inCard) where T : StatCard_Base
	{
		if (inCard == null || !Game_Manager.ModsEnabled)
		{
			return inCard;
		}

		return Converter_SC.ReturnModdedCard_Override<T>(inCard.name, inCard.ReturnCatalogType()) ?? inCard;
	}

	/// <summary>
	/// Virtual, so a subclass can have its overrides looked up under another type; by default it
	/// returns the runtime type.
	/// </summary>
	protected virtual Type ReturnCatalogType () { return GetType (); }

	#endregion

	#region ######################### RETURNS #########################

	public static StatCard_Weapon ReturnCardByName (string inName, WeaponCategories inCat)
	{
		// Weapons sit in one subfolder per category, so the path is "Weapon/" plus the category's
		// enum name.
		return ReturnCardByName_FINAL<StatCard_Weapon>(inName, "Weapon/" + inCat.ToString());
	}
	public static T ReturnCardByName<T> (WeaponCategories inCat, string inName) where T : StatCard_Weapon
	{
		return ReturnCardByName_FINAL<T>(inName, "Weapon/" + inCat.ToString());
	}
	public static StatCard_Armor ReturnCardByName (string inName, Catalog_Armor.ArmorSlots inSlot)
	{
		return ReturnCardByName_FINAL<StatCard_Armor>(inName, "Armor/" + inSlot.ToString());
	}
	public static T ReturnCardByName<T> (string inName, string inFolder) where T : StatCard_Base
	{
		// The folder goes after the type path, so the final load path is "Stats/<type
		// path>/<folder>/<name>".
		return ReturnCardByName_FINAL<T>(inName, ReturnTypeStringByCard<T>() + "/" + inFolder);
	}
	public static T ReturnCardByName<T> (string inName) where T : StatCard_Base
	{
		return ReturnCardByName_FINAL<T>(inName, ReturnTypeStringByCard<T>());
	}
	/// <summary>
	/// Unlike the override methods, this does not check Game_Manager.ModsEnabled before asking
	/// Converter_SC. The registry is keyed by exact type, so a T that is not in TypesToRegister
	/// goes straight to Resources.Load. That yields null when nothing is at the path, and an asset
	/// of another type there makes the cast throw.
	/// </summary>
	private static T ReturnCardByName_FINAL<T> (string inName, string inPath) where T : StatCard_Base
	{
		T md = Converter_SC.ReturnModdedCard<T>(inName);
		if (md == null)
		{
			md = ReturnRegisteredDefaultCard<T>(inName);
			if (md == null)
			{
				md = (T) Resources.Load("Stats/" + inPath + "/" + inName);
			}
		}
		return md;
	}

	public static T[] ReturnAllCardsByType<T> () where T : StatCard_Base
	{
		return ReturnAllCardsByType_FINAL<T>(ReturnTypeStringByCard<T>() + "/");
	}
	private static T[] ReturnAllCardsByType_FINAL<T> (string inPath) where T : StatCard_Base
	{
		// This is a fresh copy of the registry list, so the additions below never touch the
		// registry; Resources is read only when the registry holds nothing of this exact type.
		List<T> rc = ReturnAllRegisteredDefaultCards<T>();
		if (rc.Count == 0)
		{
			rc.AddRange(Resources.LoadAll<T>("Stats/" + inPath));
		}
		if (Game_Manager.ModsEnabled)
		{
			rc.AddRange(Converter_SC.ReturnAllNewModCardsByType<T>());
			// Drops every card already in the list, built-in or newly added mod card, whose name
			// matches an override, so the next line puts the override in its place. Find returns
			// the match or null, and UnityEngine.Object's implicit bool conversion turns that into
			// the predicate's result.
			rc.RemoveAll(o => Converter_SC.ReturnAllOverrideCardsByType<T>().Find(c => o != null && c.name == o.name));
			rc.AddRange(Converter_SC.ReturnAllOverrideCardsByType<T>());
		}
		return rc.ToArray();
	}



	/// <summary>
	/// Reads the registry directly and adds new mod cards of StatCard_Weapon, StatCard_Ranged and
	/// StatCard_Thrown, with no ModsEnabled check and no override replacement.
	/// </summary>
	public static StatCard_Weapon[] ReturnAllWeapons ()
	{
		List<StatCard_Weapon> rc = new List<StatCard_Weapon>();
		foreach (var card in RegisteredUnmoddedCards[typeof(StatCard_Weapon)].Values)
		{
			rc.Add(card as StatCard_Weapon);
		}
		rc.AddRange(Converter_SC.ReturnAllNewModCardsByType<StatCard_Weapon>());
		rc.AddRange(Converter_SC.ReturnAllNewModCardsByType<StatCard_Ranged>());
		rc.AddRange(Converter_SC.ReturnAllNewModCardsByType<StatCard_Thrown>());
		return rc.ToArray();
	}
	public static StatCard_WeaponAddon[] ReturnAllAddons ()
	{
		List<StatCard_WeaponAddon> rc = new List<StatCard_WeaponAddon>();
		foreach (var card in RegisteredUnmoddedCards[typeof(StatCard_WeaponAddon)].Values)
		{
			rc.Add(card as StatCard_WeaponAddon);
		}
		rc.AddRange(Converter_SC.ReturnAllNewModCardsByType<StatCard_WeaponAddon>());
		return rc.ToArray();
	}
	public static StatCard_Armor[] ReturnAllArmor ()
	{
		List<StatCard_Armor> rc = new List<StatCard_Armor>();
		foreach (var card in RegisteredUnmoddedCards[typeof(StatCard_Armor)].Values)
		{
			rc.Add(card as StatCard_Armor);
		}
		rc.AddRange(Converter_SC.ReturnAllNewModCardsByType<StatCard_Armor>());
		return rc.ToArray();
	}

	/// <summary>
	/// Loads straight from Resources, bypassing both the registry and mods.
	/// </summary>
	public static StatCard_Skill[] ReturnAllSkills (Catalog_Skills.SkillTreeTypes inCategory)
	{
		return Resources.LoadAll<StatCard_Skill>("Stats/Skill/" + inCategory.ToString() + "/");
	}

	#endregion

	#region ######################### SORTING ##############################

	public bool AmMadCard { get; set; }
	/// <summary>
	/// SortCards puts cards with this flag ahead of the rest.
	/// </summary>
	public bool AmNewCard { get; set; }

	#endregion

	#region ######################### HELPERS ##############################

	/// <summary>
	/// The outer key is the exact card type and the inner key is the asset name; the field is null
	/// until RegisterAllUnmoddedCardCatalogs runs.
	/// </summary>
	private static Dictionary<Type, Dictionary<string, StatCard_Base>> RegisteredUnmoddedCards;
	static readonly List<Type> TypesToRegister = new List<Type>
	{
		typeof(StatCard_Weapon),
		typeof(StatCard_Armor),
		typeof(StatCard_WeaponAddon),
		typeof(StatCard_Character),
		typeof(StatCard_Animation),
		typeof(StatCard_Loadout),
		typeof(StatCard_Loadout_Wardrobe),
		typeof(StatCard_Skill)
		

	};

	/// <summary>
	/// Rebuilds the registry from scratch. Weapons and armor load per enum subfolder, skipping None
	/// and NONE, and other types load from their own folder. When two assets in one type share a
	/// name, the first one loaded is kept, and only cards actually added count toward Sum. The
	/// foreach casts every asset in these folders to StatCard_Base.
	/// </summary>
	public static void RegisterAllUnmoddedCardCatalogs ()
	{
		RegisteredUnmoddedCards = new Dictionary<Type, Dictionary<string, StatCard_Base>>();
		int Sum = 0;
		string Details = "";
		foreach(var type in TypesToRegister)
		{
			RegisteredUnmoddedCards.Add(type, new Dictionary<string, StatCard_Base>());
			if (type == typeof(StatCard_Weapon))
			{
				foreach (WeaponCategories cat in Enum.GetValues(typeof(WeaponCategories)))
				{
					if (cat == WeaponCategories.None)
					{
						continue;
					}
					foreach (StatCard_Base card in Resources.LoadAll("Stats/Weapon/" + cat.ToString() + "/"))
					{
						if (!RegisteredUnmoddedCards[type].ContainsKey(card.name))
						{
							RegisteredUnmoddedCards[type].Add(card.name, card);
							Sum++;
						}
					}
				}
			}
			else if (type == typeof(StatCard_Armor))
			{
				foreach (Catalog_Armor.ArmorSlots s in Enum.GetValues(typeof(Catalog_Armor.ArmorSlots)))
				{
					if (s == Catalog_Armor.ArmorSlots.NONE)
					{
						continue;
					}
					foreach (StatCard_Base card in Resources.LoadAll("Stats/Armor/" + s.ToString() + "/"))
					{
						if (!RegisteredUnmoddedCards[type].ContainsKey(card.name))
						{
							RegisteredUnmoddedCards[type].Add(card.name, card);
							Sum++;
						}
					}
				}
			}
			else
			{
				// For example, StatCard_Loadout_Wardrobe loads from "Stats/Loadout/Wardrobe/".
				foreach (StatCard_Base card in Resources.LoadAll("Stats/" + ReturnTypeStringByCard(type) + "/"))
				{
					if (!RegisteredUnmoddedCards[type].ContainsKey(card.name))
					{
						RegisteredUnmoddedCards[type].Add(card.name, card);
						Sum++;
					}
				}
			}
			Details += "\n" + "[" + type.ToString() + "] " + RegisteredUnmoddedCards[type].Count;
		}
		Debug.Log("<color=#CCDDFF>" + "Registered " + "<color=white>" + Sum + "</color>" + " StatCards from across " + RegisteredUnmoddedCards.Count + " types."
			+ "</color> <color=grey>*CLICK FOR MORE*</color>" + Details);
	}
	/// <summary>
	/// The null check is needed because Dictionary.ContainsKey throws on a null key.
	/// </summary>
	private static T ReturnRegisteredDefaultCard<T> (string inName) where T : StatCard_Base
	{
		if (inName == null)
		{
			return null;
		}
		if (RegisteredUnmoddedCards.ContainsKey(typeof(T)))
		{
			if (RegisteredUnmoddedCards[typeof(T)].ContainsKey(inName))
			{
				return RegisteredUnmoddedCards[typeof(T)][inName] as T;
			}
		}
		return null;
	}
	private static List<T> ReturnAllRegisteredDefaultCards<T>() where T : StatCard_Base
	{
		if (RegisteredUnmoddedCards.ContainsKey(typeof(T)))
		{
			return RegisteredUnmoddedCards[typeof(T)].Values.ToList().ConvertAll(o => o as T);
		}
		return new List<T>();
	}

	/// <summary>
	/// Logs the registered names of T as a comma-separated list, with spaces turned into "__" and
	/// disabled characters skipped, so "Big Goon" becomes "Big__Goon,". Because of the &amp;&amp;
	/// short-circuit, the character cast runs only when T is a character type.
	/// </summary>
	public static void DEV_GetListOfAllVanillaType<T> () where T : StatCard_Base
	{
		string Formatted = "";
		foreach (string entry in RegisteredUnmoddedCards[typeof(T)].Keys)
		{
			if (typeof(StatCard_Character).IsAssignableFrom(typeof(T)) && !((StatCard_Character)RegisteredUnmoddedCards[typeof(T)][entry]).CharacterEnabled)
			{
				continue;
			}
			Formatted += entry + ",";
		}
		Formatted = Formatted.Replace(" ", "__");
		Debug.Log("FINAL OUTPUT:\n" + Formatted);

	}

	#endregion

	#region ### Types ###

	public static string ReturnTypeStringByCard<T>() where T : StatCard_Base
	{
		return ReturnTypeStringByCard(typeof(T));
	}
	public static string ReturnTypeStringByCard(Type t)
	{
		// For example, StatCard_Armor gives "Armor" and StatCard_Loadout_Wardrobe gives
		// "Loadout/Wardrobe".
		return t.ToString().Replace("StatCard_", "").Replace("_", "/");
	}

	/// <summary>
	/// Returns true for the card's own type and for any base type or interface of it; for example,
	/// a StatCard_Character checked against StatCard_Entity returns true.
	/// </summary>
	public bool ReturnIsType (Type inCardType)
	{
		return inCardType.IsAssignableFrom(GetType());
	}

	#endregion

	public string FullName = "";
	public string ShortName = "";
	[TextArea(1, 10)]
	public string Description = "";
}

public static class StatCardExtensions
{
	public static T OrOverride<T> (this T inCard) where T : StatCard_Base
	{
		return StatCard_Base.ReturnCardOrOverride(inCard);
	}

	public static void SortCards<T>(this List<T> inList) where T : StatCard_Base
	{
		// New cards come first, then the rest go in name order by string.CompareTo. A new "Zed"
		// sorts before an old "Axe", and two new cards sort by name.
		inList.Sort((a, b) => a.AmNewCard && !b.AmNewCard ? -1 : !a.AmNewCard && b.AmNewCard ? 1 : a.name.CompareTo(b.name));
	}
}
