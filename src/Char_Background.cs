/*
 * Builds a background character that looks and animates like a full character but has no gameplay
 * role. It can be built from a character stat card or from saved character data. On its first
 * LateUpdate the spawner calls CreateCharacter, which uses CreateCharacter_Base to generate a
 * rigged dummy and strip its physics and gameplay components. It then attaches held weapons, body
 * parts, colors and armor, binding each armor renderer to the dummy's skeleton. Armor is merged
 * per slot from the card's own armor, random uniform pieces and inspector-listed armor. The nested
 * BackgroundCharacterEvents component on the dummy starts its animation, answers animation sound,
 * voice and disposable events, and plays wince reactions when the dummy is hit.
 */
using System.Collections.Generic;
using UnityEngine;

public class Char_Background : MonoBehaviour
{
    public string SerialNumber;


    public List<StatCard_Armor> AdditionalArmor = new List<StatCard_Armor>();
    public List<UniformWearable> Uniforms = new List<UniformWearable>();
    public StatCard_Character Type;
    public List<StatCard_Item> HeldInHands = new List<StatCard_Item>();
    public RuntimeAnimatorController myController;
    /// <summary>
    /// Ignored when RandomAnims has entries, since one of those is picked at random instead; an
    /// empty name plays no state.
    /// </summary>
    public string StartAnim = "";
    public string[] RandomAnims = new string[0];
    /// <summary>
    /// Written to the animator's PlayState integer when the dummy is set up and again each time it
    /// is re-enabled.
    /// </summary>
    public int DefaultAnim;
    public bool AmHittable = true;
    public bool RandomizeStartTime;
    public bool PlaySounds;
    public bool RemoveColliders;
    /// <summary>
    /// When set, the dummy takes this object's localScale outright, discarding both the generated
    /// scale and the card or data scale.
    /// </summary>
    public bool UseMyScale;
    /// <summary>
    /// Optional wince state names; when null or empty, HitContact falls back to its default states.
    /// </summary>
    public string[] WinceStates;
    public Char_DataAssigner LinkedCutsceneDude;

    /// <summary>
    /// Set only when LinkedCutsceneDude already has a created character at build time; stays null
    /// otherwise.
    /// </summary>
    Combatant_Base myLinkedDude;


    /// <summary>
    /// The dummy's controller; it is still read during the build after CreateCharacter_Base
    /// destroys it, because Unity defers Destroy to the end of the frame.
    /// </summary>
    Char_AnimController temp_AnimaController;


    /// <summary>
    /// Armor renderers bound to the dummy's skeleton; cleared at the start of each build.
    /// </summary>
    [HideInInspector]
    public List<SkinnedMeshRenderer> Created_Worn = new List<SkinnedMeshRenderer>();

    /// <summary>
    /// Filled by Part_BodyPart.ApplyPartsAndMaterials, then used for color swaps and for switching
    /// parts when armor disables them.
    /// </summary>
    [HideInInspector]
    Dictionary<ModelParts, Part_BodyPart> myBodyPartsBySlot_BG = new Dictionary<ModelParts, Part_BodyPart>();

    [HideInInspector] public Animator myAnimator;
    /// <summary>
    /// The generated body; once it is set, LateUpdate treats the character as built.
    /// </summary>
    [HideInInspector] public Transform myDummy;
    Transform myTransform;

    Room_Main myRoom;

    [HideInInspector] public Vector3 startFacing;

