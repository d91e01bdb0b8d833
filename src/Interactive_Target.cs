/*
 * Implements a shootable interactive object that builds up damage until it reaches Health, then
 * completes and removes every TargetPurpose it holds. Hits arrive through TargetLink_Interactive
 * components added to each hit collider and go to Contact. Contact filters each hit by source,
 * type, faction, weapon serial and UseCheck, then adds armor-adjusted damage, spawns effects,
 * advances the destruction-state visuals and updates a floating health bar. The first purpose's
 * Heal settings drive regeneration in Update. The component is enabled only while it holds
 * purposes, and an optional LinkedVessel is told about blocked hits, hits, lost states and death.
 */
using System.Collections.Generic;
using UnityEngine;


public class Interactive_Target : Interactive_Base
{
    public float DamageTaken { get; private set; }

    [Header("    INTERACTIVE  [TARGET]  ")] [Space(20)] public GameObject AimTarget;
    public GameObject IconPoint;
    [FMODUnity.EventRef] public string HitSound;
    [FMODUnity.EventRef] public string AdvanceStateSound;
    [FMODUnity.EventRef] public string DestroySound;
    [Space(10)] public Sprite Icon;
    public List<Collider> HitLocations = new List<Collider>();
    public List<GameObject> DestructionStates = new List<GameObject>();
    [Space(10)] public bool AllowSources;
    public List<DamageSource> DamageSources = new List<DamageSource>();
    public bool AllowTypes;
    public List<DamageType> DamageTypes = new List<DamageType>();
    public bool AllowFactions;
    public List<Factions> FactionsList = new List<Factions>();
    public string WeaponSerialNumber;
    [Space(10)] [Range(0, 99999)] public int Health = 10;
    public float ArmorValue;
    public float RangedDamageMult = 1;
    public bool DamageIrrelevant;
    public bool BarAlwaysOnScreen;
    public bool ShowDamageBar = true;
    public bool FlashColorOnHit;
    public bool failedShotsPassThrough;
    public bool AllBulletsPassThrough;
    public bool ResetOnNewPurpose;
    [TextArea(1, 3)] public string FailSayLine = "";
    public GameObject HitEffect;
    public GameObject CompletionEffect;
    public StatCard_Explosion Explosion;
    public Transform ExplodePoint;
    [HideInInspector] public bool AmDestroyed;
    [Space(10)] public List<TargetPurpose> allPurposes = new List<TargetPurpose>();
    [Header("	ARENA SIEGE MODE")] public Target_Object linkedTargetObject;

    /// <summary>
    /// Scaled scene time of the last accepted hit, -1 before any hit; it rejects a second hit at
    /// the same time and times the heal delay and bar dimming.
    /// </summary>
    private float myFrame_LastHit = -1;
    /// <summary>
    /// The bar color index is floor(2 × damage / Health): green below half damage, yellow from
    /// half, red only at full damage.
    /// </summary>
    private Color[] DamageColors = new Color[] { Color.green, Color.yellow, Color.red };
    FMOD.Studio.EventInstance sfx_Hit;
    /// <summary>
    /// Starts at -1 so the first UpdateDestructionState call in Init always applies a state.
    /// </summary>
    private int currentState = -1;
    public Vessel_Modded LinkedVessel { get; set; }

    protected override void Init()
    {
        myType_Target = this;

        base.Init();

        // Missing points fall back in a chain: AimTarget to this object, IconPoint to AimTarget,
        // ExplodePoint to this transform.
        if (!AimTarget)
        {
            AimTarget = gameObject;
        }
        if (!IconPoint)
        {
            IconPoint = AimTarget;
        }
        if (!ExplodePoint)
        {
            ExplodePoint = myTransform;
        }

        // Each hit collider gets its link here, and the target is added to its room's breakables.
        SetHitLocations();
        myRoom.myBreakables.Add(this);

        // Registering purposes also sets enabled from the purpose count, and
        // UpdateDestructionState then shows state 0 for zero damage.
        ApplyStartupPrograms();

        UpdateDestructionState();
    }

