/*
 * Turns a card's reference object into an armor piece. The static creators instantiate it,
 * optionally mark it as a menu or background object, then call Init. The PreInit and PostInit
 * overrides link the data, take the slot, set layers and apply alternate mesh, materials and tint.
 * WearMe parents the piece to a combatant and records it in that combatant's slot table, and the
 * equip hooks bind or free hands for NoHands armor. ConvertToDebris turns it into a gib, swapping
 * cloth-free skinned renderers for static mesh renderers. Bone helpers copy bones or reorder them
 * to match a default armature.
 */
using UnityEngine;
#pragma warning disable 0649 // mySlot is assigned in base

public class Item_Armor : Item_Main {
    public Item_Data_Armor myData;
    /// <summary>
    /// Set from data in PreInit, or by the background creators after Init.
    /// </summary>
    [HideInInspector] public Catalog_Armor.ArmorSlots mySlot;

    public SkinnedMeshRenderer[] mySMRs;

    [HideInInspector] public int DeathEvent_Current;
    [HideInInspector] public int DeathEvent_Attempts;

    protected override void PreInit(Item_Data inData) {
        myData = inData as Item_Data_Armor;
        if (AmMenuObject){ // this preps armor for clothsim being instantiated under new parent
            Cloth myCloth = GetComponentInChildren<Cloth>(true);
            if (myCloth) {
                myCloth.ClearTransformMotion();
                myCloth.SetEnabledFading(false, 1);
            }
        }
        // Renderers are collected from the children only when none were assigned in advance.
        if (mySMRs == null || mySMRs.Length == 0) mySMRs = GetComponentsInChildren<SkinnedMeshRenderer>();

        // Data is null for background armor built straight from a card, which leaves the linked
        // item, slot and name unset here.
        if (myData != null){
            myData.AssignLinkedItem(this);
            mySlot = myData.myArmorSlot;
            name = "Armor_" + myData.myName;
        }
    }

    protected override void PostInit() {
        base.PostInit();
        // With no data or a card flagged AmMadCard, every child moves to the Character layer;
        // otherwise only the root does.
        if (myData == null || myData.myCard.AmMadCard){
            Transform[] allChildren = GetComponentsInChildren<Transform>();
            foreach (Transform child in allChildren) child.gameObject.layer = LayerMask.NameToLayer("Character");
        }else gameObject.layer = LayerMask.NameToLayer("Character");

        if (myData != null) ResetColorsAndAltMaterial();
    }

    void Start(){
        Catalog_Armor.CheckAndApplyOffsetAnimationEffects(this);
        myCollider.enabled = false;
    }

    public void WearMe(Combatant_Base inOwner){
        myOwner = inOwner;
        // Writing to the owner's slot table replaces whatever that slot held.
        myOwner.myArmorSlots[mySlot] = this;
        myTransform.parent = inOwner.myTransform;
        myTransform.position = inOwner.ReturnAimPoint_Head().position;
        myTransform.forward = inOwner.myTransform.forward;
    }
    
	public override void Update_Default() {
	}

    static Item_Armor CreateArmor_Local(Item_Data_Armor inArmorData) {
        // Uses the data's card, or looks one up by name and slot when the data holds none. If the
        // reference object is not an Item_Armor, a bare new GameObject carrying an Item_Armor is
        // used.
        StatCard_Armor tempCard = (inArmorData.myCard ? inArmorData.myCard : StatCard_Base.ReturnCardByName(inArmorData.myCardName, inArmorData.myArmorSlot)) as StatCard_Armor;
        return tempCard.GenerateRefObj() as Item_Armor ?? new GameObject().AddComponent<Item_Armor>();
    }

    public static Item_Armor CreateArmor(Item_Data_Armor inArmorData, bool inAmMenuItem) {

        Item_Armor itemRef = CreateArmor_Local(inArmorData);
        // The menu flag is set before Init because PreInit checks AmMenuObject.
        if (inAmMenuItem) itemRef.SetAsMenuObject(inArmorData);
        itemRef.Init(inArmorData);

        return itemRef;

    }

    public static Item_Armor CreateArmor_Background(StatCard_Armor inCard) {
        Item_Armor returnItem = inCard.GenerateRefObj() as Item_Armor;
        returnItem.SetAsSecondaryObject();
        returnItem.Init(null);
        // PreInit with null data leaves the slot unset, so it is taken from the card here.
        returnItem.mySlot = inCard.Slot;
        return returnItem;
    }
    public static Item_Armor CreateArmor_Background(Item_Data_Armor inData) {
        Item_Armor itemRef = CreateArmor_Local(inData);
        itemRef.SetAsSecondaryObject();
        itemRef.Init(inData);
        itemRef.mySlot = inData.myArmorSlot;
        return itemRef;
    }