    /// <summary>
    /// Builds once. Creation ends by deactivating this object, so LateUpdate stops. If the object
    /// is ever active again with myDummy set, or it was never given a Type, it destroys itself
    /// instead of building a second body.
    /// </summary>
    void LateUpdate()
    {


        if (Type == null || myDummy)
        {
            Destroy(gameObject);
            return;
        }

        CreateCharacter();
    }
    /// <summary>
    /// Spawns the held item, snaps it into the given hand and parents it to that hand point. It
    /// then removes the item's Rigidbody and Item_Held component, so only the model stays attached
    /// and follows the hand.
    /// </summary>
    void CreateBackgroundWeapon(Item_Data_Held inWeapon, int inHand, int inSlot)
    {
        Item_Held plugIn = Item_Held.CreateHeld_Background(inWeapon, myTransform.position, myTransform.rotation, myRoom);
        plugIn.myTransform = plugIn.transform;
        Transform holdPoint = temp_AnimaController.ReturnHandPoint(inHand);
        plugIn.RemovePointRenderers();
        temp_AnimaController.SetWeaponToHandPosAndRot(inHand, plugIn);
        plugIn.myTransform.SetParent(holdPoint);
        Destroy(plugIn.myRigidbody);
        Destroy(plugIn);
    }

    public void CreateCharacter(Char_Data inData, List<Item_Data_Held> inWeapons, List<Item_Data_Armor> inArmor)
    {

        CreateCharacter_Base(inData.myCard, inData.myScale);

        // Only indices 0 and 1 get a weapon, and the index is used as the hand; later entries and
        // null entries are skipped.
        for (int i = 0; i < inWeapons.Count; i++)
            if (inWeapons[i] != null && i <= 1)
            {
                CreateBackgroundWeapon(inWeapons[i], i, 0);
            }
        // Parts and colors go on before armor so that InitArmor can switch entries of
        // myBodyPartsBySlot_BG when a piece disables its body part.
        Part_BodyPart.ApplyPartsAndMaterials(inData.myCard, ref myBodyPartsBySlot_BG, temp_AnimaController.allBodyParts, inData);
        Part_BodyPart.SwapAllColors(myBodyPartsBySlot_BG, inData);

        // A hat that disables its body part removes every Hair entry from the caller's list, so no
        // hair is built under it; inArmor is changed in place.
        if (inArmor.Find(o => o.myArmorSlot == Catalog_Armor.ArmorSlots.Hat && o.MyCard_Armor().DisablePartOnEquip) != null)
        {
            if (inArmor.Find(o => o.myArmorSlot == Catalog_Armor.ArmorSlots.Hair) != null)
            {
                inArmor.RemoveAll(o => o.myArmorSlot == Catalog_Armor.ArmorSlots.Hair);
            }
        }

        // InitArmor binds each armor piece to this renderer's skeleton.
        SkinnedMeshRenderer coreSMR = myDummy.GetComponentInChildren<SkinnedMeshRenderer>();
        for (int i = 0; i < inArmor.Count; i++)
        {
            MakeArmorByData(coreSMR, inArmor[i]);
        }

        // Runs last, after every step that reads allBodyParts.
        CleanBodyParts();
    }

    /// <summary>
    /// Destroys each entry of the dummy controller's allBodyParts array once parts, colors and
    /// armor are in place.
    /// </summary>
    void CleanBodyParts()
    {
        for (int i = 0; i < temp_AnimaController.allBodyParts.Length; i++)
        {
            Destroy(temp_AnimaController.allBodyParts[i]);

        }
    }

    /// <summary>
    /// Builds armor from a card, letting the card pick its tint, secondary and glass colors.
    /// </summary>
    private void MakeArmorByCard(SkinnedMeshRenderer coreSMR, StatCard_Armor inCard)
    {
        InitArmor(Item_Armor.CreateArmor_Background(inCard), coreSMR, inCard.SelectTintColor(), inCard.SelectSecondaryColor(), inCard.SelectGlassColor(), inCard.DisablePartOnEquip);
    }

    /// <summary>
    /// Builds armor from saved data, reusing its stored colors and its card's DisablePartOnEquip
    /// flag.
    /// </summary>
    private void MakeArmorByData(SkinnedMeshRenderer coreSMR, Item_Data_Armor inArmor)
    {
        InitArmor(Item_Armor.CreateArmor_Background(inArmor), coreSMR, inArmor.myTint, inArmor.myTint2, inArmor.myGlass, inArmor.MyCard_Armor().DisablePartOnEquip);
    }

