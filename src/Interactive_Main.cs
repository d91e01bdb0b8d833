/*
 * Runs a usable world object that keeps a priority-sorted list of purposes and acts on the top
 * one, either at once or as a hold-to-fill timer. TryUseMe checks the user and sets up the user's
 * animation, alignment and IK. It then calls UseOccurs directly, or leaves that call to the user's
 * animation. UseOccurs takes any keycard and calls ContinueUsingInteractive, which completes the
 * use once progress reaches the purpose's goal. InteractionFinished then runs the purpose's auto
 * event, completes the purpose and re-sorts the list, while UpdateFunction grows or decays
 * progress each frame and draws the bar. The open/closed state, the component's enabled flag and
 * the quest icon follow from the purpose list through ToggleAnimatorBool and SetUseable.
 */
using System.Collections.Generic;
using UnityEngine;

public class Interactive_Main : Interactive_Base
{
    [Header("\tINTERACTIVE DETAILS")]
    [Space(20)]
    public bool StartOpen = false;
    /// <summary>
    /// Init falls back to this GameObject. Used as the IK grab target, the facing target when not
    /// snapping, and the anchor for failure popups and success bursts.
    /// </summary>
    public GameObject myGrabPoint;
    /// <summary>
    /// When set, this becomes myUsePoint and the snap target in TryUseMe. Init clears
    /// alignToSynchPoint when it is missing.
    /// </summary>
    public GameObject mySynchPoint;
    /// <summary>
    /// Anchor for the progress bar and the quest icon. Init defaults it to the grab point's
    /// transform.
    /// </summary>
    public Transform myUIPoint;
    /// <summary>
    /// First choice of anchor for the completion popup in InteractionFinished, ahead of the grab
    /// point and this object's own transform.
    /// </summary>
    public Transform myReadPoint;
    [Header("\tUSAGE")]
    public float interactRange = 3f;

    /// <summary>
    /// The AmOpen setter activates these while open, and EnabledWhenClosed gets the opposite. Every
    /// entry must be non-null, because the setter calls SetActive on each one without a check.
    /// </summary>
    public List<GameObject> EnabledWhenOpen = new List<GameObject>();
    public List<GameObject> EnabledWhenClosed = new List<GameObject>();


    [Space(10)]
    public Combatant_Character myUser;
    /// <summary>
    /// Survives myUser being cleared, so InteractionFinished can still hand the auto event and the
    /// completion to the character who started the use. For example, ContinueUsingInteractive nulls
    /// myUser before an animation-driven finish.
    /// </summary>
    protected Combatant_Character myLastUser = null;
    /// <summary>
    /// Scene time of the last UseOccurs. An equal value blocks a second call in the same tick.
    /// ReturnAmHighlightable hides the object until scene time is more than 30 past this value.
    /// </summary>
    protected float myFrame_LastUsed;

    /// <summary>
    /// Applied to the user as a Stun override for instant purposes, while UseAnimation_Loop is the
    /// Interact override for timed ones. If the needed clip is missing, the user's direction keys
    /// are locked instead.
    /// </summary>
    public AnimationClip UseAnimation_Single;
    public AnimationClip UseAnimation_Loop;

    [Header("\tSELECTION")]
    public List<GameObject> EnableWhenSelected = new List<GameObject>();
    public List<GameObject> EnableWhenSelected_Fail = new List<GameObject>();
    public List<GameObject> DisableWhenSelected = new List<GameObject>();

    /// <summary>
    /// SetHighlightText replaces this with the current purpose's highlight text.
    /// ReturnHasUseDescription tests it against the empty string.
    /// </summary>
    protected string selectDescription = "Use";
    /// <summary>
    /// SetHighlightText sets this to "HOLD" for timed purposes and to empty for instant ones.
    /// ReturnUseString joins it with selectDescription, so a description of "Hack" gives "HOLD to
    /// Hack".
    /// </summary>
    protected string useInstructionString = "";

    /// <summary>
    /// Progress stages. UpdateUseStates keeps at most one entry active, the one whose index matches
    /// the current stage.
    /// </summary>
    public List<GameObject> useStates = new List<GameObject>();

    /// <summary>
    /// Scrubbed to the use progress at speed 0 instead of playing freely. Init refuses to adopt an
    /// animator from this list as myAnimator.
    /// </summary>
    public List<Animator> UseAnimators = new List<Animator>();

    [Header("\tBOOLS")]
    [Space(10)]
    [Tooltip("NON-CONTINUOUS ONLY! If false, Interactive fires its UseMe() event the moment player interacts. Animation will still play. If True, the current Purpose will not advance until the Animation tells it to.")]
    public bool WaitForUserAnimation = false;
    [Tooltip("If false, my Purpose will fire off the moment the character commands it to (either press E, or from his Animation). If True, my animation will dictate when to proceed instead.")]
    public bool WaitForMyAnimation = false;
    [Tooltip("If false, Animator is on all the time (like the lid to a chest). If true, Animator turns off when there are no more useable purposes, and on again when there are. Ex: Helicopter shouldnt be visible anymore.")]
    public bool AnimatorDisabledWhenNotArmed = false;
    [Tooltip("If false, interactive turns OPEN and CLOSED as normal. If true, stay CLOSED until out of purposes, and only OPEN then. Ex: Laptop open until out of purposes.")]
    public bool StayClosedUntilNoPurposes = false;
    [Tooltip("If true, hand IK will start immediately on use of interactive, rather than wait for an event to occur in the animation (if any at all).")]
    public bool startIKonUse = false;
    [Tooltip("If true, hand will keep snapped to contact point until released elsewhere (end of animation, for example)")]
    public bool lingerIK = false;
    [Tooltip("If true, your character will jump to the assigned Synch Point's position and facing on use. For UseMethods.Continuous interactives, this is a constant Synching. For UseMethods.Instantaneous, this is just a facing and position shift.")]
    [Space(10)]
    public bool alignToSynchPoint = true;

    [Header("\tAUDIO")]
    [Space(10)]
    [FMODUnity.EventRef]
    public string useSound;
    [FMODUnity.EventRef]
    public string doneSound;
    [FMODUnity.EventRef]
    public string cancelSound;
    [Space(10)]
    public bool currentBeingUsed = false;
    /// <summary>
    /// Progress toward the purpose's time goal. The value 9999 marks a completed use, and UseOccurs
    /// resets it to 0. UserIsValid checks the keycard only while this is exactly 0, so a partly
    /// filled bar resumes without the keycard.
    /// </summary>
    float useTime = 0;
    /// <summary>
    /// Scene time at which UpdateFunction found the user missing. Both the decay delay and the bar
    /// colour are measured from it.
    /// </summary>
    float releasedFrame = 0;
    /// <summary>
    /// Starts at -1, so the first UpdateUseStates call always writes the useStates flags.
    /// </summary>
    int currentUseState = -1;
    /// <summary>
    /// Normally allPurposes[0] after RefreshPurposeList. While it is null, CanBeUsed, UserIsValid
    /// and ReturnAmInteractable all fail, and UpdateFunction only closes the bar.
    /// </summary>
    [HideInInspector] private InteractivePurpose currentPurpose;

    [Header("\tRESTRICTIONS")]
    [Space(10)]
    public bool PlayerOnly = false;
    /// <summary>
    /// Lets HaveActivePurpose count a locked top purpose, which keeps the component enabled in
    /// SetUseable. UserIsValid still rejects a locked current purpose.
    /// </summary>
    public bool UseableIfLocked = false;
    [Tooltip("If TRUE, this object isn't even usable if you don't qualify.")]
    public bool CannotUseIfUnqualified = false;
    [Tooltip("If TRUE, then Vocations and Character requirements are only checked if SOMEONE in the team has them. If no one does, the checks pass automatically.")]
    public bool OptionalVocCharReq = false;

