using UnityEngine;
using FMODUnity;
using Cutscene;

public class Automaton_GodHead : Automaton_Base {

    [Header("\t-----GOD HEAD-----")]

    [Space(20)]

    public System.Collections.Generic.List<Squad_DataAssigner> WaveSquads = new System.Collections.Generic.List<Squad_DataAssigner>();
    public System.Collections.Generic.List<Squad_DataAssigner> WaveSquads_Wizard = new System.Collections.Generic.List<Squad_DataAssigner>();
    public System.Collections.Generic.List<GameObject> Teeth = new System.Collections.Generic.List<GameObject>();
    public System.Collections.Generic.List<StatCard_Explosion> JumpSplode = new System.Collections.Generic.List<StatCard_Explosion>(2);

    [Header("  === ATTACK ===")]

    [Space(10)]

    public System.Collections.Generic.List<Hazard_Main> MeleeHazards = new System.Collections.Generic.List<Hazard_Main>();
    public Animator LaserBeam;
    public Animator BarrageAnim;
    public ParticleSystem LaserBreath;
    public Cutscene_Instance EndCutscene;


    [Header("  === SHIELD ===")]

    [Space(10)]

    public System.Collections.Generic.List<Collider> ShieldColliders_Open = new System.Collections.Generic.List<Collider>();
    public System.Collections.Generic.List<Collider> ShieldColliders_Closed = new System.Collections.Generic.List<Collider>();
    public System.Collections.Generic.List<Collider> ArmBladeColliders = new System.Collections.Generic.List<Collider>();
    private bool shieldOpen = true;
    private float layerWeight_Shield = 1f;

    private float painReact = 1;

    public GameObject DeathDebris;

    public Background_GodRoom LinkedGodRoom;

    [Header("  === DEATH ===")]

    [Space(10)]

    public System.Collections.Generic.List<GameObject> DeathDecayObjects = new System.Collections.Generic.List<GameObject>();

    public AnimationClip StunPlayerAnim;

    public ParticleSystem[] EyeFlames, FaceFire;

    public Camera_Area DeathCamArea;

    [EventRef] public string SFX_Action, SFX_ShieldClose, SFX_ShieldOpen, SFX_Decay, SFX_ChargeLaser, Music_Bossfight;

    public StatCard_Explosion BiteSplode;
    public Transform BitePoint;


    public override void Init(Room_Main inRoom) {

        base.Init(inRoom);
        type_GodHead = this;

        myController = Controller_Base.NewController<Controller_GodHead>();
        myController.SetConnection(this);

        myAnimator.SetFacingGoal(Vector3.back);
        myAnimator.headChestAimSpeed = 0.1f;
        SetShieldOpen(true);

        for (int i =0; i < MeleeHazards.Count; i++) {
            Event_MeleeHazards_Off(i);
            MeleeHazards[i].LinkToOwner(this);
        }

        LaserBeam.GetComponentInChildren<Hazard_Main>(true).LinkToOwner(this);

        SetState(StateList.Stun);

    }


    protected override void UpdateFunction() {

        base.UpdateFunction();

#if UNITY_EDITOR
        if (Input.GetKeyDown(KeyCode.Backspace)) {
            SetShieldOpen(!shieldOpen);
        }
#endif

        // The shield layer eases by 0.1 per scaled tick, so a full fade takes 10 ticks at time
        // scale 1. It only counts in Base or while stunned in a jump.
        layerWeight_Shield = Mathf.MoveTowards(
            layerWeight_Shield,
            (CountShieldLayer() ? 1 : 0),
            0.1f * Game_Manager.timeScaled
        );
        myAnimator.SetLayerWeight(2, layerWeight_Shield);

        // A hit sets painReact to 3. It decays back to 1 over 20 ticks at time scale 1.
        painReact = Mathf.MoveTowards(
            painReact,
            1,
            0.1f * Game_Manager.timeScaled
        );
        myAnimator.myAnim.SetFloat("painReact", painReact);

        // WavesDefeated is checked first so myWaveSquad is never dereferenced while null. A null
        // wave marks that no wave is active.
        if (!WavesDefeated() && myWaveSquad.KilledUnits >= myWaveSquad.TotalUnits) {
            myWaveSquad = null;
        }

        // One barrage round is fired each time the gun's cooldown reaches zero, until the count
        // set in Barrage_Done runs out.
        if (barrageShots > 0 && Weapons_Gun[2].myCooldown == 0) {
            FireRound(Weapons_Gun[2]);
            barrageShots--;
        }

    }