    /// <summary>
    /// Gives the armor's skinned renderer the dummy's root bone and bone array, so it deforms with
    /// the same skeleton, then parents it under the dummy and records it. Any exception is logged
    /// and swallowed, so one bad piece does not stop the remaining armor from being made.
    /// </summary>
    private void InitArmor(Item_Armor inArmor, SkinnedMeshRenderer coreSMR, float[] Tint1, float[] Tint2, float[] Glass, bool disableBodyPart)
    {
        try
        {

            SkinnedMeshRenderer plugIn = inArmor.GetComponent<SkinnedMeshRenderer>();
            plugIn.rootBone = coreSMR.rootBone;
            plugIn.bones = coreSMR.bones;
            plugIn.transform.SetParent(myDummy);


            Created_Worn.Add(plugIn);

            // Index 3 is each color's alpha. Colors are swapped only if at least one alpha is
            // above zero: alphas 0, 0 and 0.5 swap, while all zero keeps the armor's own
            // materials. Each array needs at least four entries.
            if (Tint1[3] + Tint2[3] + Glass[3] > 0f)
            {
                Part_BodyPart.SwapAllColors(plugIn, Tint1, Tint2, Glass);
            }

            if (disableBodyPart)
            {
                // Passes the slot and true to Catalog_Armor, which updates the matching entries in
                // myBodyPartsBySlot_BG.
                Catalog_Armor.SetBodyPartActiveByArmor(inArmor.mySlot, true, myBodyPartsBySlot_BG);
            }
        }
        catch (System.Exception ex)
        {
            Debug.LogError("ERROR! Game failed to add armor to BG Guy\n" + ex);
        }
    }

    /// <summary>
    /// Builds from the inspector fields; LateUpdate calls this.
    /// </summary>
    public void CreateCharacter()
    {
        CreateCharacter(Type, HeldInHands, AdditionalArmor, Uniforms);
    }