    /// <summary>
    /// An empty list means no character restriction. Init removes nulls, and
    /// ValidReqCheck_Character matches each card's name against the user's card name.
    /// </summary>
    [Space(5)]
    public List<StatCard_Character> Restriction_AllowedCharacters = new List<StatCard_Character>();
    public VocationList Required_Vocation = VocationList.NONE;
    [Space(5)]
    public StatCard_Item Restriction_Keycard;
    /// <summary>
    /// When true, UseOccurs takes the keycard from the user's hand or from the squad inventory.
    /// Taking it from the inventory also clears Restriction_Keycard, so later uses need no keycard.
    /// </summary>
    public bool RemoveKeycardOnUse = true;
    [Space(5)]
    public string RestrictionMessage = "";
    public string RequirementMessage = "";

    [FMODUnity.EventRef]
    public string failSound = "event:/Menu Sounds/Blips For Squad/ERROR";

    [Header("\tON COMPLETION")]
    [Space(10)]
    public List<GameObject> doneCreate = new List<GameObject>();

    /// <summary>
    /// Kept sorted by InteractivePurpose.SortByPriority. Index 0 is the one that becomes
    /// currentPurpose.
    /// </summary>
    [Header("\tINTERACTIVE PURPOSES")]
    [Space(10)]
    public List<InteractivePurpose> allPurposes = new List<InteractivePurpose>();

    /// <summary>
    /// Set in OnDisable, so OnEnable re-applies the animator pose only after this GameObject itself
    /// was deactivated.
    /// </summary>
    bool gameObjectWasDisabled = false;
    /// <summary>
    /// While this popup still exists, FailUse returns at once. This keeps repeated failed attempts
    /// from stacking popups and sounds.
    /// </summary>
    private Popup.Popup_Base failurePopup;
    [Header("\tCONTINUOUS-USE ONLY")]
    [Space(10)]
    public List<GameObject> useEnable = new List<GameObject>();
    public List<GameObject> useDisable = new List<GameObject>();
    public List<ParticleSystem> useParticle = new List<ParticleSystem>();
    [HideInInspector]
    public bool forceAllowInteract = false;
    /// <summary>
    /// Kept as a field, so that with no current purpose UpdateUseStates reapplies the last computed
    /// stage.
    /// </summary>
    private int newUseState;

    /// <summary>
    /// Values are explicit and gapped. RunAutoEvent returns false for None and for any value
    /// without a case.
    /// </summary>
    public enum InteractiveEvents //Interactives CAN have other actions associated with another script
    {
        None = 0,
        ColorPicker = 3,
        Storage = 4,
        Workbench = 5,
        Ammo = 6,
        Hire = 7,
        Locker = 8,
        Heal = 9,
        KillUser = 10,
        AmmoNexus = 11,
        AmmoGrenades = 12,
        SkillTrain = 13,
        FacePicker = 14,
        GibUser = 15,
        Wandbench = 16,

        Arena_StartWaves = 30,
        Arena_LevelSelect = 31,
        Arena_Imprint = 32,

        Int_SpawnUnit = 50,
        Int_SpawnWeapon = 51,
        Int_PlayCharacter = 52,
        Int_Music = 53,
        Int_ClearAll = 54,
        Int_Stages = 55,
        Int_Difficulty = 56,

        Story_LevelSelect = 70,

        Holiday = 100,
    }

    #region Init
    void Start()
    {
        // Sets up use states, registers with the room and purposes, and applies the starting open
        // pose.
        PostInit();
    }

    void Update()
    {
        UpdateFunction();
    }

    /// <summary>
    /// In addition to the base DeSpawn method, also remove self from room interactive list
    /// </summary>
    public override void DeSpawn()
    {
        // Removes this object from its room's interactive list before the base DeSpawn runs.
        if (myRoom)
        {
            myRoom.RemoveInteractive(this);
        }
        base.DeSpawn();
    }

    protected override void Init()
        {
            myType_Main = this;
            base.Init();
            // Runs after base.Init. A missing synch point switches snapping off for good.
            alignToSynchPoint &= mySynchPoint != null;

            // A sibling Animator is adopted only if it is not one of the UseAnimators. Those
            // animators are scrubbed by progress and would otherwise also receive the open/close
            // ToggleMe bool.
            if (!myAnimator)
            {
                myAnimator = GetComponent<Animator>();
                if (myAnimator && UseAnimators.Contains(myAnimator))
                {
                    myAnimator = null;
                }
            }

            // The grab point must exist before myUIPoint can default to it, and later code
            // dereferences myGrabPoint directly.
            if (!myGrabPoint)
            {
                myGrabPoint = gameObject;
            }

            if (!myUIPoint)
            {
                myUIPoint = myGrabPoint.transform;
            }

            // Clears null entries, so the Count > 0 test in UserIsValid reflects only real
            // restrictions.
            Restriction_AllowedCharacters.RemoveAll(o => o == null);

            // Preference for the use point: synch point first, then grab point, then this object's
            // own transform.
            myUsePoint = mySynchPoint ? mySynchPoint.transform : myGrabPoint ? myGrabPoint.transform : myTransform;
        }

    protected void PostInit()
        {
            // Order matters. Use states, animators and usage objects are reset before the purposes
            // are registered. ApplyStartupPrograms then picks the current purpose, and the open
            // pose is set last so it reflects the final purpose count.
            UpdateUseStates();
            PauseUseAnimators();
            SetObjectsEnabledByUsage(false);
            // myRoom must already be set here, because it is dereferenced without a check.
            myRoom.AddInteractive(this);
            ApplyStartupPrograms();

            if (myAnimator)
            {
                AmOpen = ReturnAnimatorOpenState(StartOpen);
                // Plays the target state at normalized time 1 and evaluates it with zero delta, so
                // the object appears fully open or closed rather than animating toward that state.
                myAnimator.Play(AmOpen ? "Open" : "Closed", 0, 1f);
                myAnimator.SetBool("ToggleMe", AmOpen);
                myAnimator.Update(0f);
            }
            else
            {
                AmOpen = StartOpen;
            }
        }

    /// <summary>
    /// Example: with StayClosedUntilNoPurposes set and two purposes left, a request for closed
    /// returns open. With no purposes left, it returns closed.
    /// </summary>
    bool ReturnAnimatorOpenState(bool inOpen)
    {
        if (StayClosedUntilNoPurposes)
        {
            inOpen = allPurposes.Count > 0;
        }
        return inOpen;
    }

    #endregion Init