    public void ResetColorsAndAltMaterial() {
        // An index of -1 means no alternate. An alternate applies only when the card offers more
        // than one set. Tint applies only when the three alpha values sum above 0, so all-zero
        // alphas leave materials as they are.
        if (myData.altMeshIndex > -1 && myData.MyCard_Armor().MeshSets.Count > 1) ApplyAltMesh(myData.altMeshIndex);
        if (myData.altMatIndex > -1 && myData.MyCard_Armor().MaterialSets.Count > 1) ApplyAltMaterials(myData.altMatIndex);
        if (myData.myTint[3] + myData.myTint2[3] + myData.myGlass[3] > 0) ApplyColorTint(myData.myTint, myData.myTint2, myData.myGlass);
    }

    public void ResetColor_TintOnly() {
        // A zero array stands in for each channel being left out.
        ApplyColorTint(myData.myTint, myData.myTint2, new float[4]);
    }
    public void ResetColor_Glow() {
        ApplyColorTint(new float[4], new float[4], myData.myGlass);
    }
    
    public void ApplyAltMesh(int inIndex){
        // The index is clamped to the last set: index 5 with 3 sets uses set 2.
        for (int a = 0; a < mySMRs.Length; a++) mySMRs[a].sharedMesh = (myData.myCard as StatCard_Armor).MeshSets[Mathf.Min(inIndex, (myData.myCard as StatCard_Armor).MeshSets.Count - 1)];
    }
    public void ApplyAltMaterials(int inIndex) {
        for (int a = 0; a < mySMRs.Length; a++) Part_BodyPart.SwapAllMaterials(mySMRs[a], (myData.myCard as StatCard_Armor).MaterialSets, Mathf.Min(inIndex, (myData.myCard as StatCard_Armor).MaterialSets.Count-1));
    }

    public void ApplyColorTint_Colorizer(float[] tint1, float[] tint2, float[] glass) {
        // Falls back to the stored tints when both given alphas are 0 or the card offers no tint
        // or swatch options. Glass falls back the same way; otherwise the given glass keeps its
        // color but takes the stored alpha. This writes into the caller's array.
        if (tint1[3] + tint2[3] == 0 || myData.MyCard_Armor().Tint_Primary.Count + myData.MyCard_Armor().Tint_Secondary.Count + myData.MyCard_Armor().Swatch_Pairs.Count == 0) {
            tint1 = myData.myTint;
            tint2 = myData.myTint2;
        }
        if (glass[3] == 0 || myData.MyCard_Armor().Tint_Glass.Count + myData.MyCard_Armor().Swatch_Solos.Count == 0) {
            glass = myData.myGlass;
        } else glass[3] = myData.myGlass[3];
        ApplyColorTint(tint1, tint2, glass);
    }

    public void ApplyColorTint(float[] tint1, float[] tint2, float[] glass) {
        for (int a = 0; a < mySMRs.Length; a++) Part_BodyPart.SwapAllColors(mySMRs[a], tint1, tint2, glass);
    }
    
    public Debris_Main ConvertToDebris() {
        SetRigidbody();
        // The room comes from myOwner, so the piece must be worn. Destroy(this) removes only this
        // component, and the GameObject lives on as debris.
        Debris_Main returnRef = ConvertToDebris(gameObject, mySMRs, myOwner.myRoom, true);
        Destroy(this);
        return returnRef;
    }
    public static Debris_Main ConvertToDebris(GameObject inObjToClone, SkinnedMeshRenderer[] inSMRs, Room_Main inRoom, bool applyColliderAndRB) {

        Debris_Main returnDebris = inObjToClone.AddComponent<Debris_Main>().InitDebris(inRoom, Debris_Main.DebrisType.Gib);
        ReplaceSkinnedRenderer(inSMRs);
        // Physics and the Debris layer are turned on only when requested and the debris has a
        // collider.
        if(applyColliderAndRB && returnDebris.myCollider) {
            returnDebris.myCollider.enabled = true;
            returnDebris.myRigidbody.isKinematic = false;
            returnDebris.gameObject.layer = LayerMask.NameToLayer("Debris");
        }

        return returnDebris;
    }

