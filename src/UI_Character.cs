/*
 * Shows one character in a menu. A frozen, unlit-by-scene copy ("dummy clone") of the character is
 * built from its Char_Data, and a name, title and origin icon are shown beside it. CreateCharacter
 * must run first, because nearly every other method, and Update and FixedUpdate, read
 * myDummyClone. Equip and unequip calls change the clone first. Unless told to skip it, they then
 * repeat the change on the live combatant (myRealWorldCombatant), or on myData when there is none.
 * Displaced registered items go to linkedInventory. The Ghost methods put a tinted preview on the
 * clone and return an array that their Unequip counterparts need in order to restore the prior
 * items.
 */
using System.Collections.Generic;
using UnityEngine;
using XInputDotNetPure;
using UnityEngine.UI;
using System;

public class UI_Character : UI_Window {

	/// <summary>
	/// Resource names, joined to Wounds_System.shaderPath by DefineMenuShaders.
	/// </summary>
	public static string menuShader_Path = "Shader_Mad_CharMenu";
	public static string menuUnlitShader_Path = "Shader_Mad_CharMenuUnlit";

	public Text textCharName;
	public Text textCharTitle;
	public Text[] AdditionalTitles = new Text[0];
	public Image iconCharOrigin;
	/// <summary>
	/// Color.clear means not captured yet; StoreDefaultColors fills these once, and CreateCharacter
	/// restores them on every rebuild.
	/// </summary>
	private Color colorDefault_Name = Color.clear;
	private Color colorDefault_Title = Color.clear;
	private Color colorDefault_Icon = Color.clear;

	/// <summary>
	/// Captures the inspector colors once, before any SetColor_ call changes them. The guard only
	/// tests the name color, so a name color that is itself clear lets later calls capture again.
	/// </summary>
	private void StoreDefaultColors()
	{
		if (colorDefault_Name != Color.clear) { return; }
		colorDefault_Name = textCharName.color;
		colorDefault_Title = textCharTitle.color;
		colorDefault_Icon = iconCharOrigin.color;
	}

	/// <summary>
	/// Scene marker whose position and rotation the clone is spawned at; it is hidden once the
	/// clone exists.
	/// </summary>
	public GameObject myDummy;
	[HideInInspector] public Combatant_Character myDummyClone;
	public static Shader menuShader = null;
	public static Shader menuUnlitShader = null;

	[HideInInspector] public Char_Data myData;
	[HideInInspector] public Combatant_Base myRealWorldCombatant;
	[HideInInspector] public Inventory_Main linkedInventory;
	[HideInInspector] public bool lockedFromDelete;

	/// <summary>
	/// Reused buffers for EquipItem; the array EquipItem returns is this same instance, so its
	/// contents change on the next EquipItem call.
	/// </summary>
	Item_Data_Held[] returnWeapon = new Item_Data_Held[2];
	Item_Held[] previousEquipped = new Item_Held[2];

	public Light lightObj;
	public GameObject LoadFailObj;

	/// <summary>
	/// ApplyMenuShader reads the two static shaders, so this must run before any lighting is
	/// applied.
	/// </summary>
	public static void DefineMenuShaders()
	{
		menuShader = Resources.Load(Wounds_System.shaderPath + menuShader_Path) as Shader;
		menuUnlitShader = Resources.Load(Wounds_System.shaderPath + menuUnlitShader_Path) as Shader;
	}

	public void CreateCharacter(Char_Data inChar)
	{ CreateCharacter(inChar, true); }

	/// <summary>
	/// Order matters here. The clone must exist before SetLightsAll, which converts the clone's
	/// materials. Default colors must be captured before they are reapplied. The item and corpus
	/// templates are hidden so that only their instantiated copies show.
	/// </summary>
	public virtual void CreateCharacter(Char_Data inChar, bool inLockedFromDelete)
	{
		LoadFailObj.SetActive(false);
		myData = inChar;
		NewDummyCharacter(myData);
		myDummy.SetActive(false);
		SetNameTitleSprite(inChar);		
		StoreDefaultColors();
		SetColor_Name(colorDefault_Name);
		SetColor_Title(colorDefault_Title);
		SetColor_Icon(colorDefault_Icon);
		if (ItemPrefab) { ItemPrefab.gameObject.SetActive(false); }
		if (CorpusPrefab) { CorpusPrefab.gameObject.SetActive(false); }
		lockedFromDelete = inLockedFromDelete;

		SetLightsAll();

		if (iconCharOrigin)
		{
			// Icon choice is the first origin's icon, else the simple icon of the first core skill
			// of the first skill-priority group, else none. Any exception in the lookup is
			// swallowed and leaves the icon as it was.
			try
			{
			iconCharOrigin.sprite = (inChar.myOrigins != null && inChar.myOrigins.Count > 0) ? inChar.myOrigins[0].Icon :
									(inChar.mySkillPriorities != null && inChar.mySkillPriorities.Count > 0) ? Catalog_Skills.coreSkillsByGroup[inChar.mySkillPriorities[0]][0].myCard.SkillTree.IconSimple
									: null;
			iconCharOrigin.gameObject.SetActive(iconCharOrigin.sprite != null);
			}
			catch
			{ }
		}
	}

