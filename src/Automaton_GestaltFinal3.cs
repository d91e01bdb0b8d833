/*
 * Drives a multi-stage armored boss that stays invincible and untargetable until an animation
 * event blows off its helmet, then sheds armor renderers as damage builds. Init puts the armor
 * renderers, corpus flags, blockers, cutscene and hitbox tags back in their pre-fight state.
 * Event_BecomeActive shows the bomb interactive, and Event_DestroyHelmet makes the boss
 * vulnerable. It also sets the first armor list and swaps in weak corpus blocks. TookAHit strips
 * parts from CurrentDestroyList in proportion to trauma, and LostACorpus may move to the next
 * list. The remaining public methods are animation or cutscene hooks for slams, head bursts and
 * eye effects.
 */
using UnityEngine;
using FMODUnity;
using System.Collections.Generic;

public class Automaton_GestaltFinal3 : Automaton_Base
{
    public Toggleable_Main[] Dev_ToggleablesOn;
    [Space(20), Header("\t-----GESTALT-----")]
    public GameObject[] MyBlockers;
    public StatCard_Corpus CorpusWeak;
    public ParticleSystem Breath;
    [EventRef]
    public string HeadBurstSFX;
    public List<StatCard_Weapon> SpawnWeaponsOnDestroy = new List<StatCard_Weapon>();
    //ARMOR DESTROY LISTS//
    public List<Renderer> Destroy_Bomb;
    public List<Renderer> Enable_Bomb;
    public List<Renderer> Destroy_Damage1;
    public List<Renderer> Destroy_Damage2;
    public List<Renderer> Destroy_Dead;
    public List<GameObject> Enable_Dead;
    public List<GameObject> Disable_Dead;
    public List<GameObject> Eyes_Enable;
    //ATTACKS
    public StatCard_Explosion DeadSlam;
    public Transform DeadSlamPoint;
    //CUTSCENE//
    public Cutscene.Cutscene_Instance CutsceneStart;
    public Cutscene.Cutscene_Instance CutsceneDead;
    //DATA
    public ParticleSystem RubbleParticles;
    //REFS
    public GameObject BombInteractive;
    public Toggleable_Progressive_DissonanceFork LinkedFork;
    public GameObject LinkedLightning;
    public List<Collider> HittableParts;

    /// <summary>
    /// Armor list being shed by TookAHit; null means no armor is stripped by damage, which is the
    /// state Init leaves until Event_DestroyHelmet assigns Destroy_Damage1.
    /// </summary>
    List<Renderer> CurrentDestroyList;
    float lastDestroyPercent;
    /// <summary>
    /// How many entries of CurrentDestroyList are already hidden, and so also the index of the next
    /// one to strip; LostACorpus sets it back to zero.
    /// </summary>
    int partsDestroyed;

    #region COMBAT
    public override void Init(Room_Main inRoom)
    {
        base.Init(inRoom);

        myController = Controller_Base.NewController<Controller_Automaton>();  // AI start up
        myController.SetConnection(this);  // AI start up

        //Make Invincible until bomb goes//
        for (int i = 0; i < 6; i++)
        {
            // The active corpus index is looked up again on each of the six passes rather than
            // cached before the loop.
            MyCorpusTrack[Health_Manager.ReturnActiveCorpusIndex(this)].amBroken = true;
        }
        if (myHealthUI)
            myHealthUI.LostCorpus();

        // Puts every armor renderer back to its intact look so a reset fight starts fully armored;
        // Enable_Bomb pieces stay hidden until the helmet breaks.
        for (int i = 0; i < Destroy_Bomb.Count; i++)
        {
            Destroy_Bomb[i].enabled = true;
        }
        for (int i = 0; i < Enable_Bomb.Count; i++)
        {
            Enable_Bomb[i].enabled = false;
        }
        for (int i = 0; i < Destroy_Damage1.Count; i++)
        {
            Destroy_Damage1[i].enabled = true;
        }
        for (int i = 0; i < Destroy_Damage2.Count; i++)
        {
            Destroy_Damage2[i].enabled = true;
        }
        // Clearing the list means hits taken before the helmet event strip no armor.
        CurrentDestroyList = null;
        lastDestroyPercent = 0;
        partsDestroyed = 0;

        MakeInvincible();
        
        if (DisplayBossHealth)
            UI_Game.RemoveBoss(this);

        ConsiderForAttack = false;

        // The toggleables are switched on here and stay on; nothing in this class turns them back
        // off.
        for (int i = 0; i < Dev_ToggleablesOn.Length; i++)
        {
            Dev_ToggleablesOn[i].SetState(true);
        }
        for (int i = 0; i < MyBlockers.Length; i++)
        {
            MyBlockers[i].SetActive(true);
        }
        BombInteractive.SetActive(false);

        //Cutscene reset
        CutsceneStart.enabled = true;
        CutsceneStart.gameObject.SetActive(true);

        //Spork reset
        LinkedFork.BlastEffect.Stop();

        //Fix hitboxes
        for (int i = 0; i < HittableParts.Count; i++)
        {
            HittableParts[i].tag = "Untagged";
        }
    }