    public static void ReplaceSkinnedRenderer(SkinnedMeshRenderer[] inSMRs) {
        foreach (SkinnedMeshRenderer smr in inSMRs) {
            // Renderers with Cloth are skipped and stay skinned.
            if (smr.GetComponent<Cloth>() == null) {
                Material[] mats = smr.sharedMaterials;
                Mesh mesh = smr.sharedMesh;
                GameObject go = smr.gameObject;
                MaterialPropertyBlock[] mpbs = null;
                // Property blocks are copied per material index so per-slot overrides survive the
                // swap.
                if (smr.HasPropertyBlock()) {
                    mpbs = new MaterialPropertyBlock[mats.Length];
                    for (int a = 0; a < mats.Length; a++) {
                        mpbs[a] = new MaterialPropertyBlock();
                        smr.GetPropertyBlock(mpbs[a], a);
                    }
                }
                // The skinned renderer is removed at once so the MeshRenderer can be added.
                DestroyImmediate(smr);
                MeshFilter mf = go.AddComponent<MeshFilter>();
                mf.sharedMesh = mesh;
                MeshRenderer mr = go.AddComponent<MeshRenderer>();
                mr.sharedMaterials = mats;
                if (mpbs != null) {
                    for (int a = 0; a < mpbs.Length; a++) {
                        mr.SetPropertyBlock(mpbs[a], a);
                    }
                }
            }
        }
    }

    public static void CopySkinnedMeshRendererDetails(SkinnedMeshRenderer inNewSR, SkinnedMeshRenderer inCopyFrom, bool skipBoneCheck = true) {
        inNewSR.rootBone = inCopyFrom.rootBone;
        // With skipBoneCheck left true, the source bone array is copied unchanged.
        inNewSR.bones = skipBoneCheck ? inCopyFrom.bones : ReturnOrderedBones(inNewSR, inCopyFrom);
    }
    static Transform[] ReturnOrderedBones(SkinnedMeshRenderer inNewSR, SkinnedMeshRenderer inCopyFrom){
        Transform[] orderedBones = inCopyFrom.bones;
        // The reference order is the bone list of the default character's first body part.
        Transform[] newBoneOrder = LibraryStorageList.Library.DefaultCharacterRef.allBodyParts[0].GetComponent<SkinnedMeshRenderer>().bones;

        // Same length with matching names at every index means the source already follows the
        // default armature, so it is returned as is.
        if (newBoneOrder.Length == orderedBones.Length) {
            for (int a = 0; a < newBoneOrder.Length; a++) {
                if (newBoneOrder[a].name != orderedBones[a].name) break;
                if(a == newBoneOrder.Length - 1) {
                    Debug.Log("MATCH! " + inCopyFrom.name + " matches default armature.");
                    return orderedBones;
                }
            }
        }

        // Otherwise each slot takes the source bone named like the default armature's bone at that
        // index. Unmatched slots stay null, and the last same-named match wins.
        Transform[] newBones = new Transform[inNewSR.bones.Length];
        for (int a = 0; a < inNewSR.bones.Length && a < newBoneOrder.Length;a++) {
            if(newBoneOrder[a] != null){
                for (int b = 0; b < orderedBones.Length; b++) {
                    if (orderedBones[b] != null && newBoneOrder[a].name == orderedBones[b].name) newBones[a] = orderedBones[b];
                }
            }
            if (a >= newBones.Length) break;
        }

        return newBones;
    }

    public override void AddBonusesOnEquip(Combatant_Base inChar, bool noBonusBuffs) {
        base.AddBonusesOnEquip(inChar, noBonusBuffs);
        // Bound hands drop what both hands hold, so no thrown weapon stays in hand.
        if (myData.myArmorTraits.Contains(ArmorTraits.NoHands)) {
            inChar.SetHandsBound(true);
            inChar.DropHeld(0, 1);
            inChar.DropHeld(0, 0); // janky, but should ensure that player is not holding thrown weapon after having hands bound.
        }
    }
    /// <summary>
    /// Hands are freed on removal, but the items dropped on equip are not restored.
    /// </summary>
    public override void RemoveBonusesOnUnequip(Combatant_Base inChar) {

        base.RemoveBonusesOnUnequip(inChar);
        if (myData.myArmorTraits.Contains(ArmorTraits.NoHands)) {
            inChar.SetHandsBound(false);
        }

    }
}