	[Space(10)]
	[Header("\tEXTRA STUFF")]
	public UI_Ref_Storage ItemPrefab;
	public UI_Ref_Storage CorpusPrefab;

	public bool AmFailed = false;
	/// <summary>
	/// Marks this entry as failed. Disabling the component stops Update and FixedUpdate from
	/// touching the clone. Both the dummy and the clone are hidden, and the load-failure object is
	/// shown, with the name still filled in where possible.
	/// </summary>
	public void FormatFailed(Char_Data inChar)
	{
		this.myData = inChar;
		this.enabled = false;
		AmFailed = true;
		myDummy.name = "FAILED: " + (inChar != null ? inChar.myName : "NULL");
		myDummy.SetActive(false);
		if (myDummyClone) {
			myDummyClone.gameObject.SetActive(false);
		}
		this.gameObject.SetActive(false); ;
		LoadFailObj.SetActive(true);

		SetNameTitleSprite(inChar);
	}

	/// <summary>
	/// A null character shows "???" and an empty title. Otherwise the title is the first origin's
	/// ShortName when that origin exists, else myTitle.
	/// </summary>
	void SetNameTitleSprite(Char_Data inChar)
	{
		if (textCharName)
		{
			textCharName.text = (inChar == null) ? "???" : inChar.myName;
		}
		if (textCharTitle)
		{
			textCharTitle.text = (inChar == null) ? "" : ((inChar.myOrigins != null && inChar.myOrigins.Count > 0 && inChar.myOrigins[0]) ? inChar.myOrigins[0].ShortName : inChar.myTitle);
		}
		try
		{
			// The icon is hidden before the lookup, so a thrown exception leaves it hidden rather
			// than showing a stale sprite.
			iconCharOrigin.gameObject.SetActive(false);
			iconCharOrigin.sprite = 
									(inChar == null) ? null :
									(inChar.myOrigins != null && inChar.myOrigins.Count > 0 && inChar.myOrigins[0]) ? inChar.myOrigins[0].Icon :
									(inChar.mySkillPriorities != null && inChar.mySkillPriorities.Count > 0) ? Catalog_Skills.coreSkillsByGroup[inChar.mySkillPriorities[0]][0].myCard.SkillTree.IconSimple
									: null;
			iconCharOrigin.gameObject.SetActive(iconCharOrigin.sprite != null);
		}
		catch
		{ }
	}

	public void LinkInventory(Inventory_Main inInventory)
	{
		linkedInventory = inInventory;
	}

	public void OpenMe()
	{ this.gameObject.SetActive(true); }

	public void CloseMe()
	{ this.gameObject.SetActive(false); }

	public void SetColor_Icon(Color inColor) { iconCharOrigin.color = inColor; }
	public void SetColor_Title(Color inColor) { textCharTitle.color = inColor; }
	public void SetColor_Name(Color inColor) { textCharName.color = inColor; }

	public void SetLightsAll()
	{
		if (lightObj)
		{
			SetLightsAll(lightObj);
		}
	}

	/// <summary>
	/// The Light component itself is switched off. Its color, intensity and direction reach the
	/// clone only as shader values written by ApplyMenuShader.
	/// </summary>
	public void SetLightsAll(Light inLight)
	{
		lightObj = inLight;
		lightObj.enabled = false;
		SetLightsOnMenuCharacter(inLight, myDummyClone);
	}

	/// <summary>
	/// Collects every renderer under the combatant, inactive ones included, plus the active
	/// renderers of the items returned by ReturnHeld_Item for indices 0 and 1, then converts them
	/// all.
	/// </summary>
	public static void SetLightsOnMenuCharacter(Light inLight, Combatant_Base inCombatant)
	{
		List<Renderer> allRendsExtra = new List<Renderer>();
		allRendsExtra.AddRange(inCombatant.GetComponentsInChildren<Renderer>(true));
		for (int i = 0; i < 2; i++)
		{
			if (inCombatant.ReturnHeld_Item(i))
			{
				allRendsExtra.AddRange(inCombatant.ReturnHeld_Item(i).GetComponentsInChildren<Renderer>(false));
			}
			if (inCombatant.ReturnHeld_Item(i))
			{
				allRendsExtra.AddRange(inCombatant.ReturnHeld_Item(i).GetComponentsInChildren<Renderer>(false));
			}
		}
		SetLightsOnMenuCharacter(inLight, allRendsExtra.ToArray());
	}

	public static void SetLightsOnMenuCharacter(Light inLight, Renderer[] inRenderers)
	{
		SetLights_Apply(inLight, inRenderers);
	}

	public void SetLights(GameObject inGO)
	{
		SetLights_Apply(lightObj, inGO.GetComponentsInChildren<Renderer>(true));
	}