    protected override void LateUpdateFunction() {

        base.LateUpdateFunction();

        if (myController.myKillTarget) {
            // The barrage gun is kept 25 units above the target so that, once Barrage_Done points
            // it down, rounds fall onto the target.
            Weapons_Gun[2].myTransform.position = myController.myKillTarget.myTransform.position + (Vector3.up * 25);
        }
    }


    protected override Vector3 ApplyMovementVelocity(Vector3 inDir, float inDirMod) {

        // Outside the laser, movement turns the previous velocity toward the input instead of
        // setting it. Panic uses a fixed turn rate of 0.4, and other phases use a quarter of
        // MoveSpeed.
        return
            amLaser ? base.ApplyMovementVelocity(inDir, inDirMod) :
            Vector3.RotateTowards(
                previousVelocity,
                inDir,
                inDirMod * Game_Manager.timeScaled * (myController.myType_Automaton.IsPhase(Controller_GodHead.GodPhases.Panic) ? 0.4f : base.MoveSpeed / 4f),
                1
            );
    }


    protected override float MoveSpeed {
        get {
            // Panic takes priority over a closed shield, so panicking never drops to the shielded
            // speed of 3.
            return
                myController.myType_Automaton.IsPhase(Controller_GodHead.GodPhases.Panic) ? base.MoveSpeed + 5 :
                AmShieldsUp() ? 3 :
                base.MoveSpeed + (amLaser ? 2 : 0);
        }
    }


    public override bool Animator_DecideAutoFacing() {

        return true;
    }


    public override void RegulateLookPoint() {

        lookPoint = myAnimator.myHead.position + (myTransform.forward * 10);

        // A concealed face looks down and ignores the target.
        if (faceConcealed) {
            lookPoint.y -= 4;
            return;
        }

        if (amLaser) return;

        if (shieldOpen && myController.myKillTarget) {

            // The gaze goes halfway between straight ahead and a point 6 units above the target's
            // head.
            lookPoint = (lookPoint + myController.myKillTarget.ReturnAimPoint_Head().position + (Vector3.up * 6)) / 2;
        }
    }


    public override bool ReturnCanMove() {

        // Movement is blocked during animator transitions unless the transition leads into a
        // Walk-tagged state.
        if (!Anim_EventHandler.NotInTransition(this)
        && !Anim_EventHandler.ReturnNextStateTagIs(this, "Walk")) {
            return false;
        }

        return base.ReturnCanMove();
    }


    public override bool OverrideHeadChestSpeed() {

        myAnimator.headChestAimSpeed = shieldOpen ? 3 : 5;
        return true;
    }


    public override void SetState(StateList inState) {

        // On returning to Base from any other state, the Panic and Turtle phases replay the event
        // matching the current shield flag. Every other phase forces the shield open.
        if (myState != StateList.Base
        && inState == StateList.Base) {

            if (myController.myType_Automaton.IsPhase(Controller_GodHead.GodPhases.Panic)
            || myController.myType_Automaton.IsPhase(Controller_GodHead.GodPhases.Turtle)) {

                if (shieldOpen) {
                    Event_ShieldOpened();
                }
                else {
                    Event_ShieldClosed();
                }
            }
            else {
                SetShieldOpen(true);
            }
        }

        // Entering any non-Base state stops the laser and snaps the shield open, so no beam or
        // closed shield carries into a stun or jump.
        if (inState != StateList.Base) {

            Event_LaserDone();
            Event_ShieldOpened_Instant();
        }

        // During Panic the melee hazards stay active through state changes.
        if (inState != StateList.Base
        && !myController.myType_Automaton.IsPhase(Controller_GodHead.GodPhases.Panic)) {

            for (int i = 0; i < MeleeHazards.Count; i++) {
                Event_MeleeHazards_Off(i);
            }
        }

        base.SetState(inState);
    }


    public override bool PlayVoice(VoiceTypes inVoice, float inChance = 999, bool interruptAlreadyPlaying = false, bool ignoreDeath = false) {

        // This always uses chance 999 and ignoreDeath true. Pain uses 2 in that argument and other
        // voices use 3.
        return PlayVoice(inVoice, 999, inVoice == VoiceTypes.Pain ? 2 : 3, interruptAlreadyPlaying, true);
    }


