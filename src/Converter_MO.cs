/*
 * Turns authoring-side MadObj components on Unity GameObjects into the game's runtime components:
 * held and ranged weapons, addons, armor, body parts, characters, bone hit loggers and gore
 * chunks. RegisterMadObj first tries the load-time path, which clones body parts into hidden
 * persistent assets. Anything else goes into the MadObjsByType registry, keyed by runtime type and
 * then by name. ConvertMadObj_OnCreate later picks a ConvertMadObj overload by type; each adds the
 * runtime component, sets tag and layer, copies fields through an ApplyValues overload and
 * destroys the MadObj. Character conversion goes on to convert its body parts, gore and bones.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Converter_MO
{
	/// <summary>
	/// Keyed by the exact runtime type from GetType, so ReturnMadObjByName&lt;T&gt; finds an object
	/// only when T is that exact type; a subclass instance is not found under its base type.
	/// </summary>
	public static Dictionary<Type, Dictionary<string, MadObj>> MadObjsByType = new Dictionary<Type, Dictionary<string, MadObj>>();

	/// <summary>
	/// SetLayer resolves these through ToString and LayerMask.NameToLayer, so the member names must
	/// match layer names defined in the project; the numeric values play no part here.
	/// </summary>
	public enum Layers : int
	{
		
		Item,
		Character,
		CharacterHits
	}

	/// <summary>
	/// Tags are assigned by name via ToString, so each member name must exist as a project tag;
	/// only the name of MadObj is used by this code, not its value 1000.
	/// </summary>
	public enum Tags : int
	{
		
		Untagged,
		Weapon,
		Character,
		CharacterPart,
		MadObj = 1000
	}

	/// <summary>
	/// ItemMat is loaded on the first held-weapon conversion; DebrisMat is copied from REF_PhysMat
	/// on the first body part conversion.
	/// </summary>
	static PhysicMaterial ItemMat;
	static PhysicMaterial DebrisMat;
	static PhysicMaterial REF_PhysMat;

	public static void InitConverter()
	{
		// The cast yields null if the resource is missing or is not a PhysicMaterial; gore
		// colliders then get no material until this has run.
		REF_PhysMat = Resources.Load("PhysMat/Deadman") as PhysicMaterial;
	}

	#region Item Madobj
	/// <summary>
	/// Registers a MadObj for use by the game, if available
	/// </summary>
	/// <returns><c>true</c>, if madobj was registered, <c>false</c> otherwise.</returns>
	/// <param name="inObj">In object.</param>
	public static bool RegisterMadObj(MadObj inObj)
	{
		var objType = inObj.GetType();

		//Before anything, if this is an asset that is supposed to be loaded on convert, do so immediately
		//(Right now, this is used for converting body parts instanced on other characters)
		if(ConvertMadObj_OnLoad(inObj))
			return true;

		// The per-type dictionary is created on the first object of each runtime type.
		if(!MadObjsByType.ContainsKey(objType))
			MadObjsByType.Add(objType, new Dictionary<string, MadObj>());

		// Duplicate names are rejected: the first registration wins, and the rejected object is
		// neither stored nor tagged.
		if(MadObjsByType[objType].ContainsKey(inObj.name))
			return false;
		
		MadObjsByType[objType].Add(inObj.name, inObj);
		inObj.tag = Tags.MadObj.ToString();

		return true;
	}

	/// <summary>
	/// Returns the MadObj whose name matches
	/// </summary>
	/// <returns>The individual mad object by name.</returns>
	/// <param name="inName">In name.</param>
	public static T ReturnMadObjByName<T>(string inName) where T : MadObj
	{
		// Null or empty names, unregistered types and absent names all yield null instead of
		// throwing.
		if(inName == "" || inName == null || !MadObjsByType.ContainsKey(typeof(T)) || MadObjsByType[typeof(T)].Count == 0 || !MadObjsByType[typeof(T)].ContainsKey(inName))
			return null;

		// The cast cannot fail here because entries are stored under their exact runtime type,
		// which equals T.
		return MadObjsByType[typeof(T)][inName] as T;
	}

	/// <summary>
	/// Only forgets the references; the registered objects themselves are not destroyed.
	/// </summary>
	public static void ClearAllMadObjs()
	{
		MadObjsByType.Clear();
	}

	/// <summary>
	/// Converts MadObjects to their respective conversion type
	/// </summary>
	/// <returns>The converted component.</returns>
	/// <param name="inObj">In object.</param>
	public static MonoBehaviour ConvertMadObj_OnCreate(MadObj inObj)
	{
		// Checks run in order and the first match wins; IsAssignableFrom also accepts subclasses
		// of each listed type.
		if(typeof(MadObj_Melee).IsAssignableFrom(inObj.GetType()))
			return ConvertMadObj(inObj as MadObj_Melee);

		if(typeof(MadObj_Ranged).IsAssignableFrom(inObj.GetType()))
			return ConvertMadObj(inObj as MadObj_Ranged);

		if(typeof(MadObj_Addon).IsAssignableFrom(inObj.GetType()))
			return ConvertMadObj(inObj as MadObj_Addon);

		if(typeof(MadObj_Armor).IsAssignableFrom(inObj.GetType()))
			return ConvertMadObj(inObj as MadObj_Armor);

		if(typeof(Character_Ref).IsAssignableFrom(inObj.GetType()))
			return ConvertMadObj(inObj as Character_Ref);

		// Types not listed, including body parts, fall through to null; body parts are converted
		// on load or as part of a character instead.
		return null;
	}

	//Weapons

	//Convert Melee to Held weapon
	static Item_Held ConvertMadObj(MadObj_Melee newObj)
	{
		// Conversion happens in place on the MadObj's own GameObject. Values are copied before
		// Destroy, which Unity defers to the end of the frame.
		Item_Held newMe = newObj.gameObject.AddComponent<Item_Held>();
		newMe.tag = Tags.Weapon.ToString();
		SetLayer(newObj.gameObject, Layers.Item);

		ApplyValues(newMe, newObj);

		UnityEngine.Object.Destroy(newObj);

		return newMe;
	}

	//Setup Ranged weapon from MO
	static Item_Ranged ConvertMadObj(MadObj_Ranged newObj)
	{
		Item_Ranged newGun = newObj.gameObject.AddComponent<Item_Ranged>();
		newGun.tag = Tags.Weapon.ToString();
		SetLayer(newObj.gameObject, Layers.Item);

		ApplyValues(newGun, newObj);

		UnityEngine.Object.Destroy(newObj);

		return newGun;
	}

	//Setup Addon weapon from MO
	static Item_WeaponAddon ConvertMadObj(MadObj_Addon newObj)
	{
		Item_WeaponAddon newAddon = newObj.gameObject.AddComponent<Item_WeaponAddon>();
		// Addons and armor stay untagged, unlike weapons, which get the Weapon tag.
		newAddon.tag = Tags.Untagged.ToString();
		SetLayer(newObj.gameObject, Layers.Item);

		ApplyValues(newAddon, newObj);

		UnityEngine.Object.Destroy(newObj);

		return newAddon;
	}

	//Setup Armor from MO
	static Item_Armor ConvertMadObj(MadObj_Armor newObj)
	{
		Item_Armor newArmor = newObj.gameObject.AddComponent<Item_Armor>();
		newArmor.tag = Tags.Untagged.ToString();
		SetLayer(newObj.gameObject, Layers.Item);

		ApplyValues(newArmor, newObj);

		UnityEngine.Object.Destroy(newObj);

		return newArmor;
	}
	#endregion

	#region Character Madobj
	/// <summary>
	/// Converts a bodypart Madobj to a real bodypart (retains original prefab)
	/// </summary>
	/// <returns>The mad object.</returns>
	/// <param name="newObj">New object.</param>
	public static Part_BodyPart ConvertMadObj(MadObj_BodyPart newObj)
	{
		// Unlike ConvertMadObj_LOAD, this converts the given object itself rather than a clone.
		Part_BodyPart newPart = newObj.gameObject.AddComponent<Part_BodyPart>();
		newPart.tag = Tags.Untagged.ToString();
		SetLayer(newPart.gameObject, Layers.Character);

		ApplyValues(newPart, newObj);

		UnityEngine.Object.Destroy(newObj);
		return newPart;
	}

	//main character, who cares about re-instancing, this will never be used twice
	public static Char_AnimController ConvertMadObj(Character_Ref newObj)
	{
		Char_AnimController newChar = newObj.gameObject.AddComponent<Char_AnimController>();
		newChar.tag = Tags.Character.ToString();
		SetLayer(newChar.gameObject, Layers.Character);

		ApplyValues(newChar, newObj);
		// Set after ApplyValues, so the flag is in place once all parts and bones are linked.
		newChar.AmCustom = true;

		UnityEngine.Object.Destroy(newObj);

		return newChar;
	}

	/// <summary>
	/// Returns true only for body parts whose conversion produced a part; RegisterMadObj then skips
	/// the registry entirely.
	/// </summary>
	public static bool ConvertMadObj_OnLoad(MadObj inObj)
	{
		//bodypart
		if(typeof(MadObj_BodyPart).IsAssignableFrom(inObj.GetType()) && ConvertMadObj_LOAD(inObj as MadObj_BodyPart))
			return true;

		return false;
	}

	//Part is converted and hidden at loadup, then set asset to dontdestroy so that it can be retrieved at character spawn
	/// <summary>
	/// Converts a MadObj to a part and hides it (only used for bodyparts)
	/// </summary>
	/// <returns>The mad object to part.</returns>
	/// <param name="newObj">New object.</param>
	public static Part_BodyPart ConvertMadObj_LOAD(MadObj_BodyPart newObj)
	{
		// Instantiate clones the whole GameObject, so the source asset is untouched and the clone
		// carries its own MadObj_BodyPart, which is read below.
		Part_BodyPart newPart = UnityEngine.Object.Instantiate(newObj.gameObject).AddComponent<Part_BodyPart>();
		// Instantiate appends "(Clone)" to the name; restoring it keeps the registered asset
		// findable by its original name.
		newPart.name = newObj.name;
		newPart.tag = Tags.Untagged.ToString();
		SetLayer(newPart.gameObject, Layers.Character);
		//apply values
		ApplyValues(newPart, newPart.GetComponent<MadObj_BodyPart>());

		//put into gameassets now
		Storage_GameAssets.RegisterAsset(newPart);

		//Delete prints
		UnityEngine.Object.DestroyImmediate(newPart.GetComponent<MadObj_BodyPart>());
		//cleanup
		newPart.gameObject.SetActive(false);
		// The MadObj is removed at once rather than at frame end, so the registered asset no
		// longer carries it; the clone is a root object, so it persists across scene loads.
		UnityEngine.Object.DontDestroyOnLoad(newPart);
		return newPart;
	}
	#endregion

	#region Data Applicators

	/*~~~~~~~~~~Weapons~~~~~~~~~~*/
	//Applies values to a MadObject held and Held
	public static void ApplyValues(Item_Held inHeld, MadObj_Held inObj)
	{
		// Grip index 0 is the right hand and index 1 the left; a one-element Grip array gives only
		// a right grip, and the left one stays null.
		inHeld.myGripR = inObj.Grip.Length > 0 ? inObj.Grip[0] : null;
		inHeld.myGripL = inObj.Grip.Length > 1 ? inObj.Grip[1] : null;
		
		// Loaded once and cached; the Unity null check also reloads it if the material was
		// destroyed.
		if(!ItemMat)
			ItemMat = Resources.Load("PhysMat/Item") as PhysicMaterial;

		// Requires a Collider on the item's own GameObject.
		inHeld.GetComponent<Collider>().material = ItemMat;
	}

	public static void ApplyValues(Item_Held inHeld, MadObj_Melee inObj)
	{
		// Shared held-item values are applied first, then melee-specific ones.
		ApplyValues(inHeld, inObj as MadObj_Held);
		inHeld.myMeleePoint = inObj.MeleePoint;
		//melee
		inHeld.ConnectAdvancedAnimator(inObj.WeaponAnimator, inObj.StowLengthOverride, null);
		//orientpoint
		inHeld.myOrientPoint1 = inObj.OrientationPoints.Length > 0 ? inObj.OrientationPoints[0] : null;
		inHeld.myOrientPoint2 = inObj.OrientationPoints.Length > 1 ? inObj.OrientationPoints[1] : null;
	}

	public static void ApplyValues(Item_Ranged inRanged, MadObj_Ranged inObj)
	{
		// The casts select the shared Item_Held/MadObj_Held overload rather than this one.
		ApplyValues(inRanged as Item_Held, inObj as MadObj_Held);
		//breach
		inRanged.myBreachObject = inObj.BreachObj;
		//rifle
		inRanged.addonBarrel = inObj.Point_Shoot;
		inRanged.myMagPoint = inObj.Point_Mag;
		inRanged.myReloadPoint = inObj.Point_Reload;
		inRanged.myDischargePoint = inObj.Point_Casing;
		inRanged.addonStock = inObj.Addon_Stock;
		inRanged.addonRail = inObj.Addon_Rail;

		// Ranged weapons pass their bullet override, where melee passes null.
		inRanged.ConnectAdvancedAnimator(inObj.WeaponAnimator, inObj.StowLengthOverride, inObj.BulletOverride);

		//mirage, drone, and anything else that requires directional firing
		inRanged.myOrientPoint1 = inObj.OrientationPoints.Length > 0 ? inObj.OrientationPoints[0] : null;
		inRanged.myOrientPoint2 = inObj.OrientationPoints.Length > 1 ? inObj.OrientationPoints[1] : null;
	}

	public static void ApplyValues(Item_WeaponAddon inAddon, MadObj_Addon inObj)
	{
		// Addons copy only points and grips; they do not get ItemMat.
		inAddon.pointAddon = inObj.Point_Addon;
		inAddon.myGripR = inObj.Grip.Length > 0 ? inObj.Grip[0] : null;
		inAddon.myGripL = inObj.Grip.Length > 1 ? inObj.Grip[1] : null;
	}

	/*~~~~~~~~~~Armor~~~~~~~~~~*/
	public static void ApplyValues(Item_Armor inArmor, MadObj_Armor inObj)
	{
		// Without a renderer, the armor gets neither renderer references nor a fallback collider.
		if((inObj.MyRenderer == null))
			return;

		List <SkinnedMeshRenderer> lSMRs = new List<SkinnedMeshRenderer>(){inObj.MyRenderer};
		lSMRs.RemoveAll(o => (o == null));

		inArmor.mySMRs = lSMRs.ToArray();

		if(!inArmor.gameObject.GetComponent<Collider>())
		{
			var newBox = inArmor.gameObject.AddComponent<BoxCollider>() as BoxCollider;
			// Bounds 0.4 × 0.2 × 0.3 wide give a box of that size; bounds 1.2 wide on x give a
			// cube about 0.333 per side.
			newBox.size = (inArmor.mySMRs.Length <= 0 || inArmor.mySMRs[0].bounds.size.x >= 1 ? Vector3.one/3 : inArmor.mySMRs[0].bounds.size); //Base off of body piece if available, otherwise a third
		}
	}

	/*~~~~~~~~~~BodyParts~~~~~~~~~~*/
	public static void ApplyValues(Part_BodyPart inPart, MadObj_BodyPart inPart_MO)
	{
		inPart.myPart = (ModelParts)inPart_MO.Part;
		if(inPart_MO.Guts)
		{
			inPart.myGutsRef = inPart_MO.Guts.gameObject;
			// Guts are kept hidden until gore reveals them.
			inPart.myGutsRef.SetActive(false);
		}
		
		//Create a GORE list from entries
		SubPart_Gore[][] listsIn = {inPart_MO.Guts_Ruined, inPart_MO.Guts_Slashing};
		// Slot 0 gathers Guts_Ruined and slot 1 Guts_Slashing; the loop below fills them by the
		// same index.
		List<Gore_PartChunks>[] convertedGore = { new List<Gore_PartChunks>(), new List<Gore_PartChunks>() };

		// The debris material is set from REF_PhysMat; it stays null, and is checked again next
		// time, if InitConverter has not run.
		if(DebrisMat == null)
			DebrisMat = REF_PhysMat;
		
		for(int i = 0; i < listsIn.Length; i++)
		{
			foreach(SubPart_Gore thisSubPart in listsIn[i])
			{
				// Null entries are skipped, so the converted lists can be shorter than the source
				// arrays.
				if(thisSubPart != null)
				{
					convertedGore[i].Add(ConvertToGore(thisSubPart));
				}
			}
		}

		// The Body part keeps only the ruined gore, as plain GameObjects, and drops the slashing
		// list. Other parts use the ruined list for bashing gore.
		if(inPart.myPart == ModelParts.Body)
		{
			inPart.myGutsRuined = new GameObject[convertedGore[0].Count];
			for(int i = 0; i < convertedGore[0].Count; i++)
				inPart.myGutsRuined[i] = convertedGore[0][i].gameObject;
		}
		else
		{
			inPart.myGore_Bashing = convertedGore[0];
			inPart.myGore_Slashing = convertedGore[1];
		}
	}

	/*~~~~~~~~~~Character~~~~~~~~~~*/
	
	public static void ApplyValues(Char_AnimController inChar, Character_Ref inChar_MO)
	{
		// An Animator is added when none is referenced.
		if(inChar_MO.MyAnimator == null)
			inChar_MO.MyAnimator = inChar_MO.gameObject.AddComponent<Animator>();

		inChar.myAnim = inChar_MO.MyAnimator;
		// AlwaysAnimate keeps the rig animating off-screen.
		inChar.myAnim.cullingMode = AnimatorCullingMode.AlwaysAnimate;
		inChar.myAnim.updateMode = AnimatorUpdateMode.Normal;

		// Library defaults are applied only when no controller is assigned, so a custom controller
		// is kept.
		if(inChar.myAnim.runtimeAnimatorController == null)
		{
			inChar.myAnim.runtimeAnimatorController = LibraryStorageList.Library.DefaultAnimController;
			inChar.myAnim.avatar = LibraryStorageList.Library.DefaultAnimAvatar;
		}

		// Gets null if the hips bone has no Rigidbody.
		inChar.coreRigidbody = inChar_MO.Bone_Hips.GetComponent<Rigidbody>();
		inChar.myCamViewPoint = inChar_MO.Bone_Chest;
		inChar.myRoot = inChar_MO.Bone_Root;
		inChar.myHead = inChar_MO.Bone_Head;
		inChar.myChest = inChar_MO.Bone_Chest;
		inChar.myAbdomen = inChar_MO.Bone_Abdomen;
		inChar.myHips = inChar_MO.Bone_Hips;
		inChar.myUpArm_R = inChar_MO.Bone_Arm_Up_R;
		inChar.myLowArm_R = inChar_MO.Bone_Arm_Low_R;
		inChar.myUpArm_L = inChar_MO.Bone_Arm_Up_L;
		inChar.myLowArm_L = inChar_MO.Bone_Arm_Low_L;
		inChar.myUpLeg_R = inChar_MO.Bone_Leg_Up_R;
		inChar.myLowLeg_R = inChar_MO.Bone_Leg_Low_R;
		inChar.myUpLeg_L = inChar_MO.Bone_Leg_Up_L;
		inChar.myLowLeg_L = inChar_MO.Bone_Leg_Low_L;
		// Paired arrays here and below are ordered right then left.
		inChar.myHands = new []{ inChar_MO.Bone_Hand_R, inChar_MO.Bone_Hand_L};
		inChar.myFeet = new []{ inChar_MO.Bone_Foot_R, inChar_MO.Bone_Foot_L};
		inChar.myFinger1_R = inChar_MO.Bone_Finger1_R;
		inChar.myFinger2_R = inChar_MO.Bone_Finger2_R;
		inChar.myThumb_R = inChar_MO.Bone_Thumb_R;
		inChar.myFinger1_L = inChar_MO.Bone_Finger1_L;
		inChar.myFinger2_L = inChar_MO.Bone_Finger2_L;
		inChar.myThumb_L = inChar_MO.Bone_Thumb_L;
		inChar.SnapWeapon = new []{ inChar_MO.Bone_SnapWeapon_R, inChar_MO.Bone_SnapWeapon_L};
		inChar.mySynchNode = inChar_MO.Bone_SyncNode;
		inChar.myPivot1hR = inChar_MO.Point_Pivot_1h_R;
		inChar.myPivot1hL = inChar_MO.Point_Pivot_1h_L;
		inChar.myPivot2h = inChar_MO.Point_Pivot_Sights;
		inChar.myPocketR = inChar_MO.Point_Pocket_R;
		inChar.myPocketL = inChar_MO.Point_Pocket_L;
		inChar.myPivotReloadR = inChar_MO.Point_Reload_R;
		inChar.myPivotReloadL = inChar_MO.Point_Reload_L;
		inChar.myMeleeR = inChar_MO.Point_Melee_R;
		inChar.myMeleeL = inChar_MO.Point_Melee_L;
		inChar.myMelee2H = inChar_MO.Point_Melee_2h;
		inChar.myShield = inChar_MO.Point_Shield;
		inChar.myStableR = inChar_MO.Point_Stable;
		inChar.myCarried = inChar_MO.Point_Carried;
		inChar.myBigThrown = inChar_MO.Point_CarriedBig;
		inChar.myBack = inChar_MO.Point_BackStorage;
		inChar.mySide = new []{ inChar_MO.Point_Sidearm_R, inChar_MO.Point_Sidearm_L};
		inChar.myThrown = inChar_MO.Point_ThrownStorage;
		inChar.myChatPoint = inChar_MO.Point_Chat;

		//default deathparts
		inChar.DeathParts = inChar_MO.DeathParts;
		//throw them into the debris script asap
		foreach(var thisPart in inChar.DeathParts)
		{
			if(thisPart != null)
			{
				// Death parts start hidden, as gibs that decay once they come to rest.
				thisPart.gameObject.SetActive(false);
				var addDebris = thisPart.gameObject.AddComponent<Debris_Main>();
				addDebris.myType = Debris_Main.DebrisType.Gib;
				addDebris.DecayOnRest = true;
			}
		}
		
		//Now apply bodyparts madobjs to actual bodyparts
		inChar.allBodyParts = new Part_BodyPart[inChar_MO.BodyParts.Length];
		// The target array matches the source length, so null slots stay null and indices stay
		// aligned.
		for(int i = 0; i < inChar_MO.BodyParts.Length; i++)
		{
			if(inChar_MO.BodyParts[i] != null)
				inChar.allBodyParts[i] = ConvertMadObj(inChar_MO.BodyParts[i]);
		}

		//Character bones
		foreach(var thisBone in inChar_MO.CharacterBones)
		{
			// Each bone becomes a hit logger linked back to this character.
			if(thisBone != null)
				ConvertToBonePart(thisBone).myLinkedAnimController = inChar;
		}
	}
	#endregion

	#region Subparts
	//Converts a part to a gore part
	public static Gore_PartChunks ConvertToGore(SubPart_Gore inPart, bool dev_DeleteImmediate = false)
	{
		var newGore = inPart.gameObject.AddComponent<Gore_PartChunks>();
		// Guts is added even when null, so the stump list always has one entry.
		newGore.myStumps = new List<SkinnedMeshRenderer> (){inPart.Guts};

		if(inPart.Guts) //cleanup in case it is enabled
			inPart.Guts.gameObject.SetActive(false);

		foreach(var thisGib in inPart.Gibs)
		{
			// Inorganic gibs get plain debris, others a Splat_GibHit; for the conditional to
			// compile, Splat_GibHit must convert to Debris_Main.
			var splatHit = inPart.Inorganic ? thisGib.AddComponent<Debris_Main>() : thisGib.AddComponent<Splat_GibHit>();
			splatHit.gameObject.SetActive(false);
			splatHit.myType = Debris_Main.DebrisType.Gib;

			//add materials (cutchar takes it from storage itself)
			var realCollider = splatHit.GetComponent<Collider>();

			// Gibs without a collider are still added, just without the debris material.
			if(realCollider)
				realCollider.material = DebrisMat;
			
			newGore.allChunks.Add(splatHit);
		}

		// Editor code needs DestroyImmediate because Destroy is not allowed outside play mode.
		if(dev_DeleteImmediate) //delete immediate is needed for editor destroy
			UnityEngine.Object.DestroyImmediate(inPart);
		else
			UnityEngine.Object.Destroy(inPart);

		return newGore;
	}

	//Converts a part to a bone part
	public static Char_PartLogger ConvertToBonePart(SubPart_CharBone inBone)
	{
		var newBone = inBone.gameObject.AddComponent<Char_PartLogger>();
		newBone.tag = Tags.CharacterPart.ToString();
		// Bone hit loggers use their own tag and layer, separate from the character's own.
		SetLayer(newBone.gameObject, Layers.CharacterHits);

		newBone.PartType = inBone.PartType;
		newBone.Vitality = inBone.Vitality;
		newBone.GoreMultiplier = inBone.GoreMultiplier;
		newBone.armorMultiplier = inBone.armorMultiplier;
		newBone.armorMultiplier_InRagdoll = inBone.armorMultiplier_InRagdoll;
		newBone.HitEffect = inBone.HitEffect;

		newBone.UseCustomHitSound = inBone.UseCustomHitSound;
		newBone.PlayWeakSpotHit = inBone.PlayWeakSpotHit;
		newBone.IgnoreNoPain = inBone.IgnoreNoPain;

		UnityEngine.Object.Destroy(inBone);

		return newBone;
	}
	#endregion
	#region Helpers
	/// <summary>
	/// GetComponentsInChildren skips inactive children by default, so conversions call this before
	/// ApplyValues hides guts and gibs.
	/// </summary>
	static void SetLayer(GameObject inObj, Layers inLayer)
	{
		foreach(var thisTransform in inObj.GetComponentsInChildren<Transform>())
			thisTransform.gameObject.layer = LayerMask.NameToLayer(inLayer.ToString());
	}
	#endregion
}