	/// <summary>
	/// For each renderer, a material array is obtained from Effects_ObjectVisuals with the same
	/// predicate. Each entry that passes is switched to a menu shader, and the array is assigned
	/// back as the renderer's shared materials.
	/// </summary>
	protected static void SetLights_Apply(Light inLight, Renderer[] inRenderers)
	{
		foreach (Renderer r in inRenderers)
		{
			Material[] newMats = Effects_ObjectVisuals.ReturnMaterialCloned_Array(r.sharedMaterials, CanConvertToMenuCharacterShader);
			for (int i = 0; i < newMats.Length; i++)
			{
				if (CanConvertToMenuCharacterShader(newMats[i]))
				{
					ApplyMenuShader(newMats[i], inLight);
				}
			}
			r.sharedMaterials = newMats;
		}
	}

	public static bool CanConvertToMenuCharacterShader(Material m)
	{
		return m && !m.name.ToLower().Contains("gore") && m.HasProperty("_Outline") && !m.HasProperty("_Illumination"); // Do not spawn on textless objects, objects without outline, or EtG objects.
	}

	/// <summary>
	/// Any previous clone is torn down first. Each held and stowed item is destroyed explicitly
	/// along with the clone. The new clone is created with an Empty controller at the dummy's pose,
	/// matched to the dummy's transform, then scaled.
	/// </summary>
	private void NewDummyCharacter(Char_Data inData)
	{
		if (myDummyClone)
		{
			foreach (Item_Held h in myDummyClone.ReturnAllHeldAndStowedItems())
			{
				if (h)
				{
					GameObject.Destroy(h.gameObject);
				}
			}
			GameObject.Destroy(myDummyClone.gameObject);
		}
		myRealWorldCombatant = inData.ReturnMyCombatant();
		myDummyClone = Combatant_Base.CreateCombatant(inData, null, Controller_Base.ControllerType.Empty, myDummy.transform.position, myDummy.transform.rotation, true) as Combatant_Character;
		UI_Ref_Storage.MatchNewToOriginal(myDummyClone.myTransform, myDummy.transform);

		myDummyClone.myTransform.localScale *= ReturnWeaponScaleForUI(inData.myScale);
		PostInit_UI(myDummyClone);
	}

	/// <summary>
	/// Pulls the character's scale three quarters of the way toward 1, i.e. scale + (1 - scale) *
	/// 0.75. For example 2 gives 1.25 and 0.5 gives 0.875, so very large or small characters still
	/// fit the menu.
	/// </summary>
	public static float ReturnWeaponScaleForUI(float inHolderScale)
	{
		return Mathf.Lerp(inHolderScale, 1, 0.75f);
	}
	
	/// <summary>
	/// Does nothing without a light. Materials with an _UnlitColor property get the unlit variant.
	/// Ambient is a fifth of the light value: a white light at intensity 2 gives (2,2,2,2) and
	/// ambient (0.4,0.4,0.4,0.4).
	/// </summary>
	public static void ApplyMenuShader(Material inMaterial, Light inLightObj)
	{
		if (inLightObj)
		{
			inMaterial.shader = inMaterial.HasProperty("_UnlitColor") ? menuUnlitShader : menuShader;
			inMaterial.SetColor("_MenuLightColor", inLightObj.color * inLightObj.intensity);
			inMaterial.SetColor("_MenuAmbientColor", inLightObj.color * inLightObj.intensity / 5);
			inMaterial.SetVector("_MenuLightDir", inLightObj.transform.forward);
		}
	}

	public void ShowText(bool visible)
	{
		textCharName.gameObject.SetActive(visible);
		textCharTitle.gameObject.SetActive(visible);
	}

	/// <summary>
	/// Equips the clone from its data, then puts it on the GUI/UI layers, resets aim and head, and
	/// freezes it. Its animator is set to unscaled time so it keeps animating while game time is
	/// paused. The base layer starts at a random normalized point (e.g. 37 gives 0.37), so several
	/// menu characters do not move in sync.
	/// </summary>
	private void PostInit_UI(Combatant_Base inCombatant)
	{

		// assign items & armor
		Char_DataAssigner.GiveAllHeld(inCombatant);
		Char_DataAssigner.GiveAllArmor(inCombatant);
		ReallignAllHeldItems();
		SetLayersToUI(inCombatant.myTransform);

		gameObject.layer = LayerMask.NameToLayer("GUI");
		inCombatant.gameObject.layer = LayerMask.NameToLayer("GUI");
		DisableAllExtraColliders();
		LinkAllItemsToMenuParts();
		inCombatant.actNormalWhileOffCamera = true;
		inCombatant.ResetAimAndLookPoints();
		inCombatant.myAnimator.ResetHeadAndChest();
		if (inCombatant.myAnimator_Character)
		{
			inCombatant.myAnimator_Character.FinalizeAvatar_DISABLED();
			inCombatant.myAnimator_Character.UpdateFingerIK(Game_Manager.timeReal);
		}
		inCombatant.myAnimator.SetFacingGoal(inCombatant.myTransform.forward);
		inCombatant.SetFrozen(true);
		inCombatant.myAnimator.FinalizeAvatar();
		inCombatant.myAnimator.myAnim.updateMode = AnimatorUpdateMode.UnscaledTime;
		inCombatant.myAnimator.SetLayerAnimation("Base", PriteVan.randNum(0, 100) / 100f);
	}