    /// <summary>
    /// Builds from a stat card. For each slot, an inspector armor card beats a random uniform
    /// piece, which beats the card's own armor. A hat that disables its body part keeps hair from
    /// every source off the character.
    /// </summary>
    public void CreateCharacter(StatCard_Character inType, List<StatCard_Item> inWeapons, List<StatCard_Armor> inArmor, List<UniformWearable> inUniforms)
    {
        // Resolves the card through OrOverride before anything reads it, so scale, parts, uniforms
        // and armor all come from the same result.
        inType = inType.OrOverride();
        CreateCharacter_Base(inType, inType.Scale);


        for (int i = 0; i < inWeapons.Count; i++)
            if (inWeapons[i] != null && i <= 1)
            {
                CreateBackgroundWeapon(inWeapons[i].GenerateMe() as Item_Data_Held, i, 0);
            }

        Part_BodyPart.ApplyPartsAndMaterials(inType, ref myBodyPartsBySlot_BG, temp_AnimaController.allBodyParts, (StatCard_Skin)null);
        // Body colors are rolled at random from the card's VariableTint and VariableTint2 rather
        // than taken from saved data.
        Part_BodyPart.SwapAllColors(myBodyPartsBySlot_BG, StatCard_Armor.ReturnRandomColor(inType.VariableTint), StatCard_Armor.ReturnRandomColor(inType.VariableTint2));

        Dictionary<Catalog_Armor.ArmorSlots, StatCard_Armor> armorToEquip = inType.ReturnArmorStatCards();
        Dictionary<UniformWearable, int> uniformsToEquip = new Dictionary<UniformWearable, int>();

        // Each uniform rolls a random armor index and is kept only if the roll yields one. A
        // uniform listed both here and on the card would be added twice, and Dictionary.Add throws
        // on a repeated key.
        for (int i = 0; i < inUniforms.Count; i++)
        {
            if (inUniforms[i].ArmorPicks.HaveArmorAtRandomIndex(out int index))
            {
                uniformsToEquip.Add(inUniforms[i], index);
            }
        }

        for (int i = 0; i < inType.Uniform.Length; i++)
        {
            if (inType.Uniform[i].ArmorPicks.HaveArmorAtRandomIndex(out int index))
            {
                uniformsToEquip.Add(inType.Uniform[i], index);
            }
        }

        // Adds inspector armor only to slots the card leaves empty; null entries are skipped.
        foreach (StatCard_Armor additionalCard in inArmor)
        {
            if (additionalCard && !armorToEquip.ContainsKey(additionalCard.Slot))
            {
                armorToEquip.Add(additionalCard.Slot, additionalCard);
            }
        }
        // Uniform pieces clear the card's armor from their slots: card Hat A with uniform Hat U
        // leaves only U to be built.
        foreach (UniformWearable uniform in uniformsToEquip.Keys)
        {
            if (armorToEquip.ContainsKey(uniform.GetArmor(uniformsToEquip[uniform]).Slot))
            {
                armorToEquip.Remove(uniform.GetArmor(uniformsToEquip[uniform]).Slot);
            }
        }

        // Re-applies the inspector armor so it overrides both the card and the uniforms; when two
        // entries share a slot, the later one in the list wins.
        for (int i = 0; i < inArmor.Count; i++)
        {
            if (!inArmor[i])
                continue;

            if (armorToEquip.ContainsKey(inArmor[i].Slot))
            {
                armorToEquip[inArmor[i].Slot] = inArmor[i];
            }
            else
            {
                armorToEquip.Add(inArmor[i].Slot, inArmor[i]);
            }
        }

        // Set by any hat that disables its body part, whether it comes from armorToEquip or from a
        // selected uniform piece, even one that is later skipped because its slot is taken.
        bool uniformRemovesHair = false;
        // Keeps one piece per slot across both build loops. Cards are built first, so a uniform
        // piece is skipped when a card already covers its slot.
        HashSet<Catalog_Armor.ArmorSlots> slotsFilled = new HashSet<Catalog_Armor.ArmorSlots>();
        foreach (StatCard_Armor card in armorToEquip.Values)
        {
            if (card.Slot == Catalog_Armor.ArmorSlots.Hat && card.DisablePartOnEquip)
            {
                uniformRemovesHair = true;
                break;
            }
        }
        foreach (UniformWearable uniform in uniformsToEquip.Keys)
        {
            if (uniform.GetArmor(uniformsToEquip[uniform]).Slot == Catalog_Armor.ArmorSlots.Hat
                && uniform.GetArmor(uniformsToEquip[uniform]).DisablePartOnEquip)
            {
                uniformRemovesHair = true;
                break;
            }
        }

        SkinnedMeshRenderer coreSMR = myDummy.GetComponentInChildren<SkinnedMeshRenderer>();
        foreach (StatCard_Armor card in armorToEquip.Values)
        {
            Catalog_Armor.ArmorSlots slot = card.Slot;
            if (slotsFilled.Contains(slot))
                continue;
            
            // Do not add hair if the uniform removes it.
            if (uniformRemovesHair && slot == Catalog_Armor.ArmorSlots.Hair)
                continue;
            
            slotsFilled.Add(slot);
            MakeArmorByCard(coreSMR, card);
        }

        foreach (UniformWearable uniform in uniformsToEquip.Keys)
        {
            Catalog_Armor.ArmorSlots slot = uniform.GetArmor(uniformsToEquip[uniform]).Slot;
            if (slotsFilled.Contains(slot))
                continue;
            
            // Do not add hair if the uniform removes it.
            if (uniformRemovesHair && slot == Catalog_Armor.ArmorSlots.Hair)
                continue;
            
            slotsFilled.Add(slot);
            // Generates item data for the rolled index and builds it through the data path with
            // the generated colors.
            MakeArmorByData(coreSMR, uniform.GenerateUniform(uniformsToEquip[uniform]));
        }

        CleanBodyParts();
    }
    /// <summary>
    /// Generates the dummy from the card, places it beside this object under the same parent and
    /// strips it down to a visual-only character. Created_Worn and the body part dictionary are
    /// cleared first, so a rebuild starts empty.
    /// </summary>
    public void CreateCharacter_Base(StatCard_Character inType, float inScale)
    {
        myTransform = transform;
        startFacing = myTransform.forward;
        myRoom = GetComponentInParent<Room_Main>();
        Created_Worn.Clear();
        myBodyPartsBySlot_BG.Clear();


        myDummy = inType.GenerateRefObj(myTransform.position, myTransform.rotation).transform;
        myAnimator = myDummy.GetComponent<Animator>();
        myAnimator.runtimeAnimatorController = myController;
        temp_AnimaController = myDummy.GetComponent<Char_AnimController>();

        temp_AnimaController.DestroyPointRenderers();
        temp_AnimaController.myTransform = temp_AnimaController.transform;

        myDummy.name = "Background_" + inType.ShortName;
        // inScale multiplies the generated scale: a dummy at 1 with inScale 1.2 becomes 1.2.
        myDummy.localScale *= inScale;
        myDummy.SetParent(myTransform.parent);

        if (UseMyScale)
        {
            myDummy.localScale = new Vector3(transform.localScale.x, transform.localScale.y, transform.localScale.z);
        }

        // The linked combatant's chat and camera points are saved, then pointed at the dummy until
        // DislodgeFromCombatant puts them back.
        if (LinkedCutsceneDude && LinkedCutsceneDude.ReturnMyCreatedChar())
        {
            myLinkedDude = LinkedCutsceneDude.ReturnMyCreatedChar();

            rememberChatterPoint = myLinkedDude.myAnimator_Character.myChatPoint;
            rememberCamPoint = myLinkedDude.myAnimator_Character.myCamViewPoint;

            myLinkedDude.myAnimator_Character.myChatPoint = temp_AnimaController.ReturnChatterPoint();
            myLinkedDude.myAnimator_Character.myCamViewPoint = temp_AnimaController.ReturnCameraFocusPoint();
        }

        if (Stats_Manager.HaveTrait(inType, TraitList.TrickyHead))
        {
            Char_AnimController.HeadShake.AddHeadShake(inType, myDummy.gameObject, temp_AnimaController.myHead, temp_AnimaController.myChest);
        }

        Destroy(temp_AnimaController);

        foreach (Rigidbody r in myDummy.GetComponentsInChildren<Rigidbody>())
        {
            Destroy(r);
        }
        // Colliders are either removed or kept as obstacles tagged NoImpactWall; only kept
        // colliders can be made hittable below.
        foreach (Collider coll in myDummy.GetComponentsInChildren<Collider>())
        {
            if (RemoveColliders)
            {
                Destroy(coll);
            }
            else
            {
                coll.gameObject.layer = LayerMask.NameToLayer("Obstacle");
                coll.tag = "NoImpactWall";
            }
        }

        // Each PartLogger's object is untagged before the logger itself is removed.
        foreach (PartLogger logger in myDummy.GetComponentsInChildren<PartLogger>())
        {
            logger.tag = "Untagged";
            Destroy(logger);
        }

        // The dummy joins the room's active objects and starts hidden when its room is not the
        // camera's current room.
        myRoom?.ActiveRoomObjects.Add(myDummy.gameObject);

        if (myRoom && myRoom != Cam_Main.currentRoom)
            myDummy.gameObject.SetActive(false);

        myDummy.transform.position = myTransform.position;

        // The events component goes on the dummy's animator object; hits are enabled only when
        // AmHittable is set and colliders were kept.
        BackgroundCharacterEvents events = myAnimator.gameObject.AddComponent<BackgroundCharacterEvents>().Init(myRoom, inType, myAnimator, PlaySounds, AmHittable && !RemoveColliders);

        events.StartState = RandomAnims.Length != 0 ? RandomAnims.RandomElement() : StartAnim;
        events.PlayStateInt = DefaultAnim;
        // randNum(0, 100) / 100 gives a normalized start time: 37 becomes 0.37 of the way into the
        // state.
        events.TimeStart = RandomizeStartTime ? PriteVan.randNum(0f, 100f) / 100f : 0f;
        events.WeaponHoldPoints = temp_AnimaController.SnapWeapon;
        events.WinceStates = WinceStates;
        events.SetPlaystate(events.StartState, DefaultAnim, events.TimeStart);

        // The spawner then switches itself off and removes its own renderers, leaving only the
        // dummy visible.
        enabled = false;
        gameObject.SetActive(false);
        foreach (Renderer thisThing in GetComponentsInChildren<Renderer>())
        {
            Destroy(thisThing);
        }
    }


