/*
 * Spawns a timed warning marker in a room and runs it through a series of phases. NewWarning
 * instantiates a prefab, or a cached default from Resources, under the room's debris transform,
 * and Init sets its position, target scale, start frame and end frame, and three callbacks. Update
 * calls the per-frame callback and grows the marker once its start frame is reached. When the end
 * frame is reached, it either plays the "Done" animation or fires the end callback. After the end
 * callback, the marker waits for the current animation to finish and then destroys itself.
 * AssignBehavior adds a movement routine, looked up by name, to the per-frame callback.
 */
using UnityEngine;
using System.Reflection;

public class Hazard_Warning : MonoBehaviour
{
    public delegate void WarningAction(Hazard_Warning inWarning);

    public enum WarningBehaviorTypes
    {
        None,
        BackForth,
        Circle = 20,
        CircleWide,
        Random = 40,
        SquadCycle = 60,
        StickToTarget
    }

    public Animator myAnimator;
    /// <summary>
    /// Caches the Resources prefab across all warnings so it is loaded only once.
    /// </summary>
    private static Hazard_Warning defaultWarning;

    [HideInInspector]
    public Transform myTransform;
    private WarningAction UpdateAction;
    private WarningAction LateUpdateAction;
    private WarningAction EndAction;

    private float myFrame_Start = 0f;
    private float myFrame_End = 0f;

    //Behavior Members
    public Target_Object myLinkedTarget;

    public Vector3 myVelocity = Vector3.zero;

    public int myIndex = 0;
    private Vector3 startPos;
    private Vector3 targetVelocity = Vector3.zero;

    private float targetScale = 1;

    private bool haveUpdate;
    private bool haveEnd;

    public int myPhase = 0;

    public static Hazard_Warning NewWarning(Hazard_Warning inPrefab, Room_Main inRoom, Target_Object linkToTarget, Vector3 inPos, float inScale, float inDuration_Seconds, float appearDelay_Seconds, WarningAction inUpdateAction, WarningAction inLateUpdateAction = null, WarningAction inFinishedAction = null)
    {
        // A null prefab falls back to the shared default warning; either way the copy is parented
        // to the room's debris transform.
        Hazard_Warning newWarning = inPrefab ? Instantiate<Hazard_Warning>(inPrefab, inRoom.allDebris) : ReturnDefaultWarning(inRoom.allDebris);
        newWarning.Init(linkToTarget, inPos, inScale, inDuration_Seconds, appearDelay_Seconds, inUpdateAction, inLateUpdateAction, inFinishedAction);

        return newWarning;
    }

    public static Hazard_Warning ReturnDefaultWarning(Transform inParent)
    {
        defaultWarning = defaultWarning ?? (Resources.Load("Hazards/Hazard_Warning") as GameObject).GetComponent<Hazard_Warning>();
        return Instantiate<Hazard_Warning>(defaultWarning, inParent);
    }

    public void Init(Target_Object linkToTarget, Vector3 inPos, float inScale, float inDuration_Seconds, float appearDelay_Seconds, WarningAction inUpdateAction, WarningAction inLateUpdateAction, WarningAction inFinishedAction)
    {
        myTransform = base.transform;
        // Scale starts at zero so the marker stays invisible until Update reaches phase 1 and
        // grows it.
        myTransform.localScale = Vector3.zero;

        if (!myAnimator) myAnimator = GetComponent<Animator>();

        gameObject.SetActive(true);

        if (myAnimator)
            myAnimator.Play(0);

        myTransform.position = (startPos = inPos);

        targetScale = inScale;

        // Times are kept in scaled frames at 60 per second: a 1.5 second delay ending at scene
        // time 600 gives a start frame of 690.
        myFrame_Start = Game_Manager.timeInSceneScaled + appearDelay_Seconds * 60;
        // A negative duration stores -1 as the end frame instead of an offset from the start.
        myFrame_End = inDuration_Seconds >= 0f ? myFrame_Start + inDuration_Seconds * 60 : -1f;

        UpdateAction = inUpdateAction;
        LateUpdateAction = inLateUpdateAction;
        EndAction = inFinishedAction;

        myLinkedTarget = linkToTarget;
    }

    void Start()
    {
        // Fills any callback that Init left null, so Update and LateUpdate can invoke them without
        // null checks; AssignBehavior before Start adds to the existing value instead.
        if (UpdateAction == null)  UpdateAction = EmptyFillIn;
        if (LateUpdateAction == null)  LateUpdateAction = EmptyFillIn;
        if (EndAction == null)  EndAction = EmptyFillIn;
    }