    public override void SuccessfulHit(Target_Object inVictim, bool killedEnemy, DamageSource inDmgSource, float inDmg, Combat_CharacterHit.HitSeverity inHitSeverity) {

        base.SuccessfulHit(inVictim, killedEnemy, inDmgSource, inDmg, inHitSeverity);

        // Landing a hit on the player during Panic or MegaLaser ends that attack early.
        if (inVictim.amPlayer && (myController.myType_Automaton.IsPhase(Controller_GodHead.GodPhases.Panic) || myController.myType_Automaton.IsPhase(Controller_GodHead.GodPhases.MegaLaser))) {

            PlayVoice(VoiceTypes.BigAttack);
            (myController as Controller_GodHead).EndPanic(true);
            Event_LaserDone();
        }
    }


    public override void TookAHit(float inDmg, Target_Object inAttacker, DamageType inType, DamageSource inSource, bool hitWeakSpot) {

        painReact = 3;

        base.TookAHit(inDmg, inAttacker, inType, inSource, hitWeakSpot);
    }


    public override void LostACorpus() {

        base.LostACorpus();
        if (AmDead()) return;
        int cIndex = Health_Manager.ReturnActiveCorpusIndex(this);
        for (int i = 0; i < Teeth.Count; i++) {
            // Tooth i stays visible only while i <= the active corpus index, so teeth vanish as
            // stages are lost.
            Teeth[i].SetActive(i <= cIndex);
        }

        Event_ShieldOpened_Instant();
        // Even active corpus indices give part 0 (MegaLaser, "Pain1") and odd ones give part 1
        // (Panic, "Pain2"). For example, index 4 gives MegaLaser and index 3 gives Panic.
        int partIndex = ((cIndex / 2f) == Mathf.FloorToInt((cIndex / 2f)) ? 0 : 1);
        myAnimator.SetLayerAnimationFade("Pain" + (partIndex + 1), 0, 0.1f);

        (myController as Controller_GodHead).SetPhase(partIndex == 0 ? Controller_GodHead.GodPhases.MegaLaser : Controller_GodHead.GodPhases.Panic);

        // Each lost stage closes the shield and makes the boss invincible until a later event
        // reopens it.
        SetShieldOpen(false);
        SetInvincible(true);

        Event_LaserDone();
        PlayVoice(VoiceTypes.Pain);
        LinkedGodRoom.Event_ClockSound();

        // Lower corpus indices give a faster laser. With 5 blocks and index 2 the value is 1 +
        // (3/5)*1.5 = 1.9, and index 0 gives the maximum of 2.5.
        myAnimator.myAnim.SetFloat("laserMult", 1 + ((float)(CorpusBlocks.Length - cIndex) / CorpusBlocks.Length) * 1.5f);

        Speed.x++;
        // This is the fraction of health stages still remaining. With 5 blocks and index 2
        // it is 2/4 = 0.5, so half the chain remains.
        float sulfur = (Health_Manager.ReturnActiveCorpusIndex(this) / ((float) CorpusBlocks.Length - 1));
        // With 8 connectors and a value of 0.5 this is floor(8 - 4) = 4. The loop below then
        // disables connectors 0 through 4, and the count grows as the index falls.
        int lastConnectorOn = Mathf.Min(Mathf.FloorToInt(LinkedGodRoom.ChainConnectors.Length - sulfur * LinkedGodRoom.ChainConnectors.Length), LinkedGodRoom.ChainConnectors.Length - 1);
        for (int i = 0; i <= lastConnectorOn; i++) {
            LinkedGodRoom.DisableChain(i);
        }
    }


    public override void KillMe(Target_Object inKiller, KillSource inSource) {
        // This keeps the death sequence, cutscene and music change from running more than once.
        if (HaveRunKillMe) return;

        if (!WavesDefeated()) {
            myWaveSquad.CancelWave();
        }

        // This iterates a copy, so occupants leaving the faction list while being killed don't
        // disturb the loop. The boss itself is skipped so it is not killed twice.
        foreach (Target_Object subTarg in new System.Collections.Generic.List<Target_Object>(myRoom.myOccupantsByFaction[myFaction])) {

            if (subTarg == this) continue;

            subTarg.KillMe();
        }

        KillMe_NoFinalDeath();

        PlayVoice(VoiceTypes.Death, 999, 2.5f, true);
        EndCutscene.BeginCutscene();
        myAnimator.SetLayerAnimationFade("Dead", 0.1f);
        Event_ShieldOpened();
        MakeInvincible();

        Music_Manager.PlayTrack("NONE", Music_Manager.TrackTypes.Music, 1, 10);


        for (int i = 0; i < myHitableParts.Count; i++) {
            myHitableParts[i].myCollider.enabled = false;
        }
        LinkedGodRoom.EndMe();

        UI_Game.LockHud(true);
    }