    // Update is called once per frame
    protected virtual void UpdateFunction()
    {
        // Runs each frame. A use marked ongoing but with no user means the hold ended, so usage
        // objects are hidden, the cancel sound plays, animators freeze and releasedFrame is
        // stamped so the decay delay counts from now.
        if (currentBeingUsed && myUser == null)
        {
            SetObjectsEnabledByUsage(false);
            PlayUsageSound(cancelSound);
            PauseUseAnimators();
            currentBeingUsed = false;
            releasedFrame = Game_Manager.timeInSceneScaled;
        }
        if (currentPurpose == null)
        {
            if (myBar)
            {
                myBar.EndPopup();
            }
            return;
        }

        if (myUser != null)
        {
            // While held, progress grows by timeScaled × fixedDeltaTime and is clamped between the
            // purpose's start bonus and its goal. With timeScaled 1, fixedDeltaTime 0.02 and a
            // goal of 3, filling takes 150 frames, and fewer with a start bonus.
            useTime += Game_Manager.timeScaled * Time.fixedDeltaTime;
            useTime = Mathf.Clamp(useTime, currentPurpose.Get_StartBonus, currentPurpose.Get_TimeGoal);
        }
        else if (useTime > 0 && currentPurpose.Get_TimeDelay > 0 && Game_Manager.timeInSceneScaled - releasedFrame > currentPurpose.Get_TimeDelay / Time.fixedDeltaTime && useTime < currentPurpose.Get_TimeGoal)
        {
            // Decay starts only when progress is partial, the purpose has a delay, and elapsed
            // scene time since release exceeds TimeDelay / fixedDeltaTime. A delay of 0.5 with
            // 0.02 needs more than 25. A TimeDisuse of 0 or less then wipes progress at once.
            if (currentPurpose.Get_TimeDisuse <= 0)
            {
                useTime = 0;
            }
            else
            {
                // Otherwise progress drains at goal/TimeDisuse times the fill rate, so a full bar
                // empties over TimeDisuse. With a goal of 4 and a disuse of 2, the bar drains
                // twice as fast as it fills.
                useTime -= Game_Manager.timeScaled * Time.fixedDeltaTime * (currentPurpose.Get_TimeGoal / currentPurpose.Get_TimeDisuse);
                useTime = Mathf.Max(0f, useTime);
                UpdateUseStates();
                if (useTime == 0)
                {
                    PauseUseAnimators();
                }
            }
        }

        if (myBar)
        {
            if (useTime <= 0 || currentPurpose == null)
            {
                myBar.EndPopup();
            }
            else
            {
                // After release, the bar colour goes from grey to red as the delay runs out, using
                // the cube of the elapsed fraction. Halfway through the delay gives 0.125, which
                // is still mostly grey.
                float colorPct = currentPurpose.Get_TimeDelay <= 0 ? 0 :
                    Mathf.Pow((Game_Manager.timeInSceneScaled - releasedFrame) * Time.fixedDeltaTime / currentPurpose.Get_TimeDelay, 3);
                // While held, the bar is green, or red when BarFillIsBad is set.
                Color tC = myUser != null ? (BarFillIsBad ? Color.red : Color.green) : Color.Lerp(Color.grey, Color.red, colorPct);

                myBar.UpdateBar(useTime / currentPurpose.Get_TimeGoal, tC);
            }

        }
        // Drops the user once the character has moved to another interactive. On the next frame
        // this triggers the cancel branch above.
        if (myUser && myUser.currentInteractive != this)
        {
            myUser = null;
        }
    }

    /// <summary>
    /// After the GameObject itself was reactivated, re-applies the same instant open or closed pose
    /// as PostInit.
    /// </summary>
    private void OnEnable()
    {
        if (gameObjectWasDisabled && myAnimator)
        {
            AmOpen = ReturnAnimatorOpenState(StartOpen);
            myAnimator.Play(AmOpen ? "Open" : "Closed", 0, 1f);
            myAnimator.SetBool("ToggleMe", AmOpen);
            myAnimator.Update(0f);
        }
        else
        {
            // Otherwise, such as on the first enable or when only the component was toggled,
            // AmOpen comes straight from StartOpen without the purpose override.
            AmOpen = StartOpen;
        }
    }

    private void OnDisable()
    {

        // activeSelf is false only when this GameObject itself was deactivated. It stays true when
        // just the component or a parent was turned off.
        gameObjectWasDisabled = !gameObject.activeSelf;
        // The user is detached unless only the component or a parent was turned off while an
        // instant purpose has lingerIK set.
        if (gameObjectWasDisabled || ReturnAmContinuousUse() || !lingerIK)
        {
            if (myUser && myUser.currentInteractive == this)
            {
                myUser.DetachFromInteractive();
            }
        }
        if (myBar)
        {
            myBar.EndPopup();
        }
        myUser = null;
    }

    public void PlayUsageSound(string inSound)
    {
        if (inSound == null || inSound == "")
        {
            return;
        }

        Audio_Manager.PlaySound(inSound, transform.position, 1);
    }

    #region Using
    public override void TryUseMe(Combatant_Character inChar)
    {
        // Validation runs with notices on, so a failed attempt shows the matching message and the
        // fail sound.
        if (!UserIsValid(inChar, true) || !CanBeUsed(inChar))
        {
            return;
        }
        inChar.currentInteractive = this;
        currentBeingUsed = true;
        // From here the object is claimed for this character: CanBeUsed now turns away others, and
        // UpdateFunction drops myUser once the character's currentInteractive moves elsewhere.
        myUser = myLastUser = inChar;
        StateList newState = StateList.NONE;

        Catalog_Animations.OverrideStates animOverrideState;
        AnimationClip animClip = null;

        // Timed purposes loop the Interact state, while instant ones play a single clip through
        // the Stun state with StunAction.Interact.
        if (ReturnAmContinuousUse())
        {
            newState = StateList.Interact;
            animOverrideState = Catalog_Animations.OverrideStates.Interact;
            animClip = UseAnimation_Loop;
        }
        else
        {
            newState = StateList.Stun;
            animOverrideState = Catalog_Animations.OverrideStates.Stun;
            animClip = UseAnimation_Single;
        }

        if (animClip)
        {
            Catalog_Animations.ApplyAnimationFromClip(inChar, animClip, animOverrideState, true);
            inChar.myStunAction = StunAction.Interact;
            inChar.SetState(newState);
        }
        else
        {
            inChar.myController.LockDirectionKeys();
        }

        // SetSnap's third argument is true for instant purposes and false for timed ones.
        if (alignToSynchPoint && mySynchPoint)
        {
            inChar.SetSnap(mySynchPoint.transform, 10, !ReturnAmContinuousUse());
        }
        else
        {
            // Without snapping, the character only turns to face the grab point, falling back to
            // the synch point and then this object's own transform.
            inChar.myAnimator.SetFacingGoal((myGrabPoint ? myGrabPoint.transform : mySynchPoint ? mySynchPoint.transform : myTransform).position - inChar.myTransform.position);
        }
        inChar.StopMoving();

        // There are three outcomes: start IK first; call UseOccurs now; or, for an instant purpose
        // with WaitForUserAnimation, wait for the user's animation to call UseOccurs. Timed
        // purposes always start at once unless startIKonUse is set.
        if (startIKonUse)
        {
            inChar.BeginGrabProcess(myGrabPoint.transform, Combatant_Character.GrabList.Interactive);
        }
        else if (!WaitForUserAnimation || ReturnAmContinuousUse())
        {
            UseOccurs(inChar);
        }
    }
    /// <summary>
    /// Called only after character has started moving towards it, and continued near it. 
    /// If WaitForUserAnimation is false, called the moment the character triggers the usage.
    /// Else, the character's animation decides when this function is called.
    /// </summary>
    public void UseOccurs(Combatant_Character inChar)
    {
        // Checks again without notices, since this may run later from an animation when conditions
        // have changed. The time-stamp test stops a second caller in the same tick.
        if (!UserIsValid(inChar) || !CanBeUsed(inChar) || myFrame_LastUsed == Game_Manager.timeInSceneScaled)
        {
            return; //Two different things are running this? Only run it once. + don't run in negative circumstances
        }

        ConsumeKeycard(inChar);
        myFrame_LastUsed = Game_Manager.timeInSceneScaled;

        // 9999 is the completion marker set by ContinueUsingInteractive, so a new use starts from
        // zero.
        if (useTime == 9999f)
        {
            useTime = 0f;
        }
        // A progress bar is created once for timed purposes, labelled with the purpose's use text
        // followed by "...".
        if (!myBar && ReturnAmContinuousUse())
        {
            myBar = (Popup.Popup_ProgressBar)UI_Popup.CreatePopup(UI_Popup.PopupType.ProgressBar, myUIPoint, myRoom, myUser, currentPurpose.Get_TextUse + "...", 1, 1, Vector3.up);
            myBar.SetBarFill(0);
        }

        // For instant purposes this completes at once. For timed ones it returns early until
        // useTime reaches the goal.
        ContinueUsingInteractive();
        SetObjectsEnabledByUsage(true);
        SetUseable();
        PlayUsageSound(useSound);

        CheckForAndResolveQuestMarker();

        // StartUseAction is an optional listener, invoked only when assigned.
        StartUseAction?.Invoke(inChar, this);
    }