	/// <summary>
	/// Items with no parent are placed under the clone's parent at unit scale so that
	/// AdjustMenuItemScale can size them. Items with an advanced animator are switched to unscaled
	/// time as well.
	/// </summary>
	private void ReallignAllHeldItems()
	{
		foreach (Item_Held item in myDummyClone.ReturnAllHeldAndStowedItems())
		{
			if (item)
			{
				if (!item.myTransform.parent)
				{
					item.SetWeaponParentAndScale(myDummyClone.myTransform.parent, Vector3.one);
				}
				CheckSetAdvancedAnimator(item);
			}
		}
		AdjustMenuItemScale();
	}

	private static void CheckSetAdvancedAnimator(Item_Held inItem)
	{
		if (!inItem.HaveAdvancedAnimator()) { return; }
		inItem.AdvancedAnimator.updateMode = AnimatorUpdateMode.UnscaledTime;
	}

	private void LinkAllItemsToMenuParts()
	{ }

	List<UI_Ref_Storage> myItemIcons = new List<UI_Ref_Storage>();

	/// <summary>
	/// Removes from the front until empty, destroying each spawned icon.
	/// </summary>
	public void ClearItemIcons()
	{
		for (;myItemIcons.Count > 0;)
		{
			GameObject.Destroy(myItemIcons[0].gameObject);
			myItemIcons.RemoveAt(0);
		}
	}

	public void SetItem(Item_Main inItem)
	{
		if (!inItem)    { return; }
		SetItem(inItem.myData.myNameShort, inItem.myData.ReturnMenuIcon());
	}

	/// <summary>
	/// Each call adds one copy of the hidden ItemPrefab template, matched to its transform and
	/// activated. The prefab must provide at least one Text and one Image.
	/// </summary>
	public void SetItem(string inText, Sprite inIcon)
	{
		UI_Ref_Storage loadedPrefab = GameObject.Instantiate(ItemPrefab);
		UI_Ref_Storage.MatchNewToOriginal(loadedPrefab.transform, ItemPrefab.transform);
		loadedPrefab.gameObject.SetActive(true);
		myItemIcons.Add(loadedPrefab);
		loadedPrefab.Text[0].text = inText;
		loadedPrefab.Images[0].sprite = inIcon;
	}

	List<GameObject> myCorpus = new List<GameObject>();
	/// <summary>
	/// Rebuilds the corpus icons. The clone's own corpus track is used unless the wardrobe wipes
	/// it, and the wardrobe's bonus blocks are appended. For example, 3 track blocks plus 2 bonus
	/// gives 5 icons, and indices 0 to 4 are passed to ReturnCorpusIcon. Images[0] takes the icon
	/// and Images[1] the border color.
	/// </summary>
	public void ResetCorpus(StatCard_Loadout_Wardrobe inWardrobe)
	{
		for (; myCorpus.Count > 0; )
		{
			GameObject.Destroy(myCorpus[0].gameObject);
			myCorpus.RemoveAt(0);
		}
		List<Health_Manager.CorpusBlock> toUseCorpus = new List<Health_Manager.CorpusBlock>();

		if (!inWardrobe || !inWardrobe.WipeDefaultCorpus)
		{ toUseCorpus.AddRange(myDummyClone.MyCorpusTrack); }

		if (inWardrobe)
		{
			for (int i = 0; i < inWardrobe.BonusCorpus.Length; i++)
			{ toUseCorpus.Add(new Health_Manager.CorpusBlock(inWardrobe.BonusCorpus[i])); }
		}

		
		for (int i = 0; i < toUseCorpus.Count; i++)
		{
			UI_Ref_Storage loadedPrefab = GameObject.Instantiate(CorpusPrefab);
			UI_Ref_Storage.MatchNewToOriginal(loadedPrefab.transform, CorpusPrefab.transform);
			loadedPrefab.gameObject.SetActive(true);
			loadedPrefab.Images[0].sprite = toUseCorpus[i].myCard.ReturnCorpusIcon(i);
			loadedPrefab.Images[1].color = toUseCorpus[i].myCard.BorderColor;
			myCorpus.Add(loadedPrefab.gameObject);
		}
	}