    private void Start()
    {
    }
    void Update()
    {
        if (myBar)
        {
            // Healing runs only when a bar exists, damage is above 0, the first purpose has Heal
            // with a positive Heal_Speed, and Heal_Wait × 60 scaled frames have passed since the
            // last hit.
            if (DamageTaken > 0 && allPurposes.Count > 0 && allPurposes[0].Heal && allPurposes[0].Heal_Speed > 0
                && PriteVan.ScaledTimerFrameReached(myFrame_LastHit, allPurposes[0].Heal_Wait * 60))
            {
                // Each Update removes timeScaled × fixedDeltaTime × Health / Heal_Speed; for
                // example Health 10, Heal_Speed 5, fixedDeltaTime 0.02 and timeScaled 1 remove
                // 0.04 per frame.
                DamageTaken = Mathf.MoveTowards(DamageTaken, 0, Game_Manager.timeScaled * Time.fixedDeltaTime * (Health / allPurposes[0].Heal_Speed));
                UpdateBar();
            }

            // Once damage is back to 0 and the bar reads full, the bar popup is ended.
            if (DamageTaken == 0 && myBar.BarFull())
            {
                myBar.EndPopup();
            }
        }
    }

    void OnEnable()
    {
        // The bar's visibility follows this component's enabled state, which SetUseable ties to
        // the purpose count.
        if (myBar)
        {
            myBar.gameObject.SetActive(true);
        }
    }
    void OnDisable()
    {
        if (myBar)
        {
            myBar.gameObject.SetActive(false);
        }
    }