    Transform rememberChatterPoint;
    Transform rememberCamPoint;

    /// <summary>
    /// Restores the linked combatant's saved chat and camera points and hides the dummy. It
    /// requires that CreateCharacter_Base found a linked combatant; otherwise myLinkedDude is null.
    /// </summary>
    public void DislodgeFromCombatant()
    {
        myLinkedDude.myAnimator_Character.myChatPoint = rememberChatterPoint;
        myLinkedDude.myAnimator_Character.myCamViewPoint = rememberCamPoint;

        myDummy.gameObject.SetActive(false);
    }

    public Combatant_Base ReturnDude()
    {
        return myLinkedDude;
    }

    /// <summary>
    /// Lives on the dummy's animator object and receives its animation events, hit contacts and
    /// disposable props.
    /// </summary>
    public class BackgroundCharacterEvents : MonoBehaviour
    {
        public string StartState;
        public int PlayStateInt;
        public float TimeStart;
        public Animator myAnimator;

        StatCard_Character Type;

        bool playSFX;

        Room_Main myRoom;

        public Transform[] WeaponHoldPoints;
        public string[] WinceStates;


        /// <summary>
        /// One disposable prop per hand, at indices 0 and 1; any other hand index throws.
        /// </summary>
        Item_Disposable[] myDisposables = new Item_Disposable[2];