    private void Event_DecayParts(int i) {

        // The part is moved under the room's debris root before activation, so it stays put after
        // the head is disabled.
        DeathDecayObjects[i].transform.SetParent(myRoom.allDebris);
        DeathDecayObjects[i].SetActive(true);
        DeathDecayObjects[i].transform.SetParent(myRoom.allDebris);
        DeathDecayObjects[i].transform.localScale = Vector3.one;

        Audio_Manager.PlaySound(SFX_Decay, 1);
    }


    private void Event_BlingRightEye() {
        Destroy(EyeFlames[1].transform.parent.gameObject);
    }


    private void Event_LightsOut() {

        myAnimator.SetLayerAnimation("Lights Out", 3);

        for (int i = 0; i < EyeFlames.Length; i++) {

            if (EyeFlames[i]) {
                EyeFlames[i].Stop();
            }
        }

        PlayVoice(VoiceTypes.Death, 999, 2.5f, true);
    }


    private void Event_SplodeDeath() {

        // FinalDeath runs before the object is deactivated and removed from the room.
        FinalDeath();

        DeathDebris.SetActive(true);
        DeathDebris.transform.SetParent(myRoom.allDebris);
        DeathDebris.transform.localScale = Vector3.one;

        DeathCamArea.SetOn(true);

        gameObject.SetActive(false);
        myRoom.LeaveRoom(this);

        Steam_Achievements.SetAchievement(Steam_Achievements.MPN_Achievements.Defeat_Machine);
    }


    private void Event_StartFight() {
        Music_Manager.PlayTrack(Music_Bossfight, Music_Manager.TrackTypes.Music, 1.5f);

        UI_Game.AddBoss(this);
        UI_Game.LockHud(false);
        DisplayBossHealth = true;
    }


    private void Event_StunPlayer() {
        PlayVoice(VoiceTypes.Angry);
        Cam_Main.CamShake(50);
        Controller_Base.PlayerOne.ApplyStun(StunPlayerAnim, StunAction.NONE);
        Controller_Base.PlayerOne.myAnimator.SetFacingGoal(Position - Controller_Base.PlayerOne.Position);
    }


    private void Gears_Deactivate() {

        myAnimator.SetLayerAnimationFade("Idle", 1, 0.5f);
    }


    private void Gears_Activate() {

        myAnimator.SetLayerAnimationFade("Engage", 1, 0.5f);
    }


    private bool CountShieldLayer() {
        return (myState == StateList.Base
        || (myState == StateList.Stun && Anim_EventHandler.ReturnCurrentOrNextStateTagIs(this, "Jump")));
    }

    public void SetShieldOpen(bool amOpen) {

        // If animator layer 2 is already in or heading to the requested state, this returns early.
        // That keeps the sound from replaying and the controller timers from being reset.
        if (Anim_EventHandler.ReturnCurrentOrNextStateTagIs(this, amOpen ? "open" : "closed", 2)) return;
        shieldOpen = amOpen;

        myAnimator.myAnim.SetBool("shields_Open", shieldOpen);
        myAnimator.SetLayerAnimationFade(amOpen ? "Shield Opening" : "Shield Closed", 2, 0.5f);

        SetInvincible(!amOpen);
        (myController as Controller_GodHead).ResetValuesAndTimers();

        Audio_Manager.PlaySound(SFX_Action, Position, 1);
    }


    public bool AmShieldsUp() {
        return !shieldOpen;
    }


    private void SetInvincible(bool inInvincible) {

        if (inInvincible) {
            MakeInvincible();
        }
        else {
            EndInvincible();
        }
    }

	private bool faceConcealed;

