/*
 * Character card data is edited in the Unity inspector, and the methods here derive a character's
 * full skill set and default armor from it. The skill set merges the card's own list with every
 * skill group reachable through borrowing, each group resolved to its mod override, then removes
 * RemoveSkills. Default armor keeps one card per slot, with later entries winning, and then adds
 * uniform items. ResetCharacterDefaultArmor equips that set on a live character.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class StatCard_Character : StatCard_Entity
{
	#region ### Accessors ###

	#region ### ITEMS & EQUIPMENT ###

	/// <summary>
	/// Walks the skill groups breadth-first. Determined stops cycles: if A borrows B and B borrows
	/// A, B is queued once from A, and A is skipped when B is processed. A group queued twice
	/// before it is reached only re-adds the same skills, which the set absorbs. Null groups are
	/// marked as determined and then skipped.
	/// </summary>
	public HashSet<SkillsList> ReturnAllSkills ()
	{
		HashSet<SkillsList> rc = new HashSet<SkillsList>();
		List<StatCard_SkillGroup> Determining = new List<StatCard_SkillGroup>();
		HashSet<StatCard_SkillGroup> Determined = new HashSet<StatCard_SkillGroup>();

		rc.UnionWith(Skills);
		for (int i = 0; i < SkillGroups.Length; ++i)
		{
			Determining.Add(SkillGroups[i].OrOverride());
		}

		while (Determining.Count > 0)
		{
			StatCard_SkillGroup currentGroup = Determining[0];
			Determined.Add(currentGroup);
			Determining.RemoveAt(0);
			if (currentGroup == null)
			{
				continue;
			}

			// Add the group's skills.
			if (currentGroup.Skills != null && currentGroup.Skills.Length >= 0)
			{
				rc.UnionWith(currentGroup.Skills);
			}

			// Determine which to add.
			if (currentGroup.BorrowedGroups != null)
			{
				for (int i = 0; i < currentGroup.BorrowedGroups.Length; ++i)
				{
					if (currentGroup.BorrowedGroups[i] == null)
					{
						continue;
					}
					StatCard_SkillGroup borrow = currentGroup.BorrowedGroups[i].OrOverride();
					if (Determined.Contains(borrow))
					{
						continue;
					}
					Determining.Add(borrow);
				}
			}
		}
		// This runs after all groups are merged, so it also strips skills listed directly in
		// Skills.
		rc.RemoveWhere(o => RemoveSkills.Contains(o));
		return rc;
	}

	/// <summary>
	/// Clears worn armor, equips each default piece without recalculating, then recalculates once
	/// after all pieces are on.
	/// </summary>
	public static void ResetCharacterDefaultArmor (Char_Data inChar)
	{
		inChar.DestroyAllWornArmor();
		foreach (Item_Data_Armor armor in inChar.myCard.ReturnDefaultArmor())
		{
			inChar.EquipArmor_DoNotRecalculateValues(armor);
		}
		inChar.RecalculateArmorValues();
	}

	/// <summary>
	/// Slot armor comes from ReturnArmorStatCards, so there is at most one card per slot; uniform
	/// pieces are added after it, and null results are skipped.
	/// </summary>
	public List<Item_Data_Armor> ReturnDefaultArmor ()
	{
		List<Item_Data_Armor> rc = new List<Item_Data_Armor>();
		foreach (StatCard_Armor card in ReturnArmorStatCards().Values)
		{
			if (card != null)
			{
				rc.Add(Catalog_Armor.GenerateArmor(card));
			}
		}
		for (int i = 0; i < Uniform.Length; ++i)
		{
			if (Uniform[i].GenerateUniform() != null)
			{
				rc.Add(Uniform[i].GenerateUniform());
			}
		}
		return rc;
	}

	/// <summary>
	/// Entries are processed in array order, so a later card for the same slot replaces an earlier
	/// one; two cards for one slot leave only the second. The bool test uses UnityEngine.Object's
	/// conversion, which skips empty or destroyed entries.
	/// </summary>
	public Dictionary<Catalog_Armor.ArmorSlots, StatCard_Armor> ReturnArmorStatCards ()
	{
		Dictionary<Catalog_Armor.ArmorSlots, StatCard_Armor> rc = new Dictionary<Catalog_Armor.ArmorSlots, StatCard_Armor>();
		for (int i = 0; i < DefaultArmor.Length; ++i)
		{
			if (DefaultArmor[i])
			{
				AddOrReplaceArmor(rc, DefaultArmor[i]);
			}
		}
		return rc;
	}

	/// <summary>
	/// Keyed by the card's Slot; a card for a slot that is already filled replaces the one there.
	/// </summary>
	public static void AddOrReplaceArmor (Dictionary<Catalog_Armor.ArmorSlots, StatCard_Armor> inDic, StatCard_Armor inCard)
	{
		if (inDic.ContainsKey(inCard.Slot))
		{
			inDic[inCard.Slot] = inCard;
		}
		else
		{
			inDic.Add(inCard.Slot, inCard);
		}
	}
	/// <summary>
	/// Applies the same rule, keyed by the item's myArmorSlot.
	/// </summary>
	public static void AddOrReplaceArmor (Dictionary<Catalog_Armor.ArmorSlots, Item_Data_Armor> inDic, Item_Data_Armor inArmor)
	{
		if (inDic.ContainsKey(inArmor.myArmorSlot))
		{
			inDic[inArmor.myArmorSlot] = inArmor;
		}
		else
		{
			inDic.Add(inArmor.myArmorSlot, inArmor);
		}
	}

	#endregion

	#endregion

	#region ### BASE VALUES ###

	/// <summary>
	/// DEV_GetListOfAllVanillaType leaves characters with this flag off out of its list.
	/// </summary>
	public bool CharacterEnabled = true;
	public int Level = 1;
	public string Title = "Goon";
	public float TacBar = 1;
	public float Scale = 1;
	[Tooltip("Flat added bonus. 1 is really a 0 bonus.")]
	public Vector3 Speed = new Vector3(1, 1, 1);
	public float Speed_SprintBonus;
	public Factions DefaultFaction = Factions.Enemy;
	public Controller_Base.ControllerType DefaultControl = Controller_Base.ControllerType.NPC;
	public Catalog_Characters.Types Type;

	#region ### DEFENSE ###

	[Header("\t\tPROTECTION")]
	[Space(10)]
	public float Toughness;
	public float BaseArmor_Head;
	public float BaseArmor_Body;
	public bool CountWornArmor;

	#endregion

	#region ### EXPRESSION ###

	[Header("\t\tEXPRESSION")]
	[Space(10)]
	public StatCard_AnimSet AnimationSet;
	public StatCard_VoiceSet VoiceSet;
	public StatCard_Chatter TextChatter;
	public StatCard_Textures Gibs;
	public Material Footprint;
	public GameObject DeathEffect;
	public GameObject LifeEffect;
	public GameObject BloodSpurt;
	public StatCard_Textures BloodSpray;
	public GameObject FallLand;
	public StatCard_Explosion SlamExplode;

	#endregion

	[Header("\t\tSTATS")]
	[Space(10)]
	public float Health = 15;
	public StatCard_Corpus[] CorpusBlocks = new StatCard_Corpus[1];
	[Tooltip("Strength / Endurance / Dexterity / Tactics")]
	public int[] Attributes = new int[4] { 5, 5, 5, 5 };

	#region ### BEHAVIOR ###

	[Header("\t\tAI BEHAVIORS")]
	[Space(10)]
	public bool FlankMe;
	public StatCard_Weapon DefaultPrimary;
	public StatCard_Weapon DefaultSecondary;
	public StatCard_Weapon DefaultThrown;
	public StatCard_Weapon DefaultSidearm;
	public StatCard_Weapon UnarmedReplacement;
	public StatCard_Loadout DefaultLoadout;
	public bool CountAmmoLikePlayer;
	[SerializeField]
	public StatCard_Weapon Fist;
	[SerializeField]
	public StatCard_Weapon Kick;
	[SerializeField]
	public StatCard_Weapon Headbutt;

	#endregion

	#region ### EFFECTS ###

	[Header("\t\tEFFECTS")]
	[Space(10)]
	public Color Blood = Color.red;
	public float DeactivateTime = 60;
	public GameObject[] TeleportEffect = new GameObject[2];
	public List<Color> VariableTint = new List<Color>();
	public List<Color> VariableTint2 = new List<Color>();
	public Color EffectColor = new Color(0, 0, 0, 0);

	#region ### REACTION SOUNDS ###

	[Tooltip("Hit sound in ADDITION to the default of the weapon. 0 is Graze, 1 is Hit, 2 is Stopped/Blocked. Ignores if HitPart has UseCustomHitSound to TRUE")]
	[FMODUnity.EventRef]
	public string[] HitByWeaponSFX = new string[3];

	#endregion

	#endregion

	#region ### EQUIPMENT ###

	[Header("\t\tBEHAVIORS")]
	[Space(10)]
	public BehaviorList[] Behaviors = new BehaviorList[1];
	public TraitList[] Traits = new TraitList[0];
	public VocationList[] Vocations = new VocationList[0];

	[Header("\t\tEQUIPMENT")]
	[Space(10)]
	public WeaponCategories WeaponPreference = WeaponCategories.None;
	public List<ItemGenre> ItemGenres = new List<ItemGenre>();
	/// <summary>
	/// ReturnArmorStatCards resolves these per slot, with the last entry winning.
	/// </summary>
	public StatCard_Armor[] DefaultArmor = new StatCard_Armor[1];
	public UniformWearable[] Uniform = new UniformWearable[0];

	#endregion

	#region ### SKILLS ###

	[Header("\t\tSKILLS")]
	[Space(10)]
	public SkillsList[] Skills = new SkillsList[0];
	/// <summary>
	/// ReturnAllSkills swaps each group, and each group it borrows, for its mod override.
	/// </summary>
	public StatCard_SkillGroup[] SkillGroups = new StatCard_SkillGroup[0];
	[Tooltip("Any skills included will be REMOVED from those borrowed from SkillGroups, above")]
	public List<SkillsList> RemoveSkills = new List<SkillsList>();

	[HideInInspector]
	public StatCard_Skill[] SpecialSkills_Modded = new StatCard_Skill[0];

	#endregion

	#region ### BODY PARTS ###

	[Header("\t\tPARTS")]
	[Space(10)]
	public Part_BodyPart[] AlternateParts;

	[Serializable]
	public struct MaterialSwaps
	{
		public Material[] materials;
		public ModelParts[] parts;
	}
	public MaterialSwaps[] SwapMaterials;

	#endregion

	#region ### EXECUTIONS ###

	[Header("\t\t[NEW] EXECUTIONS")]
	[Space(10)]
	[Header("________________________________________________")]
	public StatCard_Execution[] Executions_Offensive = new StatCard_Execution[0];
	public StatCard_Execution[] Executions_Defensive = new StatCard_Execution[0];

	#endregion

	#endregion
}