        /// <summary>
        /// Stores the room, card, sound flag and animator, makes the colliders hittable when asked,
        /// and returns itself so the caller can go on to set fields.
        /// </summary>
        public BackgroundCharacterEvents Init(Room_Main inRoom, StatCard_Character inDude, Animator inAnim, bool inSFX, bool amHittable)
        {
            myRoom = inRoom;
            Type = inDude;
            playSFX = inSFX;
            myAnimator = inAnim;

            if (amHittable)
            {
                MakeHittable();
            }


            return this;
        }
        /// <summary>
        /// Plays inAnim from normalized time inTime on layer 0, but only while active and with a
        /// non-empty name. It always sets PlayState, then forces a zero-time Animator.Update so the
        /// pose is applied at once rather than on the next frame.
        /// </summary>
        public void SetPlaystate(string inAnim, int inPlayState, float inTime)
        {
            if (gameObject.activeInHierarchy && inAnim != "")
            {
                myAnimator.Play(inAnim, 0, inTime);
            }

            myAnimator.SetInteger("PlayState", inPlayState);

            if (myAnimator.isActiveAndEnabled)
            {
                myAnimator.Update(0);
            }
        }

        /// <summary>
        /// AddComponent calls OnEnable before Init assigns myAnimator, so the check skips that
        /// first call. After that it replays the start state whenever the dummy is shown, such as
        /// when a hidden room's dummy is activated.
        /// </summary>
        void OnEnable()
        {
            if (myAnimator)
            {
                SetPlaystate(StartState, PlayStateInt, TimeStart);
            }
        }

        /// <summary>
        /// NewEvent, Footstep and Runstep accept animation events of those names and do nothing.
        /// </summary>
        public void NewEvent(string inString)
        {

        }

        /// <summary>
        /// Plays the named sound at the dummy's position in its room, only when sounds are enabled.
        /// </summary>
        public void SoundEvent(string inString)
        {
            if (!playSFX)
            {
                return;
            }

            Audio_Manager.PlaySound(inString, transform.position, 1f, myRoom);
        }

        /// <summary>
        /// Plays voice line i from the card's voice set, resolved through OrOverride, only when
        /// sounds are enabled.
        /// </summary>
        public void VoiceEvent(int i)
        {
            if (!playSFX)
            {
                return;
            }

            Type.VoiceSet.OrOverride().PlayVoice(i, gameObject);
        }