	/// <summary>
	/// Returns the armor displaced from the same slot, or null. If the data already holds this
	/// exact armor in that slot, nothing is unequipped first.
	/// </summary>
	public Item_Data_Armor EquipArmor(Item_Data_Armor inArmor, bool ignoreRealCharacter = false)
	{
		if (inArmor == null) { return null; }

		// Assign the clone first.
		Item_Data_Armor returnArmor = null;
		if (myData.ReturnArmor(inArmor.myArmorSlot) != inArmor) {
			returnArmor = UnequipArmor(inArmor.myArmorSlot, ignoreRealCharacter);
		}

		// Set character
		Item_Armor armorClone = Char_DataAssigner.GiveArmorToCharacter(inArmor, myDummyClone, false);
		// Only the new armor object is relayered and relit; the rest of the clone was converted
		// earlier.
		SetLayersToUI(armorClone.gameObject);

		// If there's a real character.
		if (!ignoreRealCharacter && myRealWorldCombatant)
		{
			// Assign the item to the character to match too. Respawn to match to data.
			Item_Armor realArmor = Char_DataAssigner.GiveArmorToCharacter(inArmor, myRealWorldCombatant, true);
			myRealWorldCombatant.WearArmor(realArmor);
		}
		else if (!ignoreRealCharacter)
		{
			// With no live combatant, only the data's armor totals are refreshed.
			myData.RecalculateArmorValues();
		}
		if (linkedInventory != null)
		{
			linkedInventory.RemoveItem(inArmor);
		}
		SetLights(armorClone.gameObject);
		return returnArmor;
	}

	/// <summary>
	/// Returns null when the slot has no entry. The armor is read before RemoveArmor clears it.
	/// SetLightsAll reconverts the whole clone after the piece is removed.
	/// </summary>
	public Item_Data_Armor UnequipArmor(Catalog_Armor.ArmorSlots inSlot, bool ignoreRealCharacter = false)
	{
		if (!myData.armorSlots.ContainsKey(inSlot)) {
			return null;
		}

		Item_Data_Armor returnArmor = myData.armorSlots[inSlot];
		myDummyClone.DespawnArmor(inSlot);
		myData.RemoveArmor(inSlot);
		if (!ignoreRealCharacter && myRealWorldCombatant)
		{
			myRealWorldCombatant.DespawnArmor(inSlot);
		}
		SendItemToInventory(returnArmor);
		SetLightsAll();
		return returnArmor;
	}

	/// <summary>
	/// Returned array: [0] the ghost armor, [1] the clone's previous armor in that slot or null,
	/// [2] always null. The previous piece is only hidden, not despawned, so UnequipArmor_Ghost can
	/// wear it again.
	/// </summary>
	public Item_Main[] EquipArmor_Ghost(Item_Data_Armor inArmor, bool inOutlineOnly)
	{
		Item_Armor spawn = Item_Armor.CreateArmor(inArmor, true);
		if (myDummyClone.myArmorSlots.ContainsKey(inArmor.myArmorSlot) && myDummyClone.myArmorSlots[inArmor.myArmorSlot]) {
			myDummyClone.myArmorSlots[inArmor.myArmorSlot].gameObject.SetActive(false);
		}
		Item_Main[] returnArmor = new Item_Main[] { spawn, null, null };
		if (myDummyClone.myArmorSlots.ContainsKey(inArmor.myArmorSlot)) {
			returnArmor[1] = myDummyClone.myArmorSlots[inArmor.myArmorSlot];
		}

		myDummyClone.WearArmor(spawn);
		SetLights(spawn.gameObject);
		Effects_ObjectVisuals.ApplyColor(spawn.gameObject, ColorCategories.ItemGhost, true, LayerMask.NameToLayer("UI"), spawn.gameObject.layer, 1.5f, inOutlineOnly);
		return returnArmor;
	}

	/// <summary>
	/// Expects the array from EquipArmor_Ghost. The ghost's slot is despawned, then the hidden
	/// previous piece is shown and worn again.
	/// </summary>
	public void UnequipArmor_Ghost(Item_Main[] inArmor)
	{
		if (inArmor[0]) {
			myDummyClone.DespawnArmor(((Item_Armor)inArmor[0]).myData.myArmorSlot);
		}
		if (inArmor[1])
		{
			inArmor[1].gameObject.SetActive(true);
			myDummyClone.WearArmor((Item_Armor)inArmor[1]);
		}
	}

	// <--------- THROWN
	public Item_Data_RangedWeapon EquipThrown(Item_Data_RangedWeapon inWeapon, bool ignoreRealCharacter = false)
	{
		// Spawn
		Item_Data_RangedWeapon returnWeapon = null;
		// Returns the previous thrown item's data, or null. That item is sent to the inventory
		// only if registered. On the live combatant the old thrown item is despawned only when its
		// data is registered.
		if (myDummyClone.ReturnThrown_Item())
		{
			returnWeapon = myDummyClone.ReturnThrown_Item().myData;
			myDummyClone.ReturnThrown_Item().DeSpawn();
			SendItemToInventory(returnWeapon);
		}

		// Create.
		Item_Ranged weaponClone = Char_DataAssigner.GiveThrownToCharacter(inWeapon, myDummyClone);
		// The unpauseable move function keeps the item animating in a paused menu.
		weaponClone.myAnimator.SetMoveFunction(weaponClone.myAnimator.MoveMe_Unpauseable);
		AdjustMenuItemScale();
		SetLayersToUI(weaponClone.gameObject);

		// Apply to characters
		if (!ignoreRealCharacter && myRealWorldCombatant)
		{
			if (myRealWorldCombatant.ReturnThrown_Item() && myRealWorldCombatant.ReturnThrown_Item().myData.amRegistered) {
				myRealWorldCombatant.ReturnThrown_Item().DeSpawn();
			}
			Item_Ranged realWeapon = Char_DataAssigner.GiveThrownToCharacter(inWeapon, myRealWorldCombatant);
		}
		if (linkedInventory != null)
		{
			linkedInventory.RemoveItem(inWeapon);
		}

		SetLights(weaponClone.gameObject);
		return returnWeapon;
	}

