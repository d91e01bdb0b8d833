/*
 * Turns mod card data, MadCard_* objects holding names as strings beside *_REF fallback objects,
 * into live StatCard_* objects and back. Each name goes through converters that first test for
 * placeholders: null or "*" picks the fallback, "", "NULL" or "NONE" picks a blank, and a list
 * starting with "EMPTY" becomes empty. Each ApplyToStatCard overload casts down and calls its base
 * pair first, then fills its own fields, so a ranged card passes through the weapon, item, entity
 * and asset steps in turn. Extract_* helpers build game structs from nested *_JSON classes. Static
 * maps keyed by type and name hold registered new and override cards and addon-group tethers.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

// This class is for converting Mad Cards into Stat Cards.
public static class Converter_SC {
	#region ON-THE-FLY CARD ASSIGNMENT

	/// <summary>
	/// Outcome of the placeholder test. Empty means the entry was written as an explicit blank.
	/// Fallback means the caller's fallback value should be used. Mod means no placeholder matched,
	/// so the string is a real name to look up. Empty has the value 0, so new() and default give
	/// Empty. Mod is set apart at 100, and CheckForForcedValues returns true exactly when the
	/// outcome is not Mod.
	/// </summary>
	private enum ForceValue {
		Empty,
		Fallback,
		Mod = 100
	}


	// Checks the input string for the usual placeholder terms which can signify a lot of things like [empty field], [null], [roots].
	// This actually expects the provided string to be valid. It will not fill in Roots unless you provide a subsequent inDefaults to reference.
	// However, this WILL tell you which default value you should use
	private static bool CheckForForcedValues(string inName, out ForceValue outUseValue) {
		// Starts at Mod so that any ordinary name reports no override. The root test must run
		// before the null-word test, because IsForcedNullValue calls ToUpper and would throw on a
		// null string. Traces: "*" gives Fallback and true, "none" gives Empty and true, "" gives
		// Empty and true, and "Sword" stays Mod and returns false.
		outUseValue = ForceValue.Mod;

		// First look for the "" Root case, as well as "*"
		if (IsForcedRootValue(inName)) {
			// Both null and the literal "*" map to Fallback. A missing field and an explicit "*"
			// therefore behave the same: the caller's fallback is used.
			outUseValue = ForceValue.Fallback;
		}

		// Now look for our word overrides "NONE" or "NULL"
		else if (IsForcedNullValue(inName)) {
			// Reached only for non-null strings. "", "NULL" and "NONE" map to Empty in any casing;
			// for example "Null" upper-cases to "NULL".
			outUseValue = ForceValue.Empty;
		}

		// Return a bool if we're overriding at all
		return outUseValue != ForceValue.Mod;
	}
	/// <summary>
	/// Comparison is done by upper-casing, so "none", "None" and "NONE" all match. Callers must
	/// screen out null first, since null.ToUpper() would throw; CheckForForcedValues does this by
	/// testing IsForcedRootValue earlier in its if/else chain.
	/// </summary>
	private static bool IsForcedNullValue(string s) {
		return s == "" || s.ToUpper() == "NULL" || s.ToUpper() == "NONE";
	}
	/// <summary>
	/// Only null and the single character "*" count as roots. An empty string is not a root here;
	/// CheckForForcedValues classifies it as Empty instead.
	/// </summary>
	private static bool IsForcedRootValue(string s) {
		return s == null || s == "*";
	}
	/// <summary>
	/// The marker counts only in the first slot. ["EMPTY", "Sword"] makes the whole list empty,
	/// while ["Sword", "EMPTY"] is not a marker and "EMPTY" is looked up as an ordinary name.
	/// Matching ignores case.
	/// </summary>
	private static bool IsForcedEmptyArray(List<string> inNames) {
		return inNames.Count >= 1 && inNames[0].ToUpper() == "EMPTY";
	}
	/// <summary>
	/// Array form of the same first-slot test; CleanStringArray uses it.
	/// </summary>
	private static bool IsForcedEmptyArray(string[] inNames) {
		return inNames.Length >= 1 && inNames[0].ToUpper() == "EMPTY";
	}


	// Checks and replaces any Root values with the correct fallbacks. Returns the cleaned array.
	public static string[] CleanStringArray(string[] inList, string[] inFallback) {
		// Check for empty array trigger first
		if (IsForcedEmptyArray(inList)) {
			// Returns a fresh zero-length array, so every later entry in the input is ignored once
			// the first one is "EMPTY".
			return new string[0];
		}

		// Look through the names and replace any missing or Root names with the backup values
		for (int i = 0; i < inList.Length; i++) {
			// Only root entries (null or "*") are replaced. "" and "NONE" stay as literal text,
			// because this method does not run the Empty branch of the placeholder test.
			if (IsForcedRootValue(inList[i])) {
				// The replacement comes from the fallback at the same index, or "" when the
				// fallback is shorter. Example: input ["*", "Hi", null] with fallback ["A", "B"]
				// becomes ["A", "Hi", ""].
				inList[i] = inFallback.Length > i ? inFallback[i] : "";
			}
		}
		// Returns the very array it was given, edited in place. Any other holder of that array
		// sees the replacements too.
		return inList;
	}
	/// <summary>
	/// Lookup function that maps a name to an asset, usually one of the Storage_GameAssets loaders.
	/// Returning null signals "not found", which lets the converter try the library storage and
	/// then the fallback.
	/// </summary>
	public delegate T AssetFinder<T>(string inName);
	// Converts a single name into a GameObject from either the MASTER library or the provided Library storage, and returns the fallback if nothing is found
	public static T ConvertToGameAsset<T>(string inName, T inFallback, AssetFinder<T> inFinder) where T : UnityEngine.Object {
		// Same resolution as the four-argument form, with no LibraryStorage, so only the finder is
		// tried before falling back.
		return ConvertToGameAsset(inName, inFallback, inFinder, null);
	}
	/// <summary>
	/// Resolution order: placeholder test, then the finder, then the named LibraryStorage when one
	/// is given, then inFallback. Example: "Casing_A" unknown to the finder but held in inStorage
	/// returns the stored object; a name found nowhere returns inFallback.
	/// </summary>
	public static T ConvertToGameAsset<T>(string inName, T inFallback, AssetFinder<T> inFinder, LibraryStorage inStorage) where T : UnityEngine.Object {
		// Check for override placeholders
		if (CheckForForcedValues(inName, out ForceValue ret)) {
			// A placeholder stops the lookup at once. "*" or null returns inFallback. "", "NULL"
			// or "NONE" returns null even when a fallback exists, which is how a mod blanks out a
			// field.
			return ret == ForceValue.Fallback ? inFallback : null;
		}

		// First try the Master find call
		var game = inFinder(inName);

		// Second try in the Library
		if (game == null && inStorage != null)
			game = inStorage.ReturnObjectByName<T>(inName);

		// Return success of fail
		return (game != null ? game : inFallback);
	}


	/// <summary>
	/// Overload with no library storage; each name is resolved by the finder alone before falling
	/// back.
	/// </summary>
	public static List<T> ConvertToGameAssets<T>(List<string> inNames, List<T> inList_Fallback, AssetFinder<T> inFinder) where T : class {
		return ConvertToGameAssets<T>(inNames, inList_Fallback, inFinder, null);
	}
	/// <summary>
	/// Builds the list entry by entry, with the fallback list aligned by index. Trace with names
	/// ["Rock", "*", "NONE", "Missing"] and fallback [A, B, C]. "Rock" is found and added. "*"
	/// takes B. "NONE" has a fallback slot at index 2, so it is promoted to Mod and null is added
	/// to keep its place. "Missing" is not found and has no fallback slot at index 3, so it is
	/// dropped. Result: [Rock, B, null].
	/// </summary>
	public static List<T> ConvertToGameAssets<T>(List<string> inNames, List<T> inList_Fallback, AssetFinder<T> inFinder, LibraryStorage inStorage) where T : class {
		// Return failure if we have nothing
		if (inNames == null || inNames.Count == 0) {
			// Returns the fallback list object itself, not a copy, so the result and the source
			// share one list.
			return inList_Fallback != null ? inList_Fallback : new List<T>();
		}

		// Check for empty array trigger first
		if (IsForcedEmptyArray(inNames)) {
			// First entry "EMPTY" produces a fresh empty list whatever follows it.
			return new List<T>();
		}

		// The list
		var newList = new List<T>();

		// Convert the the name list into their counterparts, then CONVERT the ENTIRE LIST into specific game objects.
		for (int i = 0; i < inNames.Count; i++) {
			// Grab the name and reset the converted element
			var cur_Name = inNames[i];
			T converting = null; // Allow null since we can have null entries on purpose (where StatCards throw them out)


			// Check for override placeholders
			ForceValue ret = new();
			// For a real name the out value stays Mod, so a successful lookup below is added
			// unchanged. Only placeholders skip the lookup.
			if (!CheckForForcedValues(cur_Name, out ret)) {

				// Grab the item!
				converting = inFinder(cur_Name);

				// Second try in the Library
				if ((converting == null || converting == default) && inStorage != null) {
					// Second source: the named library storage, tried only when the finder gave
					// nothing.
					converting = inStorage.ReturnObjectByName<T>(cur_Name);
				}


				// If we're not null, then continue adding us.
				if (converting == null || converting == default(T)) {
					// Nope! Trigger a fallback attempt
					ret = ForceValue.Fallback;
				}
			}

			// Grab the fallback list value in either case
			if (inList_Fallback != null && i < inList_Fallback.Count) {
				// Fallback override
				if (ret == ForceValue.Fallback) {
					// Both "*" or null entries and failed lookups land here and take the fallback
					// entry at the same index. If that entry is itself null, it is dropped by the
					// add test below.
					converting = inList_Fallback[i];
				}
				// Empty convert, fall through to the typical mod convert
				else if (ret == ForceValue.Empty) {
					// An Empty entry that has a fallback slot is turned into Mod so that a null is
					// added in its position. An Empty entry beyond the fallback's length stays
					// Empty and is skipped.
					ret = ForceValue.Mod;
				}
			}


			// Now HERE... we're considering EMPTY since NULL will have already been returned without us getting here.
			if (converting != null || ret == ForceValue.Mod)
				newList.Add(converting);


		}


		// Return our end list.
		return newList;
	}



	// Converts from String to Stat Card, just in this class for easy access to fallback, or if someone doesn't know where to find it.
	public static T ConvertToStatCard<T>(string inName, T inFallback = null) where T : StatCard_Base {
		// Check for override placeholders
		if (CheckForForcedValues(inName, out ForceValue ret)) {
			// Same placeholder rule as the asset converter: "*" or null returns inFallback, and
			// "", "NULL" or "NONE" returns null. With the default null fallback, any placeholder
			// yields null.
			return ret == ForceValue.Fallback ? inFallback : null;
		}

		// Grab the item!
		var item = StatCard_Base.ReturnCardByName<T>(inName);

		// Now, if we even can...convert!
		if (item == null)
			item = inFallback;

		// Return our new combo card
		return item;
	}


	// Converts from String List-to List (as opposed to Object-to-object) to Stat Card, just in this class for easy access to fallback, or if someone doesn't know where to find it.
	public static List<T> ConvertToStatCardList<T>(List<string> inList_Strings, List<T> inList_Fallback) where T : StatCard_Base {
		// Default form removes every null from the result.
		return ConvertToStatCardList(inList_Strings, inList_Fallback, true);
	}
	/// <summary>
	/// Same per-entry rules as ConvertToGameAssets, but looks names up with
	/// StatCard_Base.ReturnCardByName, and clearNulls controls blanks. With clearNulls false, an
	/// Empty entry keeps a null slot even with no fallback at that index. With clearNulls true, all
	/// nulls are stripped at the end. Example: ["Rock", "*", "NONE"] with fallback [A, B] gives
	/// [Rock, B, null] when false and [Rock, B] when true.
	/// </summary>
	public static List<T> ConvertToStatCardList<T>(List<string> inList_Strings, List<T> inList_Fallback, bool clearNulls) where T : StatCard_Base {
		// Return failure if we have nothing
		if (inList_Strings == null || inList_Strings.Count == 0) {
			// Returns the fallback list as-is, same instance and unfiltered, even when clearNulls
			// is true.
			return inList_Fallback != null ? inList_Fallback : new List<T>();
		}

		// Check for empty array trigger first
		if (IsForcedEmptyArray(inList_Strings)) {
			// First entry "EMPTY" yields a fresh empty list.
			return new List<T>();
		}


		// The list
		var newList = new List<T>();

		// Convert the the name list into their counterparts, then CONVERT the ENTIRE LIST into specific game objects.
		for (int i = 0; i < inList_Strings.Count; i++) {
			// Grab the name and reset the converted element
			var cur_Name = inList_Strings[i];
			T converting = null; // Allow null since we can have null entries on purpose (where StatCards throw them out)


			// Check for override placeholders
			ForceValue ret = ForceValue.Empty;
			// The Empty start value is always replaced by the out parameter; it only satisfies
			// definite assignment.
			if (!CheckForForcedValues(cur_Name, out ret)) {

				// Grab the item
				converting = StatCard_Base.ReturnCardByName<T>(cur_Name);



				// Now, if we even can...convert! Fallback failure if we are simply missing the name
				if (converting == null)
					ret = ForceValue.Fallback;
			}


			// Grab the fallback list value in either case
			if (inList_Fallback != null && i < inList_Fallback.Count) {
				// Fallback override
				if (ret == ForceValue.Fallback) {
					// Placeholder roots and names the lookup missed take the fallback card at the
					// same index.
					converting = inList_Fallback[i];
				}
				// Empty convert
				else if (ret == ForceValue.Empty) {
					// Mod forces the null to be added; with clearNulls true it is removed again at
					// the end, so this only keeps slots when clearNulls is false.
					ret = ForceValue.Mod;
				}


				// Fall through intentionally to the next comparison
			}

			// Now HERE... we're considering EMPTY since NULL will have already been returned without us getting here.
			if (converting != null || ret == ForceValue.Mod || (!clearNulls && ret == ForceValue.Empty))
				newList.Add(converting);
		}

		// Remove all null entries from the list
		if (clearNulls)
			newList.RemoveAll(o => o == null);


		// Return our end list.
		return newList;
	}



	#region ENUMS AREA

	// Converting a string into an enum... Keep this out of larger functions so we don't have to rebuild it every time (extra processing)
	public static bool ConvertToEnum<T>(string inString, out T outEnum, bool customEnums) where T : struct, IConvertible {
		// First check the master enums (which covers casing into their written names)
		if (Enum.TryParse(inString, out outEnum)) {
			// This overload of Enum.TryParse is case-sensitive, so "fire" does not match a member
			// named Fire. It also accepts numeric strings, so "3" parses even if no member has the
			// value 3.
			return true;
		}


		// Then check the custom enums if we have a dictionary for it
		if (customEnums) {
			// Names the standard parse rejects are passed to
			// Storage_GameAssets.RegisterAndReturnCustomEnum, and its bool and out value become
			// this method's result.
			return Storage_GameAssets.RegisterAndReturnCustomEnum(inString, out outEnum);
		}

		// Failure
		return false;
	}
	// Same as above, here if you don't need extra details or may not expect failure
	public static T ConvertToEnum<T>(string inString, T inFallback, bool customEnums = false) where T : struct, IConvertible {
		// Unlike the string and asset converters, this does no placeholder test. "*" or "NONE" go
		// straight to TryParse, so "NONE" resolves when the enum has a member spelled NONE, such
		// as the BonusType.NONE used as a fallback below.
		if (ConvertToEnum<T>(inString, out T ret, customEnums)) {
			return ret;
		}

		// Used when parsing fails, including for a null string, which TryParse rejects.
		return inFallback;
	}


	// Converts from String vector-To-Enum vector
	public static List<T> ConvertToEnumList<T>(List<string> inList_Strings, IEnumerable<T> inList_Fallback, bool customEnums = false) where T : struct, IConvertible {
		// Return failure if we have nothing
		if (inList_Strings == null || inList_Strings.Count == 0) {
			// Unlike the other list converters, this returns a new list copied from the fallback,
			// so the caller never shares the fallback instance.
			return inList_Fallback == null ? new List<T>() : new List<T>(inList_Fallback);
		}

		// Check for empty array trigger first
		if (IsForcedEmptyArray(inList_Strings)) {
			// First entry "EMPTY" yields a fresh empty list.
			return new List<T>();
		}




		// The list
		var newList = new List<T>();

		// Convert the the name list into their counterparts, then CONVERT the ENTIRE LIST into specific game objects.
		for (int i = 0; i < inList_Strings.Count; i++) {
			// We've already checked for emptys in the input key previously

			// Checked the target string as an enum, fall back otherwise.
			if (!CheckForForcedValues(inList_Strings[i], out ForceValue ret) && ConvertToEnum(inList_Strings[i], out T outEnum, customEnums)) {
				// Placeholders short-circuit before parsing and fall to the index-aligned
				// fallback, as do names that fail to parse. Entries with no fallback at their
				// index are dropped. Example: ["Fire", "*", "Bogus"] with fallback [Ice, Shock]
				// gives [Fire, Shock].
				newList.Add(outEnum);
			}
			else if (inList_Fallback != null && i < inList_Fallback.Count())
				newList.Add(inList_Fallback.ElementAt(i));
		}


		// Return our end list.
		return newList;
	}



	#endregion




	// Sends out delegates to extract a proper internal List form from an externalized List struct
	public delegate T ExtractAction_List<T, O>(O inList_Names);

	/// <summary>
	/// Maps each JSON entry to its game struct with inAction and collects the results. It is the
	/// common path for every nested list in the Apply and Extract methods. With a null fallback it
	/// returns a non-null list in every case, so callers can chain ToArray directly.
	/// </summary>
	public static List<T> Extract_List<T, O>(List<O> inList_Convert, List<T> inList_Fallback, ExtractAction_List<T, O> inAction) {
		// If no list is given, then send back our fallback or an empty list if it wasn't given
		if (inList_Convert == null || inList_Convert.Count == 0) {
			// Missing or empty input returns the fallback instance itself, or a new empty list
			// when no fallback was given.
			return inList_Fallback != null ? inList_Fallback : new List<T>();
		}


		// Create the list
		var newList = new List<T>();
		foreach (var item in inList_Convert) {
			// Null JSON entries are skipped, so inAction is only called with non-null input.
			if (item != null)
				newList.Add(inAction.Invoke(item));
		}

		// Return the list unless only single and Null entry. The user is trying to clear all triggers
		if (newList.Count == 1 && newList[0] == null) {
			// A result holding exactly one null is read as a request to clear the list. For
			// example, a single entry whose extractor returns null gives an empty list. With more
			// than one entry, nulls are kept.
			return new List<T>();
		}

		return newList;
	}

	#region FELLS - CREATING COMPLEX AND EXTERNAL OBJECTS


	/// <summary>
	/// Armor picks use clearNulls false with no fallback. "NONE" or "" entries keep a null slot,
	/// while "*" entries and unknown names disappear. Example: ["Helmet", "NONE", "*"] gives
	/// [Helmet card, null] when Helmet exists. Tints and indices are copied unchanged.
	/// </summary>
	public static UniformWearable Extract_Uniform(UniformWearable_JSON inConvert) {
		return new UniformWearable() {
			ArmorPicks = new ArmorList() {
				Armor = ConvertToStatCardList<StatCard_Armor>(inConvert.ArmorPicks, null, false)
			},
			Tint = inConvert.TintPrimary,
			Tint2 = inConvert.TintSecondary,
			Glass = inConvert.TintGlass,
			AltMaterialIndex = inConvert.AltMaterial,
			AltMeshIndex = inConvert.AltMesh
		};
	}


	/// <summary>
	/// Type is parsed without custom enums and becomes BonusType.NONE when it fails; the other
	/// fields are copied as given.
	/// </summary>
	public static BonusStats Extract_BonusStats(BonusStats_JSON inConvert) {
		return new BonusStats() {
			Name = inConvert.Name,
			Description = inConvert.Description,
			Type = ConvertToEnum(inConvert.Type, BonusType.NONE),
			Amount = inConvert.Amount,
			amPercent = inConvert.AmPercent,
			markAsGood = inConvert.ShowAsGood
		};
	}

	private static DeathEvents Extract_DeathEvents(DeathEvents_JSON inConvert) {
		// ChanceToFail is the complement of the JSON Chance, clamped to 0..1. Chance 0.75 gives
		// 0.25, Chance 1.5 gives 0 (from -0.5), and an unset Chance of 0 gives 1. DestroyArmor
		// allows custom enum names, while PreventRegen does not; unparsed entries are dropped
		// because both fallbacks are empty lists. Card fields have no fallback, so placeholders or
		// unknown names leave them null.
		return new DeathEvents() {
			PreventRegen = ConvertToEnumList(inConvert.PreventRegen, new List<DeathFlags>(), false),
			ChanceToFail = Mathf.Clamp01(1f - inConvert.Chance),
			RegenMaxHealth = inConvert.RegenHealth,
			ReplaceFinalCorpus = ConvertToStatCard<StatCard_Corpus>(inConvert.ReplaceCorpus),
			RezInertRagdoll = inConvert.InertRagdoll,
			Invincibility = inConvert.InvincibileTime,
			InvincibilityType = ConvertToEnum(inConvert.InvincibleType, DeathEvents.InvincibilityTypes.Unbreakable),
			DestroyLinkedArmor = ConvertToEnumList<Catalog_Armor.ArmorSlots>(inConvert.DestroyArmor, new List<Catalog_Armor.ArmorSlots>(), true),
			GiveSkills = ConvertToStatCard<StatCard_SkillGroup>(inConvert.GiveSkills),
			RecoverAnimation = ConvertToStatCard<StatCard_Animation>(inConvert.RecoveryAnimation),
			playSFX = inConvert.RezSFX,
			FlashColor = inConvert.FlashColor,
			FlashTimes = inConvert.FlashTimes,
			Retries = inConvert.Retries,
			PreventDeathAnimation = inConvert.PreventDeathAnimation,
			NoAdvanceOnFail = inConvert.NoAdvanceOnFail,
			LastCorpusOnly = inConvert.LastCorpusOnly
		};
	}

	// Returns a reskin whose new material is loaded through the master assets path
	private static StatCard_Entity.Reskin Extract_Reskin(Reskin_JSON inConvert) {
		// Old is kept as text. New goes straight to LoadMaterial without a placeholder test, so
		// "*" is passed on as a material name.
		return new StatCard_Entity.Reskin() {
			Old = inConvert.Old,
			New = Storage_GameAssets.LoadMaterial(inConvert.New)
		};
	}


	// Auxillary chain command
	private static StatCard_Character.MaterialSwaps Extract_MaterialSwaps(MaterialSwap_JSON inConvert) {
		// Materials are looked up by LoadMaterial and then the AltMaterials library, with no
		// fallback, so unresolved and blank entries are left out. Parts are parsed as ModelParts,
		// and names that fail are dropped. Each array is filtered on its own, so their lengths
		// follow their own inputs.
		return new StatCard_Character.MaterialSwaps() {
			materials = ConvertToGameAssets(inConvert.Materials, null, Storage_GameAssets.LoadMaterial, LibraryStorageList.Library.AltMaterials).ToArray(),
			parts = ConvertToEnumList<ModelParts>(inConvert.AssignedParts, new List<ModelParts>()).ToArray()
		};
	}

	private static Buffs_Manager.BuffData Extract_BuffData(BuffData_JSON inConvert) {
		// Effect falls back to None. Chance is clamped so that 1.3 becomes 1 and -0.2 becomes 0.
		// Duration is copied unchanged.
		return new Buffs_Manager.BuffData() {
			myEffect = ConvertToEnum(inConvert.Effect, Buffs_Manager.BuffEffects.None),
			myChance = Mathf.Clamp01(inConvert.Chance),
			myDuration = inConvert.Duration
		};
	}

	// Get our animations
    private static AnimationPair Extract_AnimationPair(AnimationPair_JSON inConvert) {
		// Each clip is tried through LoadAnim, then the AnimClips library. The fallback is null,
		// so any placeholder or unknown clip name leaves that side null.
		return new AnimationPair() {
			Leader = ConvertToGameAsset(inConvert.Clip1, null, Storage_GameAssets.LoadAnim, LibraryStorageList.Library.AnimClips),
			Target = ConvertToGameAsset(inConvert.Clip2, null, Storage_GameAssets.LoadAnim, LibraryStorageList.Library.AnimClips),
			SizeDifferenceSpeed = inConvert.SizeModsSpeed
		};
	}
	private static AnimationPairBasic Extract_AnimationPairBasic(AnimationPair_JSON inConvert) {
		// Same clip lookups as Extract_AnimationPair, for the pair type that carries no speed
		// flag.
		return new AnimationPairBasic() {
			Leader = ConvertToGameAsset(inConvert.Clip1, null, Storage_GameAssets.LoadAnim, LibraryStorageList.Library.AnimClips),
			Target = ConvertToGameAsset(inConvert.Clip2, null, Storage_GameAssets.LoadAnim, LibraryStorageList.Library.AnimClips),
		};
	}


	private static StageCharacterSet Extract_StageCharacterSet(StageCharacterSet_JSON inConvert) {
		// Three independent card lookups with no fallback; any missing name leaves its field null.
		return new StageCharacterSet() {
			MyCharacter = ConvertToStatCard<StatCard_Character>(inConvert.Character),
			DefaultLoadout = ConvertToStatCard<StatCard_Loadout>(inConvert.Loadout),
			DefaultWardrobe = ConvertToStatCard<StatCard_Loadout_Wardrobe>(inConvert.Wardrobe)
		};
	}



	#region --WaveSpawnBasics--
	private static SingleCharacter Extract_SingleCharacter(SingleCharacter_JSON inConvert) {
		// The throwable is resolved as a general weapon card and then cast with as, so a name that
		// matches a non-thrown weapon gives null. Gear uses the default list converter, which
		// strips nulls.
		return new SingleCharacter() {
			Type = ConvertToStatCard<StatCard_Character>(inConvert.Type),
			SerialNumber = inConvert.SerialNumber,
			Weapon = ConvertToStatCard<StatCard_Weapon>(inConvert.Weapon),
			Sidearm = ConvertToStatCard<StatCard_Weapon>(inConvert.Sidearm),
			Throwable = ConvertToStatCard<StatCard_Weapon>(inConvert.Throwable) as StatCard_Thrown,
			Key = ConvertToStatCard<StatCard_Collectible>(inConvert.Key),
			Gear = ConvertToStatCardList<StatCard_Armor>(inConvert.Gear, null)
		};
	}
	private static WaveCharacter Extract_WaveCharacter(WaveCharacter_JSON inConvert) {
		// GenerationScale is clamped into 0..1, so 1.4 becomes 1. Total is copied unchanged.
		return new WaveCharacter() {
			Type = ConvertToStatCard<StatCard_Character>(inConvert.Type),
			Total = inConvert.Total,
			GenerationScale = Mathf.Clamp01(inConvert.GenerationScale)
		};
	}


	private static WaveCharacter_Arena Extract_WaveCharacter_Arena(WaveCharacter_JSON inConvert) {
		// Reuses the plain wave-character extraction on the same JSON object and adds the per-wave
		// unit growth, which only arena waves read.
		return new WaveCharacter_Arena() {
			UnitType = Extract_WaveCharacter(inConvert),
			AddUnitsPerWave = inConvert.AddUnitsPerWave
		};
	}

	private static WaveSquad Extract_WaveSquad(WaveSquad_JSON inConvert) {
		// Squad members go through Extract_List, so a null or empty UnitSpawn gives an empty list.
		return new WaveSquad() {
			SpawnOrder = inConvert.SpawnOrder,
			UnitSpawn = Extract_List(inConvert.UnitSpawn, null, Extract_SingleCharacter)
		};
	}

	private static WeaponDraft Extract_WeaponDraft(WeaponDraft_JSON inConvert) {
		// Unknown draft type strings become DraftTypes.None.
		return new WeaponDraft() {
			Type = ConvertToEnum(inConvert.Type, WeaponDraft.DraftTypes.None),
			SquadNumber = inConvert.SquadNumber
		};
	}
	private static WeaponLoadout Extract_WeaponLoadout(WeaponLoadout_JSON inConvert) {
		// Resolves the loadout card by name; a missing name leaves it null while Count is still
		// copied.
		return new WeaponLoadout() {
			Loadout = ConvertToStatCard<StatCard_Loadout>(inConvert.Loadout),
			Count = inConvert.Count
		};
	}



	private static WaveSpawn Extract_WaveSpawn(WaveSpawn_JSON inConvert) {
		// Each nested list goes through Extract_List with a null fallback, so absent JSON lists
		// become empty lists, never null.
		return new WaveSpawn() {
			MaxSquadSize = inConvert.MaxSquadSize,
			MaxUnitCount = inConvert.MaxUnitCount,
			UnitTypes = Extract_List(inConvert.UnitTypes, null, Extract_WaveCharacter),
			WeaponStock = Extract_List(inConvert.WeaponStock, null, Extract_WeaponLoadout),
			WeaponStock_RandomSeed = inConvert.WeaponStock_RandomSeed,
			WeaponDrafts = Extract_List(inConvert.WeaponDrafts, null, Extract_WeaponDraft),
			Bosses = Extract_List(inConvert.Bosses, null, Extract_SingleCharacter),
			CustomSquads = Extract_List(inConvert.CustomSquads, null, Extract_WaveSquad)
		};
	}
	private static Arena_Wave_Sequence Extract_ArenaWaveSequence(ArenaWave_JSON inConvert) {
		// Units and Bosses are built as lists and then turned into arrays. With a null fallback
		// Extract_List never returns null, so ToArray is always reached on a list.
		return new Arena_Wave_Sequence() {
			Cash = inConvert.Cash,
			XP = inConvert.XP,
			WaveMult_Cash = inConvert.WaveMult_Cash,
			WaveMult_XP = inConvert.WaveMult_XP,
			TotalWaves = inConvert.TotalWaves,
			Units = Extract_List(inConvert.Units, null, Extract_WaveCharacter_Arena).ToArray(),
			Bosses = Extract_List(inConvert.Bosses, null, Extract_SingleCharacter).ToArray()
		};
	}
	#endregion

	#endregion
	#endregion





	#region NEW DICTIONARY OF CARDS
	// Lists of stuff
	static Dictionary<Type, Dictionary<string, StatCard_Base>> MasterList_NewCards = new Dictionary<Type, Dictionary<string, StatCard_Base>>();
	/// <summary>
	/// Two-level registries shared by all callers: card type, then card name, then card.
	/// MasterList_NewCards, declared just above, holds cards that add something new.
	/// MasterList_Overrides holds cards registered with an original card to replace. Both live
	/// until ClearAllModdedCards is called.
	/// </summary>
	static Dictionary<Type, Dictionary<string, StatCard_Base>> MasterList_Overrides = new Dictionary<Type, Dictionary<string, StatCard_Base>>();

	// Registers a New Card into the Mod Dictionary for easy access.
	public static bool RegisterCard(StatCard_Base inCard, Type cardType, StatCard_Base originalCard) {
		// Unity's bool conversion is false for a null or destroyed object. So passing an existing
		// original routes the card to the override map, and anything else routes it to the
		// new-card map.
		var l = originalCard ? MasterList_Overrides : MasterList_NewCards;
		// Check for the right dictionary
		if (!l.ContainsKey(cardType)) {
			// Creates the inner name map the first time a type is seen.
			l.Add(cardType, new Dictionary<string, StatCard_Base>());
		}


		// Now attempt to find the card by name in the subdic
		if (!l[cardType].ContainsKey(inCard.name)) {
			// ...found nothing, create the new entry
			l[cardType].Add(inCard.name, inCard);
		}
		else {
			// ...found something, overwrite
			l[cardType][inCard.name] = inCard;
		}


		// Rich-text log in the console. The final argument is the log context object, so an
		// override entry links back to its original card, while new cards pass null.
		Debug.Log($"<color=#BB89DD>Registered</color> <color={(originalCard ? "#AAFFCC>OVERRIDE" : "#AACCFF>NEW")}</color> Card <color=white>{inCard.name}</color> as (<color=#BBFFBB>{cardType}</color>)", originalCard);
		// Returns true in every case; a name already present is overwritten, not refused.
		return true;
	}

	// Convert a name into a card
	public static T ReturnModdedCard<T>(string inName) where T : StatCard_Base {
		// Searches new cards first and overrides second. If a name exists in both maps, the new
		// card wins.
		var ret = ReturnModdedCard_New<T>(inName);
		if (ret == null) {
			ret = ReturnModdedCard_Override<T>(inName);
		}
		return ret;
	}

	// Check NEW cards
	private static T ReturnModdedCard_New<T>(string inName) where T : StatCard_Base {
		// Matches only under the exact key typeof(T). A card registered under StatCard_Ranged is
		// not found by ReturnModdedCard<StatCard_Weapon>. A null name returns null.
		if (inName != null && MasterList_NewCards.ContainsKey(typeof(T)) && MasterList_NewCards[typeof(T)].ContainsKey(inName)) {
			return MasterList_NewCards[typeof(T)][inName] as T;
		}
		return null;
	}

	// Check OVERRIDE cards
	private static T ReturnModdedCard_Override<T>(string inName) where T : StatCard_Base {
		// Narrows the public two-argument form to the type key typeof(T).
		return ReturnModdedCard_Override<T>(inName, typeof(T));
	}

	public static T ReturnModdedCard_Override<T>(string inName, Type cardType) where T : StatCard_Base {
		if (inName != null && MasterList_Overrides.ContainsKey(cardType) && MasterList_Overrides[cardType].ContainsKey(inName)) {
			// Lets a caller search under a stored type key other than T. The as cast returns null
			// when the stored card is not a T.
			return MasterList_Overrides[cardType][inName] as T;
		}
		return null;
	}

	// Return a list of all NEW cards in the Master Listing
	public static List<T> ReturnAllNewModCardsByType<T>() where T : StatCard_Base {
		// Snapshot of every new card stored under typeof(T).
		return ReturnByTypeFromList<T>(MasterList_NewCards);
	}
	// Return a list of all OVERRIDE cards in the Master Listing
	public static List<T> ReturnAllOverrideCardsByType<T>() where T : StatCard_Base {
		// Snapshot of every override card stored under typeof(T).
		return ReturnByTypeFromList<T>(MasterList_Overrides);
	}
	/// <summary>
	/// Copies the inner map's values into a new list and casts each one with as, so an entry that
	/// is not a T appears as null. A missing or empty type entry returns a fresh empty list.
	/// </summary>
	private static List<T> ReturnByTypeFromList<T>(Dictionary<Type, Dictionary<string, StatCard_Base>> inList) where T : StatCard_Base {
		// Create a blank list
		if (!inList.ContainsKey(typeof(T)) || inList[typeof(T)].Count == 0) {
			return new List<T>();
		}
		// Gather all from the typed Dic entry in the master
		List<StatCard_Base> interimList = new List<StatCard_Base>(inList[typeof(T)].Values.ToList());

		// interimList.Where.Select. I don't want to LINQ it at all. LINQ does some wild shit you cannot account for in code. Bad!
		// This gives a List of the item type we want by directly converting each unit individually in place (no background shenanigans).
		return interimList.ConvertAll((StatCard_Base a) => (a as T));
	}
	// Clears all stored memory
	public static void ClearAllModdedCards() {
		// Resets every registry, including the tether map, whose groups are built from modded
		// addon-group cards.
		MasterList_Overrides.Clear();
		MasterList_NewCards.Clear();
		SubList_AddonGroupTether.Clear();
	}

	#endregion






	#region CLONE CARDS
	/// <summary>
	/// Unity's Instantiate copies the card object and gives the copy a name ending in "(Clone)".
	/// The name is reset because the registries and ReturnModdedCard look cards up by name.
	/// </summary>
	public static T CloneCard<T>(T inCard, string inName) where T : StatCard_Base {
		// Clone the outbound remap
		T targ = MonoBehaviour.Instantiate(inCard);
		targ.name = inName;

		// Return our guy
		return targ;
	}
	/// <summary>
	/// Creates a blank card with the type's default values, named so it can be registered and found
	/// by name.
	/// </summary>
	public static T NewCard<T>(string inName) where T : StatCard_Base {
		// Clone the outbound remap
		T targ = ScriptableObject.CreateInstance<T>();
		targ.name = inName;

		// Return our guy
		return targ;
	}
	#endregion




	#region ASSET



	/// <summary>
	/// Root of every ApplyToMadCard chain: copies the object name and display texts into the Mad
	/// Card. Filename carries the object name that the registries are keyed by.
	/// </summary>
	public static void ApplyToMadCard(MadCard_ASSET inMadCard, StatCard_Base inBase) {
		inMadCard.Filename = inBase.name;
		inMadCard.Name = inBase.FullName;
		inMadCard.NameShort = inBase.ShortName;
		inMadCard.Description = inBase.Description;
	}
	/// <summary>
	/// Root of every ApplyToStatCard chain. Setting name here decides the key that a later
	/// RegisterCard uses.
	/// </summary>
	public static void ApplyToStatCard(StatCard_Base inBase, MadCard_ASSET inMadCard) {
		inBase.name = inMadCard.Filename;
		inBase.FullName = inMadCard.Name;
		inBase.ShortName = inMadCard.NameShort;
		inBase.Description = inMadCard.Description;
	}
	#endregion



	#region ENTITY
	/// <summary>
	/// Each derived pair casts both arguments to their base types, which picks the base overload at
	/// compile time, then adds its own fields. Shared fields are therefore always written first.
	/// </summary>
	public static void ApplyToMadCard(MadCard_ENTITY inMadCard, StatCard_Entity inEntity) {
		ApplyToMadCard((MadCard_ASSET)inMadCard, (StatCard_Base)inEntity);
		inMadCard.ObjRef_REF = inEntity.myRef;
	}
	/// <summary>
	/// The entity reference keeps its current value when ObjRef_REF is null.
	/// </summary>
	public static void ApplyToStatCard(StatCard_Entity inEntity, MadCard_ENTITY inMadCard) {
		ApplyToStatCard((StatCard_Base)inEntity, (MadCard_ASSET)inMadCard);
		inEntity.myRef = inMadCard.ObjRef_REF ?? inEntity.myRef;
		// Reskins have no REF fallback, so an absent or empty list replaces the entity's reskins
		// with an empty list.
		inEntity.Reskins = Extract_List(inMadCard.Reskins, null, Extract_Reskin);
	}
	#endregion


	#region ITEM
	/// <summary>
	/// Item fields are copied straight into their *_REF slots, giving the later StatCard pass
	/// something to fall back to.
	/// </summary>
	public static void ApplyToMadCard(MadCard_ITEM inMadCard, StatCard_Item inItem) {
		ApplyToMadCard((MadCard_ENTITY)inMadCard, (StatCard_Entity)inItem);
		inMadCard.BreakObj_REF = inItem.DestroyedRef;
		inMadCard.Weight = inItem.Weight;
		inMadCard.Size = inItem.Size;
		inMadCard.Tier = inItem.Tier;
		inMadCard.Genre_REF = inItem.Genre;
		inMadCard.Store_REF = inItem.ForSale;
		inMadCard.CustomPrice = inItem.CustomPrice;
		inMadCard.MenuIcon_REF = inItem.MenuIcon;
		inMadCard.Buffs_REF = inItem.myBuffs;
	}
	public static void ApplyToStatCard(StatCard_Item inItem, MadCard_ITEM inMadCard) {
		ApplyToStatCard((StatCard_Entity)inItem, (MadCard_ENTITY)inMadCard);
		// The break object is looked up by LoadGameObject only, with no library. "*" keeps
		// BreakObj_REF, and "NONE" clears it to null.
		inItem.DestroyedRef = ConvertToGameAsset(inMadCard.BreakObj, inMadCard.BreakObj_REF, Storage_GameAssets.LoadGameObject);
		inItem.Weight = inMadCard.Weight;
		inItem.Size = inMadCard.Size;
		inItem.Tier = inMadCard.Tier;
		// Genre accepts custom enum names; Store is parsed only against the built-in enum.
		inItem.Genre = ConvertToEnum(inMadCard.Genre, inMadCard.Genre_REF, true);
		inItem.ForSale = ConvertToEnum(inMadCard.Store, inMadCard.Store_REF);
		inItem.CustomPrice = inMadCard.CustomPrice;
		inItem.MenuIcon = ConvertToGameAsset(inMadCard.MenuIcon, inMadCard.MenuIcon_REF, Storage_GameAssets.LoadSprite);
		// Buffs keep the REF list when the JSON list is missing or empty.
		inItem.myBuffs = Extract_List(inMadCard.Buffs, inMadCard.Buffs_REF, Extract_BonusStats);
	}
	#endregion

	#region WEAPON
	/// <summary>
	/// Melee and common weapon fields go into their *_REF slots. The execution arrays are copied
	/// into lists because the Mad Card side stores lists.
	/// </summary>
	public static void ApplyToMadCard(MadCard_Melee inMadCard, StatCard_Weapon inWeapon) {
		ApplyToMadCard((MadCard_ITEM)inMadCard, (StatCard_Item)inWeapon);
		inMadCard.Category_REF = inWeapon.Category;
		inMadCard.Traits_REF = inWeapon.Traits;
		inMadCard.Scale = inWeapon.Scale;
		inMadCard.UsageAnimation_REF = inWeapon.UsageAnimation;
		inMadCard.UsageAnimation2Hand_REF = inWeapon.UsageAnimation2xHand;
		inMadCard.UsageAnimationDual_REF = inWeapon.UsageAnimationDual;
		inMadCard.UsageAnimationLevel = inWeapon.UseageAnim_CoreLevelRequired;
		inMadCard.ThrowAnimation_REF = inWeapon.ThrowAnimation;
		inMadCard.PistolWhip_REF = inWeapon.PistolWhipOverride;
		inMadCard.UsageSounds_REF = inWeapon.UsageSounds;
		inMadCard.ExecutionsMainHand_REF = inWeapon.Executions_MainHand.ToList();
		inMadCard.ExecutionsOffHand_REF = inWeapon.Executions_OffHand.ToList();
		inMadCard.MeleeDamage = inWeapon.MeleeDamage;
		inMadCard.MeleeDefense = inWeapon.MeleeDefense;
		inMadCard.MeleeArmorPiercing = inWeapon.MeleeArmorPiercing;
		inMadCard.MeleeDoT_REF = inWeapon.MeleeDoT;
		inMadCard.MeleeAmmo = inWeapon.MeleeAmmo;
		inMadCard.BrokenExplosion_REF = inWeapon.BrokenExplosion;
		inMadCard.BrokenReplacement_REF = inWeapon.BrokenReplacement;
		inMadCard.MeleeDamageType_REF = inWeapon.MeleeDamageType;
		inMadCard.SweepWidth = inWeapon.SweepWidth;
		inMadCard.UseEffects_REF = inWeapon.MeleeBuffEffect;
		inMadCard.Trail_REF = inWeapon.MeleeTrail;
		inMadCard.TrailHeavy_REF = inWeapon.MeleeTrail_Heavy;
		inMadCard.WallHit_REF = inWeapon.WallHit;
	}
	/// <summary>
	/// Category is squeezed to Shield, Unarmed or Melee here. Ranged and thrown overloads call
	/// this first and then set their own category afterwards.
	/// </summary>
	public static void ApplyToStatCard(StatCard_Weapon inWeapon, MadCard_Melee inMadCard) {
		ApplyToStatCard((StatCard_Item)inWeapon, (MadCard_ITEM)inMadCard);
		// Parsed against the REF category as fallback before the squeeze that follows.
		var cat = ConvertToEnum(inMadCard.Category, inMadCard.Category_REF);
		// Any other parsed category, including Ranged, collapses to Melee for melee cards.
		inWeapon.Category = (cat == WeaponCategories.Shield || cat == WeaponCategories.Unarmed) ? cat : WeaponCategories.Melee;	// Interim to allow it to be melee related, if not these outbound select
		// Unparsed trait names fall back to the REF trait at the same index, or are dropped.
		inWeapon.Traits = ConvertToEnumList(inMadCard.Traits, inMadCard.Traits_REF);
		inWeapon.Scale = inMadCard.Scale;
		inWeapon.UsageAnimation = ConvertToStatCard<StatCard_Animation>(inMadCard.UsageAnimation, inMadCard.UsageAnimation_REF);
		inWeapon.UsageAnimation2xHand = ConvertToStatCard<StatCard_Animation>(inMadCard.UsageAnimation2Hand, inMadCard.UsageAnimation2Hand_REF);
		inWeapon.UsageAnimationDual = ConvertToStatCard<StatCard_Animation>(inMadCard.UsageAnimationDual, inMadCard.UsageAnimationDual_REF);
		inWeapon.UseageAnim_CoreLevelRequired = inMadCard.UsageAnimationLevel;
		inWeapon.ThrowAnimation = ConvertToStatCard<StatCard_Animation>(inMadCard.ThrowAnimation, inMadCard.ThrowAnimation_REF);
		inWeapon.PistolWhipOverride = ConvertToStatCard<StatCard_Animation>(inMadCard.PistolWhip, inMadCard.PistolWhip_REF);
		inWeapon.UsageSounds = ConvertToStatCard<StatCard_SoundPack>(inMadCard.UsageSounds, inMadCard.UsageSounds_REF);
		// Executions use the default converter, so blanks are stripped before the array is built.
		inWeapon.Executions_MainHand = ConvertToStatCardList(inMadCard.ExecutionsMainHand, inMadCard.ExecutionsMainHand_REF).ToArray();
		inWeapon.Executions_OffHand = ConvertToStatCardList(inMadCard.ExecutionsOffHand, inMadCard.ExecutionsOffHand_REF).ToArray();
		inWeapon.MeleeDamage = inMadCard.MeleeDamage;
		inWeapon.MeleeDefense = inMadCard.MeleeDefense;
		inWeapon.MeleeArmorPiercing = inMadCard.MeleeArmorPiercing;
		inWeapon.MeleeDoT = ConvertToStatCard<StatCard_DoT>(inMadCard.MeleeDoT, inMadCard.MeleeDoT_REF);
		inWeapon.MeleeAmmo = inMadCard.MeleeAmmo;
		inWeapon.BrokenExplosion = ConvertToStatCard<StatCard_Explosion>(inMadCard.BrokenExplosion, inMadCard.BrokenExplosion_REF);
		inWeapon.BrokenReplacement = ConvertToStatCard<StatCard_Weapon>(inMadCard.BrokenReplacement, inMadCard.BrokenReplacement_REF);
		inWeapon.MeleeDamageType = ConvertToEnum(inMadCard.MeleeDamageType, inMadCard.MeleeDamageType_REF);
		inWeapon.SweepWidth = inMadCard.SweepWidth;
		inWeapon.MeleeBuffEffect = Extract_BuffData(inMadCard.UseEffects);
		if (inWeapon.MeleeBuffEffect.myEffect == Buffs_Manager.BuffEffects.None) {
			// The parsed buff replaces the REF buff only when its effect is not None. An effect
			// string that is missing, unparsable or literally "None" keeps UseEffects_REF.
			inWeapon.MeleeBuffEffect = inMadCard.UseEffects_REF;
		}
		inWeapon.MeleeTrail = ConvertToGameAsset(inMadCard.Trail, inMadCard.Trail_REF, Storage_GameAssets.LoadMaterial);
		inWeapon.MeleeTrail_Heavy = ConvertToGameAsset(inMadCard.TrailHeavy, inMadCard.TrailHeavy_REF, Storage_GameAssets.LoadMaterial);
		ParticleSystem ps = ConvertToGameAsset(inMadCard.WallHit, (ParticleSystem)null, Storage_GameAssets.LoadParticle);
		// The particle is found as a ParticleSystem with a null fallback, and its GameObject is
		// stored. Any miss, including "*" or "NONE", leaves WallHit_REF in place, so this field
		// cannot be blanked.
		inWeapon.WallHit = ps != null ? ps.gameObject : inMadCard.WallHit_REF;
	}


	/// <summary>
	/// Base ranged stats shared by ranged, thrown, ammo and addon Mad Cards, written after the
	/// melee chain.
	/// </summary>
	public static void ApplyToMadCard(MadCard_RANGEDCOLLECTION inMadCard, StatCard_WeaponStats_Base inStats_Base) {
		ApplyToMadCard((MadCard_Melee)inMadCard, (StatCard_Weapon)inStats_Base);
		inMadCard.Damage = inStats_Base.Damage;
		inMadCard.ArmorPiercing = inStats_Base.ArmorPiercing;
		inMadCard.Recoil = inStats_Base.Recoil;
		inMadCard.Accuracy = inStats_Base.Accuracy;
		inMadCard.Loudness = inStats_Base.Loudness;
		inMadCard.Range = inStats_Base.Range;
	}
	/// <summary>
	/// Runs the full melee chain first, so the category is already squeezed when these stats are
	/// copied.
	/// </summary>
	public static void ApplyToStatCard(StatCard_WeaponStats_Base inStats_Base, MadCard_RANGEDCOLLECTION inMadCard) {
		ApplyToStatCard((StatCard_Weapon)inStats_Base, (MadCard_Melee)inMadCard);
		inStats_Base.Damage = inMadCard.Damage;
		inStats_Base.ArmorPiercing = inMadCard.ArmorPiercing;
		inStats_Base.Recoil = inMadCard.Recoil;
		inStats_Base.Accuracy = inMadCard.Accuracy;
		inStats_Base.Loudness = inMadCard.Loudness;
		inStats_Base.Range = inMadCard.Range;
	}

	/// <summary>
	/// Adds the extended stat block on top of the base ranged stats.
	/// </summary>
	public static void ApplyToMadCard(MadCard_RANGEDCOLLECTION inMadCard, StatCard_WeaponStats_Additional inStats_Addtl) {
		ApplyToMadCard(inMadCard, (StatCard_WeaponStats_Base)inStats_Addtl);
		inMadCard.Ammo = inStats_Addtl.Ammo;
		inMadCard.BonusRounds = inStats_Addtl.BonusRounds;
		inMadCard.Recovery = inStats_Addtl.Recovery;
		inMadCard.Reliability = inStats_Addtl.Reliability;
		inMadCard.Reload = inStats_Addtl.Reload;
		inMadCard.Stability = inStats_Addtl.Stability;
		inMadCard.ROF = inStats_Addtl.RateOfFire;
		inMadCard.BurstFire = inStats_Addtl.BurstFire;
		inMadCard.SoundPath = inStats_Addtl.mySoundPath;
		inMadCard.BonusShots = inStats_Addtl.Bonus_Shots;
		inMadCard.BonusSpread = inStats_Addtl.Bonus_ShotSpread;
		inMadCard.BonusSpeed = inStats_Addtl.Bonus_Speed;
		inMadCard.BonusHeatseek = inStats_Addtl.Bonus_Heatseek;
		inMadCard.BonusGravity = inStats_Addtl.Bonus_GravityMultiplier;
		inMadCard.BonusSpeedBoost = inStats_Addtl.Bonus_SpeedBoost;
		inMadCard.BonusAOERange = inStats_Addtl.Bonus_AOERange;
		inMadCard.AmmoType_REF = inStats_Addtl.AmmoType;
	}

	/// <summary>
	/// Extended stats are copied unchanged; only the ammo type goes through a card lookup.
	/// </summary>
	public static void ApplyToStatCard(StatCard_WeaponStats_Additional inStats_Addtl, MadCard_RANGEDCOLLECTION inMadCard) {
		ApplyToStatCard((StatCard_WeaponStats_Base)inStats_Addtl, inMadCard);
		inStats_Addtl.Ammo = inMadCard.Ammo;
		inStats_Addtl.BonusRounds = inMadCard.BonusRounds;
		inStats_Addtl.Recovery = inMadCard.Recovery;
		inStats_Addtl.Reliability = inMadCard.Reliability;
		inStats_Addtl.Reload = inMadCard.Reload;
		inStats_Addtl.Stability = inMadCard.Stability;
		inStats_Addtl.RateOfFire = inMadCard.ROF;
		inStats_Addtl.BurstFire = inMadCard.BurstFire;
		inStats_Addtl.mySoundPath = inMadCard.SoundPath;
		inStats_Addtl.Bonus_Shots = inMadCard.BonusShots;
		inStats_Addtl.Bonus_ShotSpread = inMadCard.BonusSpread;
		inStats_Addtl.Bonus_Speed = inMadCard.BonusSpeed;
		inStats_Addtl.Bonus_Heatseek = inMadCard.BonusHeatseek;
		inStats_Addtl.Bonus_GravityMultiplier = inMadCard.BonusGravity;
		inStats_Addtl.Bonus_SpeedBoost = inMadCard.BonusSpeedBoost;
		inStats_Addtl.Bonus_AOERange = inMadCard.BonusAOERange;
		// Ammo type resolves by name with the REF card as fallback.
		inStats_Addtl.AmmoType = ConvertToStatCard<StatCard_Ammo>(inMadCard.AmmoType, inMadCard.AmmoType_REF);
	}


	/// <summary>
	/// Builds new lists from the addon arrays so that the Mad Card holds its own lists for all six
	/// addon and group sets.
	/// </summary>
	public static void ApplyToMadCard(MadCard_Ranged inMadCard, StatCard_Ranged inRanged) {
		ApplyToMadCard((MadCard_RANGEDCOLLECTION)inMadCard, (StatCard_WeaponStats_Additional)inRanged);
		inMadCard.AmAutomatic = inRanged.Automatic;
		inMadCard.AmBreach = inRanged.Breach;
		inMadCard.AutomaticWarmup = inRanged.AutofireWarmup;
		inMadCard.ReloadRule_REF = inRanged.ReloadRule;
		inMadCard.InfiniteReloads = inRanged.InfiniteReloads;
		inMadCard.AllowedAddons_REF = new List<StatCard_WeaponAddon>(inRanged.AllowedAddons);
		inMadCard.AllowedGroups_REF = new List<StatCard_WeaponAddonGroup>(inRanged.AllowedGroups);
		inMadCard.DefaultAddons_REF = new List<StatCard_WeaponAddon>(inRanged.DefaultAddons);
		inMadCard.DefaultGroups_REF = new List<StatCard_WeaponAddonGroup>(inRanged.DefaultGroups);
		inMadCard.CoreAddons_REF = new List<StatCard_WeaponAddon>(inRanged.CoreAddons);
		inMadCard.CoreGroups_REF = new List<StatCard_WeaponAddonGroup>(inRanged.CoreGroups);
		inMadCard.EmptyMagSFX = inRanged.Sound_EmptyMag;
	}

	public static void ApplyToStatCard(StatCard_Ranged inRanged, MadCard_Ranged inMadCard) {
		ApplyToStatCard((StatCard_WeaponStats_Additional)inRanged, (MadCard_RANGEDCOLLECTION)inMadCard);
		// Re-parses the category after the melee step squeezed it. A card whose Category says
		// "Ranged" becomes Melee in the weapon step and then Ranged here.
		inRanged.Category = ConvertToEnum(inMadCard.Category, inMadCard.Category_REF);
		inRanged.Automatic = inMadCard.AmAutomatic;
		inRanged.Breach = inMadCard.AmBreach;
		inRanged.AutofireWarmup = inMadCard.AutomaticWarmup;
		inRanged.ReloadRule = ConvertToEnum(inMadCard.ReloadRule, inMadCard.ReloadRule_REF);
		inRanged.InfiniteReloads = inMadCard.InfiniteReloads;
		// All six addon and group lists strip nulls, and a missing list keeps its REF list.
		inRanged.AllowedAddons = ConvertToStatCardList(inMadCard.AllowedAddons, inMadCard.AllowedAddons_REF);
		inRanged.AllowedGroups = ConvertToStatCardList(inMadCard.AllowedGroups, inMadCard.AllowedGroups_REF);
		inRanged.DefaultAddons = ConvertToStatCardList(inMadCard.DefaultAddons, inMadCard.DefaultAddons_REF);
		inRanged.DefaultGroups = ConvertToStatCardList(inMadCard.DefaultGroups, inMadCard.DefaultGroups_REF);
		inRanged.CoreAddons = ConvertToStatCardList(inMadCard.CoreAddons, inMadCard.CoreAddons_REF);
		inRanged.CoreGroups = ConvertToStatCardList(inMadCard.CoreGroups, inMadCard.CoreGroups_REF);
		inRanged.Sound_EmptyMag = inMadCard.EmptyMagSFX;
	}


	public static void ApplyToMadCard(MadCard_Thrown inMadCard, StatCard_Thrown inThrown) {
		ApplyToMadCard((MadCard_RANGEDCOLLECTION)inMadCard, (StatCard_WeaponStats_Additional)inThrown);
		// The Mad Card stores the inverse flag: AmHeld is true when the weapon is not grenade-slot
		// only.
		inMadCard.AmHeld = !inThrown.GrenadeSlotOnly;
	}
	public static void ApplyToStatCard(StatCard_Thrown inThrown, MadCard_Thrown inMadCard) {
		ApplyToStatCard((StatCard_WeaponStats_Additional)inThrown, (MadCard_RANGEDCOLLECTION)inMadCard);
		// The category is always Thrown here, overriding whatever the melee step chose. The held
		// flag is inverted back from AmHeld.
		inThrown.Category = WeaponCategories.Thrown;
		inThrown.GrenadeSlotOnly = !inMadCard.AmHeld;
	}


	public static void ApplyToMadCard(MadCard_Ammo inMadCard, StatCard_Ammo inAmmo) {
		// Ammo skips the extended weapon stats: it casts to the base stats type, so only the base
		// ranged, melee and item fields are copied before its own.
		ApplyToMadCard((MadCard_RANGEDCOLLECTION)inMadCard, (StatCard_WeaponStats_Base)inAmmo);
		inMadCard.AmmoBoxSize = inAmmo.DefaultPickupAmount;
		inMadCard.DamageType_REF = inAmmo.DamageType;
		inMadCard.Shots = inAmmo.Shots;
		inMadCard.Spread = inAmmo.ShotSpread;
		inMadCard.ShotSpeed = inAmmo.Speed;
		inMadCard.SpeedBoost = inAmmo.SpeedBoost;
		inMadCard.HeatSeek = inAmmo.Heatseek;
		inMadCard.GravityMult = inAmmo.GravityMultiplier;
		inMadCard.AOERange = inAmmo.AOERange;
		inMadCard.ExplodeTimer = inAmmo.ExplodeInSeconds;
		inMadCard.BecomeDebris = inAmmo.BecomeDebrisOnHit;
		inMadCard.UseBulletNormal = inAmmo.ImpactUsesBulletNormal;
		inMadCard.Casing_REF = inAmmo.Casing;
		inMadCard.Bullet_REF = inAmmo.Bullet;
		inMadCard.Flare_REF = inAmmo.Flare;
		inMadCard.Impact_REF = inAmmo.ImpactSplosion;
		inMadCard.Hit_REF = inAmmo.HitCharacterSplosion;
		inMadCard.Deflect_REF = inAmmo.DeflectBulletEffect;
		inMadCard.ImpactSound = inAmmo.ImpactSound;
		inMadCard.CasingSound = inAmmo.CasingSound;
		inMadCard.NoSFXOnHit = inAmmo.NoSFXOnHit;
		inMadCard.Explosion_REF = inAmmo.Explosion;
		inMadCard.DoT_REF = inAmmo.DamageOverTimeEffect;
	}

	public static void ApplyToStatCard(StatCard_Ammo inAmmo, MadCard_Ammo inMadCard) {
		// Also goes through the melee chain, which fills MeleeBuffEffect from the same UseEffects
		// data that BuffEffect reads below.
		ApplyToStatCard((StatCard_WeaponStats_Base)inAmmo, (MadCard_RANGEDCOLLECTION)inMadCard);
		inAmmo.DefaultPickupAmount = inMadCard.AmmoBoxSize;
		inAmmo.DamageType = ConvertToEnum(inMadCard.DamageType, inMadCard.DamageType_REF);
		inAmmo.Shots = inMadCard.Shots;
		inAmmo.ShotSpread = inMadCard.Spread;
		inAmmo.Speed = inMadCard.ShotSpeed;
		inAmmo.SpeedBoost = inMadCard.SpeedBoost;
		inAmmo.Heatseek = inMadCard.HeatSeek;
		inAmmo.GravityMultiplier = inMadCard.GravityMult;
		inAmmo.AOERange = inMadCard.AOERange;
		inAmmo.ExplodeInSeconds = inMadCard.ExplodeTimer;
		inAmmo.BecomeDebrisOnHit = inMadCard.BecomeDebris;
		inAmmo.ImpactUsesBulletNormal = inMadCard.UseBulletNormal;
		// Casing, bullet and flare each try their own library after the loader; impact, hit and
		// deflect effects use the loader alone.
		inAmmo.Casing = ConvertToGameAsset(inMadCard.Casing, inMadCard.Casing_REF, Storage_GameAssets.LoadGameObject, LibraryStorageList.Library.Casings);
		inAmmo.Bullet = ConvertToGameAsset(inMadCard.Bullet, inMadCard.Bullet_REF, Storage_GameAssets.LoadGameObject, LibraryStorageList.Library.Projectiles);
		inAmmo.Flare = ConvertToGameAsset(inMadCard.Flare, inMadCard.Flare_REF, Storage_GameAssets.LoadGameObject, LibraryStorageList.Library.Flares);
		inAmmo.ImpactSplosion = ConvertToGameAsset(inMadCard.Impact, inMadCard.Impact_REF, Storage_GameAssets.LoadGameObject);
		inAmmo.HitCharacterSplosion = ConvertToGameAsset(inMadCard.Hit, inMadCard.Hit_REF, Storage_GameAssets.LoadGameObject);
		inAmmo.DeflectBulletEffect = ConvertToGameAsset(inMadCard.Deflect, inMadCard.Deflect_REF, Storage_GameAssets.LoadGameObject);
		inAmmo.ImpactSound = inMadCard.ImpactSound;
		inAmmo.CasingSound = inMadCard.CasingSound;
		inAmmo.NoSFXOnHit = inMadCard.NoSFXOnHit;
		inAmmo.Explosion = ConvertToStatCard<StatCard_Explosion>(inMadCard.Explosion, inMadCard.Explosion_REF);
		inAmmo.DamageOverTimeEffect = ConvertToStatCard<StatCard_DoT>(inMadCard.DoT, inMadCard.DoT_REF);
		// The parsed buff is used unless its effect is None, in which case the REF buff is kept.
		inAmmo.BuffEffect = Extract_BuffData(inMadCard.UseEffects);
		if (inAmmo.BuffEffect.myEffect == Buffs_Manager.BuffEffects.None) {
			inAmmo.BuffEffect = inMadCard.UseEffects_REF;
		}
		// Must run after the base call: the melee step copied the same UseEffects into
		// MeleeBuffEffect, and this turns the melee copy off so the buff applies only through
		// BuffEffect.
		inAmmo.MeleeBuffEffect.myEffect = Buffs_Manager.BuffEffects.None;
	}

	#endregion


	#region ITEM - COLLECTIBLE
	/// <summary>
	/// Collectibles add only the collect sound to the item fields.
	/// </summary>
	public static void ApplyToMadCard(MadCard_Keycard inMadCard, StatCard_Collectible inCollectible) {
		ApplyToMadCard((MadCard_ITEM)inMadCard, (StatCard_Item)inCollectible);
		inMadCard.CollectSound = inCollectible.myCollectSound;
	}
	/// <summary>
	/// Collect sound is copied as given, with no lookup.
	/// </summary>
	public static void ApplyToStatCard(StatCard_Collectible inCollectible, MadCard_Keycard inMadCard) {
		ApplyToStatCard((StatCard_Item)inCollectible, (MadCard_ITEM)inMadCard);
		inCollectible.myCollectSound = inMadCard.CollectSound;
	}

	#endregion



	#region WEAPON-ADDON
	/// <summary>
	/// Addons carry the extended weapon stats plus their addon type.
	/// </summary>
	public static void ApplyToMadCard(MadCard_Addon inMadCard, StatCard_WeaponAddon inAddon) {
		ApplyToMadCard((MadCard_RANGEDCOLLECTION)inMadCard, (StatCard_WeaponStats_Additional)inAddon);
		inMadCard.AddonType_REF = inAddon.Type;
	}
	public static void ApplyToStatCard(StatCard_WeaponAddon inAddon, MadCard_Addon inMadCard) {
		ApplyToStatCard((StatCard_WeaponStats_Additional)inAddon, (MadCard_RANGEDCOLLECTION)inMadCard);
		// Unparsed addon types keep the REF type.
		inAddon.Type = ConvertToEnum(inMadCard.AddonType, inMadCard.AddonType_REF);
	}
	/// <summary>
	/// Groups skip the entity and item layers and go straight to the asset root.
	/// </summary>
	public static void ApplyToMadCard(MadCard_AddonGroup inMadCard, StatCard_WeaponAddonGroup inGroup) {
		ApplyToMadCard((MadCard_ASSET)inMadCard, (StatCard_Base)inGroup);
		inMadCard.Addons_REF = inGroup.AddonStockpile;
	}
	public static void ApplyToStatCard(StatCard_WeaponAddonGroup inGroup, MadCard_AddonGroup inMadCard) {
		ApplyToStatCard((StatCard_Base)inGroup, (MadCard_ASSET)inMadCard);
		// Fills the stockpile, then records the group under every name listed in TetherTo. Empty
		// names are skipped. Before each add, entries that Unity considers null and any group with
		// the same name are removed, so re-applying a group replaces its earlier copy instead of
		// adding a duplicate.
		inGroup.AddonStockpile = ConvertToStatCardList(inMadCard.Addons, inMadCard.Addons_REF);
		// Special remap for TETHERED addons
		if (inMadCard.TetherTo != null && inMadCard.TetherTo.Count > 0) {
			foreach (var item in inMadCard.TetherTo) {
				if (item != "") {
					if (!SubList_AddonGroupTether.ContainsKey(item))
						SubList_AddonGroupTether.Add(item, new HashSet<StatCard_WeaponAddonGroup>());
					SubList_AddonGroupTether[item].RemoveWhere(o => o == null || o.name == inGroup.name);
					SubList_AddonGroupTether[item].Add(inGroup);
				}
			}
		}
	}

	/// <summary>
	/// Maps a tether target name to the addon groups tethered to it. It is filled by
	/// ApplyToStatCard for addon groups and emptied by ClearAllModdedCards.
	/// </summary>
	public static Dictionary<string, HashSet<StatCard_WeaponAddonGroup>> SubList_AddonGroupTether = new Dictionary<string, HashSet<StatCard_WeaponAddonGroup>>();
	public static bool AddonGroup_AmTethered(StatCard_WeaponAddonGroup inCard) {
		// True when some group was tethered to this card's name.
		return SubList_AddonGroupTether.ContainsKey(inCard.name);
	}
	public static HashSet<StatCard_WeaponAddonGroup> AddonGroup_ReturnTethered(StatCard_WeaponAddonGroup inCard) {
		// Indexes the map directly, so it throws for a name that has no entry; call
		// AddonGroup_AmTethered first.
		return SubList_AddonGroupTether[inCard.name];
	}
	#endregion




	#region ARMOR - LOADOUTS
	/// <summary>
	/// Only the x part of ArmorRating is exported as Protection.
	/// </summary>
	public static void ApplyToMadCard(MadCard_Armor inMadCard, StatCard_Armor inArmor) {
		ApplyToMadCard((MadCard_ITEM)inMadCard, (StatCard_Item)inArmor);
		inMadCard.Slot_REF = inArmor.Slot;
		inMadCard.Protection = inArmor.ArmorRating.x;
		inMadCard.Encumbrance = inArmor.Encumbrance;
		inMadCard.DisablePartOnEquip = inArmor.DisablePartOnEquip;
		inMadCard.Traits_REF = inArmor.Traits;
		inMadCard.ColorPairs_REF = inArmor.Swatch_Pairs;
		inMadCard.Colors_REF = inArmor.Swatch_Solos;
		inMadCard.TintsPrimary = inArmor.Tint_Primary;
		inMadCard.TintsSecondary = inArmor.Tint_Secondary;
		inMadCard.TintsGlass = inArmor.Tint_Glass;
		inMadCard.MaterialSets_REF = inArmor.MaterialSets;
		inMadCard.MeshSets_REF = inArmor.MeshSets;
		inMadCard.Executions_REF = inArmor.Executions.ToList();
		inMadCard.AltDamageType_REF = inArmor.AlternateDamage;
		inMadCard.DeathEvents_REF = inArmor.DeathEvents;
	}
	public static void ApplyToStatCard(StatCard_Armor inArmor, MadCard_Armor inMadCard) {
		ApplyToStatCard((StatCard_Item)inArmor, (MadCard_ITEM)inMadCard);
		// Slot names may be custom enums.
		inArmor.Slot = ConvertToEnum(inMadCard.Slot, inMadCard.Slot_REF, true);
		// Protection fills x and y is set to 0, so any earlier y value is discarded.
		inArmor.ArmorRating = new Vector2(inMadCard.Protection, 0f);
		inArmor.Encumbrance = inMadCard.Encumbrance;
		inArmor.DisablePartOnEquip = inMadCard.DisablePartOnEquip;
		inArmor.Traits = ConvertToEnumList(inMadCard.Traits, inMadCard.Traits_REF);
		// A named swatch card takes priority: its colors are copied into new lists. When the name
		// does not resolve, the REF color lists are used.
		var swatch = StatCard_Base.ReturnCardByName<StatCard_Swatch>(inMadCard.Swatch);
		inArmor.Swatch_Pairs = swatch ? swatch.ColorPairs.ToList() : inMadCard.ColorPairs_REF;
		inArmor.Swatch_Solos = swatch ? swatch.Colors.ToList() : inMadCard.Colors_REF;
		inArmor.Tint_Primary = inMadCard.TintsPrimary;
		inArmor.Tint_Secondary = inMadCard.TintsSecondary;
		inArmor.Tint_Glass = inMadCard.TintsGlass;
		// Material and mesh sets fall back to REF only when the Mad Card's own value is null.
		inArmor.MaterialSets = inMadCard.MaterialSets ?? inMadCard.MaterialSets_REF;
		inArmor.MeshSets = inMadCard.MeshSets ?? inMadCard.MeshSets_REF;
		inArmor.Executions = ConvertToStatCardList(inMadCard.Executions, inMadCard.Executions_REF).ToArray();
		inArmor.AlternateDamage = ConvertToEnum(inMadCard.AltDamageType, inMadCard.AltDamageType_REF);
		// Death events are built from JSON, or the REF list is kept when the JSON list is missing
		// or empty.
		inArmor.DeathEvents = Extract_List(inMadCard.DeathEvents, inMadCard.DeathEvents_REF, Extract_DeathEvents);
	}


	/// <summary>
	/// Loadouts copy tier and their weapon and borrowed-loadout references.
	/// </summary>
	public static void ApplyToMadCard(MadCard_Loadout inMadCard, StatCard_Loadout inLoadout) {
		ApplyToMadCard((MadCard_ASSET)inMadCard, (StatCard_Base)inLoadout);
		inMadCard.Tier = inLoadout.Tier;
		inMadCard.Weapons_REF = inLoadout.WeaponsStockpile;
		inMadCard.BorrowLoadouts_REF = inLoadout.BorrowedLoadouts;
	}
	public static void ApplyToStatCard(StatCard_Loadout inLoadout, MadCard_Loadout inMadCard) {
		ApplyToStatCard((StatCard_Base)inLoadout, (MadCard_ASSET)inMadCard);
		inLoadout.Tier = inMadCard.Tier;
		// Weapons use clearNulls false, so a "NONE" entry keeps an empty slot in the stockpile.
		// Borrowed loadouts on the next line strip nulls.
		inLoadout.WeaponsStockpile = ConvertToStatCardList(inMadCard.Weapons, inMadCard.Weapons_REF, false);
		inLoadout.BorrowedLoadouts = ConvertToStatCardList(inMadCard.BorrowLoadouts, inMadCard.BorrowLoadouts_REF);
	}



	/// <summary>
	/// Wardrobe arrays become lists on the Mad Card side.
	/// </summary>
	public static void ApplyToMadCard(MadCard_Wardrobe inMadCard, StatCard_Loadout_Wardrobe inWardrobe) {
		ApplyToMadCard((MadCard_ASSET)inMadCard, (StatCard_Base)inWardrobe);
		inMadCard.Gear_REF = inWardrobe.OutfitPieces.ToList();
		inMadCard.Uniform_REF = inWardrobe.UniformPieces.ToList();
		inMadCard.BonusCorpus_REF = inWardrobe.BonusCorpus.ToList();
		inMadCard.WipeDefaultCorpus = inWardrobe.WipeDefaultCorpus;
		inMadCard.EmptySlots_REF = inWardrobe.EmptySlots.ToList();
	}
	public static void ApplyToStatCard(StatCard_Loadout_Wardrobe inWardrobe, MadCard_Wardrobe inMadCard) {
		ApplyToStatCard((StatCard_Base)inWardrobe, (MadCard_ASSET)inMadCard);
		// Outfit pieces and bonus corpus strip nulls. Uniform pieces keep their blanks through
		// Extract_Uniform.
		inWardrobe.OutfitPieces = ConvertToStatCardList(inMadCard.Gear, inMadCard.Gear_REF).ToArray();
		inWardrobe.UniformPieces = Extract_List(inMadCard.Uniform, inMadCard.Uniform_REF, Extract_Uniform).ToArray();
		inWardrobe.BonusCorpus = ConvertToStatCardList(inMadCard.BonusCorpus, inMadCard.BonusCorpus_REF).ToArray();
		inWardrobe.WipeDefaultCorpus = inMadCard.WipeDefaultCorpus;
		// Empty slots accept custom enum names.
		inWardrobe.EmptySlots = ConvertToEnumList(inMadCard.EmptySlots, inMadCard.EmptySlots_REF, true).ToArray();
	}
	#endregion



	#region BACKEND
	/// <summary>
	/// Explosion fields go into the Mad Card, with references in *_REF slots.
	/// </summary>
	public static void ApplyToMadCard(MadCard_Explosion inMadCard, StatCard_Explosion inExplosion) {
		ApplyToMadCard((MadCard_ASSET)inMadCard, (StatCard_Base)inExplosion);
		inMadCard.Range = inExplosion.Range;
		inMadCard.Damage = inExplosion.Damage;
		inMadCard.ArmorPiercing = inExplosion.ArmorPiercing;
		inMadCard.Ragdoll = inExplosion.Ragdoll;
		inMadCard.DropOff = inExplosion.Dropoff;
		inMadCard.RagdollYMultiplier = inExplosion.RagdollYMultiplier;
		inMadCard.DamageType_REF = inExplosion.Type;
		inMadCard.Effect_REF = inExplosion.ExplosionEffect;
		inMadCard.Crater_REF = inExplosion.FloorScar;
		inMadCard.HitThroughWalls = inExplosion.HitThroughWalls;
		inMadCard.VictimsImmuneFallDamage = inExplosion.VictimsImmuneFallDamage;
		inMadCard.ExplosionSound = inExplosion.ExplosionSound;
		inMadCard.DoT_REF = inExplosion.DamageOverTimeEffect;
	}
	public static void ApplyToStatCard(StatCard_Explosion inExplosion, MadCard_Explosion inMadCard) {
		ApplyToStatCard((StatCard_Base)inExplosion, (MadCard_ASSET)inMadCard);
		inExplosion.Range = inMadCard.Range;
		inExplosion.Damage = inMadCard.Damage;
		inExplosion.ArmorPiercing = inMadCard.ArmorPiercing;
		inExplosion.Ragdoll = inMadCard.Ragdoll;
		// Dropoff is clamped to 0..1, so 1.3 becomes 1.
		inExplosion.Dropoff = Mathf.Clamp01(inMadCard.DropOff);
		inExplosion.RagdollYMultiplier = inMadCard.RagdollYMultiplier;
		inExplosion.Type = ConvertToEnum(inMadCard.DamageType, inMadCard.DamageType_REF);
		ParticleSystem ps = ConvertToGameAsset(inMadCard.Effect, (ParticleSystem)null, Storage_GameAssets.LoadParticle);
		// A found particle supplies its GameObject; any miss keeps Effect_REF.
		inExplosion.ExplosionEffect = ps != null ? ps.gameObject : inMadCard.Effect_REF;
		inExplosion.FloorScar = ConvertToStatCard<StatCard_Textures>(inMadCard.Crater, inMadCard.Crater_REF);
		inExplosion.HitThroughWalls = inMadCard.HitThroughWalls;
		inExplosion.VictimsImmuneFallDamage = inMadCard.VictimsImmuneFallDamage;
		inExplosion.ExplosionSound = inMadCard.ExplosionSound;
		inExplosion.DamageOverTimeEffect = ConvertToStatCard<StatCard_DoT>(inMadCard.DoT, inMadCard.DoT_REF);
	}


	/// <summary>
	/// Duration and tick are stored in the frame-based fields.
	/// </summary>
	public static void ApplyToMadCard(MadCard_DoT inMadCard, StatCard_DoT inDoT) {
		ApplyToMadCard((MadCard_ASSET)inMadCard, (StatCard_Base)inDoT);
		inMadCard.Damage = inDoT.Damage;
		inMadCard.Duration = inDoT.TimeInFrames;
		inMadCard.DamageTick = inDoT.DamageFrameBuffer;
		inMadCard.DamageType_REF = inDoT.Type;
		inMadCard.Effects_REF = inDoT.Effects;
		inMadCard.ReduceActions_REF = inDoT.ConditionsToReduce;
		inMadCard.EndActions_REF = inDoT.ConditionsToEnd;
		inMadCard.Debuffs_REF = inDoT.Buffs;
		inMadCard.AttachPart_REF = inDoT.AttachPart;
		inMadCard.FlashColor = inDoT.FlashColor;
		inMadCard.Chance = inDoT.Chance;
		inMadCard.NoBlood = inDoT.NoBlood;
		inMadCard.EffectConstant_REF = inDoT.ConstantEffect;
		inMadCard.EffectDamage_REF = inDoT.DamageEffect;
	}
	/// <summary>
	/// Damage timing values are copied unchanged; enum lists fall back entry by entry to their REF
	/// lists.
	/// </summary>
	public static void ApplyToStatCard(StatCard_DoT inDoT, MadCard_DoT inMadCard) {
		ApplyToStatCard((StatCard_Base)inDoT, (MadCard_ASSET)inMadCard);
		inDoT.Damage = inMadCard.Damage;
		inDoT.TimeInFrames = inMadCard.Duration;
		inDoT.DamageFrameBuffer = inMadCard.DamageTick;
		inDoT.Type = ConvertToEnum(inMadCard.DamageType, inMadCard.DamageType_REF);
		inDoT.Effects = ConvertToEnumList(inMadCard.Effects, inMadCard.Effects_REF);
		inDoT.ConditionsToReduce = ConvertToEnumList(inMadCard.ReduceActions, inMadCard.ReduceActions_REF);
		inDoT.ConditionsToEnd = ConvertToEnumList(inMadCard.EndActions, inMadCard.EndActions_REF);
		inDoT.Buffs = ConvertToEnumList(inMadCard.Debuffs, inMadCard.Debuffs_REF);
		inDoT.AttachPart = ConvertToEnum(inMadCard.AttachPart, inMadCard.AttachPart_REF);
		// A part of NONE, whether parsed or taken from REF, is replaced by Body, so a DoT always
		// has a part to attach to.
		if (inDoT.AttachPart == ModelParts.NONE)
			inDoT.AttachPart = ModelParts.Body;
		inDoT.FlashColor = inMadCard.FlashColor;
		inDoT.Chance = inMadCard.Chance;
		inDoT.NoBlood = inMadCard.NoBlood;
		ParticleSystem ps = ConvertToGameAsset(inMadCard.EffectDamage, (ParticleSystem)null, Storage_GameAssets.LoadParticle);
		// Both effects resolve as particles, and each keeps its REF GameObject when missing.
		inDoT.DamageEffect = ps != null ? ps.gameObject : inMadCard.EffectDamage_REF;
		ps = ConvertToGameAsset(inMadCard.EffectConstant, (ParticleSystem)null, Storage_GameAssets.LoadParticle);
		inDoT.ConstantEffect = ps != null ? ps.gameObject : inMadCard.EffectConstant_REF;
	}

	#endregion






	#region CHARACTER



	/// <summary>
	/// Arrays the character may leave null are copied with ?.ToList, so they stay null on the Mad
	/// Card.
	/// </summary>
	public static void ApplyToMadCard(MadCard_Character inMadCard, StatCard_Character inChar) {
		ApplyToMadCard((MadCard_ENTITY)inMadCard, (StatCard_Entity)inChar);
		inMadCard.Enabled = inChar.CharacterEnabled;
		inMadCard.Level = inChar.Level;
		inMadCard.Title = inChar.Title;
		inMadCard.TacBar = inChar.TacBar;
		inMadCard.Scale = inChar.Scale;
		inMadCard.Speed = inChar.Speed;
		inMadCard.SprintBonus = inChar.Speed_SprintBonus;
		inMadCard.Faction_REF = inChar.DefaultFaction;
		inMadCard.DefaultControl_REF = inChar.DefaultControl;
		inMadCard.Health = inChar.Health;
		inMadCard.CorpusBlocks_REF = inChar.CorpusBlocks?.ToList();
		inMadCard.Attributes = inChar.Attributes;
		inMadCard.Toughness = inChar.Toughness;
		inMadCard.ArmorBody = inChar.BaseArmor_Body;
		inMadCard.ArmorHead = inChar.BaseArmor_Head;
		inMadCard.CountWornArmor = inChar.CountWornArmor;
		inMadCard.AnimationSet_REF = inChar.AnimationSet;
		inMadCard.VoiceSet_REF = inChar.VoiceSet;
		inMadCard.TextChatter_REF = inChar.TextChatter;
		inMadCard.Blood = inChar.Blood;
		inMadCard.Gibs_REF = inChar.Gibs;
		inMadCard.Footprint_REF = inChar.Footprint;
		inMadCard.DeactivateTime = inChar.DeactivateTime;
		inMadCard.BloodSpray_REF = inChar.BloodSpray;
		inMadCard.BloodSpurt_REF = inChar.BloodSpurt;
		inMadCard.TeleportEffect_REF = inChar.TeleportEffect;
		inMadCard.FallPuff_REF = inChar.FallLand;
		inMadCard.SlamExplode_REF = inChar.SlamExplode;
		inMadCard.TintsPrimary = inChar.VariableTint;
		inMadCard.TintsSecondary = inChar.VariableTint2;
		inMadCard.TintEffect = inChar.EffectColor;
		inMadCard.HitSFX = inChar.HitByWeaponSFX;
		inMadCard.Behaviors_REF = inChar.Behaviors?.ToList();
		inMadCard.Traits_REF = inChar.Traits?.ToList();
		inMadCard.Vocations_REF = inChar.Vocations?.ToList();
		inMadCard.FlankMe = inChar.FlankMe;
		inMadCard.WeaponPref_REF = inChar.WeaponPreference;
		inMadCard.DefaultLoadout_REF = inChar.DefaultLoadout;
		inMadCard.DefaultWeapon_REF = inChar.DefaultPrimary;
		inMadCard.DefaultOffHand_REF = inChar.DefaultSecondary;
		inMadCard.DefaultSidearm_REF = inChar.DefaultSidearm;
		inMadCard.DefaultThrown_REF = inChar.DefaultThrown;
		inMadCard.UnarmedReplacement_REF = inChar.UnarmedReplacement;
		inMadCard.Fist_REF = inChar.Fist;
		inMadCard.Kick_REF = inChar.Kick;
		inMadCard.Headbutt_REF = inChar.Headbutt;
		inMadCard.CountAmmoLikePlayer = inChar.CountAmmoLikePlayer;
		inMadCard.DefaultArmor_REF = inChar.DefaultArmor?.ToList();
		inMadCard.WeaponGenres_REF = inChar.ItemGenres;
		inMadCard.Uniform_REF = inChar.Uniform?.ToList();
		inMadCard.AltParts_REF = inChar.AlternateParts?.ToList();
		inMadCard.AltMaterials_REF = inChar.SwapMaterials?.ToList();
		inMadCard.Skills_REF = inChar.Skills.ToList();
		inMadCard.RemovedSkills_REF = inChar.RemoveSkills;
		inMadCard.SkillGroups_REF = inChar.SkillGroups?.ToList();
		inMadCard.ExecutionsOffensive_REF = inChar.Executions_Offensive?.ToList();
		inMadCard.ExecutionsDefensive_REF = inChar.Executions_Defensive?.ToList();
		inMadCard.LifeEffect_REF = inChar.LifeEffect;
		inMadCard.DeathEffect_REF = inChar.DeathEffect;
	}
	public static void ApplyToStatCard(StatCard_Character inChar, MadCard_Character inMadCard) {
		ApplyToStatCard((StatCard_Entity)inChar, (MadCard_ENTITY)inMadCard);
		inChar.CharacterEnabled = inMadCard.Enabled;
		inChar.Level = inMadCard.Level;
		inChar.Title = inMadCard.Title;
		inChar.TacBar = inMadCard.TacBar;
		inChar.Scale = inMadCard.Scale;
		inChar.Speed = inMadCard.Speed;
		inChar.Speed_SprintBonus = inMadCard.SprintBonus;
		// Faction accepts custom enum names; control does not.
		inChar.DefaultFaction = ConvertToEnum(inMadCard.Faction, inMadCard.Faction_REF, true);
		inChar.DefaultControl = ConvertToEnum(inMadCard.DefaultControl, inMadCard.DefaultControl_REF);
		// The type is always set to Character, whatever the existing card held.
		inChar.Type = Catalog_Characters.Types.Character;
		inChar.Health = inMadCard.Health;
		inChar.CorpusBlocks = ConvertToStatCardList(inMadCard.CorpusBlocks, inMadCard.CorpusBlocks_REF).ToArray();
		inChar.Attributes = inMadCard.Attributes;
		inChar.Toughness = inMadCard.Toughness;
		inChar.BaseArmor_Body = inMadCard.ArmorBody;
		inChar.BaseArmor_Head = inMadCard.ArmorHead;
		inChar.CountWornArmor = inMadCard.CountWornArmor;
		inChar.AnimationSet = ConvertToStatCard<StatCard_AnimSet>(inMadCard.AnimationSet, inMadCard.AnimationSet_REF);
		inChar.VoiceSet = ConvertToStatCard<StatCard_VoiceSet>(inMadCard.VoiceSet, inMadCard.VoiceSet_REF);
		inChar.TextChatter = ConvertToStatCard<StatCard_Chatter>(inMadCard.TextChatter, inMadCard.TextChatter_REF);
		inChar.Blood = inMadCard.Blood;
		inChar.Gibs = ConvertToStatCard<StatCard_Textures>(inMadCard.Gibs, inMadCard.Gibs_REF);
		inChar.Footprint = ConvertToGameAsset(inMadCard.Footprint, inMadCard.Footprint_REF, Storage_GameAssets.LoadMaterial);
		inChar.DeactivateTime = inMadCard.DeactivateTime;
		inChar.BloodSpray = ConvertToStatCard<StatCard_Textures>(inMadCard.BloodSpray, inMadCard.BloodSpray_REF);
		ParticleSystem ps = ConvertToGameAsset(inMadCard.BloodSpurt, (ParticleSystem)null, Storage_GameAssets.LoadParticle);
		// Blood spurt and fall puff resolve as particles and keep their REF GameObjects on a miss.
		inChar.BloodSpurt = ps != null ? ps.gameObject : inMadCard.BloodSpurt_REF;
		ps = ConvertToGameAsset(inMadCard.FallPuff, (ParticleSystem)null, Storage_GameAssets.LoadParticle);
		inChar.FallLand = ps != null ? ps.gameObject : inMadCard.FallPuff_REF;
		List<ParticleSystem> teleports = ConvertToGameAssets(inMadCard.TeleportEffect, (List<ParticleSystem>)null, Storage_GameAssets.LoadParticle);
		// An empty result, including one produced by an "EMPTY" marker, keeps TeleportEffect_REF.
		// Otherwise each found particle is replaced by its GameObject.
		inChar.TeleportEffect = teleports != null && teleports.Count > 0 ? teleports.ConvertAll(o => o.gameObject).ToArray() : inMadCard.TeleportEffect_REF;
		inChar.SlamExplode = ConvertToStatCard<StatCard_Explosion>(inMadCard.SlamExplode, inMadCard.SlamExplode_REF);
		inChar.VariableTint = inMadCard.TintsPrimary;
		inChar.VariableTint2 = inMadCard.TintsSecondary;
		inChar.EffectColor = inMadCard.TintEffect;
		// The current sound array serves as the fallback, so a "*" entry keeps the sound already
		// at that index. The argument is read before the assignment replaces it.
		inChar.HitByWeaponSFX = CleanStringArray(inMadCard.HitSFX, inChar.HitByWeaponSFX);
		inChar.Behaviors = ConvertToEnumList(inMadCard.Behaviors, inMadCard.Behaviors_REF).ToArray();
		inChar.Traits = ConvertToEnumList(inMadCard.Traits, inMadCard.Traits_REF).ToArray();
		// Vocations accept custom enum names; behaviors and traits do not.
		inChar.Vocations = ConvertToEnumList(inMadCard.Vocations, inMadCard.Vocations_REF, true).ToArray();
		inChar.FlankMe = inMadCard.FlankMe;
		inChar.WeaponPreference = ConvertToEnum(inMadCard.WeaponPref, inMadCard.WeaponPref_REF);
		inChar.DefaultLoadout = ConvertToStatCard<StatCard_Loadout>(inMadCard.DefaultLoadout, inMadCard.DefaultLoadout_REF);
		inChar.DefaultPrimary = ConvertToStatCard<StatCard_Weapon>(inMadCard.DefaultWeapon, inMadCard.DefaultWeapon_REF);
		inChar.DefaultSecondary = ConvertToStatCard<StatCard_Weapon>(inMadCard.DefaultOffHand, inMadCard.DefaultOffHand_REF);
		inChar.DefaultSidearm = ConvertToStatCard<StatCard_Weapon>(inMadCard.DefaultSidearm, inMadCard.DefaultSidearm_REF);
		inChar.DefaultThrown = ConvertToStatCard<StatCard_Weapon>(inMadCard.DefaultThrown, inMadCard.DefaultThrown_REF);
		inChar.UnarmedReplacement = ConvertToStatCard<StatCard_Weapon>(inMadCard.UnarmedReplacement, inMadCard.UnarmedReplacement_REF);
		inChar.Fist = ConvertToStatCard<StatCard_Weapon>(inMadCard.Fist, inMadCard.Fist_REF);
		inChar.Kick = ConvertToStatCard<StatCard_Weapon>(inMadCard.Kick, inMadCard.Kick_REF);
		inChar.Headbutt = ConvertToStatCard<StatCard_Weapon>(inMadCard.Headbutt, inMadCard.Headbutt_REF);
		inChar.CountAmmoLikePlayer = inMadCard.CountAmmoLikePlayer;
		inChar.DefaultArmor = ConvertToStatCardList(inMadCard.DefaultArmor, inMadCard.DefaultArmor_REF).ToArray();
		// Item genres also accept custom enum names and stay a list.
		inChar.ItemGenres = ConvertToEnumList(inMadCard.WeaponGenres, inMadCard.WeaponGenres_REF, true);
		inChar.Uniform = Extract_List(inMadCard.Uniform, inMadCard.Uniform_REF, Extract_Uniform).ToArray();
		// Alternate parts try LoadPart, then the AltParts library.
		inChar.AlternateParts = ConvertToGameAssets(inMadCard.AltParts, inMadCard.AltParts_REF, Storage_GameAssets.LoadPart, LibraryStorageList.Library.AltParts).ToArray();
		inChar.SwapMaterials = Extract_List(inMadCard.AltMaterials, inMadCard.AltMaterials_REF, Extract_MaterialSwaps).ToArray();
		inChar.Skills = ConvertToEnumList(inMadCard.Skills, inMadCard.Skills_REF).ToArray();
		inChar.RemoveSkills = ConvertToEnumList(inMadCard.RemovedSkills, inMadCard.RemovedSkills_REF);
		inChar.SkillGroups = ConvertToStatCardList(inMadCard.SkillGroups, inMadCard.SkillGroups_REF).ToArray();
		// Special skills have an empty fallback, so they come only from names in the Mad Card and
		// are never kept from REF.
		inChar.SpecialSkills_Modded = ConvertToStatCardList(inMadCard.SpecialSkills, new List<StatCard_Skill>()).ToArray();
		inChar.Executions_Offensive = ConvertToStatCardList(inMadCard.ExecutionsOffensive, inMadCard.ExecutionsOffensive_REF).ToArray();
		inChar.Executions_Defensive = ConvertToStatCardList(inMadCard.ExecutionsDefensive, inMadCard.ExecutionsDefensive_REF).ToArray();
		// Life and death effects each try their own library after the loader.
		inChar.LifeEffect = ConvertToGameAsset(inMadCard.LifeEffect, inMadCard.LifeEffect_REF, Storage_GameAssets.LoadGameObject, LibraryStorageList.Library.LifeEffects);
		inChar.DeathEffect = ConvertToGameAsset(inMadCard.DeathEffect, inMadCard.DeathEffect_REF, Storage_GameAssets.LoadGameObject, LibraryStorageList.Library.DeathEffect);
	}



	/// <summary>
	/// Origins copy their swatch colors, default gear and skill data into the *_REF slots.
	/// </summary>
	public static void ApplyToMadCard(MadCard_Origin inMadCard, StatCard_Origin inOrigin) {
		ApplyToMadCard((MadCard_ASSET)inMadCard, (StatCard_Base)inOrigin);
		inMadCard.Imprints = inOrigin.ImprintsTilUnlock;
		inMadCard.Icon_REF = inOrigin.Icon;
		inMadCard.LinkedCharacter_REF = inOrigin.CharacterType;
		inMadCard.ColorPairs_REF = inOrigin.Swatch_Pairs;
		inMadCard.Colors_REF = inOrigin.Swatch_Solos;
		inMadCard.DefaultArmor_REF = inOrigin.DefaultArmor?.ToList();
		inMadCard.DefaultUniforms_REF = inOrigin.DefaultGear?.ToList();
		inMadCard.SpecialSkills_REF = inOrigin.SpecialSkills?.ToList();
		inMadCard.SkillFocus_REF = inOrigin.SkillFocus;
		inMadCard.SkillWeakness_REF = inOrigin.SkillWeakness;
		inMadCard.Buffs_REF = inOrigin.myBuffs;
		inMadCard.AttributeBonuses = inOrigin.AttributeBonuses?.ToList();
		inMadCard.WarchestGear_REF = inOrigin.WarchestStarterGear;
		inMadCard.WarchestWeapon_REF = inOrigin.WarchestStarterWeapons;
	}
	public static void ApplyToStatCard(StatCard_Origin inOrigin, MadCard_Origin inMadCard) {
		ApplyToStatCard((StatCard_Base)inOrigin, (MadCard_ASSET)inMadCard);
		// These three flags are fixed for every origin loaded this way, whatever the existing card
		// held.
		inOrigin.amEnabled = true;
		inOrigin.ForceBusRideOnFirstPlay = false;
		inOrigin.ExpandNowhere = false;
		inOrigin.ImprintsTilUnlock = inMadCard.Imprints;
		inOrigin.Icon = ConvertToGameAsset(inMadCard.Icon, inMadCard.Icon_REF, Storage_GameAssets.LoadSprite);
		inOrigin.CharacterType = ConvertToStatCard<StatCard_Character>(inMadCard.LinkedCharacter, inMadCard.LinkedCharacter_REF);
		// The swatch name is looked up twice. When it resolves, its colors are copied into new
		// lists; otherwise the REF color lists are used.
		if (!StatCard_Base.ReturnCardByName<StatCard_Swatch>(inMadCard.Swatch)) {
			inOrigin.Swatch_Pairs = inMadCard.ColorPairs_REF;
			inOrigin.Swatch_Solos = inMadCard.Colors_REF;
		}
		else {
			var s = StatCard_Base.ReturnCardByName<StatCard_Swatch>(inMadCard.Swatch);
			inOrigin.Swatch_Pairs = s.ColorPairs.ToList();
			inOrigin.Swatch_Solos = s.Colors.ToList();
		}
		inOrigin.DefaultArmor = ConvertToStatCardList(inMadCard.DefaultArmor, inMadCard.DefaultArmor_REF).ToArray();
		inOrigin.DefaultGear = Extract_List(inMadCard.DefaultUniforms, inMadCard.DefaultUniforms_REF, Extract_Uniform).ToArray();
		inOrigin.SpecialSkills = ConvertToStatCardList(inMadCard.SpecialSkills, inMadCard.SpecialSkills_REF).ToArray();
		inOrigin.SkillFocus = ConvertToEnum(inMadCard.SkillFocus, inMadCard.SkillFocus_REF);
		inOrigin.SkillWeakness = ConvertToEnum(inMadCard.SkillWeakness, inMadCard.SkillWeakness_REF);
		inOrigin.myBuffs = Extract_List(inMadCard.Buffs, inMadCard.Buffs_REF, Extract_BonusStats);
		// The attribute bonuses list is copied as-is into an array, with no fallback.
		inOrigin.AttributeBonuses = inMadCard.AttributeBonuses.ToArray();
		inOrigin.WarchestStarterGear = ConvertToStatCardList(inMadCard.WarchestGear, inMadCard.WarchestGear_REF);
		inOrigin.WarchestStarterWeapons = ConvertToStatCardList(inMadCard.WarchestWeapons, inMadCard.WarchestWeapon_REF);
	}

	#region CORPUS

	/// <summary>
	/// Corpus exports its icon array, color, buffs and death events.
	/// </summary>
	public static void ApplyToMadCard(MadCard_Corpus inMadCard, StatCard_Corpus inCorpus) {
		ApplyToMadCard((MadCard_ASSET)inMadCard, (StatCard_Base)inCorpus);
		inMadCard.Icons_REF = inCorpus.Icons;
		inMadCard.Color = inCorpus.BorderColor;
		inMadCard.Buffs_REF = inCorpus.myBuffs;
		inMadCard.DeathEvents_REF = inCorpus.DeathEvents;
		inMadCard.DamageMultiplier = inCorpus.DamageMultiplier;
	}
	public static void ApplyToStatCard(StatCard_Corpus inCorpus, MadCard_Corpus inMadCard) {
		ApplyToStatCard((StatCard_Base)inCorpus, (MadCard_ASSET)inMadCard);
		Sprite s = ConvertToGameAsset(inMadCard.Icon, (Sprite)null, Storage_GameAssets.LoadSprite);
		// A single found sprite becomes a one-element icon array; a miss keeps the REF icon array.
		inCorpus.Icons = s != null ? new Sprite[] { s } : inMadCard.Icons_REF;
		inCorpus.BorderColor = inMadCard.Color;
		inCorpus.myBuffs = Extract_List(inMadCard.Buffs, inMadCard.Buffs_REF, Extract_BonusStats);
		inCorpus.DeathEvents = Extract_List(inMadCard.DeathEvents, inMadCard.DeathEvents_REF, Extract_DeathEvents);
		inCorpus.DamageMultiplier = inMadCard.DamageMultiplier;
	}
	#endregion





	#region SKINS
	/// <summary>
	/// Skin models and material swaps become lists when present.
	/// </summary>
	public static void ApplyToMadCard(MadCard_Skin inMadCard, StatCard_Skin inSkin) {
		ApplyToMadCard((MadCard_ASSET)inMadCard, (StatCard_Base)inSkin);
		inMadCard.Cost = inSkin.Cost;
		inMadCard.CanBuy = inSkin.CanBuy;
		inMadCard.MenuIcon_REF = inSkin.MenuIcon;
		inMadCard.MenuColor = inSkin.MenuColor;
		inMadCard.AltParts_REF = inSkin.AltModels?.ToList();
		inMadCard.AltMaterials_REF = inSkin.AltMaterials?.ToList();
	}
	public static void ApplyToStatCard(StatCard_Skin inSkin, MadCard_Skin inMadCard) {
		ApplyToStatCard((StatCard_Base)inSkin, (MadCard_ASSET)inMadCard);
		// Loaded skins are never marked as the default skin.
		inSkin.AmDefault = false;
		inSkin.Cost = inMadCard.Cost;
		inSkin.CanBuy = inMadCard.CanBuy;
		inSkin.MenuIcon = ConvertToGameAsset(inMadCard.MenuIcon, inMadCard.MenuIcon_REF, Storage_GameAssets.LoadSprite);
		inSkin.MenuColor = inMadCard.MenuColor;
		// Alternate models try LoadPart, then the AltParts library; material swaps go through
		// Extract_MaterialSwaps.
		inSkin.AltModels = ConvertToGameAssets(inMadCard.AltParts, inMadCard.AltParts_REF, Storage_GameAssets.LoadPart, LibraryStorageList.Library.AltParts).ToArray();
		inSkin.AltMaterials = Extract_List(inMadCard.AltMaterials, inMadCard.AltMaterials_REF, Extract_MaterialSwaps).ToArray();
	}
	/// <summary>
	/// Skill groups export their skills and borrowed groups.
	/// </summary>
	public static void ApplyToMadCard(MadCard_SkillGroup inMadCard, StatCard_SkillGroup inGroup) {
		ApplyToMadCard((MadCard_ASSET)inMadCard, (StatCard_Base)inGroup);
		inMadCard.Skills_REF = inGroup.Skills?.ToList();
		inMadCard.IncludeGroup_REF = inGroup.BorrowedGroups?.ToList();
	}
	public static void ApplyToStatCard(StatCard_SkillGroup inGroup, MadCard_SkillGroup inMadCard) {
		ApplyToStatCard((StatCard_Base)inGroup, (MadCard_ASSET)inMadCard);
		// Skills parse entry by entry against the REF list; borrowed groups strip nulls.
		inGroup.Skills = ConvertToEnumList(inMadCard.Skills, inMadCard.Skills_REF).ToArray();
		inGroup.BorrowedGroups = ConvertToStatCardList(inMadCard.IncludeGroup, inMadCard.IncludeGroup_REF).ToArray();
	}
	/// <summary>
	/// Voice lines are copied field by field with no lookups.
	/// </summary>
	public static void ApplyToMadCard(MadCard_VoiceSet inMadCard, StatCard_VoiceSet inSet) {
		ApplyToMadCard((MadCard_ASSET)inMadCard, (StatCard_Base)inSet);
		inMadCard.Angry = inSet.Angry;
		inMadCard.Attack = inSet.Attack;
		inMadCard.BigAttack = inSet.BigAttack;
		inMadCard.Cheer = inSet.Cheer;
		inMadCard.Laugh = inSet.Laugh;
		inMadCard.Affirmative = inSet.Affirmative;
		inMadCard.Dialogue = inSet.Dialogue;
		inMadCard.Grunt = inSet.Grunt;
		inMadCard.Pain = inSet.Pain;
		inMadCard.Death = inSet.Death;
		inMadCard.Gasp = inSet.Gasp;
		inMadCard.Buy = inSet.Buy;
		inMadCard.Sell = inSet.Sell;
		inMadCard.Interact = inSet.Interact;
	}
	/// <summary>
	/// Straight copy back of every voice field, with no placeholder handling.
	/// </summary>
	public static void ApplyToStatCard(StatCard_VoiceSet inSet, MadCard_VoiceSet inMadCard) {
		ApplyToStatCard((StatCard_Base)inSet, (MadCard_ASSET)inMadCard);
		inSet.Angry = inMadCard.Angry;
		inSet.Attack = inMadCard.Attack;
		inSet.BigAttack = inMadCard.BigAttack;
		inSet.Cheer = inMadCard.Cheer;
		inSet.Laugh = inMadCard.Laugh;
		inSet.Affirmative = inMadCard.Affirmative;
		inSet.Dialogue = inMadCard.Dialogue;
		inSet.Grunt = inMadCard.Grunt;
		inSet.Pain = inMadCard.Pain;
		inSet.Death = inMadCard.Death;
		inSet.Gasp = inMadCard.Gasp;
		inSet.Buy = inMadCard.Buy;
		inSet.Sell = inMadCard.Sell;
		inSet.Interact = inMadCard.Interact;
	}

	/// <summary>
	/// Sound pack fields are copied directly.
	/// </summary>
	public static void ApplyToMadCard(MadCard_SoundPack inMadCard, StatCard_SoundPack inPack) {
		ApplyToMadCard((MadCard_ASSET)inMadCard, (StatCard_Base)inPack);
		inMadCard.Hit = inPack.Hit;
		inMadCard.HitLight = inPack.HitLight;
		inMadCard.Drop = inPack.Drop;
		inMadCard.Swing = inPack.Swing;
		inMadCard.SwingLight = inPack.SwingLight;
		inMadCard.Equip = inPack.Equip;
		inMadCard.Stow = inPack.Stow;
		inMadCard.Block = inPack.Block;
	}
	/// <summary>
	/// No lookups here; each sound field is copied back unchanged.
	/// </summary>
	public static void ApplyToStatCard(StatCard_SoundPack inPack, MadCard_SoundPack inMadCard) {
		ApplyToStatCard((StatCard_Base)inPack, (MadCard_ASSET)inMadCard);
		inPack.Hit = inMadCard.Hit;
		inPack.HitLight = inMadCard.HitLight;
		inPack.Drop = inMadCard.Drop;
		inPack.Swing = inMadCard.Swing;
		inPack.SwingLight = inMadCard.SwingLight;
		inPack.Equip = inMadCard.Equip;
		inPack.Stow = inMadCard.Stow;
		inPack.Block = inMadCard.Block;
	}
	/// <summary>
	/// Chatter exports font, style and its per-event line arrays.
	/// </summary>
	public static void ApplyToMadCard(MadCard_Chatter inMadCard, StatCard_Chatter inChatter) {
		ApplyToMadCard((MadCard_ASSET)inMadCard, (StatCard_Base)inChatter);
		inMadCard.Font_REF = inChatter.Font;
		inMadCard.Style_REF = inChatter.Style;
		inMadCard.Size = inChatter.Size;
		inMadCard.Color = inChatter.Color;
		inMadCard.WakeUp = inChatter.WakeUp;
		inMadCard.Spawned = inChatter.Spawned;
		inMadCard.Chasing = inChatter.Chasing;
		inMadCard.Waiting = inChatter.Waiting;
		inMadCard.Attacking = inChatter.Attacking;
		inMadCard.Wounded = inChatter.Wounded;
		inMadCard.Died = inChatter.Died;
		inMadCard.FriendDied = inChatter.FriendDied;
		inMadCard.EnemyDown = inChatter.EnemyDown;
	}
	public static void ApplyToStatCard(StatCard_Chatter inChatter, MadCard_Chatter inMadCard) {
		ApplyToStatCard((StatCard_Base)inChatter, (MadCard_ASSET)inMadCard);
		// The font tries LoadFont with the REF font as fallback.
		inChatter.Font = ConvertToGameAsset(inMadCard.Font, inMadCard.Font_REF, Storage_GameAssets.LoadFont);
		inChatter.Style = ConvertToEnum(inMadCard.Style, inMadCard.Style_REF);
		inChatter.Size = inMadCard.Size;
		inChatter.Color = inMadCard.Color;
		// Each line array treats "*" entries as "keep the current line at this index", using the
		// card's own array as the fallback.
		inChatter.WakeUp = CleanStringArray(inMadCard.WakeUp, inChatter.WakeUp);
		inChatter.Spawned = CleanStringArray(inMadCard.Spawned, inChatter.Spawned);
		inChatter.Chasing = CleanStringArray(inMadCard.Chasing, inChatter.Chasing);
		inChatter.Waiting = CleanStringArray(inMadCard.Waiting, inChatter.Waiting);
		inChatter.Attacking = CleanStringArray(inMadCard.Attacking, inChatter.Attacking);
		inChatter.Wounded = CleanStringArray(inMadCard.Wounded, inChatter.Wounded);
		inChatter.Died = CleanStringArray(inMadCard.Died, inChatter.Died);
		inChatter.FriendDied = CleanStringArray(inMadCard.FriendDied, inChatter.FriendDied);
		inChatter.EnemyDown = CleanStringArray(inMadCard.EnemyDown, inChatter.EnemyDown);
	}

	/// <summary>
	/// Swatch color arrays are assigned directly, as are the cost and icon fields.
	/// </summary>
	public static void ApplyToMadCard(MadCard_Swatch inMadCard, StatCard_Swatch inSwatch) {
		ApplyToMadCard((MadCard_ASSET)inMadCard, (StatCard_Base)inSwatch);
		inMadCard.TokenCost = inSwatch.TokenCost;
		inMadCard.MenuIcon_REF = inSwatch.MenuIcon;
		inMadCard.MenuColor = inSwatch.MenuColor;
		inMadCard.CanBuy = inSwatch.CanBuy;
		inMadCard.ColorSolos = inSwatch.Colors;       
		inMadCard.ColorPairs = inSwatch.ColorPairs;
    }
	/// <summary>
	/// Only the icon goes through a lookup; the color arrays and flags are assigned back directly.
	/// </summary>
	public static void ApplyToStatCard(StatCard_Swatch inSwatch, MadCard_Swatch inMadCard) {
		ApplyToStatCard((StatCard_Base)inSwatch, (MadCard_ASSET)inMadCard);
		inSwatch.TokenCost = inMadCard.TokenCost;
		inSwatch.MenuIcon = ConvertToGameAsset(inMadCard.MenuIcon, inMadCard.MenuIcon_REF, Storage_GameAssets.LoadSprite);
		inSwatch.MenuColor = inMadCard.MenuColor;
		inSwatch.CanBuy = inMadCard.CanBuy;
		inSwatch.Colors = inMadCard.ColorSolos;
		inSwatch.ColorPairs = inMadCard.ColorPairs;
	}




	/// <summary>
	/// Texture stockpile fields go into the *_REF slots one by one.
	/// </summary>
	public static void ApplyToMadCard(MadCard_VisualStockpile inMadCard, StatCard_Textures inTexture) {
		ApplyToMadCard((MadCard_ASSET)inMadCard, (StatCard_Base)inTexture);
		inMadCard.Colors = inTexture.Colors1;
		inMadCard.StatCards_REF = inTexture.StatCards;
		inMadCard.ContainerObj_REF = inTexture.ContainerGameobject;
		inMadCard.Textures1_REF = inTexture.Textures1;
		inMadCard.Textures2_REF = inTexture.Textures2;
		inMadCard.Textures3_REF = inTexture.Textures3;
		inMadCard.Textures4_REF = inTexture.Textures4;
		inMadCard.Materials1_REF = inTexture.Materials;
		inMadCard.Materials2_REF = inTexture.Materials2;
		inMadCard.Materials3_REF = inTexture.Materials3;
		inMadCard.Materials4_REF = inTexture.Materials4;
		inMadCard.Objects1_REF = inTexture.Objects1;
		inMadCard.Objects2_REF = inTexture.Objects2;
		inMadCard.Sprites1_REF = inTexture.Sprites1;
	}
	/// <summary>
	/// Stat cards strip nulls. Each texture, material, object and sprite list uses the general
	/// converter with no library, keeping blanks in place when the REF list has a slot.
	/// </summary>
	public static void ApplyToStatCard(StatCard_Textures inTexture, MadCard_VisualStockpile inMadCard) {
		ApplyToStatCard((StatCard_Base)inTexture, (MadCard_ASSET)inMadCard);
		inTexture.Colors1 = inMadCard.Colors;
		inTexture.StatCards = ConvertToStatCardList(inMadCard.StatCards, inMadCard.StatCards_REF);
		inTexture.ContainerGameobject = ConvertToGameAsset(inMadCard.ContainerObj, inMadCard.ContainerObj_REF, Storage_GameAssets.LoadGameObject);
		inTexture.Textures1 = ConvertToGameAssets(inMadCard.Textures1, inMadCard.Textures1_REF, Storage_GameAssets.LoadTexture);
		inTexture.Textures2 = ConvertToGameAssets(inMadCard.Textures2, inMadCard.Textures2_REF, Storage_GameAssets.LoadTexture);
		inTexture.Textures3 = ConvertToGameAssets(inMadCard.Textures3, inMadCard.Textures3_REF, Storage_GameAssets.LoadTexture);
		inTexture.Textures4 = ConvertToGameAssets(inMadCard.Textures4, inMadCard.Textures4_REF, Storage_GameAssets.LoadTexture);
		inTexture.Materials = ConvertToGameAssets(inMadCard.Materials1, inMadCard.Materials1_REF, Storage_GameAssets.LoadMaterial);
		inTexture.Materials2 = ConvertToGameAssets(inMadCard.Materials2, inMadCard.Materials2_REF, Storage_GameAssets.LoadMaterial);
		inTexture.Materials3 = ConvertToGameAssets(inMadCard.Materials3, inMadCard.Materials3_REF, Storage_GameAssets.LoadMaterial);
		inTexture.Materials4 = ConvertToGameAssets(inMadCard.Materials4, inMadCard.Materials4_REF, Storage_GameAssets.LoadMaterial);
		inTexture.Objects1 = ConvertToGameAssets(inMadCard.Objects1, inMadCard.Objects1_REF, Storage_GameAssets.LoadGameObject);
		inTexture.Objects2 = ConvertToGameAssets(inMadCard.Objects2, inMadCard.Objects2_REF, Storage_GameAssets.LoadGameObject);
		inTexture.Sprites1 = ConvertToGameAssets(inMadCard.Sprites1, inMadCard.Sprites1_REF, Storage_GameAssets.LoadSprite);
    }



	/// <summary>
	/// Clips and pairs are copied into lists; groups stay null when the card has none.
	/// </summary>
	public static void ApplyToMadCard(MadCard_Animations inMadCard, StatCard_Animation inAnims) {
		ApplyToMadCard((MadCard_ASSET)inMadCard, (StatCard_Base)inAnims);
		inMadCard.Clips_REF = inAnims.myClips.ToList();
		inMadCard.ClipPairs_REF = inAnims.myPairs.ToList();
		inMadCard.RequiredCore = inAnims.RequiredCore;
		inMadCard.LinkedGroups_REF = inAnims.myGroups?.ToList();
		inMadCard.BoolVals = inAnims.ArbitraryBools;
		inMadCard.FloatVals = inAnims.ArbitraryFloats;
	}
	public static void ApplyToStatCard(StatCard_Animation inAnims, MadCard_Animations inMadCard) {
		ApplyToStatCard((StatCard_Base)inAnims, (MadCard_ASSET)inMadCard);
		// Clips try LoadAnim, then the AnimClips library. Pairs go through
		// Extract_AnimationPairBasic.
		inAnims.myClips = ConvertToGameAssets(inMadCard.Clips, inMadCard.Clips_REF, Storage_GameAssets.LoadAnim, LibraryStorageList.Library.AnimClips).ToArray();
		inAnims.myPairs = Extract_List(inMadCard.ClipPairs, inMadCard.ClipPairs_REF, Extract_AnimationPairBasic).ToArray();
		inAnims.RequiredCore = inMadCard.RequiredCore;
		inAnims.myGroups = ConvertToStatCardList(inMadCard.LinkedGroups, inMadCard.LinkedGroups_REF).ToArray();
		inAnims.ArbitraryBools = inMadCard.BoolVals;
		inAnims.ArbitraryFloats = inMadCard.FloatVals;
	}

	/// <summary>
	/// The animation profile splits its two-entry death and stun arrays into separate body and head
	/// fields.
	/// </summary>
	public static void ApplyToMadCard(MadCard_AnimationProfile inMadCard, StatCard_AnimSet inProfile) {
		ApplyToMadCard((MadCard_ASSET)inMadCard, (StatCard_Base)inProfile);
		inMadCard.Idle_REF = inProfile.IdleAnimation;
		inMadCard.Walk_REF = inProfile.WalkAnimation;
		inMadCard.Run_REF = inProfile.RunAnimation;
		inMadCard.Dash_REF = inProfile.DashAnimation;
		inMadCard.Pickup_REF = inProfile.PickupAnimation;
		inMadCard.LandFall_REF = inProfile.FallLand;
		inMadCard.Stand_REF = inProfile.StandUp;
		// Why are these so damn complicated? The front is arrayed for eas of inslector use and the back is internal conversino
		inMadCard.DeathBody_REF = (inProfile.DeathAnimations.Length >= 1) ? inProfile.DeathAnimations[0] : null;
		// Index 0 is the body animation and index 1 the head animation; a shorter array leaves the
		// missing side null.
		inMadCard.DeathHead_REF = (inProfile.DeathAnimations.Length >= 2) ? inProfile.DeathAnimations[1] : null;
		inMadCard.StunBody_REF = (inProfile.StunAnimations.Length >= 1) ? inProfile.StunAnimations[0] : null;
		inMadCard.StunHead_REF = (inProfile.StunAnimations.Length >= 2) ? inProfile.StunAnimations[1] : null;
		// Emotes
		inMadCard.EmoteIdle_REF = inProfile.IdleEmotes;
		inMadCard.EmoteCombat_REF = inProfile.CombatEmotes;
		inMadCard.EmoteWakeUp_REF = inProfile.WakeupEmotes;
		inMadCard.EmoteHunt_REF = inProfile.HuntingEmotes;
		inMadCard.EmoteMad_REF = inProfile.AngryEmotes;
		// Overrides
		inMadCard.OverrideGrapple_REF = inProfile.Override_Grapple;
		inMadCard.OverrideUnarmed_REF = inProfile.Override_Unarmed;
		inMadCard.OverrideMelee_REF = inProfile.Override_Melee;
		inMadCard.OverrideMelee2h_REF = inProfile.Override_Melee2h;
		inMadCard.OverrideRanged_REF = inProfile.Override_Ranged;
		inMadCard.OverrideBlock_REF = inProfile.Override_Block;
		inMadCard.OverrideDashAttack_REF = inProfile.Override_DashAttack;
		inMadCard.OverrideDashSpecial_REF = inProfile.Override_DashSpecial;
		inMadCard.OverrideDodge_REF = inProfile.Override_Dodge;
		inMadCard.OverrideChargeUp_REF = inProfile.Override_ChargeUp;
		inMadCard.OverrideShove_REF = inProfile.Override_Shove;
		inMadCard.OverrideHeadLeap_REF = inProfile.Override_HeadLeap;
		inMadCard.OverrideCounterMvM_REF = inProfile.Override_Counter_MVM;
		inMadCard.OverrideCounterMvU_REF = inProfile.Override_Counter_MVU;
		inMadCard.OverrideCounterUvM_REF = inProfile.Override_Counter_UVM;
		inMadCard.OverrideCounterUvU_REF = inProfile.Override_Counter_UVU;
		inMadCard.OverrideSnapDodge_REF = inProfile.Override_SnapDodge;
		inMadCard.OverrideCoreUnarmed_REF = inProfile.OverrideCore_Unarmed?.ToList();
		inMadCard.OverrideCoreMelee_REF = inProfile.OverrideCore_Melee?.ToList();
		inMadCard.OverrideCoreMeleeDual_REF = inProfile.OverrideCore_MeleeDual?.ToList();
		inMadCard.OverrideCoreMelee2Hand_REF = inProfile.OverrideCore_Melee2h?.ToList();
		inMadCard.OverrideCoreDodge_REF = inProfile.OverrideCore_Dodge?.ToList();
		// Other
		inMadCard.UnarmedTiedUp_REF = inProfile.HandsTied_Unarmed;
		inMadCard.RearSmash_REF = inProfile.RearSmash;
		inMadCard.Bullrush_REF = inProfile.Bullrush;
		inMadCard.SpawnIn_REF = inProfile.SpawnIn;
		inMadCard.Congratulate_REF = inProfile.Congratulate;
		inMadCard.SpecialAngry_REF = inProfile.Special_Angry;
		// Random sound effects no one even uses, public list of chars
		inMadCard.FootstepSFX = inProfile.FootstepAudio;
		inMadCard.FallLandSFX = inProfile.FallLandAudio;
	}
	/// <summary>
	/// Every single animation slot resolves as a StatCard_Animation with its REF card as fallback.
	/// </summary>
	public static void ApplyToStatCard(StatCard_AnimSet inProfile, MadCard_AnimationProfile inMadCard) {
		ApplyToStatCard((StatCard_Base)inProfile, (MadCard_ASSET)inMadCard);
		inProfile.IdleAnimation = ConvertToStatCard<StatCard_Animation>(inMadCard.Idle, inMadCard.Idle_REF);
		inProfile.WalkAnimation = ConvertToStatCard<StatCard_Animation>(inMadCard.Walk, inMadCard.Walk_REF);
		inProfile.RunAnimation = ConvertToStatCard<StatCard_Animation>(inMadCard.Run, inMadCard.Run_REF);
		inProfile.DashAnimation = ConvertToStatCard<StatCard_Animation>(inMadCard.Dash, inMadCard.Dash_REF);
		inProfile.PickupAnimation = ConvertToStatCard<StatCard_Animation>(inMadCard.Pickup, inMadCard.Pickup_REF);
		inProfile.FallLand = ConvertToStatCard<StatCard_Animation>(inMadCard.LandFall, inMadCard.LandFall_REF);
		inProfile.StandUp = ConvertToStatCard<StatCard_Animation>(inMadCard.Stand, inMadCard.Stand_REF);
		// Why are these so damn complicated? The front is arrayed for eas of inslector use and the back is internal conversino
		inProfile.DeathAnimations = new StatCard_Animation[2] {
			ConvertToStatCard<StatCard_Animation>(inMadCard.DeathBody, inMadCard.DeathBody_REF),
			ConvertToStatCard<StatCard_Animation>(inMadCard.DeathHead, inMadCard.DeathHead_REF)
		};
		// Both arrays are rebuilt with exactly two slots, body then head, and either slot may be
		// null.
		inProfile.StunAnimations = new StatCard_Animation[2] {
			ConvertToStatCard<StatCard_Animation>(inMadCard.StunBody, inMadCard.StunBody_REF),
			ConvertToStatCard<StatCard_Animation>(inMadCard.StunHead, inMadCard.StunHead_REF)
		};
		// Emotes
		inProfile.IdleEmotes = ConvertToStatCard<StatCard_Animation>(inMadCard.EmoteIdle, inMadCard.EmoteIdle_REF);
		inProfile.CombatEmotes = ConvertToStatCard<StatCard_Animation>(inMadCard.EmoteCombat, inMadCard.EmoteCombat_REF);
		inProfile.WakeupEmotes = ConvertToStatCard<StatCard_Animation>(inMadCard.EmoteWakeUp, inMadCard.EmoteWakeUp_REF);
		inProfile.HuntingEmotes = ConvertToStatCard<StatCard_Animation>(inMadCard.EmoteHunt, inMadCard.EmoteHunt_REF);
		inProfile.AngryEmotes = ConvertToStatCard<StatCard_Animation>(inMadCard.EmoteMad, inMadCard.EmoteMad_REF);
		// Overrides
		inProfile.Override_Grapple = ConvertToStatCard<StatCard_Animation>(inMadCard.OverrideGrapple, inMadCard.OverrideGrapple_REF);
		inProfile.Override_Unarmed = ConvertToStatCard<StatCard_Animation>(inMadCard.OverrideUnarmed, inMadCard.OverrideUnarmed_REF);
		inProfile.Override_Melee = ConvertToStatCard<StatCard_Animation>(inMadCard.OverrideMelee, inMadCard.OverrideMelee_REF);
		inProfile.Override_Melee2h = ConvertToStatCard<StatCard_Animation>(inMadCard.OverrideMelee2h, inMadCard.OverrideMelee2h_REF);
		inProfile.Override_Ranged = ConvertToStatCard<StatCard_Animation>(inMadCard.OverrideRanged, inMadCard.OverrideRanged_REF);
		inProfile.Override_Block = ConvertToStatCard<StatCard_Animation>(inMadCard.OverrideBlock, inMadCard.OverrideBlock_REF);
		inProfile.Override_DashAttack = ConvertToStatCard<StatCard_Animation>(inMadCard.OverrideDashAttack, inMadCard.OverrideDashAttack_REF);
		inProfile.Override_DashSpecial = ConvertToStatCard<StatCard_Animation>(inMadCard.OverrideDashSpecial, inMadCard.OverrideDashSpecial_REF);
		inProfile.Override_Dodge = ConvertToStatCard<StatCard_Animation>(inMadCard.OverrideDodge, inMadCard.OverrideDodge_REF);
		inProfile.Override_ChargeUp = ConvertToStatCard<StatCard_Animation>(inMadCard.OverrideChargeUp, inMadCard.OverrideChargeUp_REF);
		inProfile.Override_Shove = ConvertToStatCard<StatCard_Animation>(inMadCard.OverrideShove, inMadCard.OverrideShove_REF);
		inProfile.Override_HeadLeap = ConvertToStatCard<StatCard_Animation>(inMadCard.OverrideHeadLeap, inMadCard.OverrideHeadLeap_REF);
		inProfile.Override_Counter_MVM = ConvertToStatCard<StatCard_Animation>(inMadCard.OverrideCounterMvM, inMadCard.OverrideCounterMvM_REF);
		inProfile.Override_Counter_MVU = ConvertToStatCard<StatCard_Animation>(inMadCard.OverrideCounterMvU, inMadCard.OverrideCounterMvU_REF);
		inProfile.Override_Counter_UVM = ConvertToStatCard<StatCard_Animation>(inMadCard.OverrideCounterUvM, inMadCard.OverrideCounterUvM_REF);
		inProfile.Override_Counter_UVU = ConvertToStatCard<StatCard_Animation>(inMadCard.OverrideCounterUvU, inMadCard.OverrideCounterUvU_REF);
		inProfile.Override_SnapDodge = ConvertToStatCard<StatCard_Animation>(inMadCard.OverrideSnapDodge, inMadCard.OverrideSnapDodge_REF);
		// Core override lists keep their null slots, so "NONE" entries hold their positions.
		inProfile.OverrideCore_Unarmed = ConvertToStatCardList(inMadCard.OverrideCoreUnarmed, inMadCard.OverrideCoreUnarmed_REF, false).ToArray();
		inProfile.OverrideCore_Melee = ConvertToStatCardList(inMadCard.OverrideCoreMelee, inMadCard.OverrideCoreMelee_REF, false).ToArray();
		inProfile.OverrideCore_MeleeDual = ConvertToStatCardList(inMadCard.OverrideCoreMeleeDual, inMadCard.OverrideCoreMeleeDual_REF, false).ToArray();
		inProfile.OverrideCore_Melee2h = ConvertToStatCardList(inMadCard.OverrideCoreMelee2h, inMadCard.OverrideCoreMelee2Hand_REF, false).ToArray();
		inProfile.OverrideCore_Dodge = ConvertToStatCardList(inMadCard.OverrideCoreDodge, inMadCard.OverrideCoreDodge_REF, false).ToArray();
		// Other
		inProfile.HandsTied_Unarmed = ConvertToStatCard<StatCard_Animation>(inMadCard.UnarmedTiedUp, inMadCard.UnarmedTiedUp_REF);
		inProfile.RearSmash = ConvertToStatCard<StatCard_Animation>(inMadCard.RearSmash, inMadCard.RearSmash_REF);
		inProfile.Bullrush = ConvertToStatCard<StatCard_Animation>(inMadCard.Bullrush, inMadCard.Bullrush_REF);
		inProfile.SpawnIn = ConvertToStatCard<StatCard_Animation>(inMadCard.SpawnIn, inMadCard.SpawnIn_REF);
		inProfile.Congratulate = ConvertToStatCard<StatCard_Animation>(inMadCard.Congratulate, inMadCard.Congratulate_REF);
		inProfile.Special_Angry = ConvertToStatCard<StatCard_Animation>(inMadCard.SpecialAngry, inMadCard.SpecialAngry_REF);
		// Random sound effects no one even uses, public list of chars
		inProfile.FootstepAudio = CleanStringArray(inMadCard.FootstepSFX, inProfile.FootstepAudio);
		// Footstep and fall sounds use the profile's current arrays as fallback for "*" entries.
		inProfile.FallLandAudio = CleanStringArray(inMadCard.FallLandSFX, inProfile.FallLandAudio);
	}


	/// <summary>
	/// Execution pairs are copied into lists beside the other references.
	/// </summary>
	public static void ApplyToMadCard(MadCard_Execution inMadCard, StatCard_Execution inExec) {
		ApplyToMadCard((MadCard_ASSET)inMadCard, (StatCard_Base)inExec);
		inMadCard.ClipPairs_REF = inExec.Animations.ToList();
		inMadCard.NoKillPairs_REF = inExec.Animations_NoKill.ToList();
		inMadCard.Source_REF = inExec.mySource;
		inMadCard.Urgency = inExec.Priority;
		inMadCard.SelectColor_REF = inExec.SelectColor;
		inMadCard.Conditions_REF = inExec.myConditions;
		inMadCard.ScaleDifference = inExec.ScaleDiffMinMax;
		inMadCard.Keycard_REF = inExec.RequiredItem;
		inMadCard.CheckOffHand = inExec.CheckOffHand;
		inMadCard.SpecialRule_REF = inExec.Special;
	}
	public static void ApplyToStatCard(StatCard_Execution inExec, MadCard_Execution inMadCard) {
		ApplyToStatCard((StatCard_Base)inExec, (MadCard_ASSET)inMadCard);
		inExec.Animations = Extract_List(inMadCard.ClipPairs, inMadCard.ClipPairs_REF, Extract_AnimationPair).ToArray();
		inExec.Animations_NoKill = Extract_List(inMadCard.NoKillPairs, inMadCard.NoKillPairs_REF, Extract_AnimationPair).ToArray();
		inExec.mySource = ConvertToEnum(inMadCard.Source, inMadCard.Source_REF);
		inExec.Priority = inMadCard.Urgency;
		inExec.SelectColor = ConvertToEnum(inMadCard.SelectColor, inMadCard.SelectColor_REF);
		inExec.myConditions = ConvertToEnumList(inMadCard.Conditions, inMadCard.Conditions_REF);
		inExec.ScaleDiffMinMax = inMadCard.ScaleDifference;
		// Tries the name as a weapon, then a collectible, then a general item; only the last try
		// uses the REF. "*" thus ends at Keycard_REF, "NONE" ends at null, and a name that matches
		// a weapon stops at the first try.
		inExec.RequiredItem = ConvertToStatCard<StatCard_Weapon>(inMadCard.Keycard) ?? ConvertToStatCard<StatCard_Collectible>(inMadCard.Keycard) ?? ConvertToStatCard<StatCard_Item>(inMadCard.Keycard, inMadCard.Keycard_REF);
		inExec.CheckOffHand = inMadCard.CheckOffHand;
		inExec.Special = ConvertToEnum(inMadCard.SpecialRule, inMadCard.SpecialRule_REF);
	}



	#endregion




	#region STAGE
	/// <summary>
	/// Stage identity, music and tips go into the Mad Card.
	/// </summary>
	public static void ApplyToMadCard(MadCard_STAGE inMadCard, StatCard_Stage inStage) {
		ApplyToMadCard((MadCard_ASSET)inMadCard, (StatCard_Base)inStage);
		inMadCard.Enabled = inStage.StageEnabled;
		inMadCard.SceneName = inStage.SceneName;
		inMadCard.Tier = inStage.Tier;
		inMadCard.Music = inStage.MusicDefault;
		inMadCard.LoadScreenTips = inStage.LoadScreenTips;
	}
	public static void ApplyToStatCard(StatCard_Stage inStage, MadCard_STAGE inMadCard) {
		ApplyToStatCard((StatCard_Base)inStage, (MadCard_ASSET)inMadCard);
		inStage.StageEnabled = inMadCard.Enabled;
		// The scene name is expanded through Mod_Manager.ReturnFullScenePath before storage.
		inStage.SceneName = Mod_Manager.ReturnFullScenePath(inMadCard.SceneName);
		inStage.Tier = inMadCard.Tier;
		// Music and tips treat "*" entries as keeping the stage's current value at that index.
		inStage.MusicDefault = CleanStringArray(inMadCard.Music, inStage.MusicDefault);
		inStage.LoadScreenTips = CleanStringArray(inMadCard.LoadScreenTips, inStage.LoadScreenTips);
    }



	/// <summary>
	/// Arena limits, wave sequences and the infinite sequence are copied.
	/// </summary>
	public static void ApplyToMadCard(MadCard_Stage_Arena inMadCard, StatCard_Stage_Arena inArena) {
		ApplyToMadCard((MadCard_STAGE)inMadCard, (StatCard_Stage)inArena);
		inMadCard.MaxHirelings = inArena.MaxPlayerSquadSize;
		inMadCard.EnemySquadMult = inArena.Enemies_SquadSizeMult;
		inMadCard.MaxEnemyMult = inArena.Enemies_MaxUnitsMult;
		inMadCard.WaveName = inArena.WaveName;
		inMadCard.WaveSequences_REF = inArena.WaveSequences;
		inMadCard.InfiniteSequence_REF = inArena.FinalInfiniteSequence;
	}
	public static void ApplyToStatCard(StatCard_Stage_Arena inArena, MadCard_Stage_Arena inMadCard) {
		ApplyToStatCard((StatCard_Stage)inArena, (MadCard_STAGE)inMadCard);
		inArena.MaxPlayerSquadSize = inMadCard.MaxHirelings;
		inArena.Enemies_SquadSizeMult = inMadCard.EnemySquadMult;
		inArena.Enemies_MaxUnitsMult = inMadCard.MaxEnemyMult;
		inArena.WaveName = inMadCard.WaveName;
		inArena.WaveSequences = Extract_List(inMadCard.WaveSequences, inMadCard.WaveSequences_REF, Extract_ArenaWaveSequence);
		// Extracted from JSON first. A result with no units, for example because the JSON Units
		// list was missing or empty, is replaced by the REF sequence.
		inArena.FinalInfiniteSequence = Extract_ArenaWaveSequence(inMadCard.InfiniteSequence);
		if (inArena.FinalInfiniteSequence == null || inArena.FinalInfiniteSequence.Units == null || inArena.FinalInfiniteSequence.Units.Length == 0)
			inArena.FinalInfiniteSequence = inMadCard.InfiniteSequence_REF;
	}



	/// <summary>
	/// Campaign stages copy their character sets, prize lists and wipe flag.
	/// </summary>
	public static void ApplyToMadCard(MadCard_Stage_CAMPAIGN inMadCard, StatCard_Stage_CAMPAIGN inCampStage) {
		ApplyToMadCard((MadCard_STAGE)inMadCard, (StatCard_Stage)inCampStage);
		inMadCard.RequiredCharacters_REF = inCampStage.RequiredCharacters;
		inMadCard.BonusCharacters_REF = inCampStage.BonusPlayerCharacters;
		inMadCard.WipeSquadOnVictory = inCampStage.WipeSquadAfterVictory;
		inMadCard.PrizeLoadout_REF = inCampStage.Prize_Loadout;
		inMadCard.PrizeWardrobe_REF = inCampStage.Prize_Wardrobe;
	}
	public static void ApplyToStatCard(StatCard_Stage_CAMPAIGN inCampStage, MadCard_Stage_CAMPAIGN inMadCard) {
		ApplyToStatCard((StatCard_Stage)inCampStage, (MadCard_STAGE)inMadCard);
		// Character sets come from JSON, or keep the REF list when the JSON list is missing or
		// empty.
		inCampStage.RequiredCharacters = Extract_List(inMadCard.RequiredCharacters, inMadCard.RequiredCharacters_REF, Extract_StageCharacterSet);
		inCampStage.BonusPlayerCharacters = Extract_List(inMadCard.BonusCharacters, inMadCard.BonusCharacters_REF, Extract_StageCharacterSet);
		inCampStage.WipeSquadAfterVictory = inMadCard.WipeSquadOnVictory;
		inCampStage.Prize_Loadout = ConvertToStatCardList(inMadCard.PrizeLoadout, inMadCard.PrizeLoadout_REF);
		inCampStage.Prize_Wardrobe = ConvertToStatCardList(inMadCard.PrizeWardrobe, inMadCard.PrizeWardrobe_REF);
	}


	/// <summary>
	/// Story stages add nothing beyond the campaign fields.
	/// </summary>
	public static void ApplyToMadCard(MadCard_Stage_Story inMadCard, StatCard_Stage_Story inStory) {
		ApplyToMadCard((MadCard_Stage_CAMPAIGN)inMadCard, (StatCard_Stage_CAMPAIGN)inStory);
	}
	/// <summary>
	/// Delegates wholly to the campaign pair.
	/// </summary>
	public static void ApplyToStatCard(StatCard_Stage_Story inStory, MadCard_Stage_Story inMadCard) {
		ApplyToStatCard((StatCard_Stage_CAMPAIGN)inStory, (MadCard_Stage_CAMPAIGN)inMadCard);
	}


	public static void ApplyToMadCard(MadCard_Stage_Custom inMadCard, StatCard_Stage_Custom inCustom) {
		ApplyToMadCard((MadCard_Stage_CAMPAIGN)inMadCard, (StatCard_Stage_CAMPAIGN)inCustom);
		inMadCard.Missions_REF = inCustom.Missions_Modded;
		inMadCard.AdditionalObjectives = inCustom.AdditionalObjectives.ToArray();
		// Stage lists are cast with as, so any entry that is not a custom stage becomes null in
		// the Mad Card.
		inMadCard.PrereqStages_REF = inCustom.PrerequisitesStages.ConvertAll(o => o as StatCard_Stage_Custom);
		inMadCard.PrereqStages_ToSee_REF = inCustom.PrerequisitesStages_ToSee.ConvertAll(o => o as StatCard_Stage_Custom);
		inMadCard.LinkedStageVictory_REF = inCustom.LinkedStageVictory.ConvertAll(o => o as StatCard_Stage_Custom);
		inMadCard.AmHub = inCustom.AmHub;
		inMadCard.IgnorePlayerDeathLoss = inCustom.IgnorePlayerDeathLoss;
		inMadCard.Snapshot_REF = inCustom.Snapshot_Sprite;
		inMadCard.HubDifficulty_REF = inCustom.HubDifficulty;
		inMadCard.LinkedOverworld_REF = inCustom.LinkedOverworld as StatCard_Stage_Custom;		// Could be sketchy as it uses Stage vs Custom but they're universally both StageCustom
		inMadCard.Leave_Forbid_ToStage_REF = inCustom.Leave_Forbid_ToStage;
		inMadCard.Leave_Forbid_ToDoor = inCustom.Leave_Forbid_ToDoor;
		inMadCard.Leave_Forbid_WorldChange = inCustom.Leave_Forbid_WorldChange;
		inMadCard.Leave_PreReq_ReqStage_REF = inCustom.Leave_PreReq_ReqStage;
		inMadCard.Leave_PreReq_ToStage_REF = inCustom.Leave_PreReq_ToStage;
		inMadCard.Leave_PreReq_ToDoor = inCustom.Leave_PreReq_ToDoor;
		inMadCard.Leave_Victory_ToStage_REF = inCustom.Leave_Victory_ToStage;
		inMadCard.Leave_Victory_ToDoor = inCustom.Leave_Victory_ToDoor;
		inMadCard.Leave_Default_ToStage_REF = inCustom.Leave_Default_ToStage;
		inMadCard.Leave_Default_ToDoor = inCustom.Leave_Default_ToDoor;
    }
	public static void ApplyToStatCard(StatCard_Stage_Custom inCustom, MadCard_Stage_Custom inMadCard) {
		ApplyToStatCard((StatCard_Stage_CAMPAIGN)inCustom, (MadCard_Stage_CAMPAIGN)inMadCard);
		// Missions resolve through Converter_Event.ReturnMission with the REF list as fallback.
		inCustom.Missions_Modded = ConvertToGameAssets(inMadCard.Missions, inMadCard.Missions_REF, Converter_Event.ReturnMission);
		// Objectives are cleaned against the current list converted to an array, then turned back
		// into a list.
		inCustom.AdditionalObjectives = CleanStringArray(inMadCard.AdditionalObjectives, inCustom.AdditionalObjectives.ToArray()).ToList();
		// Prerequisite and linked stages resolve as card lists that strip nulls, then are widened
		// to StatCard_Stage.
		inCustom.PrerequisitesStages = ConvertToStatCardList(inMadCard.PrereqStages, inMadCard.PrereqStages_REF).ConvertAll(o => (StatCard_Stage)o);
		inCustom.PrerequisitesStages_ToSee = ConvertToStatCardList(inMadCard.PrereqStages_ToSee, inMadCard.PrereqStages_ToSee_REF).ConvertAll(o => (StatCard_Stage)o);
		inCustom.LinkedStageVictory = ConvertToStatCardList(inMadCard.LinkedStageVictory, inMadCard.LinkedStageVictory_REF).ConvertAll(o => (StatCard_Stage)o);
		inCustom.AmHub = inMadCard.AmHub;
		inCustom.IgnorePlayerDeathLoss = inMadCard.IgnorePlayerDeathLoss;
		inCustom.Snapshot_Sprite = ConvertToGameAsset(inMadCard.Snapshot, inMadCard.Snapshot_REF, Storage_GameAssets.LoadSprite);
		inCustom.HubDifficulty = ConvertToEnum(inMadCard.HubDifficulty, inMadCard.HubDifficulty_REF);
		// Each linked or exit stage resolves as a custom stage, with its REF stage as fallback.
		inCustom.LinkedOverworld = ConvertToStatCard<StatCard_Stage_Custom>(inMadCard.LinkedOverworld, inMadCard.LinkedOverworld_REF);
		inCustom.Leave_Forbid_ToStage = ConvertToStatCard<StatCard_Stage_Custom>(inMadCard.Leave_Forbid_ToStage, inMadCard.Leave_Forbid_ToStage_REF);
		inCustom.Leave_Forbid_ToDoor = inMadCard.Leave_Forbid_ToDoor;
		inCustom.Leave_Forbid_WorldChange = inMadCard.Leave_Forbid_WorldChange;
		inCustom.Leave_PreReq_ReqStage = ConvertToStatCard<StatCard_Stage_Custom>(inMadCard.Leave_PreReq_ReqStage, inMadCard.Leave_PreReq_ReqStage_REF);
		inCustom.Leave_PreReq_ToStage = ConvertToStatCard<StatCard_Stage_Custom>(inMadCard.Leave_PreReq_ToStage, inMadCard.Leave_PreReq_ToStage_REF);
		inCustom.Leave_PreReq_ToDoor = inMadCard.Leave_PreReq_ToDoor;
		inCustom.Leave_Victory_ToStage = ConvertToStatCard<StatCard_Stage_Custom>(inMadCard.Leave_Victory_ToStage, inMadCard.Leave_Victory_ToStage_REF);
		inCustom.Leave_Victory_ToDoor = inMadCard.Leave_Victory_ToDoor;
		inCustom.Leave_Default_ToStage = ConvertToStatCard<StatCard_Stage_Custom>(inMadCard.Leave_Default_ToStage, inMadCard.Leave_Default_ToStage_REF);
		inCustom.Leave_Default_ToDoor = inMadCard.Leave_Default_ToDoor;
	}

	/// <summary>
	/// Campaign start stage, cold open, icon and hubs are copied into the Mad Card.
	/// </summary>
	public static void ApplyToMadCard(MadCard_Campaign inMadCard, StatCard_CustomCampaign inCampaign) {
		ApplyToMadCard((MadCard_ASSET)inMadCard, (StatCard_Base)inCampaign);
		inMadCard.StartStage_REF = inCampaign.StartStage;
		inMadCard.ColdOpenScene = inCampaign.ColdOpenScene;
		inMadCard.ColdOpenDifficulty_REF = inCampaign.ColdOpenDifficulty;
		inMadCard.MenuIcon_REF = inCampaign.Icon;
		inMadCard.LoadScreenTips = inCampaign.LoadScreenTips;
		inMadCard.Hubs_REF = inCampaign.Hubs;
	}
	public static void ApplyToStatCard(StatCard_CustomCampaign inCampaign, MadCard_Campaign inMadCard) {
		ApplyToStatCard((StatCard_Base)inCampaign, (MadCard_ASSET)inMadCard);
		inCampaign.StartStage = ConvertToStatCard<StatCard_Stage_Custom>(inMadCard.StartStage, inMadCard.StartStage_REF);
		// The cold-open scene is expanded to a full path like a stage's scene.
		inCampaign.ColdOpenScene = Mod_Manager.ReturnFullScenePath(inMadCard.ColdOpenScene);
		inCampaign.ColdOpenDifficulty = ConvertToEnum(inMadCard.ColdOpenDifficulty, inMadCard.ColdOpenDifficulty_REF);
		inCampaign.Icon = ConvertToGameAsset(inMadCard.MenuIcon, inMadCard.MenuIcon_REF, Storage_GameAssets.LoadSprite);
		inCampaign.LoadScreenTips = inMadCard.LoadScreenTips;
		// Resolved hubs are filtered by AmHub, so a stage that is not a hub is dropped even when
		// it came from the REF list.
		inCampaign.Hubs = ConvertToStatCardList(inMadCard.Hubs, inMadCard.Hubs_REF).FindAll(o => o.AmHub);
	}

	#endregion






	#region JSON STRUCTS
	/// <summary>
	/// Reskin data: Old is kept as text, and New is a material name passed to LoadMaterial.
	/// </summary>
	[Serializable]
	public class Reskin_JSON {
		public string Old;
		public string New;
	}

	/// <summary>
	/// Uniform data. ArmorPicks are card names converted with blanks kept; the tints and indices
	/// are used unchanged.
	/// </summary>
	[Serializable]
	public class UniformWearable_JSON {
		public List<string> ArmorPicks;
		public Color TintPrimary;
		public Color TintSecondary;
		public Color TintGlass;
		public int AltMaterial;
		public int AltMesh;
	}

	/// <summary>
	/// Bonus-stat data; Type is an enum name parsed against BonusType.
	/// </summary>
	[Serializable]
	public class BonusStats_JSON {
		public string Name;
		public string Description;
		public string Type;
		public float Amount;
		public bool AmPercent;
		/// <summary>
		/// Initialized to true, unlike the other flags here.
		/// </summary>
		public bool ShowAsGood = true;
	}

	/// <summary>
	/// Death-event data. The list fields are enum names, and the single strings are card names.
	/// </summary>
	[Serializable]
	public class DeathEvents_JSON {
		public List<string> PreventRegen;
		/// <summary>
		/// Read as the success chance; Extract_DeathEvents stores 1 minus this, clamped, as the
		/// chance to fail.
		/// </summary>
		public float Chance;
		public int RegenHealth;
		public string ReplaceCorpus;
		public bool InertRagdoll;
		public float InvincibileTime;
		public string InvincibleType;
		public List<string> DestroyArmor;
		public string GiveSkills;
		public string RecoveryAnimation;
		public string RezSFX;
		public Color FlashColor;
		public int FlashTimes;
		public int Retries;
		public bool PreventDeathAnimation;
		public bool NoAdvanceOnFail;
		public bool LastCorpusOnly;
	}

	/// <summary>
	/// Material names and part enum names, converted as two independent lists.
	/// </summary>
	[Serializable]
	public class MaterialSwap_JSON {
		public List<string> Materials;
		public List<string> AssignedParts;
	}

	/// <summary>
	/// Effect is an enum name; Chance is clamped to 0..1 when extracted.
	/// </summary>
	[Serializable]
	public class BuffData_JSON {
		public string Effect;
		public float Chance;
		public float Duration;
	}

	/// <summary>
	/// Two clip names looked up through LoadAnim and then the AnimClips library.
	/// </summary>
	[Serializable]
	public class AnimationPair_JSON {
		public string Clip1;
		public string Clip2;
		public bool SizeModsSpeed;
	}

	/// <summary>
	/// Three card names: character, loadout and wardrobe.
	/// </summary>
	[Serializable]
	public class StageCharacterSet_JSON {
		public string Character;
		public string Loadout;
		public string Wardrobe;
	}

	/// <summary>
	/// Card names for one spawned unit, plus a gear list converted with nulls stripped.
	/// </summary>
	[Serializable]
	public class SingleCharacter_JSON {
		public string Type;
		public string SerialNumber;
		public string Weapon;
		public string Sidearm;
		public string Throwable;
		public string Key;
		public List<string> Gear;
	}

	/// <summary>
	/// Shared by plain and arena wave characters; GenerationScale is clamped on extraction.
	/// </summary>
	[Serializable]
	public class WaveCharacter_JSON {
		public string Type;
		public int Total;
		public float GenerationScale;
		/// <summary>
		/// Read only by Extract_WaveCharacter_Arena.
		/// </summary>
		public float AddUnitsPerWave;
	}

	/// <summary>
	/// Spawn order plus nested unit entries, each extracted as a SingleCharacter.
	/// </summary>
	[Serializable]
	public class WaveSquad_JSON {
		public int SpawnOrder;
		public List<SingleCharacter_JSON> UnitSpawn;
	}

	/// <summary>
	/// Type is parsed as a DraftTypes name, falling back to None.
	/// </summary>
	[Serializable]
	public class WeaponDraft_JSON {
		public string Type;
		public int SquadNumber;
	}

	/// <summary>
	/// Loadout card name and a count copied unchanged.
	/// </summary>
	[Serializable]
	public class WeaponLoadout_JSON {
		public string Loadout;
		public int Count;
	}

	/// <summary>
	/// Read by Extract_WaveSpawn; each nested list goes through Extract_List.
	/// </summary>
	[Serializable]
	public class WaveSpawn_JSON {
		public int MaxSquadSize;
		public int MaxUnitCount;
		public List<WaveCharacter_JSON> UnitTypes;
		public List<WeaponLoadout_JSON> WeaponStock;
		public int WeaponStock_RandomSeed;
		public List<WeaponDraft_JSON> WeaponDrafts;
		public List<SingleCharacter_JSON> Bosses;
		public List<WaveSquad_JSON> CustomSquads;
	}

	/// <summary>
	/// Arena wave data; Units and Bosses become arrays after extraction.
	/// </summary>
	[Serializable]
	public class ArenaWave_JSON {
		public int Cash;
		public int XP;
		public float WaveMult_Cash;
		public float WaveMult_XP;
		public int TotalWaves;
		public List<WaveCharacter_JSON> Units;
		public List<SingleCharacter_JSON> Bosses;
	}
	#endregion
}
#endregion