    /// <summary>
    /// Animation hook: the slam AOE is centered on the chest bone, and the linked fork is then
    /// moved to its Gestalt3 phase. Room node paths are rebuilt after that.
    /// </summary>
    public void SlamDown()
    {
        Cam_Main.CamShake(100, false);
        RubbleParticles.Play();

        //AOE
        Bullet_Main.CreateAOE(myAnimator.myChest.position, Vector3.up, DeadSlam, myRoom, this);

        LinkedFork.Phase_Gestalt3();
        myRoom.ResetAllNodePaths();
    }


    /// <summary>
    /// Animation event callback whose parameters are not read. The boss bar is only added when no
    /// health UI is attached yet and DisplayBossHealth is set.
    /// </summary>
    public void Event_BecomeActive(string s, int i, int e, bool b)
    {
        BombInteractive.SetActive(true);

        if (!myHealthUI)
            if (DisplayBossHealth)
                UI_Game.AddBoss(this);
    }
    #endregion

    #region //AUDIO//
    public override void VoiceEvent(int i)
    {
        // The animation event's int is cast straight to VoiceTypes, so it must match a key in
        // VoiceList. Every voice line also triggers the breath particles.
        Audio_Manager.PlaySound(VoiceList[(VoiceTypes)i], myTransform.position, 0.35f);
        BreathEvent();
    }
    public void BreathEvent()
    {
        Breath.Play();
    }
    #endregion

    #region INJURY
    public override void TookAHit(float inDmg, Target_Object inAttacker, DamageType inType, DamageSource inSource, bool hitWeakSpot)
    {
        base.TookAHit(inDmg, inAttacker, inType, inSource, hitWeakSpot);

        // Base damage handling still runs for zero or negative hits; only the pain reaction and
        // armor stripping are skipped.
        if (inDmg <= 0)
            return;

        if (myState == StateList.Base)
        {
            if (!AmDead())
                PainReact();
        }


        //Destroy armor
        if (CurrentDestroyList != null && CurrentDestroyList.Count > 0)
        {
            // Trauma as a fraction of Health, which decides how many parts of the current list
            // should already be gone.
            float destroyPercent = myTrauma / Health;

            // Target count is ceil(fraction * parts in the list), so a heavy hit can
            // strip several parts in one call. Example: 4 parts, 0 shed, fraction 0.3 gives
            // ceil(1.2) = 2 parts removed.
            while (partsDestroyed < CurrentDestroyList.Count && Mathf.CeilToInt(destroyPercent * CurrentDestroyList.Count) > partsDestroyed)
            {
                lastDestroyPercent = destroyPercent;

                DestroyArmorPart(CurrentDestroyList[partsDestroyed]);
                partsDestroyed++;
            }
        }
    }

    public void PainReact()
    {
        // Hurt animation on layer 0, number picked by PriteVan.randNum(1, 2), plus an eye overlay
        // on layer 1; the boss is then stunned.
        myAnimator.SetLayerAnimationFade("Hurt" + PriteVan.randNum(1, 2), 0, 0.1f);
        myAnimator.SetLayerAnimationFade("EyesHurt", 1, 0.1f);
        SetState(StateList.Stun);
        PlayVoice(VoiceTypes.Pain, 999);
    }

    public override void LostACorpus()
    {
        base.LostACorpus();

        // The move to Destroy_Damage2 happens only on the break that leaves active corpus index 0
        // while Damage1 is current; otherwise the same list continues.
        if(CurrentDestroyList == Destroy_Damage1)
            if (Health_Manager.ReturnActiveCorpusIndex(this) == 0)
                CurrentDestroyList = Destroy_Damage2;

        // The counter restarts at zero, so the next list is stripped from its first entry.
        lastDestroyPercent = 0;
        partsDestroyed = 0;

        if (!AmDead())
        {
            PlayVoice(VoiceTypes.Angry, 999);
            myAnimator.SetLayerAnimationFade("Hurt3Corpus", 0, 0.1f);
            SetState(StateList.Stun);
        }
        else
        {
            PlayVoice(VoiceTypes.Death, 999, true, true);
        }
    }

