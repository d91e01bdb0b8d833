/*
 * Sets up the shrine scene and its weapon room from the global Slasher progress when the scene
 * starts. Start points the exit doors back at the stored scene and entrance, locks doors, removes
 * part visuals, and tints light and fog by the number of finished parts. It also picks the part
 * pickup and phase objects for that count, arms or disarms each shrine interactive, and sets arrow
 * toggles from world change records. CheckRemoveSword then hides the clock sword while the quest
 * is in progress or when a squad member already carries it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpecialEvents {
    public class Slasher_Shrine : MonoBehaviour {

        /// <summary>
        /// Static values read in Start to send the shrine's first door and the cave door back out;
        /// a value set before the scene loads applies here.
        /// </summary>
        public static string ReturnToScene = "Story_Overworld_Tower";
        public static string ReturnToEntrance = "";


        [Header("SHRINE REFS")]
        [Space(10)]
        public Entrance_Base[] doors_Shrine = new Entrance_Base[0];
        public Interactive_Main[] shrineInteractives = new Interactive_Main[0];

        public GameObject[] partVisuals = new GameObject[4];
        public Color FogLightSkew = Color.red;

        public Interactive_Main noForge;
        public GameObject forgeLights;
        public Toggleable_Main weaponHolder;

        [Header("WEAPON ROOM REFS")]
        [Space(10)]
        public Entrance_Base door_Cave;
        public Interactive_Main partInteractive;
        public MeshFilter partPickupObj;
        public Mesh[] partPickup_Types;
        public GameObject[] phaseSpecific;
        public Light mainLight;
        public Item_DataAssigner clockSword;
        public Sprite swordIcon;

        private void Start() {//for the sepcific needs of the shrine

            doors_Shrine[0].LinkedScene = ReturnToScene;
            doors_Shrine[0].LinkedScene_Entry = ReturnToEntrance;

            // Doors 1 and 2 stay locked while progress is ordered before SLSHR_Shrine_2.
            doors_Shrine[1].LockMe((int)Slasher_Manager.activeProgress < (int)Slasher_Manager.SlasherProgress.SLSHR_Shrine_2);
            doors_Shrine[2].LockMe((int)Slasher_Manager.activeProgress < (int)Slasher_Manager.SlasherProgress.SLSHR_Shrine_2);

            //weapon section

            door_Cave.LinkedScene = ReturnToScene;
            door_Cave.LinkedScene_Entry = ReturnToEntrance;



            // A part visual is kept during SLSHR_Shrine_3, or during SLSHR_Phase3_PART only when
            // its objective is complete; every other non-null entry is destroyed.
            for (int f = 0; f < partVisuals.Length; f++) {
                if (partVisuals[f] && Slasher_Manager.activeProgress != Slasher_Manager.SlasherProgress.SLSHR_Shrine_3) {
                    if (Slasher_Manager.activeProgress != Slasher_Manager.SlasherProgress.SLSHR_Phase3_PART || !Slasher_Manager.linkedQuestData.QuestObj_Complete[f]) {
                        Destroy(partVisuals[f].gameObject);
                    }
                }
            }


            // The count stays 0 outside SLSHR_Phase3_PART.
            int FinishedParts = 0;
            if (Slasher_Manager.activeProgress == Slasher_Manager.SlasherProgress.SLSHR_Phase3_PART) {
                for (int i = 0; i < Slasher_Manager.linkedQuestData.QuestObj_Complete.Count; i++) {
                    if (Slasher_Manager.linkedQuestData.QuestObj_Complete[i]) {
                        FinishedParts++;
                    }
                }
            }

            // Divides by the objective count minus one: with 4 objectives, 2 done gives 2/3 and 3
            // done gives the full skew colour. Both lerps start from the current colours.
            float FinScalar = FinishedParts / (float)(Slasher_Manager.linkedQuestData.QuestObj_Complete.Count - 1);
            mainLight.color = Color.Lerp(mainLight.color, FogLightSkew, FinScalar);
            RenderSettings.fogColor = Color.Lerp(RenderSettings.fogColor, FogLightSkew, FinScalar);

            // The forge swaps from the blocking interactive to its lights once progress reaches
            // SLSHR_Completed.
            noForge.gameObject.SetActive((int)Slasher_Manager.activeProgress < (int)Slasher_Manager.SlasherProgress.SLSHR_Completed);
            forgeLights.SetActive((int)Slasher_Manager.activeProgress >= (int)Slasher_Manager.SlasherProgress.SLSHR_Completed);


            if ((int)Slasher_Manager.activeProgress >= (int)Slasher_Manager.SlasherProgress.SLSHR_Shrine_3) {//an assurance; only needed if the player manages to lose the sword
                weaponHolder.SetState(true);//open the suspended weapon
            }


            // FinishedParts indexes the names, descriptions, meshes and phase objects, so each of
            // these needs at least FinishedParts + 1 entries.
            partInteractive.SetSerialNumber(Slasher_Manager.ReturnQuestObjNameByType(Slasher_Manager.QuestType.Weapon, FinishedParts));
            InteractivePurpose inP = partInteractive.allPurposes[0] as InteractivePurpose;
            inP.Get_PopupComplete = new List<string>() { Slasher_Manager.InteractDescriptions_Parts[FinishedParts] };
            partPickupObj.mesh = partPickup_Types[FinishedParts];
            // Only the phase object matching the finished count survives; the others are
            // destroyed.
            for (int i = 0; i < phaseSpecific.Length; i++) {
                if (i != FinishedParts) {
                    Destroy(phaseSpecific[i]);
                }
                else {
                    phaseSpecific[i].SetActive(true);
                }
            }


            // Outside its own stage, a shrine loses its completion actions and use icon; during
            // its stage it gets a quest marker.
            if (Slasher_Manager.activeProgress != Slasher_Manager.SlasherProgress.SLSHR_Shrine_1) {
                shrineInteractives[0].CompletionEvent.Actions.Clear();
                shrineInteractives[0].ClearUseIcon();
            }
            else {//we need to create an icon if we are the currebt shrine objective
                Interface_QuestMarker.CreateIndicator(shrineInteractives[0], true);
            }

            if (Slasher_Manager.activeProgress != Slasher_Manager.SlasherProgress.SLSHR_Shrine_2) {
                shrineInteractives[1].CompletionEvent.Actions.Clear();
                shrineInteractives[1].ClearUseIcon();
            }
            else {//we need to create an icon if we are the currebt shrine objective
                Interface_QuestMarker.CreateIndicator(shrineInteractives[1], true);
            }

            // The third shrine is locked rather than cleared, and its completion action is set to
            // the forged sword action at every stage.
            if (Slasher_Manager.activeProgress != Slasher_Manager.SlasherProgress.SLSHR_Shrine_3) {
                shrineInteractives[2].LockPurpose(true);
                shrineInteractives[2].ClearUseIcon();
            }
            else {//we need to create an icon if we are the current shrine objective
                Interface_QuestMarker.CreateIndicator(shrineInteractives[2], true);
            }
            shrineInteractives[2].CompletionAction = Slasher_Manager.ForgedSword_CompletionAction;


            CheckRemoveSword();


            // Toggles tagged with the serial "arrow1" follow the SLSHR_Shrine_2 world change
            // record, and those tagged "arrow2" follow SLSHR_Shrine_3.
            List<Toggleable_Main> SerialGroup = Event_Manager.ReturnObjectsBySerialAndType<Toggleable_Main>("arrow1");
            for (int i = 0; i < SerialGroup.Count; i++) {
                SerialGroup[i].SetState(Career_Data.CheckWorldChangeRecord(Slasher_Manager.SlasherProgress.SLSHR_Shrine_2));
            }

            List<Toggleable_Main> SerialGroup2 = Event_Manager.ReturnObjectsBySerialAndType<Toggleable_Main>("arrow2");
            for (int i = 0; i < SerialGroup2.Count; i++) {
                SerialGroup2[i].SetState(Career_Data.CheckWorldChangeRecord(Slasher_Manager.SlasherProgress.SLSHR_Shrine_3));
            }
        }

        void CheckRemoveSword() {//a double check on the private void Slasher_Manager.RemoveSational_Clock(), which seems to fail on the world reaload of the area


            // Stages are compared by enum order, so anything after SLSHR_NONE and before
            // SLSHR_Completed counts as in progress.
            if (Slasher_Manager.activeProgress != Slasher_Manager.SlasherProgress.SLSHR_NONE && Slasher_Manager.activeProgress < Slasher_Manager.SlasherProgress.SLSHR_Completed) {//hides it
                DestroySword();
                return;
            }


            // Otherwise the sword is hidden only if some squad weapon has a card name equal to the
            // clock sword item's name.
            foreach (Char_Data ch in Game_Manager.currentCareer.mySquad.myRoster) {
                foreach (Item_Data wp in ch.ReturnAllWeapons()) {
                    if (wp != null && wp.myCardName == clockSword.myItem.name) {
                        DestroySword();
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// The scene sword is deactivated rather than destroyed, and an item already created from
        /// it is despawned.
        /// </summary>
        void DestroySword() {
            clockSword.gameObject.SetActive(false);
            if (clockSword.myCreatedItemRef) {
                clockSword.myCreatedItemRef.DeSpawn();
            }
        }
    }
}