    void Update()
    {
        if (Game_Manager.ReturnPaused()) return;

        UpdateAction(this);

        // Scale grows during every phase after 0, by 0.1 of vector length per scaled frame: a
        // target scale of 2 is about 3.46 away from zero, so it takes about 35 frames at time
        // scale 1.
        if (myPhase > 0)
            myTransform.localScale = Vector3.MoveTowards(myTransform.localScale, Vector3.one * targetScale, 0.1f * Game_Manager.timeScaled);

        if (myPhase == 0 && PriteVan.ScaledTimerFrameReached(myFrame_Start))
        {
            myFrame_Start = -1;
            if (myAnimator)
                myAnimator.SetBool("ToggleMe", true);

            myPhase = 1;
        }
        // With an animator, phase 2 only starts the "Done" clip; moving on to phase 3 needs
        // HazardTriggered, which is reached here only when there is no animator.
        if (myPhase == 1 && PriteVan.ScaledTimerFrameReached(myFrame_End))
        {
            myPhase = 2;
            if (myAnimator)
                myAnimator.PlayInFixedTime("Done", 0, 0f);
            else
                HazardTriggered();
        }

        if (myPhase == 3)
        {
            // Waits for the current animation to reach its end (normalizedTime 1) before
            // destroying; without an animator it is destroyed at once.
            if (!myAnimator || myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
                EndMe();
        }
    }
    void LateUpdate()
    {
        LateUpdateAction(this);
    }

    private void EndMe()
    {
        Destroy(gameObject);
    }

    void HazardTriggered()
    {
        // The null check matters because WarningDone(false) clears EndAction after Start has
        // filled it.
        if (EndAction != null) EndAction(this);
        // Clears the per-frame callbacks, including any behavior added by AssignBehavior, so the
        // marker stops moving while its end animation plays.
        UpdateAction = EmptyFillIn;
        LateUpdateAction = EmptyFillIn;
        myPhase = 3;
    }

    public void WarningDone(bool invokeAction)
    {
        if (!invokeAction)
            EndAction = null;

        HazardTriggered();
    }

    static void EmptyFillIn(Hazard_Warning inWarning){}

    public void AssignBehavior(WarningBehaviorTypes inBehavior)
    {
        if (inBehavior == WarningBehaviorTypes.None)
            return;
        // The method is looked up by the enum member's name, so the numeric enum values play no
        // part; the method must stay public static with a WarningAction signature for
        // CreateDelegate to bind it.
        MethodInfo behaviorMethod = typeof(Hazard_Warning).GetMethod("WarningBehavior_" + inBehavior.ToString());
        if (behaviorMethod != null)
            UpdateAction += System.Delegate.CreateDelegate(typeof(WarningAction), behaviorMethod) as WarningAction;
        else
            Debug.LogWarning("ERROR: Hazard Warning assigned a NULL behavior! " + inBehavior.ToString());
    }
    public static void WarningBehavior_None(Hazard_Warning inWarning)
    {

    }

    public static void WarningBehavior_BackForth(Hazard_Warning inWarning)
    {
        // A zero velocity marks the first call and seeds both the current and the target
        // direction.
        if (inWarning.myVelocity == Vector3.zero)
            inWarning.myVelocity = inWarning.targetVelocity = PriteVan.randFacingVect();

        inWarning.myVelocity = Vector3.Lerp(inWarning.myVelocity, inWarning.targetVelocity, 0.1f * Game_Manager.timeScaled);

        inWarning.myTransform.position += inWarning.myVelocity * 0.2f * Game_Manager.timeScaled;

        // Reverses only while the marker is outside the 10 range and still moving away from
        // startPos, so it does not flip again every frame on the way back.
        if (!PriteVan.CheckInRange(inWarning.myTransform.position, inWarning.startPos, 10) && Vector3.Dot(inWarning.myTransform.position - inWarning.startPos, inWarning.targetVelocity) > 0)
            inWarning.targetVelocity = -inWarning.myVelocity.normalized;
    }
    public static void WarningBehavior_Circle(Hazard_Warning inWarning)
    {
        CircleAction(inWarning, 1f, 1f);
    }
    public static void WarningBehavior_CircleWide(Hazard_Warning inWarning)
    {
        CircleAction(inWarning, 2f, 1f);
    }
    static void CircleAction(Hazard_Warning inWarning, float inWide, float inSpeed)
    {
        if (inWarning.myVelocity == Vector3.zero)
        {
            inWarning.myVelocity = PriteVan.randFacingVect();
            // For a unit velocity the turning radius is 0.25 / (0.05 / (scale * wide)) = 5 * scale
            // * wide, so this sideways offset puts the circle's centre on startPos.
            inWarning.myTransform.position -= Vector3.Cross(inWarning.myVelocity, Vector3.up) * inWarning.targetScale * 5f * inWide;

            Debug.DrawRay(inWarning.startPos, Vector3.up * 100, Color.green, 5f);
            Debug.DrawRay(inWarning.startPos, inWarning.myTransform.position - inWarning.startPos, Color.green, 5f);
        }

        // Turns the velocity toward its own right-hand perpendicular by a fixed angle per scaled
        // frame; a max magnitude delta of 0 keeps its length unchanged.
        inWarning.myVelocity = Vector3.RotateTowards(inWarning.myVelocity, Vector3.Cross(inWarning.myVelocity, Vector3.up), Game_Manager.timeScaled * 0.05f / inWarning.targetScale * inSpeed / inWide, 0);

        inWarning.myTransform.position += inWarning.myVelocity * 0.25f * Game_Manager.timeScaled * inSpeed;
    }

    public static void WarningBehavior_Random(Hazard_Warning inWarning)
    {

    }
    public static void WarningBehavior_SquadCycle(Hazard_Warning inWarning)
    {

    }
    public static void WarningBehavior_StickToTarget(Hazard_Warning inWarning)
    {
        // Needs myLinkedTarget to be set; the marker snaps to the target every frame.
        inWarning.myTransform.position = inWarning.myLinkedTarget.myTransform.position;
    }
}