    public void Event_ShieldOpened() {

		myAnimator.myAnim.SetBool("LightsClosed", false);
		faceConcealed = false;
        for (int i = 0; i < ShieldColliders_Open.Count; i++) {
            ShieldColliders_Open[i].enabled = true;
        }
        for (int i = 0; i < ShieldColliders_Closed.Count; i++) {
            ShieldColliders_Closed[i].enabled = false;
        }
        for (int i = 0; i < ArmBladeColliders.Count; i++) {
            ArmBladeColliders[i].enabled = true;
        }

        SetInvincible(false);
        Gears_Deactivate();

        myAnimator.ResetHeadAimSpeed();

        Audio_Manager.PlaySound(SFX_ShieldOpen, Position, 1);
    }


    public void Event_ShieldClosed() {

		myAnimator.myAnim.SetBool("LightsClosed", true);
		faceConcealed = true;
		for (int i = 0; i < ShieldColliders_Open.Count; i++) {
            ShieldColliders_Open[i].enabled = false;
        }
        for (int i = 0; i < ShieldColliders_Closed.Count; i++) {
            ShieldColliders_Closed[i].enabled = true;
        }
        for (int i = 0; i < ArmBladeColliders.Count; i++) {
            ArmBladeColliders[i].enabled = true;
        }

        SetInvincible(true);
        // Closing the shield caps trauma at 80% of current health.
        myTrauma = Mathf.Min(myTrauma, MyHealth * 0.8f);

        Gears_Deactivate();

        Audio_Manager.PlaySound(SFX_ShieldClose, Position, 1);
    }


    public void Event_ShieldOpened_Instant() {

        Event_ShieldOpened();
        myAnimator.SetLayerAnimation("Lights ShieldOpen", 1, 3);
    }


    public void Event_ShieldClosed_Instant() {

        Event_ShieldClosed();
        myAnimator.SetLayerAnimation("Lights ShieldClosed", 1, 3);
    }


    public void ChargeLaser() {

        SetState(StateList.Stun);
        myAnimator.SetLayerAnimationFade("Laser", 0, 0.05f);
        myAnimator.SetLayerAnimationFade("Lights Laser", 3, 0.05f);
        Gears_Activate();

        PlayVoice(VoiceTypes.Angry);
        Audio_Manager.PlaySound(SFX_ChargeLaser, 2);
    }


    private void Event_LaserBlast() {

        LaserBeam.gameObject.SetActive(true);

        SetState(StateList.Base);
        (myController as Controller_GodHead).FindLaserPerch();

        Gears_Deactivate();
        myAnimator.SetLayerAnimation("Base", 0);
        myAnimator.SetLayerAnimation("Laser Fire", 2);
        LaserBreath.Play(true);
        LaserBeam.SetBool("ToggleMe", true);
        amLaser = true;
    }


    public void Event_LaserDone() {

        LaserBeam.SetBool("ToggleMe", false);
        amLaser = false;
        LaserBreath.Stop(true);
    }

    [HideInInspector]
    public bool amLaser;


    private void Event_Bite() {

        Event_MeleeHazards_On(1);

        Audio_Manager.PlaySound("event:/Characters/Aboms/AbomChomp", Position, 2);
        Audio_Manager.PlaySound("event:/Combat/Melee/Blades/BigBladeBlock", Position, 2);
    }


    public void Event_MeleeHazards_On(int m) {

        // Any active hazard disables the arm blade colliders. Hazard 3 also lights both face
        // fires.
        MeleeHazards[m].enabled = MeleeHazards[m].myCollider.enabled = true;
        MeleeHazards[m].gameObject.SetActive(true);
        for (int i = 0; i < ArmBladeColliders.Count; i++) {
            ArmBladeColliders[i].enabled = false;
        }

        if (m == 3) {
            FaceFire[0].Play();
            FaceFire[1].Play();
        }
    }


    public void Event_MeleeHazards_Off(int m) {

        MeleeHazards[m].enabled = MeleeHazards[m].myCollider.enabled = false;
        MeleeHazards[m].gameObject.SetActive(false);
        for (int i = 0; i < ArmBladeColliders.Count; i++) {
            ArmBladeColliders[i].enabled = true;
        }

        if (m == 3) {
            FaceFire[0].Stop();
            FaceFire[1].Stop();
        }
    }


    public void JumpUp() {

        SetShieldOpen(false);
        SetState(StateList.Stun);
        myAnimator.SetLayerAnimationFade("Jump", 0, 0.5f);

        // Forcing an animator step lets the jump state register immediately, so CountShieldLayer
        // and the transition checks see it in the same frame.
        myAnimator.myAnim.Update(0.1f);
        MakeUnbreakable();
    }


