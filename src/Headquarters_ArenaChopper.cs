using System.Collections.Generic;
using UnityEngine;

public class Headquarters_ArenaChopper : Static_Object {
    public GameObject myHelicopter;
    public Cutscene.Cutscene_Instance LinkedCutscene;
    public Animator myAnimator;

    public Char_Background[] Pilots = new Char_Background[0];
    public Char_Background[] ChopperDudes = new Char_Background[0];
    public List<GameObject> CrewDudes_Idle = new List<GameObject>();
    public List<GameObject> CrewDudes_Flight = new List<GameObject>();
    public static List<Char_Data> returningDudes = new List<Char_Data>();

    public Entrance_Base arrivalDoor;

    void Awake() {
        Init_StaticObject();

        for (int i = 0; i < ChopperDudes.Length; i++) {
            ChopperDudes[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < Pilots.Length; i++) {
            Pilots[i].gameObject.SetActive(false);
        }

        //clean the idle and flight lists
        CrewDudes_Idle.RemoveAll(o => !o);
        PriteVan.ShuffleList(CrewDudes_Idle);
        // Extras are destroyed from the front of the shuffled list, so a random set of at most 1.5
        // times the seat count remains; 4 seats keep 6.
        while(CrewDudes_Idle.Count > ChopperDudes.Length*1.5f) {
            Destroy(CrewDudes_Idle[0]);
            CrewDudes_Idle.RemoveAt(0);
        }
        CrewDudes_Flight.RemoveAll(o => !o);
        PriteVan.ShuffleList(CrewDudes_Flight);
        while (CrewDudes_Flight.Count > ChopperDudes.Length*1.5f) {
            Destroy(CrewDudes_Flight[0]);
            CrewDudes_Flight.RemoveAt(0);
        }

        for (int i = 0; i < CrewDudes_Idle.Count;  i++) {
            if (CrewDudes_Idle[i]) {
                CrewDudes_Idle[i].SetActive(true);
            }
        }
        for (int i = 0; i < CrewDudes_Flight.Count; i++) {
            if (CrewDudes_Flight[i]) {
                CrewDudes_Flight[i].SetActive(false);
            }
        }

        // Disabled until a launch or arrival enables it, so LateUpdate runs only when there are
        // dummies to build.
        this.enabled = false;
    }


    List<Char_Data> dudesToCreateOnLateUpdate;
    
    public void PopulateAndLaunch(List<Char_Data> inRiders){

        for (int i = 0; i < inRiders.Count; i++) {
            // Real riders and their held and stowed gear are hidden while their dummies ride in
            // the chopper.
            if (inRiders[i].ReturnMyCombatant()) {
                inRiders[i].ReturnMyCombatant().gameObject.SetActive(false);
                foreach (Item_Held gear in inRiders[i].ReturnMyCombatant().ReturnAllHeldAndStowedItems()) {
                    if (gear) {
                        gear.gameObject.SetActive(false);
                    }
                }
            }
        }

        if (LinkedCutscene) {
            LinkedCutscene.enabled = true;
            LinkedCutscene.BeginCutscene();
        }

        myAnimator.Play("TakeOff", 0, 0);
        myAnimator.Update(0); //start the animation off immediately and update (so we might be able to run a script in the animation)
        // Read by the next LateUpdate; this is the caller's own list object.
        dudesToCreateOnLateUpdate = inRiders;

        this.enabled = true;

        //deactivate crew and activate flight crew
        for (int i = 0; i < CrewDudes_Idle.Count; i++) {
            if (CrewDudes_Idle[i]) {
                CrewDudes_Idle[i].SetActive(false);
            }
        }
        for (int i = 0; i < CrewDudes_Flight.Count; i++) {
            if (CrewDudes_Flight[i]) {
                CrewDudes_Flight[i].SetActive(true);
            }
        }

        UI_Narration.EndAllNarrations();
    }

    List<Transform> createdDummies = new List<Transform>();
    /// <summary>
    /// Runs once per enable. It seats a dummy for each rider up to the number of ChopperDudes, so
    /// extra riders get none, giving it no held items and the rider's armor. It then creates every
    /// pilot dummy, records all of them for EnterByChopper to destroy, and disables itself.
    /// </summary>
    void LateUpdate() {
        if (dudesToCreateOnLateUpdate != null) {
            for (int i = 0; i < dudesToCreateOnLateUpdate.Count; i++) {
                if (ChopperDudes.Length > i) {
                    ChopperDudes[i].CreateCharacter(dudesToCreateOnLateUpdate[i], new List<Item_Data_Held>(), new List<Item_Data_Armor>(dudesToCreateOnLateUpdate[i].armorSlots.Values));
                    createdDummies.Add(ChopperDudes[i].myDummy);
                }
                
            }
        }

        for (int i = 0; i < Pilots.Length; i++) {
            Pilots[i].CreateCharacter();
            createdDummies.Add(Pilots[i].myDummy);
        }

        dudesToCreateOnLateUpdate = null;
        this.enabled = false;
    }





    //ANIMATION CALLBACKS
    public void BeginTransition(string s, int i, int e, bool b) {
        // The parameters are unused; the event only forces the scene transition.
        Transitions_Main.ForceTransition();
    }


    public Char_DataAssigner Pilot_Real;
    public void BeginChopperArrive() {
        myAnimator.Play("Arrive", 0, 0);
        myAnimator.Update(0);


        // Arriving riders are whatever the static returningDudes list holds at this moment.
        dudesToCreateOnLateUpdate = returningDudes;
        this.enabled = true;


        //deactivate pilot
        if (Pilot_Real.ReturnMyCreatedChar()) {
            // The real pilot is hidden while the dummy pilot flies; if it has not been created
            // yet, its spawning is switched off instead, and EnterByChopper reverses either case.
            Pilot_Real.ReturnMyCreatedChar().gameObject.SetActive(false);
            if (Pilot_Real.ReturnMyCreatedChar().AmHoldItem(1)) {
                Pilot_Real.ReturnMyCreatedChar().ReturnHeld_Item(1).gameObject.SetActive(false);
            }
        } else {
            Pilot_Real.SpawnEnabled = false;
        }
    }

    public void EnterByChopper(string s, int i, int e, bool b) {
        //open door
        arrivalDoor.OpenMe(true);
        // Characters waiting in the door's queue are enabled and sent out, taking over from the
        // dummies destroyed next.
        arrivalDoor.EnableCharactersInQueue();
        arrivalDoor.Leave_Start_All();

        //delete all chopper dummies
        while(createdDummies.Count > 0) {
            Destroy(createdDummies[0].gameObject);
            createdDummies.RemoveAt(0);
        }

        //restart animator
        myAnimator.Play("Idle", 0, 0);
        myAnimator.Update(0);

        //activate pilot
        if (Pilot_Real.ReturnMyCreatedChar()) {
            Pilot_Real.ReturnMyCreatedChar().gameObject.SetActive(true);
            if (Pilot_Real.ReturnMyCreatedChar().AmHoldItem(1)) {
                Pilot_Real.ReturnMyCreatedChar().ReturnHeld_Item(1).gameObject.SetActive(true);
            }
        } else {
            Pilot_Real.SpawnEnabled = true;
        }
    }
}