    public bool ReturnHitWillFail(HitData inHit)
    {
        // True means reject the hit: target disabled, null hit, or a source, type or faction that
        // the filters refuse.
        if (!ReturnAmShootable() ||
            inHit == null ||
            !IsDamageSourceValid(inHit.myDamageSource) ||
            !IsDamageTypeValid(inHit.myDamageType) ||
            !IsFactionValid(inHit.myFaction))
        {
            return true;
        }

        // An empty WeaponSerialNumber accepts any weapon; otherwise the hit needs weapon stats
        // whose held weapon carries that serial.
        if (WeaponSerialNumber != ""
            && (inHit.myWeaponStats == null || inHit.myWeaponStats.LinkedHeld == null || !inHit.myWeaponStats.LinkedHeld.HasSerialNumber(WeaponSerialNumber)))
        {
            return true;
        }

        // A UseCheck callback, when set, gets the final say for the hit's source.
        if (UseCheck != null && !UseCheck.Invoke(inHit.mySource, this))
        {
            return true;
        }

        return false;
    }
    /// <summary>
    /// Shared filter rule: an empty list allows everything, otherwise the Allow flag makes it a
    /// whitelist (true) or a blacklist (false). Example: DamageSources [Melee] with AllowSources
    /// false rejects Melee and accepts Ranged.
    /// </summary>
    private bool IsDamageSourceValid(DamageSource inSource)
    {
        return DamageSources.Count == 0 || (DamageSources.Contains(inSource) == AllowSources);
    }
    private bool IsDamageTypeValid(DamageType inType)
    {
        return DamageTypes.Count == 0 || (DamageTypes.Contains(inType) == AllowTypes);
    }
    private bool IsFactionValid(Factions inFaction)
    {
        return FactionsList.Count == 0 || (FactionsList.Contains(inFaction) == AllowFactions);
    }
    /// <summary>
    /// Runs the same faction, source and type filters on a would-be user without a HitData. The
    /// source is Unarmed, then Melee, else Ranged, and the type comes from weapon slot 0's ranged
    /// or melee damage type; serial and UseCheck are not tested here.
    /// </summary>
    public override bool UserIsValid(Combatant_Base inSource)
    {
        if (!IsFactionValid(inSource.myFaction)) { return false; }

        if (!IsDamageSourceValid(inSource.AmUnarmed ? DamageSource.Unarmed : (inSource.AmMelee ? DamageSource.Melee : DamageSource.Ranged))) { return false; }

        if (!IsDamageTypeValid(inSource.AmRanged ? inSource.ReturnUsedWeapon(0).DamageType : inSource.ReturnUsedWeapon(0).MeleeDamageType)) { return false; }

        return true;
    }
    /// <summary>
    /// Returns whether this target stops the shot; false lets it pass through. The hit is ignored
    /// when there are no purposes, the component is disabled, or a hit already landed at this
    /// scaled time, which keeps several hit colliders from counting one shot twice.
    /// </summary>
    public bool Contact(HitData inHit)
    {
        if (allPurposes.Count == 0 || !enabled || myFrame_LastHit == Game_Manager.timeInSceneScaled) { return false; }

        // On a rejected hit, a player source may speak FailSayLine and the vessel is told; the
        // shot is stopped unless failedShotsPassThrough is set.
        if (ReturnHitWillFail(inHit))
        {
            if (FailSayLine != "" && inHit.mySource && inHit.mySource.amPlayer)
            {
                inHit.mySource.myType_Combatant.SpeakLine(FailSayLine, 20);
            }

            if (LinkedVessel)
            {
                LinkedVessel.StoppedAHit(inHit.mySource);
            }

            return !failedShotsPassThrough;
        }
        
        // With DamageIrrelevant each accepted hit adds 1, so Health becomes a hit count.
        if (DamageIrrelevant)
        {
            DamageTaken++;
        }
        else
        {
            // Damage is reduced by armor, multiplied by RangedDamageMult for ranged hits and
            // capped at Health, so ReturnAmDestroyed's >= test lands exactly. Example: Health 10,
            // 8 taken, 5 after armor gives 10.
            DamageTaken = Mathf.Min(Health, DamageTaken + Combat_CharacterHit.ReturnDamageAfterArmor(inHit.myDamage, inHit.myArmorPiercing, ArmorValue, 0f) * (inHit.myDamageSource == DamageSource.Ranged ? RangedDamageMult : 1));
        }
        Audio_Manager.PlaySound_ReplacePrevious(ref sfx_Hit, HitSound, inHit.myHitLocation, 1f);
        if (inHit.myWeaponStats != null && inHit.myDamageSource == DamageSource.Melee)
        {
            Weapon_Stats.PlaySound(inHit.myWeaponStats, WeaponSounds.Hit);
        }

        if (HitEffect)
        {
            Instantiate(HitEffect, inHit.myHitLocation + inHit.myNormal * 0.1f, Quaternion.LookRotation(inHit.myNormal));
        }

        UpdateDestructionState(inHit.mySource);

        // Stamped after the destruction-state update and before the bar update, so the bar's
        // dimming is timed from this hit.
        myFrame_LastHit = Game_Manager.timeInSceneScaled;

        if (ShowDamageBar)
        {
            if (!myBar)
            {
                // The bar is created on the first accepted hit, anchored three units above
                // ExplodePoint, and set full so lerpBarFill can animate it down.
                myBar = (Popup.Popup_ProgressBar)UI_Popup.CreatePopup(UI_Popup.PopupType.ProgressBar, ExplodePoint ? ExplodePoint : myTransform, myRoom, null, "", 1, 1, Vector3.up * 3);
                myBar.lerpBarFill = 0.2f;
                myBar.SetBarFill(1);
                myBar.mustBeVisible = BarAlwaysOnScreen;
            }
            UpdateBar();

            myBar.FlashColor(new Color(1.5f, 0.65f, 0.65f));
        }

        // Each hit has one outcome: destruction, else a vessel hit notice, else an optional yellow
        // flash while damage is below Health.
        if (ReturnAmDestroyed())//if destroyed, call destroyed
        {
            TargetDestroyed(inHit.mySource);
        }
        else if (LinkedVessel)
        {
            LinkedVessel.TookAHit(inHit.mySource);
        }
        else if (FlashColorOnHit && DamageTaken < Health)
        {
            FlashColor(Color.yellow * 0.33f, 15, 1);
        }

        // An accepted hit stops the shot, except ranged hits when AllBulletsPassThrough is set.
        return !(AllBulletsPassThrough && inHit.myDamageSource == DamageSource.Ranged);
    }