	/// <summary>
	/// Registered items are destroyed on the live combatant; unregistered ones are dropped there
	/// instead. For example, an unregistered item with ignoreRealCharacter true makes this return
	/// false.
	/// </summary>
	public bool UnequipThrown(bool ignoreRealCharacter = false)
	{
		Item_Data_RangedWeapon itemData = myData.itemThrown;
		if (itemData == null) { return false; }
		bool destroy = !itemData.amRegistered;
		myDummyClone.DestroyThrown();
		AdjustMenuItemScale();

		if (!ignoreRealCharacter && myRealWorldCombatant)
		{
			if (destroy) {
				myRealWorldCombatant.DropThrowable(false);
			}
			else {
				myRealWorldCombatant.myType_Character.DestroyThrown();
			}
		}

		SendItemToInventory(itemData);
		return !(destroy && ignoreRealCharacter); // Return if to add to inventory
	}
	// <--------- HELD ----------------------------------------

	private Vector3 RelativeItemScale() { return myDummyClone.myTransform.localScale / myDummyClone.MyScale; }

	/// <summary>
	/// Records both hands of the slot before giving the new item. Afterwards, any recorded item
	/// that no longer sits in either hand of that slot is despawned. Its data is placed at the same
	/// index of the returned array. Example: replacing hand 0 while hand 1 keeps its item fills
	/// only index 0.
	/// </summary>
	public Item_Data_Held[] EquipItem(Item_Data_Held inWeapon, int inSlot, int inHand, bool ignoreRealCharacter = false)
	{
		returnWeapon[0] = null; returnWeapon[1] = null;
		previousEquipped[0] = null; previousEquipped[1] = null;
		//Swap to make it snap.
		previousEquipped[0] = myDummyClone.ReturnItem(inSlot, 0);
		previousEquipped[1] = myDummyClone.ReturnItem(inSlot, 1);

		Item_Held itemClone = Char_DataAssigner.GiveItemToCharacter(inWeapon, myDummyClone, inSlot, inHand);
		itemClone.myAnimator.SetMoveFunction(itemClone.myAnimator.MoveMe_Unpauseable);
		if (itemClone.myAnimator.ReturnIsIK())
		{
			// IK-driven items are snapped straight to their final pose instead of blending there.
			itemClone.myAnimator.snapToFinalLocation();
		}
		
		AdjustMenuItemScale();
		
		ResetCharacterAfterWeaponChange();
		// RelativeItemScale divides the clone's local scale by its MyScale, so the new item
		// matches the clone's menu scaling.
		itemClone.myTransform.localScale = RelativeItemScale();

		// Despawn old.
		for (int i = 0; i < previousEquipped.Length; i++)
		{
			if (previousEquipped[i] && previousEquipped[i] != myDummyClone.ReturnItem(inSlot, 0) && previousEquipped[i] != myDummyClone.ReturnItem(inSlot,1))
			{
				returnWeapon[i] = previousEquipped[i].myData;
				previousEquipped[i].DeSpawn();
				SendItemToInventory(returnWeapon[i]);
			}
		}
		SetLayersToUI(itemClone.gameObject);

		if (!ignoreRealCharacter && myRealWorldCombatant)
		{
			// Swap to real
			previousEquipped[0] = myRealWorldCombatant.myType_Character.ReturnItem(inSlot, 0);
			previousEquipped[1] = myRealWorldCombatant.myType_Character.ReturnItem(inSlot, 1);

			Item_Held realWeapon = Char_DataAssigner.GiveItemToCharacter(inWeapon, myRealWorldCombatant, inSlot, inHand);
			for (int i = 0; i < previousEquipped.Length; i++)
			{
				// On the live combatant, displaced items are despawned only when registered.
				if (previousEquipped[i] && previousEquipped[i].myData.amRegistered 
					&& previousEquipped[i] != myRealWorldCombatant.myType_Character.ReturnItem(inSlot, 0)
					&& previousEquipped[i] != myRealWorldCombatant.myType_Character.ReturnItem(inSlot, 1))
				{
					previousEquipped[i].DeSpawn();
				}
			}
		}
		else if (!ignoreRealCharacter)
		{
			myData.HoldItem(inSlot, inHand, inWeapon);
		}
		itemClone.DisableCollidersForMenu();
		if (linkedInventory != null)
		{
		linkedInventory.RemoveItem(inWeapon);
		}

		SetLights(itemClone.gameObject);
		return returnWeapon;
	}