        public void Footstep(string inString)
        {
        }

        public void Runstep(string inString)
        {
        }

        /// <summary>
        /// Adds a TargetLink_Character to each collider's object, pointing back here so hits can
        /// reach HitContact.
        /// </summary>
        void MakeHittable()
        {
            foreach (Collider c in GetComponentsInChildren<Collider>())
            {
                c.gameObject.AddComponent<TargetLink_Character>().Init(this);
            }
        }

        /// <summary>
        /// Plays a wince, an impact effect and hit sounds, and bounces a melee swing, all with Ally
        /// severity; it always returns true.
        /// </summary>
        public bool HitContact(HitData inHitData)
        {

            // A current state on layer 1 tagged wince means a wince is already playing; the new
            // one then blends over 0.25 seconds instead of cutting in.
            bool inWince = myAnimator.GetCurrentAnimatorStateInfo(1).IsTag("wince");

            // Without custom wince states, one of the default states is chosen, named "Wince"
            // followed by PriteVan.randNum(1, 4).
            string WinceStateToUse = WinceStates != null && WinceStates.Length > 0 ? WinceStates.RandomElement() : "Wince" + PriteVan.randNum(1, 4);

            myAnimator.CrossFadeInFixedTime(WinceStateToUse, inWince ? 0.25f : 0f);

            Wounds_System.GenerateImpactPow(inHitData.myWeaponStats, inHitData.myHitLocation, inHitData.myDir, inHitData.myDamage, inHitData.myDamageType, inHitData.myDamageSource, false, Combat_CharacterHit.HitSeverity.Ally, myRoom);
            
            // Only the third hit sound is used, and only if the card lists at least three.
            if (Type.HitByWeaponSFX.Length >= 3)
                Audio_Manager.PlaySound(Type.HitByWeaponSFX[2], inHitData.myHitLocation, 1f);

            // Heavy hits play the weapon's Hit sound, others play HitLight.
            if (inHitData.myWeaponStats != null)
                Weapon_Stats.PlaySound(inHitData.myWeaponStats, inHitData.amHeavy ? WeaponSounds.Hit : WeaponSounds.HitLight, inHitData.myHitLocation);

            Combat_CharacterHit.DetermineMeleeSwingBounce(null, new Combat_CharacterHit.WeaponReaction(
            inHitData.myWeaponStats, 
            inHitData.mySource, 
            0, 
            inHitData.myDamageType, 
            inHitData.myDamageSource, 
            inHitData.myHitLocation, 
            inHitData.myDir,
            false,
            false,
            Combat_CharacterHit.HitSeverity.Ally,
            inHitData.amHeavy));
            
            return true;
        }

        /// <summary>
        /// Spawns the given disposable at hold point 0. If the current prop in that slot has the
        /// same name as inObject it is kept; otherwise it is despawned and replaced. Any failure,
        /// such as inObject not being a GameObject with an Item_Disposable, logs a warning.
        /// </summary>
        public void Event_Disposable_R(Object inObject)
        {
            try
            {
                if (myDisposables[0])
                {
                    if (inObject.name == myDisposables[0].name)
                    {
                        return;
                    }

                    myDisposables[0].DeSpawn();
                }
                myDisposables[0] = Item_Disposable.CreateDisposableObject((inObject as GameObject).GetComponent<Item_Disposable>(), this, WeaponHoldPoints[0]);
            }
            catch
            {
                Debug.LogWarning("ERROR! " + name + " tried to create a Disposable, but it failed!");
            }
        }

        public void Event_Disposable_Use(int inHand)
        {
            // Uses the prop in hand inHand only if one exists.
            if (myDisposables[inHand])
            {
                myDisposables[inHand].UseMe();
            }

        }
        /// <summary>
        /// Despawns the hand's prop and clears the slot, so later Use or End calls do nothing.
        /// </summary>
        public void Event_Disposable_End(int inHand)
        {
            if (!myDisposables[inHand])
            {
                return;
            }
            myDisposables[inHand].DeSpawn();
            myDisposables[inHand] = null;
        }
    }
}