    public void HealAmount(float inHealAmount)
    {
        // Flashes white only when there was damage to heal; the result is held at 0 or more.
        if (DamageTaken > 0)
        {
            FlashColor(Color.white, 60, 1);
        }

        DamageTaken = Mathf.Max(0, DamageTaken - inHealAmount);

        if (myBar)
        {
            UpdateBar();
        }
    }
    public void Heal(float inHealPercent)
    {
        // Heals a fraction of Health: 0.25 on Health 20 heals 5.
        HealAmount(Health * inHealPercent);
    }

    protected void UpdateBar()
    {
        // Reads allPurposes[0], so at least one purpose must exist. The dimming weight is the cube
        // of (time since the last hit ÷ Heal_Wait), halved in the lerp toward a half-darkened
        // color.
        float timeSinceFlash = (allPurposes[0].Heal_Wait <= 0) ? 0 : Mathf.Pow(PriteVan.ScaledTimeSinceFrame(myFrame_LastHit) * Time.fixedDeltaTime / allPurposes[0].Heal_Wait, 3);
        var curColor = DamageColors[Mathf.FloorToInt((DamageColors.Length - 1) * (DamageTaken / Health))];
        // The fill is 1 − damage / Health + 0.01; for example, 5 damage of 10 gives 0.51.
        myBar.UpdateBar(1 - (DamageTaken / Health) + 0.01f, Color.Lerp(curColor, Color.Lerp(curColor, Color.black, 0.5f), timeSinceFlash / 2));
    }

    public void TargetDestroyed(Target_Object inDestroyer = null)
    {
        // Completes, pops up text for and ends purposes from the front; EndPurpose removes each
        // one from the list, which is what ends the loop.
        while (allPurposes.Count > 0)
        {
            allPurposes[0].CompleteMe(inDestroyer);
            PopupTextOnComplete(allPurposes[0], AimTarget ? AimTarget.transform : myTransform);
            EndPurpose(allPurposes[0]);
        }

        // After the purposes are gone, the steps run in order: explosion, effect, bar, loot,
        // sound, completion callback, path reset, quest marker and vessel death.
        AmDestroyed = true;

        if (Explosion)
        {
            Bullet_Main.CreateAOE(ExplodePoint.position, ExplodePoint.forward, Explosion, myRoom, null);
        }
        if (CompletionEffect)
        {
            Instantiate(CompletionEffect, ExplodePoint.position, Quaternion.LookRotation(ExplodePoint.forward));
        }


        if (myBar)
        {
            myBar.EndPopup();
        }

        if (myLinkedLocker)
        {
            myLinkedLocker.GenerateLoot(true);
        }

        Audio_Manager.PlaySound(DestroySound, this);

        CompletionAction?.Invoke(inDestroyer, this);

        if (ResetPathNodesAfterUse)
        {
            myRoom.ResetAllNodePaths();
        }

        CheckForAndResolveQuestMarker();

        if (LinkedVessel)
        {
            LinkedVessel.Died(inDestroyer);
        }
    }
    public bool ReturnAmDestroyed()
    {
        return DamageTaken >= Health;
    }

    public bool ReturnAmShootable()
    {
        return enabled;
    }