	/// <summary>
	/// Same flow and return rule as UnequipThrown, but for one hand of one slot in
	/// myData.itemSlots.
	/// </summary>
	public bool UnequipItem(int inSlot, int inHand, bool ignoreRealCharacter = false)
	{

		// Remove from clone
		Item_Data_Held itemData = myData.itemSlots[inSlot][inHand];
		if (itemData == null) { return false; }
		bool preRegister = !itemData.amRegistered;
		myDummyClone.DestroyHeld(inSlot, inHand);

		AdjustMenuItemScale();

		// Swap to real
		if (!ignoreRealCharacter && myRealWorldCombatant) {
			if (preRegister) {
				myRealWorldCombatant.DropHeld(inSlot, inHand);
			}
			else {
				myRealWorldCombatant.myType_Character.DestroyHeld(inSlot, inHand);
			}
		}
		else if (!ignoreRealCharacter)
		{
			myData.RemoveItem(inSlot, inHand);
		}
		
		SendItemToInventory(itemData);
		return !(preRegister && ignoreRealCharacter); // Return if to add to inventory
	}

	private void SendItemToInventory(Item_Data inItem) { SendItemToInventory(inItem, true); }
	/// <summary>
	/// By default only registered items are added, and nothing happens without a linked inventory.
	/// </summary>
	private void SendItemToInventory(Item_Data inItem, bool registeredOnly) {
		if (!registeredOnly || inItem.amRegistered) {
			if (linkedInventory != null)
			{
				linkedInventory.AddItem(inItem);
			}
		}
	}

	// Ghost
	public Item_Main[] EquipItem_Ghost(Item_Data_Held inWeapon, int inHand, bool inOutlineOnly)
	{
		// This needs to be uncoupled since it could match a current weapon, but also not.
		Item_Held spawnedWeapon = Item_Held.CreateHeld(inWeapon, transform.position + (Vector3.up * transform.lossyScale.y), Quaternion.LookRotation(transform.forward, Vector3.up));
		spawnedWeapon.name += " GHOST";
		spawnedWeapon.myTransform.parent = myDummyClone.myTransform.parent;
		spawnedWeapon.myTransform.localScale = Vector3.one;


		if (myDummyClone.AmHoldItem(0)) {
			myDummyClone.ReturnHeld_Item(0).gameObject.SetActive(false);
		}
		if (myDummyClone.AmHoldItem(1)) {
			myDummyClone.ReturnHeld_Item(1).gameObject.SetActive(false);
		}

		Item_Main[] returnWeapon = new Item_Main[] { spawnedWeapon, myDummyClone.ReturnHeld_Item(0), myDummyClone.ReturnHeld_Item(1) };
		inHand = (spawnedWeapon.myData.myWeaponTraits.Contains(WeaponTraits.HoldInOffHand)) ? 1 : inHand;
		myDummyClone.CollectHeld_Dummy(spawnedWeapon, inHand);
		myDummyClone.CollectHeld_Dummy(null, 1 - inHand);
		
		spawnedWeapon.myAnimator.enabled = true;
		spawnedWeapon.myAnimator.SetMoveFunction(spawnedWeapon.myAnimator.MoveMe_Unpauseable);

		Animator itemAnimator = spawnedWeapon.GetComponent<Animator>();
		if (itemAnimator)
		{
			itemAnimator.SetBool("amHeld", true);
			itemAnimator.SetBool("uiForceOn", true);
		}

		ResetCharacterAfterWeaponChange();
		myDummyClone.SetAimLikeAPro(spawnedWeapon.myStats);
		spawnedWeapon.myTransform.localScale = RelativeItemScale();
		spawnedWeapon.myAnimator.snapToFinalLocation();
		spawnedWeapon.DisableCollidersForMenu();

		SetLights(spawnedWeapon.gameObject);
		Effects_ObjectVisuals.ApplyColor(spawnedWeapon.gameObject, ColorCategories.ItemGhost, true, LayerMask.NameToLayer("UI"), LayerMask.NameToLayer("Item"), 1.5f, inOutlineOnly);
		return returnWeapon;
	}

	/// <summary>
	/// Expects the array from EquipItem_Ghost. The ghost is destroyed, and entries 1 and 2 are
	/// written back into held hands 0 and 1, including nulls. Non-null entries are reactivated and
	/// re-collected.
	/// </summary>
	public void UnequipWeapon_Ghost(Item_Main[] inWeapons)
	{
		if (inWeapons[0]) {
			GameObject.Destroy(inWeapons[0].gameObject);
		}
		for (int i = 1; i < inWeapons.Length; i++)
		{
			myDummyClone.myItemsHeld[i - 1] = inWeapons[i] as Item_Held;
			if (inWeapons[i])
			{
				inWeapons[i].gameObject.SetActive(true);
				myDummyClone.EnableItemSnap(i - 1);
				myDummyClone.CollectHeld_Dummy(inWeapons[i] as Item_Held, i - 1);
			}
		}
		ResetCharacterAfterWeaponChange();
		myDummyClone.SetAimLikeAPro();
	}

	// Misc
	public void ResetCharacterAfterWeaponChange()
	{
		// Run after every held-item change on the clone so grab IK, off-hand use and item
		// attachment follow the new loadout.
		myDummyClone.CancelGrabIK();
		myDummyClone.AssignOffHandTask();
		myDummyClone.AutoStickHeldItem();
	}