    public void ContinueUsingInteractive()
    {
        if (ReturnAmContinuousUse())
        {
            currentBeingUsed = true;
        }
        UpdateUseStates();
        // && binds tighter than ||, so this returns when there is no purpose, or when the purpose
        // is timed and short of its goal.
        if (currentPurpose == null || ReturnAmContinuousUse() && useTime < currentPurpose.Get_TimeGoal)
        {
            return;
        }
        if (myBar)
        {
            myBar.EndPopup();
        }
        // Marks completion. UseOccurs then restarts from zero, and the decay branch in
        // UpdateFunction, which needs useTime below the goal, leaves it alone.
        useTime = 9999;
        SetObjectsEnabledByUsage(false);
        PlayUsageSound(doneSound);
        // With WaitForMyAnimation, InteractionFinished is left for another caller, and only the
        // open/closed toggle happens here.
        if (!WaitForMyAnimation)
        {
            InteractionFinished();
        }
        if (myAnimator)
        {
            ToggleAnimatorBool();
        }
        else
        {
            AmOpen = !AmOpen;
        }

        // Under WaitForMyAnimation, SetUseable disables the component while ToggleMe is true,
        // which blocks reuse until the bool is cleared.
        if (WaitForMyAnimation)
        {
            SetUseable();
        }
        // Timed uses always release the user. Instant ones release unless waiting on this object's
        // animation or lingering IK.
        if (ReturnAmContinuousUse() || !WaitForMyAnimation && !lingerIK)
        {
            myUser?.myType_Character.DetachFromInteractive();
        }
        myUser = null;
    }

    /// <summary>
    /// Plays the done sound and closes through the animator. Without an animator, only the sound
    /// plays.
    /// </summary>
    public void ForceClose()
    {
        PlayUsageSound(doneSound);
        if (myAnimator)
        {
            ToggleAnimatorBool(false);
        }
    }

    public void UpdateUseStates()
    {
        if (currentPurpose != null)
        {
            if (ReturnAmContinuousUse())
            {
                // The stage index scales progress to the list size. With 5 stages and useTime 1.5
                // of a goal of 3, the index is round(4 × 0.5) = 2.
                newUseState = Mathf.RoundToInt(Mathf.Max(0, useStates.Count - 1) * (useTime / currentPurpose.Get_TimeGoal));
                UpdateAndPlayUseAnimators(useTime / currentPurpose.Get_TimeGoal);
            }
            else
            {
                // Instant purposes jump straight to the last stage. With an empty list this is -1,
                // so no stage is active.
                newUseState = useStates.Count - 1;
            }
        }
        // GameObjects are touched only when the stage actually changes.
        if (newUseState != currentUseState)
        {
            currentUseState = newUseState;
            for (int i = 0; i < useStates.Count; i++)
            {
                if (useStates[i])
                {
                    useStates[i].SetActive(i == currentUseState);
                }
            }
        }
    }

    /// <summary>
    /// Freezes each use animator by setting speed to 0. UpdateAndPlayUseAnimators also works at
    /// speed 0 and sets the pose directly.
    /// </summary>
    public void PauseUseAnimators()
    {
        for (int i = 0; i < UseAnimators.Count; i++)
        {
            UseAnimators[i].StopPlayback();
            UseAnimators[i].speed = 0f;
        }
    }

    public void UpdateAndPlayUseAnimators(float inPercent)
    {
        for (int i = 0; i < UseAnimators.Count; i++)
        {
            if (UseAnimators[i].isActiveAndEnabled)
            {
                // Seeks to inPercent as normalized time and evaluates at speed 0, so the pose
                // matches progress without advancing. Inactive animators are skipped.
                UseAnimators[i].Play(0, -1, inPercent);
                UseAnimators[i].speed = 0;
                UseAnimators[i].Update(1f);
            }
        }
    }

    public void SetObjectsEnabledByUsage(bool inUsing)
    {
        // Forced to false for instant purposes, so these objects only change during a hold.
        inUsing &= ReturnAmContinuousUse();
        for (int i = 0; i < useEnable.Count; i++)
        {
            if (useEnable[i])
            {
                useEnable[i].SetActive(inUsing);
            }
        }

        for (int i = 0; i < useDisable.Count; i++)
        {
            if (useDisable[i])
            {
                useDisable[i].SetActive(!inUsing);
            }
        }

        // Every particle entry must be non-null, because Stop and Play are called on each one
        // directly.
        for (int i = 0; i < useParticle.Count; i++)
        {
            if (!inUsing)
            {
                useParticle[i].Stop(true);
            }
            else
            {
                useParticle[i].Play(true);
            }
        }
    }
    #endregion Using

    /// <summary>
    /// Requires a current purpose, an enabled component and an active GameObject. During a use,
    /// only the current user passes, and PlayerOnly admits only non-null player checkers.
    /// </summary>
    public bool CanBeUsed(Combatant_Base inChecker)
    {
        return currentPurpose != null && enabled && gameObject.activeInHierarchy && (!currentBeingUsed || myUser == null || inChecker == myUser) //Don't let someone else override someone's instance
            && (!PlayerOnly || (inChecker != null && inChecker.amPlayer) ); //Don't let a non-player character use a player-only interactive
    }

    public bool HaveUser()
    {
        return myUser != null;
    }

    public bool AmUser(Combatant_Base inUser)
    {
        return myUser == inUser;
    }