    public override void KillMe(Target_Object inKiller, KillSource inSource)
    {
        base.KillMe(inKiller, inSource);

        CutsceneDead.enabled = true;
        CutsceneDead.gameObject.SetActive(true);

        // The achievement is checked only when a kill weapon is recorded and its card's full name
        // is exactly "Tusk".
        if (myKillWeapon != null && myKillWeapon.Data.myCard.FullName == "Tusk")
            Steam_Achievements.SetAchievement(Steam_Achievements.MPN_Achievements.Free_S_GestaltTusk);
    }


    /// <summary>
    /// Death-sequence hook: eye objects are hidden, the dead-eye layer is faded in and the linked
    /// lightning object is switched on.
    /// </summary>
    public void EyesSplode()
    {
        for (int i = 0; i < Eyes_Enable.Count; i++)
        {
            Eyes_Enable[i].SetActive(false);
        }
        myAnimator.SetLayerAnimationFade("EyesDead", 1, 0.1f);

        LinkedLightning.SetActive(true);
    }

    /// <summary>
    /// Swaps the intact head for its dead version by enabling and disabling the two object lists.
    /// It also hides the Destroy_Dead armor with the same particle handoff as damage stripping.
    /// </summary>
    public override void HeadSplode()
    {
        for (int i = 0; i < Enable_Dead.Count; i++)
        {
            Enable_Dead[i].SetActive(true);
        }
        for (int i = 0; i < Disable_Dead.Count; i++)
        {
            Disable_Dead[i].SetActive(false);
        }

        for (int i = 0; i < Destroy_Dead.Count; i++)
        {
            DestroyArmorPart(Destroy_Dead[i]);
        }

        Game_Manager.SlowMo(0.1f, 0.2f, 0.8f);

        Audio_Manager.PlaySound(HeadBurstSFX, myTransform.position, 1);

        Steam_Achievements.SetAchievement(Steam_Achievements.MPN_Achievements.Defeat_Gestalt_2);
    }

    public void HeadLand()
    {
        // Second impact of the death sequence, placed at DeadSlamPoint and reusing the DeadSlam
        // explosion card with the extra flags false and true.
        Bullet_Main.CreateAOE(DeadSlamPoint.position, Vector3.up, DeadSlam, myRoom, this, false, true);

        Audio_Manager.PlaySound("event:/Foley/Debris/Rocks and Boulders/Large Boulder Impacts", ReturnAimPoint_Head().position, 3);
        Cam_Main.CamShake(60, false);
        BreathEvent();
    }

    /// <summary>
    /// Animation event that ends the invincible phase; its parameters are not read. The local loop
    /// counters are named i2 to i5 because the parameter list already uses i.
    /// </summary>
    public void Event_DestroyHelmet(string s, int i, int e, bool b)
    {
        ChangeFaction(Factions.Nexus);

        for (int i2 = 0; i2 < Destroy_Bomb.Count; i2++)
        {
            DestroyArmorPart(Destroy_Bomb[i2]);
        }
        for (int i3 = 0; i3 < Enable_Bomb.Count; i3++)
        {
            Enable_Bomb[i3].enabled = true;
        }

        // From here on, TookAHit strips Destroy_Damage1 parts as trauma rises.
        CurrentDestroyList = Destroy_Damage1;

        EndInvincible();
        ConsiderForAttack = true;

        if (DisplayBossHealth)
            UI_Game.AddBoss(this);

        // After two blocks are broken, each block still unbroken is replaced by a fresh block
        // built from CorpusWeak.
        Health_Manager.BreakCorpus(this, 2);
        for (int i4 = 0; i4 < MyCorpusTrack.Length; i4++)
        {
            if (!MyCorpusTrack[i4].amBroken)
                MyCorpusTrack[i4] = new Health_Manager.CorpusBlock(CorpusWeak);
        }

        if (myHealthUI)
        {
            myHealthUI.InitCorpus();
            myHealthUI.FlashHit();
        }

        // Retagging makes the colliders count as character parts, reversing what Init set.
        for (int i5 = 0; i5 < HittableParts.Count; i5++)
        {
            HittableParts[i5].tag = "CharacterPart";
        }

        PainReact();

        Game_Manager.SlowMo(0.2f, 0.2f);
        AttractEnemyAttention(false);
        PlayVoice(VoiceTypes.Death, 999);
    }

    /// <summary>
    /// Hides the renderer and activates the first Effect_LinkToParticle found among its children,
    /// inactive ones included. Parts with no such child just vanish.
    /// </summary>
    void DestroyArmorPart(Renderer r)
    {
        r.enabled = false;
        Effect_LinkToParticle e = r.GetComponentInChildren<Effect_LinkToParticle>(true);
        if (e)
            e.ActivateMe();
    }
    #endregion
}