    private void Event_JumpStart() {

        // The collider is disabled and the rigidbody frozen while airborne, so the head is neither
        // hit nor moved mid-jump.
        myCollider.enabled = false;
        myRigidbody.constraints = RigidbodyConstraints.FreezeAll;
        Bullet_Main.CreateAOE(myTransform.position, Vector3.up, JumpSplode[0], myRoom, this, false, true);
    }


    private void Event_JumpDone() {

        myCollider.enabled = true;
        myRigidbody.constraints = RigidbodyConstraints.FreezeRotation;

        // The phase perch is used when one exists, and a random PhasePoints2 entry otherwise.
        myTransform.position = (myController.myType_Automaton.GetPhasePerch() ?? PhasePoints2.RandomElement()).Position;
        myTransform.forward = Vector3.back;
        myAnimator.SetFacingGoal(myTransform.forward);
        // This seeds previousVelocity with a non-zero vector so the RotateTowards steering has a
        // direction to turn from.
        myRigidbody.velocity = previousVelocity = myTransform.forward;
    }


    private void Event_JumpLand() {
        Bullet_Main.CreateAOE(myTransform.position, Vector3.up, JumpSplode[1], myRoom, this, false, true);
    }


    public void SpawnWave(bool babySquadOnly, bool skipIfHaveWaves) {

        if (!WavesDefeated()) {
            if (skipIfHaveWaves) return;
            else myWaveSquad.CancelWave();
        }

        var lst = Controller_Base.PlayerOne && Controller_Base.PlayerOne.HaveSpecialTrait(SkillsList.Arcane) ? WaveSquads_Wizard : WaveSquads;
        // Fewer remaining health stages pick a later squad. With 4 squads, 5 blocks and index 2
        // this is ceil(4*0.6) - 1 = 2, and a full-health index of 0 picks the last squad, 3.
        // babySquadOnly always uses squad 0.
        int randomSquad = babySquadOnly ? 0 : (Mathf.CeilToInt(lst.Count * (1 - ((float)Health_Manager.ReturnActiveCorpusIndex(this) / CorpusBlocks.Length))) - 1);
        lst[randomSquad].BeginSpawn();
        myWaveSquad = lst[randomSquad].myCreatedWave;
    }

    private WaveContainer myWaveSquad;

    public bool WavesDefeated() {

        return myWaveSquad == null;
    }

    private int barrageShots;


    public void FireBarrage() {

        BarrageAnim.Play("Fire", 0);

        // The target falls back from the kill target to the closest foe to PlayerOne. With none of
        // them present, no barrage is fired.
        Target_Object finalTarg = (myController.myKillTarget ?? Combat_Manager.ReturnClosestTarget(this, Position, Combat_Manager.TargetType.Foe) ?? Controller_Base.PlayerOne);
        if (!finalTarg) return;

        // The sixth argument scales with the corpus index. Index 3 gives 3.5 and index 0 gives 2.
        Hazard_Warning warn = Hazard_Warning.NewWarning(
            null,
            myRoom,
            finalTarg,
            Position,
            0.65f,
            (Health_Manager.ReturnActiveCorpusIndex(this) / 2f) + 2f,
            1,
            Barrage_Update,
            null,
            Barrage_Done
        );
        warn.myVelocity = Vector3.back;
    }


    private void Barrage_Update(Hazard_Warning inWarning) {

        // Turning is limited to 0.1 radians per scaled tick, but the length may change by up to
        // 999, so the speed settles at about 0.25 per tick at once.
        inWarning.myVelocity = Vector3.RotateTowards(
            inWarning.myVelocity,
            (inWarning.myLinkedTarget.lastStandPos - inWarning.myTransform.position).normalized * 0.25f,
            Game_Manager.timeScaled * 0.1f,
            999
        );

        inWarning.myTransform.position += inWarning.myVelocity;
    }


    public void Barrage_Done(Hazard_Warning inWarning) {
        Weapons_Gun[2].myTransform.forward = Vector3.down;
        // The barrage grows as health stages are lost. With 5 blocks and index 3 this gives 4 + 2
        // = 6 shots, fired one per cooldown in UpdateFunction.
        barrageShots = 4 + (CorpusBlocks.Length - Health_Manager.ReturnActiveCorpusIndex(this));
    }
}