    public override bool UserIsValid(Combatant_Base inChar)
    {
        return UserIsValid(inChar, false);
    }
    /// <summary>
    /// Returns true if the character qualifies to use the object based on vocation, possession of key, and job of the mission being accessed.
    /// Sends a popup if they failed it
    /// </summary>
    public bool UserIsValid(Combatant_Base inChar, bool runFailNotice)
    {
        // A locked purpose fails here whatever UseableIfLocked says.
        if (currentPurpose == null || currentPurpose.Locked)
        {
            if (runFailNotice)
            {
                FailUse(RestrictionMessage);
            }
            return false;
        }

        if (Required_Vocation != VocationList.NONE && !CheckReqValid(inChar, ValidReqCheck_Vocation))
        {
            if (runFailNotice) FailUse(RequirementMessage);
            return false;
        }

        if (Restriction_AllowedCharacters.Count > 0 && !CheckReqValid(inChar, ValidReqCheck_Character))
        {
            if (runFailNotice) FailUse(RestrictionMessage);
            return false;
        }

        // UseCheck is an optional external predicate. When assigned, it must approve the user.
        if (UseCheck != null && !UseCheck.Invoke(inChar, this))
        {
            if (runFailNotice) FailUse(RequirementMessage);
            return false;
        }

        // The keycard is needed only to start from zero, so any saved progress skips this test.
        if (useTime == 0 && !ReturnRequirementValid_Item(Restriction_Keycard, inChar))
        {
            if (runFailNotice) FailUse(RestrictionMessage);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Passes when the user meets the check. Otherwise, with OptionalVocCharReq set, it passes only
    /// if nobody in the user's squad roster meets it, which means a squadmate who does meet it must
    /// be the one to use this. Without OptionalVocCharReq it fails.
    /// </summary>
    bool CheckReqValid(Combatant_Base inChar, ValidReqCheck inCheck)
    {
        if (inCheck(inChar.myData))
        {
            return true;
        }
        else if (OptionalVocCharReq)
        {
            foreach (var item in inChar.MySquad.myRoster)
            {
                if (inCheck(item))
                {
                    return false;
                }
            }
        }
        return OptionalVocCharReq;
    }

    bool ValidReqCheck_Vocation(Char_Data inChar)
    {
        return inChar.myVocations.Contains(Required_Vocation);
    }

    bool ValidReqCheck_Character(Char_Data inChar)
    {
        return Restriction_AllowedCharacters.Find(o => o && o.name == inChar.myCardName) != null;
    }

    delegate bool ValidReqCheck(Char_Data inChar);

    /// <summary>
    /// A null item always passes. Collectibles must be in the squad inventory, and weapons must be
    /// in hand 0, or in hand 1 unless onlyCheckHand0 is set. Any other item type passes.
    /// </summary>
    public static bool ReturnRequirementValid_Item(StatCard_Item inItem, Combatant_Base inUser, bool onlyCheckHand0 = false)
    {
        if (!inItem) //If this is null, the arguement is valid
        {
            return true;
        }
        else if (inItem.ReturnIsType(typeof(StatCard_Collectible)))
        {
            return inUser.MySquad.squadInventory.Contains(inItem);
        }
        else if (inItem.ReturnIsType(typeof(StatCard_Weapon)))
        {
            if (inUser.ReturnUsedWeapon(0).StatCard != inItem && (onlyCheckHand0 || inUser.ReturnUsedWeapon(1).StatCard != inItem))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Nothing happens unless RemoveKeycardOnUse is set and a keycard is required.
    /// </summary>
    void ConsumeKeycard(Combatant_Base inChar)
    {
        if (RemoveKeycardOnUse && Restriction_Keycard)
        {
            // Checks hand 1 before hand 0, then drops and despawns the first match and stops. The
            // squad inventory is searched only when no hand holds the keycard and it is a
            // collectible.
            for (int i = 1; i >= 0; i--)
            {
                if (inChar.ReturnUsedWeapon(i).StatCard == Restriction_Keycard)
                {
                    Item_Held held = inChar.ReturnUsedWeapon(i).LinkedHeld;
                    inChar.DropHeld(0, i);
                    held.DeSpawn();
                    return;
                }
            }
            if (Restriction_Keycard.ReturnIsType(typeof(StatCard_Collectible)))
            {
                if (ConsumeKeycard(inChar.MySquad.squadInventory))
                {
                    return;
                }
            }
        }
    }

    bool ConsumeKeycard(Inventory_Main inInventory)
    {
        foreach (Item_Data inData in inInventory.myItems)
        {
            if (inData.myCard == Restriction_Keycard)
            {
                Debug.Log("<color=red>Removing Keycard:</color><color=white>" + inData.myCard.name + "!</color>");
                // Returning right after Remove keeps the foreach from continuing over a modified
                // list. Clearing Restriction_Keycard lifts the requirement for later uses.
                inInventory.myItems.Remove(inData);
                Restriction_Keycard = null;
                return true;
            }
        }
        return false;
    }

    public void FailUse(string inMessage)
    {
        if (failurePopup)
        {
            return;
        }

        PlayUsageSound(failSound);

        // A message that is empty or only spaces plays the sound but shows no popup.
        if (inMessage.Replace(" ", "") != "")
        {
            // Text is wrapped at 20 characters. The sixth argument grows with message length: a
            // 40-character message gives floor(150 + 60) = 210.
            failurePopup = UI_Popup.CreatePopup(UI_Popup.PopupType.Bonus, myGrabPoint.transform, myRoom, null, TextFormatter.AddLineBreaksByMaxLineLength(20, inMessage), Mathf.FloorToInt(150 + inMessage.Length * 1.5f), 1, Vector3.up * 2.5f);
            failurePopup.transform.localScale *= 0.75f;
        }
    }

    /// <summary>
    /// Unlike useParticle, this covers every ParticleSystem found under this object by
    /// GetComponentsInChildren.
    /// </summary>
    public void PlayInteractiveParticles()
    {
        foreach (ParticleSystem PS in GetComponentsInChildren<ParticleSystem>())
        {
            PS.Play(true);
        }
    }

    public void StopIteractiveParticles()
    {
        foreach (ParticleSystem PS in GetComponentsInChildren<ParticleSystem>())
        {
            PS.Stop(true);
        }
    }

    /// <summary>
    /// Example: a "HOLD" prompt with the description "Search" gives "HOLD to Search". For instant
    /// purposes the prompt is empty, so the result starts with " to ".
    /// </summary>
    public virtual string ReturnUseString()
    {
        return useInstructionString + " to " + selectDescription;
    }

    public bool ReturnHasUseDescription()
    {
        return selectDescription != "";
    }

    public override string Return_UsePrompt()
    {
        return useInstructionString;
    }

    public override string Return_UseDescript()
    {
        return selectDescription;
    }

    public override float ReturnUseRange()
    {
        return interactRange;
    }

    public override bool ReturnCheckRangeAndValid(Combatant_Base inChar, Vector3 checkFrom, float inRange)
    {
        return ReturnAmHighlightable(inChar) && base.ReturnCheckRangeAndValid(inChar, checkFrom, inRange);
    }

    /// <summary>
    /// The object is hidden for 30 scene-time units after a use, while its animator is mid-state,
    /// and, with CannotUseIfUnqualified, for unqualified users. A null character skips the
    /// qualification test.
    /// </summary>
    public bool ReturnAmHighlightable(Combatant_Base inChar)
    {
        return isActiveAndEnabled && myFrame_LastUsed < Game_Manager.timeInSceneScaled - 30 && ReturnAnimatorInteractable() && (!CannotUseIfUnqualified || inChar == null || UserIsValid(inChar, false));
    }

    public override bool ReturnAmInteractable()
    {
        return enabled && currentPurpose != null && !currentPurpose.Locked;
    }

    /// <summary>
    /// Interactable once the current state has played through at least once or is looping. A
    /// missing or disabled animator, or forceAllowInteract, skips the test.
    /// </summary>
    bool ReturnAnimatorInteractable()
    {
        if (myAnimator && myAnimator.enabled && !forceAllowInteract)
        {
            return myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f || myAnimator.GetCurrentAnimatorStateInfo(0).loop;
        }
        
        return true;
    }

    /// <summary>
    /// Flips ToggleMe. myAnimator must be non-null here.
    /// </summary>
    public void ToggleAnimatorBool()
    {
        ToggleAnimatorBool(!myAnimator.GetBool("ToggleMe"));
    }

    /// <summary>
    /// Setting AmOpen also switches EnabledWhenOpen and EnabledWhenClosed. ToggleAnimatorBool,
    /// PostInit and OnEnable all set it through this property.
    /// </summary>
    public bool AmOpen
    {
        get
        {
            return amOpen;
        }

        set
        {
            amOpen = value;
            foreach (GameObject item in EnabledWhenOpen)
            {
                item.SetActive(amOpen);
            }
            foreach (GameObject item in EnabledWhenClosed)
            {
                item.SetActive(!amOpen);
            }
        }
    }
    bool amOpen = false;
    /// <summary>
    /// Applies StayClosedUntilNoPurposes to the requested state and sets AmOpen even without an
    /// animator. The animator bool is written only when it differs.
    /// </summary>
    public void ToggleAnimatorBool(bool inBool)
    {
        inBool = ReturnAnimatorOpenState(inBool);
        AmOpen = inBool;
        if (myAnimator && inBool != myAnimator.GetBool("ToggleMe"))
        {
            myAnimator.SetBool("ToggleMe", inBool);
            // The target state is played explicitly if the current state has finished or the scene
            // is within its first second of real time. Within that first second it starts at the
            // end for an instant pose; otherwise it starts from the beginning.
            if (myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f || Game_Manager.timeInSceneReal <= 1f)
            {
                myAnimator.Play(inBool ? "Open" : "Closed", 0, Game_Manager.timeInSceneReal <= 1f ? 1 : 0);
            }
        }
        // Called after the bool changes, because under WaitForMyAnimation the enabled flag depends
        // on ToggleMe.
        SetUseable();
        forceAllowInteract &= !inBool;
    }

    public override Vector3 ReturnInteractPoint()
    {
        return base.ReturnInteractPoint();
    }

    /// <summary>
    /// A positive time goal marks a hold-to-fill purpose. A goal of zero or less, or no purpose,
    /// means instant.
    /// </summary>
    public bool ReturnAmContinuousUse()
    {
        return currentPurpose != null && currentPurpose.Get_TimeGoal > 0;
    }

    public override void Select_Assign(Controller_Player.SelectionTypes inType, Controller_Player.SelectionColors inColor, Combatant_Base inUser)
    {
        // Checked without failure notices, since selection only needs the colour and the selection
        // objects.
        bool invalid = !UserIsValid(inUser);
        // The purpose color wins over validity: None always shows no selection color, even for an
        // invalid user.
        if (currentPurpose.Get_UseColor == ColorCategories.None)
        {
            inColor = Controller_Player.SelectionColors.NONE;
        }
        else if (invalid || currentPurpose.Get_UseColor == ColorCategories.Red)
        {
            inColor = Controller_Player.SelectionColors.Invalid;
        }
        else if (currentPurpose.Get_UseColor == ColorCategories.StoryInfo)
        {
            // Colour categories not matched here leave the caller's colour unchanged. Highlight
            // applies only to modded tasks.
            inColor = Controller_Player.SelectionColors.Important;
        }
        else if (currentPurpose.Get_UseColor == ColorCategories.Highlight && currentPurpose.AmModdedTask)
        {
            inColor = Controller_Player.SelectionColors.Highlight;
        }

        // Valid users see EnableWhenSelected, and invalid users see EnableWhenSelected_Fail.
        SetSelectObjects(true, invalid);

        base.Select_Assign(inType, inColor, inUser);
    }

    protected override void Deselect_Unassign()
    {
        base.Deselect_Unassign();
        SetSelectObjects(false, false);
    }

    void SetSelectObjects(bool inSelected, bool notValid)
    {
        for (int i = 0; i < EnableWhenSelected.Count; i++)
        {
            if (EnableWhenSelected[i])
            {
                EnableWhenSelected[i].SetActive(inSelected && !notValid);
            }
        }
        for (int i = 0; i < EnableWhenSelected_Fail.Count; i++)
        {
            if (EnableWhenSelected_Fail[i])
            {
                EnableWhenSelected_Fail[i].SetActive(inSelected && notValid);
            }
        }
        for (int i = 0; i < DisableWhenSelected.Count; i++)
        {
            if (DisableWhenSelected[i])
            {
                DisableWhenSelected[i].SetActive(!inSelected);
            }
        }
    }
    #region Event List
    /// <summary>
    /// Returns TRUE if the event has fully activated and completed processing; FALSE if deactivated, okay to try again
    /// </summary>
    public bool RunAutoEvent(Interactive_Main.InteractiveEvents inEvent, Combatant_Base inUser)
    {
        // Menu-opening cases and global actions report true at once. Only Ammo, AmmoNexus,
        // AmmoGrenades and Heal can return false, which makes InteractionFinished abort.
        switch(inEvent)
        {
            case InteractiveEvents.None:
                return false;
            case InteractiveEvents.Storage:
                return EventAction_Storage(inUser);
            case InteractiveEvents.SkillTrain:
                return EventAction_SkillTrain(inUser);
            case InteractiveEvents.Workbench:
                return EventAction_Workbench(inUser);
            case InteractiveEvents.Wandbench:
                return EventAction_Wandbench(inUser);
            case InteractiveEvents.ColorPicker:
                return EventAction_ColorPicker(inUser);
            case InteractiveEvents.FacePicker:
                return EventAction_FacePicker(inUser);
            case InteractiveEvents.Ammo:
                return EventAction_Ammo(inUser);
            case InteractiveEvents.Hire:
                return EventAction_Hire(inUser);
            case InteractiveEvents.Locker:
                return EventAction_Locker(inUser);
            case InteractiveEvents.Heal:
                return EventAction_Heal(inUser);
            case InteractiveEvents.KillUser:
                return EventAction_KillUser(inUser);
            case InteractiveEvents.GibUser:
                return EventAction_GibUser(inUser);
            case InteractiveEvents.AmmoNexus:
                return EventAction_AmmoNexus(inUser);
            case InteractiveEvents.AmmoGrenades:
                return EventAction_AmmoGrenades(inUser);
            case InteractiveEvents.Arena_StartWaves:
                Arena_Manager.PlayerStartsWave();
                return true;
            case InteractiveEvents.Arena_LevelSelect:
                Headquarters_Manager.Event_LevelSelect();
                return true;
            case InteractiveEvents.Arena_Imprint:
                Headquarters_Manager.Event_Imprint();
                return true;
            case InteractiveEvents.Int_SpawnUnit:
                InteractiveMode.Event_SpawnUnit();
                return true;
            case InteractiveEvents.Int_SpawnWeapon:
                InteractiveMode.Event_SpawnWeapon();
                return true;
            case InteractiveEvents.Int_PlayCharacter:
                InteractiveMode.Event_PlayCharacter();
                return true;
            case InteractiveEvents.Int_Music:
                InteractiveMode.Event_Music();
                return true;
            case InteractiveEvents.Int_ClearAll:
                InteractiveMode.Event_ClearAll();
                return true;
            case InteractiveEvents.Int_Stages:
                InteractiveMode.Event_Stages();
                return true;
            case InteractiveEvents.Int_Difficulty:
                InteractiveMode.Event_Difficulty();
                return true;
            case InteractiveEvents.Story_LevelSelect:
                UI_MissionMap.CreateMissionMap(UI_MissionMap.MapTypes.Story);
                return true;
            case InteractiveEvents.Holiday:
                Market_Special.GenerateHolidayItem(myGrabPoint.transform.position, myUser);
                return true;
        }
        return false;
    }
    public bool EventAction_Storage(Combatant_Base inUser)
    {
        UI_PlayerMenu.CreateMenu(Career_Data.ReturnAllCharacters(), new UI_PlayerMenu.MenuData("Storage", UI_PlayerMenu.MenuTypes.Storage, Market_Main.Currency.None, null, null, 0));
        return true;
    }
    public bool EventAction_SkillTrain(Combatant_Base inUser)
    {
        UI_PlayerMenu.CreateMenu(Career_Data.ReturnAllCharacters(), new UI_PlayerMenu.MenuData("", UI_PlayerMenu.MenuTypes.Skills, Market_Main.Currency.None, null, null, 1));
        return true;
    }
    public bool EventAction_Workbench(Combatant_Base inUser)
    {
        UI_PlayerMenu.UseWorkbench_SelectWeaponMenu(inUser.myData, this, false);
        return true;
    }
    public bool EventAction_Wandbench(Combatant_Base inUser)
    {
        UI_PlayerMenu.UseWorkbench_SelectWeaponMenu(inUser.myData, this, true);
        return true;
    }
    public bool EventAction_ColorPicker(Combatant_Base inUser)
    {
        UI_PlayerMenu.CreateMenu(Career_Data.ReturnAllCharacters(), new UI_PlayerMenu.MenuData("Colorizer", UI_PlayerMenu.MenuTypes.Colorizer, Market_Main.Currency.Cash, null, null, 1));
        return true;
    }
    public bool EventAction_FacePicker(Combatant_Base inUser)
    {
        UI_PlayerMenu.CreateMenu(Career_Data.ReturnAllCharacters(), new UI_PlayerMenu.MenuData("Skin Picker", UI_PlayerMenu.MenuTypes.SkinPicker, Market_Main.Currency.Tokens, null, null, 1));
        return true;
    }
    /// <summary>
    /// Ammo refills held and stowed items plus the thrown item, for normal damage only. AmmoNexus
    /// covers the same slots but only Negative damage, and AmmoGrenades covers only the thrown
    /// item.
    /// </summary>
    public bool EventAction_Ammo(Combatant_Base inUser)
    {
        return RefreshWeapons(inUser, true, true, false);
    }
    public bool EventAction_AmmoNexus(Combatant_Base inUser)
    {
        return RefreshWeapons(inUser, true, true, true);
    }
    public bool EventAction_AmmoGrenades(Combatant_Base inUser)
    {
        return RefreshWeapons(inUser, false, true, false);
    }
    /// <summary>
    /// Indexed by failReason - 1, so the order must match reason codes 1 to 4.
    /// </summary>
    private string[] FailRefreshWeaponText = new string[] { "Nothing to Restock!", "Can't Refill Dissonant Weapons!", "Dissonant Weapons Only!", "Ammo Is Full!" };
    /// <summary>
    /// Resets ammo on every qualifying item and shows one popup. Failures keep the highest reason
    /// code seen, so "Ammo Is Full!" outranks dissonance mismatches, which outrank "Nothing to
    /// Restock!".
    /// </summary>
    bool RefreshWeapons(Combatant_Base inUser, bool heldSlots, bool grenadeSlot, bool dissonantOnly)
    {
        bool canFill = false;
        int failReason = 0; //1 = nothing to fill //2 = tried to fill dissonant while not dissonant only //3 = dissonant only, found other weapons //4 = everything full
        List<Item_Held> holds = new List<Item_Held>();
        if(heldSlots)
        {
            holds.AddRange(inUser.myItemsHeld);
            holds.AddRange(inUser.myType_Character.myItemsStowed);
        }
        if(grenadeSlot)
        {
            holds.Add(inUser.ReturnThrown_Item());
        }
        for (int ii = 0; ii < holds.Count; ++ii)
        {
            // An item is skipped when it is missing or not ranged. When only one slot kind is
            // requested, items of the other kind are skipped too, so grenades-only skips
            // non-thrown items.
            if (!holds[ii] || !holds[ii].amRanged || (!(heldSlots && grenadeSlot) && grenadeSlot != holds[ii].amThrown))
            {
                failReason = Mathf.Max(failReason, 1);
                continue;
            }
            else if (dissonantOnly != (holds[ii].myStats.DamageType == DamageType.Negative))
            {
                // Damage type must match the mode: Negative for dissonant-only, anything else
                // otherwise. A mismatched item that is already full counts only as reason 1.
                failReason = Mathf.Max(failReason, holds[ii].AmmoFull() ? 1 : dissonantOnly ? 3 : 2);
                continue;
            }
            else if (holds[ii].AmmoFull())
            {
                failReason = Mathf.Max(failReason, 4);
                continue;
            }
            holds[ii].amRanged.ResetAmmo();
            canFill = true;
        }
        // At headquarters, the user also gets starting ammo, whether or not anything was refilled.
        if(Headquarters_Manager.currentManager)
        {
            inUser.ApplyStartingAmmo();
        }
        if (canFill)
        {
            UI_Popup.CreatePopup(UI_Popup.PopupType.Bonus, myTransform, myRoom, null, dissonantOnly ? "Dissonant Reality Absorbed!" : (!heldSlots ? "Throwables Refilled!" : (!grenadeSlot ? "Guns Refilled!" : "Ammo Refilled!")), 40, 1, Vector3.up);
            return true;
        }
        else
        {
            UI_Popup.CreatePopup(UI_Popup.PopupType.Bonus, myTransform, myRoom, null, "<color=red><i>" + FailRefreshWeaponText[failReason-1] + "</i></color>", 50, 1f, Vector3.up);
            return false;
        }
    }
    public bool EventAction_Hire(Combatant_Base inUser)
    {
        Squad_Hireling.HireFireMenu();
        return true;
    }
    public bool EventAction_Locker(Combatant_Base inUser)
    {
        // A linked locker takes precedence over a linked vendor. The event succeeds even when
        // neither is set.
        if(myLinkedLocker)
        {
            myLinkedLocker.GenerateLoot(true);
        }
        else if(myLinkedVendor)
        {
            myLinkedVendor.OpenMenu(inUser);
        }
        return true;
    }
    /// <summary>
    /// Returns false while health is full, so InteractionFinished aborts and the purpose stays
    /// available for a later try.
    /// </summary>
    public bool EventAction_Heal(Combatant_Base inUser)
    {
        if(Health_Manager.ReturnCorpusFull(inUser.myData))
        {
            UI_Popup.CreatePopup(UI_Popup.PopupType.Bonus, myTransform, myRoom, null, "<color=red><i>Health Already Full!</i></color>", 60, 0.75f, Vector3.up);
            return false;
        }
        else
        {
            Char_Data inChar = inUser.myData;
            List<Career_Data.RefreshList> refreshTypes = new List<Career_Data.RefreshList>();
            refreshTypes.Add(Career_Data.RefreshList.CorpusByDifficulty);
            refreshTypes.Add(Career_Data.RefreshList.TacBar);
            refreshTypes.Add(Career_Data.RefreshList.Trauma);
            Career_Data.RefreshCharacter(inChar, refreshTypes, true);
        }
        return true;
    }
    public bool EventAction_KillUser(Combatant_Base inUser)
    {
        inUser.KillMe();
        return true;
    }
    public bool EventAction_GibUser(Combatant_Base inUser)
    {
        inUser.GibMe();
        return true;
    }
    #endregion Event List
    #region Purposes and Quests
    /// <summary>
    /// Registers each purpose assigned in the inspector, then sorts the list, selects the top
    /// purpose and closes the object if it has an active purpose.
    /// </summary>
    public override void ApplyStartupPrograms()
    {
        foreach (InteractivePurpose item in allPurposes)
        {
            RegisterPurpose(item);
        }
        RefreshPurposeList(true);
    }

    /// <summary>
    /// Add the given purpose to set of Usable Interactive Purposes, and refresh highlight list
    /// </summary>
    /// <param name="inPurpose">The Purpose to use</param>
    public override void AddPurpose(EventPurpose inPurpose)
    {
        // inPurpose must be an InteractivePurpose, because the as-cast yields null for any other
        // type.
        allPurposes.Add(inPurpose as InteractivePurpose);
        RegisterPurpose(inPurpose as InteractivePurpose);
        RefreshPurposeList(true);
        CheckResetStagingGround();
    }

    /// <summary>
    /// Refreshes highlight text based on latest priority information. If the current highlighted purpose isn't at top of the list, it is replaced
    /// </summary>
    public void RefreshPurposeList(bool resetToUnused)
    {
        // Sorting can move a different purpose to the top. When that happens, the current purpose
        // is cleared, which also detaches a timed user.
        allPurposes.Sort(InteractivePurpose.SortByPriority);
        if (allPurposes.Count > 0 && currentPurpose != allPurposes[0])
        {
            ClearCurrentPurpose();
        }
        SelectNextPurpose();
        // With resetToUnused set and a usable top purpose, the object is closed again, and
        // ToggleAnimatorBool runs SetUseable itself. Otherwise only SetUseable runs.
        if (resetToUnused && myAnimator && HaveActivePurpose())
        {
            ToggleAnimatorBool(false);
        }
        else
        {
            SetUseable();
        }
    }

    /// <summary>
    /// Sets the top of the list as the currently active purpose
    /// </summary>
    public void SelectNextPurpose()
    {
        if (currentPurpose == null && allPurposes.Count > 0)
        {
            SetInteractivePurpose(allPurposes[0]);
        }
    }

    /// <summary>
    /// Replace the active purpose by hand
    /// </summary>
    public void SetInteractivePurpose(InteractivePurpose inPurpose)
    {
        if (inPurpose == null)
        {
            return;
        }
        currentPurpose = inPurpose;
        SetHighlightText(currentPurpose.Get_TextHighlight);
    }

    /// <summary>
    /// Change highlight text to reflect current goals
    /// </summary>
    public void SetHighlightText(string inText)
    {
        selectDescription = inText;
        useInstructionString = ReturnAmContinuousUse() ? "HOLD" : "";
    }

    /// <summary>
    /// Call when you've gotten the result that should cause a purpose interaction to complete. Purpose completes, text updates, room pings.
    /// </summary>
    public void InteractionFinished()
    {
        // Guards against finishing twice, because currentBeingUsed is cleared further down.
        if (currentPurpose == null || !currentBeingUsed) return;
        InteractivePurpose lastPurpose = currentPurpose;
        // A failing auto event aborts before CompleteMe. The purpose stays current and
        // uncompleted, and currentBeingUsed stays true.
        if (lastPurpose.myAutoEvent != InteractiveEvents.None && !RunAutoEvent(lastPurpose.myAutoEvent, myLastUser))
        {
            return;
        }

        lastPurpose.CompleteMe(myUser != null ? myUser : myLastUser);

        PopupTextOnComplete(currentPurpose, myReadPoint ? myReadPoint.transform : myGrabPoint ? myGrabPoint.transform : myTransform);
        if (!currentPurpose.Repeating)
        {
            EndPurpose(currentPurpose);
        }
        else
        {
            // Repeating purposes stay in the list and get a SortingTiebreaker from real scene time
            // times fixedDeltaTime before the re-sort below.
            currentPurpose.SortingTiebreaker = Mathf.FloorToInt(Game_Manager.timeInSceneReal * Time.fixedDeltaTime);
        }

        if (lastPurpose.SuccessBurst)
        {
            Instantiate(lastPurpose.SuccessBurst, myGrabPoint ? myGrabPoint.transform.position + Vector3.up * 2 : transform.position +
                Vector3.up * 5, new Quaternion());
        }
        // Re-sorts without closing, and this may select a different purpose.
        RefreshPurposeList(false);
        currentBeingUsed = false;
        useTime = 0;
        // Use states and animators are reset only if something interactable remains.
        if (ReturnAmInteractable())
        {
            UpdateUseStates();
            PauseUseAnimators();
        }
        for (int i = 0; i < doneCreate.Count; i++)
        {
            if (doneCreate[i])
            {
                // Each non-null entry is copied at the template's own position, rotation and
                // parent, then activated, so templates can sit inactive in the scene.
                GameObject nObj = Instantiate(doneCreate[i], doneCreate[i].transform.position, doneCreate[i].transform.rotation, doneCreate[i].transform.parent);
                nObj.SetActive(true);
            }
        }
        // CompletionAction is invoked only when assigned. It receives the current user, or the
        // user who started the use if none remains.
        CompletionAction?.Invoke(myUser ?? myLastUser, this);
        if (ResetPathNodesAfterUse)
        {
            myRoom.ResetAllNodePaths();
        }
    }

    /// <summary>
    /// Ends the highlighted purpose and makes its highlight text unlittable - for old quests
    /// </summary>
    public void EndPurpose()
    {
        if (allPurposes.Count > 0)
        {
            EndPurpose(allPurposes[0]);
        }
    }







    /// <summary>
    /// Removes a Purpose from the possibilities, LocationObject, sets Challenge object as unready, and removes quest message if it was active
    /// </summary>
    /// <param name="inPurpose">The Purpose you're going to remove</param>
    public override void EndPurpose(EventPurpose inPurpose)
    {

        base.EndPurpose(inPurpose);
        allPurposes.Remove(inPurpose as InteractivePurpose);
        if (inPurpose == currentPurpose)
        {
            ClearCurrentPurpose();
        }
        SetUseable();
    }

    /// <summary>
    /// Locks every purpose and releases the user and the bar. CanBeUsed and UserIsValid then fail
    /// through the locked current purpose.
    /// </summary>
    public void LockInteractive()
    {
        for (int i = 0; i < allPurposes.Count; i++)
        {
            allPurposes[i].Locked = true;
        }
        if (myUser)
        {
            myUser.myType_Character.DetachFromInteractive();
        }
        myUser = null;
        if (myBar)
        {
            myBar.EndPopup();
        }
    }

    /// <summary>
    /// Timed users are detached because the hold cannot go on without a purpose. Instant users are
    /// only forgotten.
    /// </summary>
    void ClearCurrentPurpose()
    {
        if (myUser && ReturnAmContinuousUse())
        {
            myUser.myType_Character.DetachFromInteractive();
        }
        myUser = null;
        currentPurpose = null;
    }

    public void ClearUseIcon()
    {
        for (int i = 0; i < allPurposes.Count; i++)
        {
            allPurposes[i].SetUseIcon((Sprite)null);
        }
        if (currentPurpose != null)
        {
            currentPurpose.SetUseIcon((Sprite)null);
        }
        RemoveQuestIcon();
    }

    /// <summary>
    /// Looks only at the top of the sorted list. A locked top purpose counts only with
    /// UseableIfLocked.
    /// </summary>
    public bool HaveActivePurpose()
    {
        return allPurposes.Count > 0 && (!allPurposes[0].Locked || UseableIfLocked);
    }

    public override void SetUseable()
    {
        // Enabling the component also drives Update. It needs an active top purpose and, under
        // WaitForMyAnimation with an animator, a false ToggleMe.
        enabled = HaveActivePurpose() && (!WaitForMyAnimation || !myAnimator || !myAnimator.GetBool("ToggleMe"));
        if (AnimatorDisabledWhenNotArmed && myAnimator)
        {
            bool wasActive = myAnimator.enabled;
            // Unlike HaveActivePurpose, this ignores UseableIfLocked, so a locked top purpose
            // hides the animator.
            myAnimator.enabled = allPurposes.Count > 0 && !allPurposes[0].Locked;
            myAnimator.gameObject.SetActive(myAnimator.enabled);
            if (!wasActive && myAnimator.enabled)
            {
                // Starting at normalized time 1 shows the end pose at once when the animator
                // returns.
                myAnimator.Play(0, 0, 1);
            }
        }
        SetObjectsEnabledByUseable(allPurposes.Count > 0);
        if (enabled && currentPurpose != null && !currentPurpose.Locked)
        {
            AssignQuestIcon();
        }
        else
        {
            RemoveQuestIcon();
        }
    }

    public void RandomlyDisable()
    {
        DeSpawn();
    }

    /// <summary>
    /// Nothing is assigned when the current purpose has no icon. currentPurpose must be non-null
    /// here.
    /// </summary>
    public override void AssignQuestIcon()
    {
        if (!currentPurpose.Icon)
        {
            return;
        }
        AssignQuestIcon(currentPurpose.Icon);
    }

    public override void AssignQuestIcon(Sprite inIcon)
    {
        AssignQuestIcon(myUIPoint, inIcon);
    }

    #endregion Purposes and Quests
    #region AI Methods
    /// <summary>
    /// The character that reserved this object through ClaimMe. The claim counts only while that
    /// character's pathfind target is still this object and it has waypoints left.
    /// </summary>
    Combatant_Base myClaimaint;
    public override bool AmClaimed()
    {
        return HaveUser() || (myClaimaint && myClaimaint.myPathfindTarget == this && myClaimaint.myWaypoints.Count > 0);
    }
    public override bool AmClaimedBy(Target_Object inChecker)
    {
        return (inChecker == myUser || inChecker == myClaimaint) && AmClaimed();
    }
    public void ClaimMe(Combatant_Base inClaimant)
    {
        myClaimaint = inClaimant;
    }
    #endregion

    /// <summary>
    /// Locks or unlocks the current purpose, or the top of the list when there is none. The list
    /// must then be non-empty.
    /// </summary>
    public void LockPurpose(bool amLocked)
    {
        (currentPurpose != null ? currentPurpose : allPurposes[0]).SetLockedStatus(amLocked);
    }
}
