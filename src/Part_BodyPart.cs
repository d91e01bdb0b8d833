/*
 * Manages a character model's swappable body-part pieces and their colours. StoreDefaultParts
 * rebuilds a slot-to-part dictionary and undoes the previous replacements. ApplyPartsAndMaterials
 * then layers a character card and an optional skin card on top: replacement parts are bound to
 * the default skeleton, material picks are assigned with backups, reskins are applied and default
 * pieces are shown or hidden. The SwapAllColors overloads write tint arrays into shader colour
 * properties, per body slot for characters and per material for armour.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class Part_BodyPart : MonoBehaviour {
	
	public ModelParts myPart;
	public GameObject myGutsRef;
	public GameObject[] myGutsRuined;
	public List<Gore_PartChunks> myGore_Slashing;
	public List<Gore_PartChunks> myGore_Bashing;
	/// <summary>
	/// Filled from the children in Awake when not already set. ReturnReplacementPart copies the
	/// skeleton from element 0.
	/// </summary>
	[HideInInspector]
	public SkinnedMeshRenderer[] mySMRs;
	[HideInInspector]
	public Renderer myRenderer;
	/// <summary>
	/// Set true by StoreDefaultParts for parts in the default list. False marks an instantiated
	/// replacement, which the next StoreDefaultParts destroys.
	/// </summary>
	[HideInInspector]
	public bool AmDefaultPart =false;
	/// <summary>
	/// The renderer's material before a card swap; the next StoreDefaultParts restores it and
	/// clears this field.
	/// </summary>
	[HideInInspector]
	public Material BackupMaterial;

	/// <summary>
	/// Glass material loaded from Resources on first use by the armour SwapAllColors, then shared
	/// by every instance.
	/// </summary>
	private static Material DefaultGlass;

	void Awake () {
		if (mySMRs == null || mySMRs.Length == 0) {
			mySMRs = gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
		}
		// The cast makes the check use Unity's object test, which also counts a destroyed renderer
		// as missing.
		if (!((Object) myRenderer)) {
			myRenderer = gameObject.GetComponent<Renderer>();
		}
	}

    /// <summary>
    /// Each name becomes a shader property by adding a leading underscore, so CustomColor2 is
    /// written as _CustomColor2.
    /// </summary>
    public enum CustomTintProperties {CustomColor,CustomColor2,EightiesColor};

	#region Parts
	// Initialize the bodyparts from an Array<Part_BodyPart> dictionary in (Combatant/AnimController) with Key:ModelParts Value:Part_BodyPart
	public static void StoreDefaultParts(ref Dictionary<ModelParts,Part_BodyPart> inModelParts, Part_BodyPart[] inParts, Transform inParent) {
		try {
		// A null dictionary is created here, which is why the dictionary is passed by ref.
		inModelParts = inModelParts ?? new Dictionary<ModelParts,Part_BodyPart>();
		// Remove StoreDefaultParts before new add
		if(inModelParts.Count>0) {
			// Undoes the last application: replacement parts are destroyed and default parts get
			// their pre-swap material back, so repeated calls don't stack changes.
			foreach(Part_BodyPart part in inModelParts.Values) {
				if(part==null) {continue;}
				if(part.AmDefaultPart==false) {
					Object.Destroy(part.gameObject);
				}
				else {if(part.BackupMaterial!=null) {part.myRenderer.sharedMaterial = part.BackupMaterial;part.BackupMaterial = null;}}
			}
			inModelParts.Clear();
		}
		// Add to Dictionary
		for(int p=0;p<inParts.Length;p++) {
			// The first part listed for a slot wins. Later duplicates are disabled as components
			// and left out, so with two Head parts only the first is stored.
			if(inModelParts.ContainsKey(inParts[p].myPart)) {
				inParts[p].enabled = false;
				Debug.LogWarning("<color=red>WARNING</color> Multiple "+inParts[p].myPart+" model parts being added to dictionary! Can only be one of each type! Existing part was "+inModelParts[inParts[p].myPart].name,inParts[p]);
				continue;
			}
			inModelParts.Add(inParts[p].myPart,inParts[p]);
			inParts[p].AmDefaultPart = true;
		}
		} catch (System.Exception err) {Debug.LogError("ERROR: Couldn't save Default Parts\n"+err);}
	}

	public static void StoreDefaultSkins() {
	}

	public static void ApplyPartsAndMaterials(Combatant_Base inDude, Char_Data inData) { ApplyPartsAndMaterials(inDude.MyCard,ref inDude.myBodyPartsBySlot,inDude.myAnimator.allBodyParts,inDude.myData); }
	public static void ApplyPartsAndMaterials(Combatant_Base inDude, StatCard_Skin inSkin) { ApplyPartsAndMaterials(inDude.MyCard,ref inDude.myBodyPartsBySlot,inDude.myAnimator.allBodyParts,inSkin); }
	/// <summary>
	/// An empty or null mySkin_Storage means no skin card, so only the character card is applied.
	/// </summary>
	public static void ApplyPartsAndMaterials(StatCard_Character inCard,ref Dictionary<ModelParts,Part_BodyPart> inModelParts, Part_BodyPart[] inDefaultParts, Char_Data inDude) { ApplyPartsAndMaterials(inCard,ref inModelParts,inDefaultParts,inDude.mySkin_Storage == null || inDude.mySkin_Storage == "" ? null : StatCard_Base.ReturnCardByName<StatCard_Skin>(inDude.mySkin_Storage)); }
	
	private static Dictionary<ModelParts,Part_BodyPart> refs_Replace_Parts = new Dictionary<ModelParts,Part_BodyPart>();
	private static Dictionary<ModelParts,Material> refs_Replace_Materials = new Dictionary<ModelParts,Material>();
	public static void ApplyPartsAndMaterials(StatCard_Character inCard,ref Dictionary<ModelParts,Part_BodyPart> inModelParts, Part_BodyPart[] inDefaultParts, StatCard_Skin inSkin) {
		// These static scratch maps are shared by every call. Clearing them at the start and end
		// keeps one character's entries out of the next.
		refs_Replace_Parts.Clear();
		refs_Replace_Materials.Clear();
		
		// inDefaultParts must hold at least one part. Element 0 is read here outside any try
		// block, and it later anchors every replacement.
		StoreDefaultParts(ref inModelParts,inDefaultParts,inDefaultParts[0].transform.parent);

		try {
		for(int m=0;m<inCard.AlternateParts.Length;m++) { // Add Character Card Parts First
			// Card parts are written first and skin parts afterwards into the same map, so for a
			// shared slot the skin entry is written last.
			PriteVan.AddOrReplaceInDictionary(refs_Replace_Parts, inCard.AlternateParts[m].myPart,inCard.AlternateParts[m]);
		}
		for(int n=0;n<inCard.SwapMaterials.Length;n++) {
			for(int z=0;z<inCard.SwapMaterials[n].parts.Length;z++) {
				// RandomElement is called once per listed part, so two parts in one entry can get
				// different materials from the same list.
				PriteVan.AddOrReplaceInDictionary(refs_Replace_Materials, inCard.SwapMaterials[n].parts[z],inCard.SwapMaterials[n].materials.RandomElement<Material>());
			}
		}
		} catch {Debug.LogError("ERROR: Couldn't populate parts from CHARACTER CARD "+inCard.name);}
		
		try {
		if(inSkin) {
			for(int o=0;o<inSkin.AltModels.Length;o++) {
				PriteVan.AddOrReplaceInDictionary(refs_Replace_Parts, inSkin.AltModels[o].myPart,inSkin.AltModels[o]);
			}
			for(int p=0;p<inSkin.AltMaterials.Length;p++) {
				for(int z=0;z<inSkin.AltMaterials[p].parts.Length;z++) {
					PriteVan.AddOrReplaceInDictionary(refs_Replace_Materials, inSkin.AltMaterials[p].parts[z],inSkin.AltMaterials[p].materials.RandomElement<Material>());
				}
			}
		}
		} catch (System.Exception err) {Debug.LogError("ERROR: Couldn't populate parts from SKIN CARD "+inCard.name+"\n"+err);}
		
		// Do the replacing
		try {
		if(refs_Replace_Parts.Count>0) {
			foreach(Part_BodyPart altPart in refs_Replace_Parts.Values) {
				// Each replacement is instantiated at inDefaultParts[0]'s position and skinned to
				// that part's first renderer. The result is written into the slot's entry.
				PriteVan.AddOrReplaceInDictionary(inModelParts, altPart.myPart,Part_BodyPart.ReturnReplacementPart(inDefaultParts[0],altPart));
			}
		}
		} catch (System.Exception err) {Debug.LogError("ERROR: Couldn't create alt parts for "+inCard.name+"\n"+err);}

		// Do the swapping
		try {
		if(refs_Replace_Materials.Count>0) {
			foreach(ModelParts altMatPart in refs_Replace_Materials.Keys) {
				if(inModelParts.ContainsKey(altMatPart) && refs_Replace_Materials.ContainsKey(altMatPart)) {
						// The backup is taken before the swap so StoreDefaultParts can restore it.
						// If the slot now holds a replacement, the swap goes on the replacement's
						// renderer.
						inModelParts[altMatPart].BackupMaterial = inModelParts[altMatPart].myRenderer.sharedMaterial;
						inModelParts[altMatPart].myRenderer.sharedMaterial = refs_Replace_Materials[altMatPart];
				}
			}
		}
		} catch (System.Exception err) {Debug.LogError("ERROR: Couldn't create alt materials for "+inCard.name+"\n"+err);}
		
		// Reskin-Mods
		try {
			if(inCard.Reskins.Count>0) {
				foreach(Part_BodyPart bodyPart in inModelParts.Values) {
					if(bodyPart==null) {continue;}
					// Reskins only touch pieces that changed: instantiated replacements, or parts
					// whose material was swapped.
					if(bodyPart.AmDefaultPart==false||refs_Replace_Materials.ContainsKey(bodyPart.myPart)) {
						inCard.ApplyReskin(bodyPart.gameObject);
					}
				}
			}
		} catch (System.Exception err) {Debug.LogError("ERROR: Couldn't Reskin-Mod "+inCard.name+"\n"+err);}
		
		try {
		// ReturnReplacementPart deactivates inDefaultParts[0] each time it runs, so this pass
		// resets every default part's active state. A default part is shown when its slot has no
		// replacement or the replacement is the part itself, and hidden otherwise. With only a
		// Head replacement, the first default part is switched back on unless it is the Head.
		for(int m=0;m<inDefaultParts.Length;m++) {
			if(!refs_Replace_Parts.ContainsKey(inDefaultParts[m].myPart)||refs_Replace_Parts[inDefaultParts[m].myPart]==inDefaultParts[m])
			{
				inDefaultParts[m].gameObject.SetActive(true);
			}
			else inDefaultParts[m].gameObject.SetActive(false);
		}
		} catch (System.Exception err) {Debug.LogError("ERROR: Couldn't enable/disable default parts! "+inCard.name+"\n"+err);}
		refs_Replace_Parts.Clear();
		refs_Replace_Materials.Clear();
	}

	public static Part_BodyPart ReturnReplacementPart(Part_BodyPart inOriginal, Part_BodyPart inRef) {
		// The copy takes the original's position, rotation and parent. Each skinned renderer in it
		// is rebound to the root bone and bones of inOriginal's first renderer, so it deforms with
		// the existing skeleton. inOriginal.mySMRs must therefore be non-empty.
		GameObject altPart = Object.Instantiate(inRef.gameObject,inOriginal.transform.position,inOriginal.transform.rotation) as GameObject;
		// Dress new SMRs
		SkinnedMeshRenderer[] smrs = altPart.GetComponentsInChildren<SkinnedMeshRenderer>();
		for(int m=0;m<smrs.Length;m++) {
			smrs[m].rootBone = inOriginal.mySMRs[0].rootBone;
			smrs[m].bones = inOriginal.mySMRs[0].bones;
		}
		altPart.transform.parent = inOriginal.transform.parent;
		altPart.name = inRef.name;
		// Hides inOriginal; ApplyPartsAndMaterials sets default visibility again afterwards.
		inOriginal.gameObject.SetActive(false);
		altPart.SetActive(true);
		return altPart.GetComponent<Part_BodyPart>();
	}
	#endregion

	#region Materials
	public static void SwapAllMaterials(SkinnedMeshRenderer sr, List<MaterialSet> inSet, int i) {
		// Does nothing when index i is beyond the list or its set has no materials, leaving the
		// renderer's current materials in place.
		if (i >= inSet.Count || inSet[i].Materials == null || inSet[i].Materials.Length == 0){
			return;
		}
		sr.sharedMaterials = inSet[i].Materials;
	}
	#endregion

	#region Colors
	public static void SwapAllColors(Combatant_Base inDude, bool applyIfEmpty = false) { SwapAllColors(inDude.myBodyPartsBySlot,inDude.myData,applyIfEmpty); }
	public static void SwapAllColors(Dictionary<ModelParts,Part_BodyPart> inModelParts, Char_Data inData, bool applyIfEmpty = false) {
		SwapAllColors(inModelParts,inData.myTint,inData.myTint2,applyIfEmpty);
	}
	// Used to clear shader colors across all parts
	public static void ClearAllColorSwaps(Dictionary<ModelParts,Part_BodyPart> inModelParts) {
		// Neutral grey with alpha 0, written to all three tint properties on every renderer of
		// every part.
		float[] inData = new float[]{0.5f,0.5f,0.5f,0};
		foreach(ModelParts key in inModelParts.Keys) {
			for(int m=0;m<inModelParts[key].mySMRs.Length;m++) {
				Part_BodyPart.SwapAllColors(inData,inModelParts[key].mySMRs[m],Part_BodyPart.CustomTintProperties.CustomColor);
				Part_BodyPart.SwapAllColors(inData,inModelParts[key].mySMRs[m],Part_BodyPart.CustomTintProperties.CustomColor2);
				Part_BodyPart.SwapAllColors(inData,inModelParts[key].mySMRs[m],Part_BodyPart.CustomTintProperties.EightiesColor);
			}
		}
	}
	/// <summary>
	/// Tint arrays are read as r, g, b, a and need four entries. A tint is skipped when it is null
	/// or its alpha is 0 or less, unless applyIfEmpty is set. Tint1 goes to _CustomColor on the
	/// head and hands (plus the head's _EightiesColor) and to _CustomColor2 on the body and feet;
	/// tint2 fills the other channel of each. For example, tint1 {1,0,0,1} turns the head's
	/// _CustomColor and the body's _CustomColor2 red. Slots missing from the dictionary are
	/// skipped.
	/// </summary>
	public static void SwapAllColors(Dictionary<ModelParts,Part_BodyPart> inModelParts, float[] tint1, float[] tint2, bool applyIfEmpty = false) {
		// Check Tint1, if default color is alpha 0, we'll assume we don't need to check this part.
		if(tint1!=null && (applyIfEmpty || tint1[3]>0))
		{
			// TINT 1
			if(inModelParts.ContainsKey(ModelParts.Head))
			{
				for(int m=0;m<inModelParts[ModelParts.Head].mySMRs.Length;m++)
				{
					Part_BodyPart.SwapAllColors(tint1,inModelParts[ModelParts.Head].mySMRs[m],Part_BodyPart.CustomTintProperties.CustomColor);
					Part_BodyPart.SwapAllColors(tint1,inModelParts[ModelParts.Head].mySMRs[m],Part_BodyPart.CustomTintProperties.EightiesColor);
				}
			}
			if(inModelParts.ContainsKey(ModelParts.Hand_L))
			{
				for(int m=0;m<inModelParts[ModelParts.Hand_L].mySMRs.Length;m++)
				{
					Part_BodyPart.SwapAllColors(tint1,inModelParts[ModelParts.Hand_L].mySMRs[m],Part_BodyPart.CustomTintProperties.CustomColor);
				}
			}
			if(inModelParts.ContainsKey(ModelParts.Hand_R))
			{
				for(int m=0;m<inModelParts[ModelParts.Hand_R].mySMRs.Length;m++)
				{
					Part_BodyPart.SwapAllColors(tint1,inModelParts[ModelParts.Hand_R].mySMRs[m],Part_BodyPart.CustomTintProperties.CustomColor);
				}
			}
			if(inModelParts.ContainsKey(ModelParts.Body))
			{
				// CUSTOM_COLOR_2
				for(int m=0;m<inModelParts[ModelParts.Body].mySMRs.Length;m++)
				{
					Part_BodyPart.SwapAllColors(tint1,inModelParts[ModelParts.Body].mySMRs[m],Part_BodyPart.CustomTintProperties.CustomColor2);
				}
			}
			if(inModelParts.ContainsKey(ModelParts.Foot_L))
			{
				for(int m=0;m<inModelParts[ModelParts.Foot_L].mySMRs.Length;m++)
				{
					Part_BodyPart.SwapAllColors(tint1,inModelParts[ModelParts.Foot_L].mySMRs[m],Part_BodyPart.CustomTintProperties.CustomColor2);
				}
			}
			if(inModelParts.ContainsKey(ModelParts.Foot_R))
			{
				for(int m=0;m<inModelParts[ModelParts.Foot_R].mySMRs.Length;m++)
				{
					Part_BodyPart.SwapAllColors(tint1,inModelParts[ModelParts.Foot_R].mySMRs[m],Part_BodyPart.CustomTintProperties.CustomColor2);
				}
			}
		}
		if(tint2!=null && (applyIfEmpty || tint2[3]>0))
		{
			// TINT 2
			if(inModelParts.ContainsKey(ModelParts.Body))
			{
				for(int m=0;m<inModelParts[ModelParts.Body].mySMRs.Length;m++)
				{
					Part_BodyPart.SwapAllColors(tint2,inModelParts[ModelParts.Body].mySMRs[m],Part_BodyPart.CustomTintProperties.CustomColor);
				}
			}
			if(inModelParts.ContainsKey(ModelParts.Foot_L))
			{
				for(int m=0;m<inModelParts[ModelParts.Foot_L].mySMRs.Length;m++)
				{
					Part_BodyPart.SwapAllColors(tint2,inModelParts[ModelParts.Foot_L].mySMRs[m],Part_BodyPart.CustomTintProperties.CustomColor);
				}
			}
			if(inModelParts.ContainsKey(ModelParts.Foot_R))
			{
				for(int m=0;m<inModelParts[ModelParts.Foot_R].mySMRs.Length;m++)
				{
					Part_BodyPart.SwapAllColors(tint2,inModelParts[ModelParts.Foot_R].mySMRs[m],Part_BodyPart.CustomTintProperties.CustomColor);
				}
			}
			if(inModelParts.ContainsKey(ModelParts.Head))
			{
				// CUSTOM_COLOR_2
				for(int m=0;m<inModelParts[ModelParts.Head].mySMRs.Length;m++)
				{
					Part_BodyPart.SwapAllColors(tint2,inModelParts[ModelParts.Head].mySMRs[m],Part_BodyPart.CustomTintProperties.CustomColor2);
				}
			}
			if(inModelParts.ContainsKey(ModelParts.Hand_L))
			{
				for(int m=0;m<inModelParts[ModelParts.Hand_L].mySMRs.Length;m++)
				{
					Part_BodyPart.SwapAllColors(tint2,inModelParts[ModelParts.Hand_L].mySMRs[m],Part_BodyPart.CustomTintProperties.CustomColor2);
				}
			}
			if(inModelParts.ContainsKey(ModelParts.Hand_R))
			{
				for(int m=0;m<inModelParts[ModelParts.Hand_R].mySMRs.Length;m++)
				{
					Part_BodyPart.SwapAllColors(tint2,inModelParts[ModelParts.Hand_R].mySMRs[m],Part_BodyPart.CustomTintProperties.CustomColor2);
				}
			}
		}
	}

	public static void SwapAllColors(float[] inColorArray, SkinnedMeshRenderer sr, Part_BodyPart.CustomTintProperties inProperty) {
		// Swap materials
		SwapAllColors(inColorArray,sr,"_"+inProperty.ToString());
	}
	private static void SwapAllColors(float[] inColorArray, SkinnedMeshRenderer sr, string inProperty) {
		try {
		// sharedMaterials returns a copy of the array, so edited entries are assigned back after
		// the loop. Each material with the property is replaced by the one ReturnMaterialCloned
		// returns, then coloured. Exceptions are logged, not rethrown.
		Material[] mats = sr.sharedMaterials;
		for(int m=0;m<mats.Length;m++)
		{
			if(mats[m].HasProperty(inProperty))
			{
				mats[m] = Effects_ObjectVisuals.ReturnMaterialCloned(mats[m]);
				mats[m].SetColor(inProperty,new Color(inColorArray[0],inColorArray[1],inColorArray[2],inColorArray[3]));
			}
		}
		sr.sharedMaterials = mats;
		} catch (System.Exception err)  {Debug.LogError("ERROR: Swap Colors!\n"+err);}
	}

	public static void SwapAllColors(SkinnedMeshRenderer sr, Item_Data_Armor inArmor) {
		// Swap materials
		SwapAllColors(sr,inArmor.myTint,inArmor.myTint2,inArmor.myGlass);
	}
	/// <summary>
	/// Works per material slot. The tint branch is taken when either tint alpha is above 0 and the
	/// material has _CustomColor; continue then skips the glass step for that material.
	/// </summary>
	public static void SwapAllColors(SkinnedMeshRenderer sr, float[] tint1, float[] tint2, float[] glass) {
		// Swap materials
		Material[] mats = sr.sharedMaterials;
		for(int m=0;m<mats.Length;m++)
		{
			if(mats[m])
			{
				if(tint1[3]>0 || tint2[3]>0)
				{
					if(mats[m].HasProperty("_CustomColor"))
					{
						mats[m] = Effects_ObjectVisuals.ReturnMaterialCloned(mats[m]);
						// Each tint is written only when its own alpha is above 0, so a tint2 of
						// {0,0,0,0} leaves _CustomColor2 as it was.
						if(tint1[3]>0)
							mats[m].SetColor("_CustomColor",new Color(tint1[0],tint1[1],tint1[2],tint1[3]));
						if(tint2[3]>0)
							mats[m].SetColor("_CustomColor2",new Color(tint2[0],tint2[1],tint2[2],tint2[3]));
						continue;
					}
				}
				// Glass colour goes through a property block set on this renderer at this material
				// index, not through material edits. A material with neither property still gets
				// an empty block set.
				if(glass[3]!=0)
				{
					MaterialPropertyBlock mpb = new MaterialPropertyBlock();
					if(mats[m].HasProperty("_UnlitColor"))
					{
						// Materials with _UnlitColor are replaced by the shared glass material,
						// which is cached after the first load.
						mats[m] = DefaultGlass ?? (DefaultGlass = Resources.Load("Materials/Gear/Mat_Glass") as Material);
						mpb.SetColor("_UnlitColor",new Color(glass[0],glass[1],glass[2],glass[3]));
						// The outline is the glass colour at a third of its brightness, fully
						// opaque: glass {0.9,0.6,0.3,0.5} gives (0.3,0.2,0.1,1).
						mpb.SetColor("_OutlineColor",new Color(glass[0]/3,glass[1]/3,glass[2]/3,1));
					}
					else if(mats[m].HasProperty("_EightiesColor"))
					{
						// Alpha below 1 is kept and 1 or more is capped at 0.5, so 0.8 stays 0.8
						// and 1 becomes 0.5.
						mpb.SetColor("_EightiesColor",new Color(glass[0],glass[1],glass[2],(glass[3]<1?glass[3]:Mathf.Min(glass[3],0.5f))));
					}
					sr.SetPropertyBlock(mpb,m);
				}
			}
		}
		// Written back because the array was a copy; this keeps the tinted replacements and glass
		// swaps.
		sr.sharedMaterials = mats;
	}
	#endregion
}