	/// <summary>
	/// Swaps both the clone and the live combatant. The items then occupying slots 0 to 1 and hands
	/// 0 to 1 on the clone are put back on the UI layer.
	/// </summary>
	public void SwapWeapons_Menu()
	{
		myDummyClone.SwapHeldWithStowed();
		if (myRealWorldCombatant)
		{
			myRealWorldCombatant.myType_Character.SwapHeldWithStowed();
		}
		for (int i = 0; i < 2; i++)
		{
			for (int h = 0; h < 2; h++)
			{
				if (myDummyClone.ReturnItem(i, h))
				{
					SetLayersToUI(myDummyClone.ReturnItem(i, h).gameObject);
				}
			}
		}
	}

	/// <summary>
	/// Each item's scale is the clone parent's world scale divided by the UI scale. For example, a
	/// parent scale of 1 and a character scale of 2 give 1 / 1.25 = 0.8.
	/// </summary>
	public void AdjustMenuItemScale()
	{
		foreach (Item_Held item in myDummyClone.ReturnAllHeldAndStowedItems())
		{
			if (item)
			{
				item.SetWeaponParentAndScale(item.myTransform.parent,
					myDummyClone.myTransform.parent.lossyScale / ReturnWeaponScaleForUI(myDummyClone.myData.myScale));
			}
		}
	}

	public static void SetLayerToUI(GameObject inObject)
	{
		inObject.layer = LayerMask.NameToLayer("UI");
	}

	public static void SetLayersToUI(GameObject inObject)
	{ SetLayerToUI(inObject);
		SetLayersToUI(inObject.GetComponentsInChildren<Renderer>(true)); }

	/// <summary>
	/// Only objects that carry a Renderer are relayered here; the Transform overloads relayer every
	/// descendant.
	/// </summary>
	public static void SetLayersToUI(Renderer[] inRenderers)
	{
		foreach (Renderer r in inRenderers)
		{
			SetLayerToUI(r.gameObject);
		}
	}

	public static void SetLayersToUI(Transform inObject)
	{ SetLayerToUI(inObject.gameObject);
		SetLayersToUI(inObject.GetComponentsInChildren<Transform>(true)); }

	public static void SetLayersToUI(Transform[] inTransforms)
	{
		foreach (Transform t in inTransforms)
		{
			SetLayerToUI(t.gameObject);
		}
	}

	// Extras
	public void DisableAllExtraColliders()
	{
		// Now taken care of in DisableCollidersForMenu on Items_Handed.
	}

	// Camera rotation
	void OnMouseEnter()
	{ }

	/// <summary>
	/// Mouse X at the previous drag event, so each drag applies only the movement since then.
	/// </summary>
	float trackCharacterRotate = 0;
	void OnMouseDown()
	{ trackCharacterRotate = Keystroke_Manager.MousePosition_X; }

	void OnMouseDrag()
	{
		if (myDummyClone)
		{
			// Dragging 40 units right turns the clone by -10 degrees about the up axis. Facing,
			// aim and pivots are then refreshed so the pose follows the turn.
			myDummyClone.myTransform.Rotate(Vector3.up,
				(trackCharacterRotate - Keystroke_Manager.MousePosition_X) * .25f);
			myDummyClone.myAnimator.SetFacingGoal(myDummyClone.myTransform.forward);
			myDummyClone.ResetAimAndLookPoints();
			myDummyClone.myAnimator_Character.ApplyFinalPivotPositions();

			trackCharacterRotate = Keystroke_Manager.MousePosition_X;
		}
	}

	void OnMouseExit()
	{	}

	/// <summary>
	/// Gravity is forced off on every physics step so the frozen clone does not fall out of frame.
	/// </summary>
	void FixedUpdate()
	{
		myDummyClone.myRigidbody.useGravity = false;
	}

	void Update()
	{
		myDummyClone.ResetAimAndLookPoints();

		Debug.DrawRay(myDummyClone.myAnimator.ReturnTopPoint().position, myDummyClone.aim_Final - myDummyClone.myAnimator.ReturnTopPoint().position, new Color(1, 0, 1));
		Debug.DrawRay(myDummyClone.myAnimator.ReturnTopPoint().position, Vector3.up * 10, new Color(1, 0, 1));
		// Aim height becomes the clone's y plus the central point's height above the root. For
		// example, position 0, central 1.2 and root 0.1 give 1.1, so the clone looks level at
		// chest height.
		myDummyClone.aim_Final.y = myDummyClone.myTransform.position.y + myDummyClone.myAnimator.ReturnCentralPoint().position.y - myDummyClone.myAnimator.myRoot.position.y;
		myDummyClone.myAnimator.aimTarget = myDummyClone.aim_Final;
		Debug.DrawRay(myDummyClone.myAnimator.ReturnPivotPoint().position, myDummyClone.myAnimator.aimTarget - myDummyClone.myAnimator.ReturnPivotPoint().position, Color.yellow);
	}
}