    public void UpdateDestructionState(Target_Object inSource = null)
    {
        // The state index is floor((count − 1) × damage / Health), so the last state shows only at
        // full damage; with 4 states and 5 of 10 damage the index is 1, and with no states it is
        // 0.
        int newState = Mathf.FloorToInt(Mathf.Max(0, DestructionStates.Count - 1) * (DamageTaken / Health));
        if (newState == currentState)
        {
            return;
        }

        // With a vessel and a known source, each state passed counts as one lost corpus; a jump
        // from 0 to 2 reports two.
        if (LinkedVessel && newState > currentState && inSource)
        {
            for (int i = currentState; i < newState; i++)
            {
                LinkedVessel.LostCorpus(inSource);
            }
        }

        currentState = newState;

        // Only the current state's object is active; null entries are skipped.
        for (int i = 0; i < DestructionStates.Count; i++)
        {
            if (DestructionStates[i])
            {
                DestructionStates[i].SetActive(i == currentState);
            }
        }
        // The advance sound is skipped on the destroying hit, leaving DestroySound to play.
        if (!ReturnAmDestroyed())
        {
            Audio_Manager.PlaySound(AdvanceStateSound, this);
        }
    }

    public override void ApplyStartupPrograms()
    {
        for (int i = 0; i < allPurposes.Count; i++)
        {
            RegisterPurpose(allPurposes[i]);
        }
        SetUseable();
    }
    public override void AddPurpose(EventPurpose inPurpose)
    {
        allPurposes.Add(inPurpose as TargetPurpose);
        RegisterPurpose(inPurpose as TargetPurpose);
        SetUseable();

        // With ResetOnNewPurpose, a new purpose restores full health and the first destruction
        // state, so the target can be destroyed again.
        if (ResetOnNewPurpose)
        {
            DamageTaken = 0;
            AmDestroyed = false;
            UpdateDestructionState();
            CheckResetStagingGround();
        }

        if (ResetPathNodesAfterUse)
        {
            myRoom.ResetAllNodePaths();
        }
    }
    public override void SetUseable()
    {
        // Enabled exactly while purposes remain, which gates Contact, Update and, through OnEnable
        // and OnDisable, the bar.
        enabled = allPurposes.Count > 0;

        if (enabled)
        {
            AssignQuestIcon(IconPoint.transform, Icon);
        }
        else
        {
            RemoveQuestIcon();
        }

        SetObjectsEnabledByUseable(enabled);
    }
    public override void EndPurpose(EventPurpose inPurpose)
    {
        // Base cleanup runs first, then removal; removing the last purpose disables the target.
        base.EndPurpose(inPurpose);
        allPurposes.Remove(inPurpose as TargetPurpose);
        SetUseable();
    }
    public override bool ReturnAmInteractable()
    {
        return enabled && allPurposes.Count > 0;
    }
    public override Vector3 ReturnInteractPoint()
    {
        return Position;
    }
    public void SetHitLocations()
    {
        // With no configured hit colliders, the object's own collider is used; each hit collider
        // gets a TargetLink_Interactive that forwards hits to Contact.
        if (HitLocations.Count == 0)
        {
            if (myCollider)
            {
                HitLocations.Add(myCollider);
            }
            else
            {
                Debug.LogWarning(name + " has no Colliders or Hit Targets, and cannot be used!");
            }
        }

        for (int i = 0; i < HitLocations.Count; i++)
        {
            HitLocations[i].gameObject.AddComponent<TargetLink_Interactive>().Init(this);
        }
    }

    /// <summary>
    /// Claimed while the linked arena target has any claimants; AmClaimedBy also requires the
    /// checker's controller to be among them.
    /// </summary>
    public override bool AmClaimed()
    {
        return linkedTargetObject && linkedTargetObject.myTargetClaimer.myClaimants.Count > 0;
    }
    public override bool AmClaimedBy(Target_Object inChecker)
    {
        return AmClaimed() && linkedTargetObject.myTargetClaimer.myClaimants.Contains(inChecker.myController);
    }
}
