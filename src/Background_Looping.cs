/*
 * Scrolls a chain of background segments past a fixed point so a few pieces look endless, and can
 * bring the chain to rest on a closing piece. Awake builds a current segment plus a queue of
 * upcoming clones, and can also build already-passed ones. Each FixedUpdate eases the speed and
 * moves either the current segment or the focal point. Once the current segment is passed, it
 * shifts to the past list and another spawns behind the queue. StartMe, StopMe and EndMe drive a
 * status machine that decides whether spawning continues or the end piece is queued, and queued
 * pre-set segments are used before random linked ones.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Background_Looping : Toggleable_Main {


    /// <summary>
    /// Waiting and Running toggle through StopMe and StartMe; EndStarted means a path to the end
    /// piece is being queued, EndCreated that the end piece is queued, and Done that the chain is
    /// braking after it.
    /// </summary>
    private enum LoopStatus { Waiting, Running, EndStarted, EndCreated, Done }

    /// <summary>
    /// Length of both the upcoming queue and the kept history; zero still yields one upcoming
    /// segment, because pre-population adds one before checking this count.
    /// </summary>
    [Range(0, 10)] public int segmentsTotal = 1;

    [Space(20)]
    [Tooltip("All Segments pass through THIS point in space.")] public Transform FocalPoint;

    /// <summary>
    /// When set, the focal point travels along the segments instead of the segments moving, and the
    /// per-step realignment is skipped.
    /// </summary>
    public bool FocalPointMoves;

    public Background_Segment StartSegment;
    [Tooltip("Pre-Set Segments to Spawn!")] public List<Background_Segment> PreSetSegmentsToSpawn = new List<Background_Segment>();
    public Background_Segment EndSegment;

    /// <summary>
    /// These three are divided by ten in Awake, so inspector values are ten times the per-step
    /// amounts used at runtime.
    /// </summary>
    public float SpeedMax = 5;
    [Range(0.001f, 1)] public float Accelerate = 0.5f;
    [Range(0.001f, 1)] public float Deaccelerate = 0.5f;

    public bool PreCreatePastSegments;

    [Space(10)]
    public bool BeginStopped;

    /// <summary>
    /// Scales SpeedMax by stage difficulty: SpeedMax 5, multiplier 0.1 and difficulty 2 give 0.5 +
    /// 0.5 * 0.2 = 0.6 at runtime.
    /// </summary>
    public float DifficultyMultiplier;

    [Space(10)]
    public List<GameObject> EnableOnStart = new List<GameObject>();
    public List<GameObject> DisableOnStart = new List<GameObject>();
    public List<GameObject> EnableOnComlete = new List<GameObject>();
    public List<GameObject> DisableOnComplete = new List<GameObject>();
    public List<GameObject> EnableOnStop = new List<GameObject>();
    public List<GameObject> DisableOnStop = new List<GameObject>();

    public Event_Ticket CompletionEvent;

    /// <summary>
    /// currentSpeed eases toward targetSpeed by currentAccel each scaled step; StartMe and StopMe
    /// choose the acceleration.
    /// </summary>
    float currentSpeed = 0;
    float targetSpeed = 0;
    float currentAccel = 0;

    /// <summary>
    /// Oldest first; the front is despawned once the count exceeds segmentsTotal.
    /// </summary>
    List<Background_Segment> pastSegments = new List<Background_Segment>();
    /// <summary>
    /// Nearest first; each is aligned to the positive joint of the one before it.
    /// </summary>
    List<Background_Segment> nextSegments = new List<Background_Segment>();
    LoopStatus myLoopStatus;
    Background_Segment createdEnd;
    Background_Segment currentSegment;

    /// <summary>
    /// fixedDeltaTime times 50, so a 0.02 s physics step gives 1 and speeds act as per-step amounts
    /// at that rate.
    /// </summary>
    float thisTimeScale = 0;

    private void Awake() {
        // Without a start segment nothing can be cloned, so the component disables itself.
        if (!StartSegment) {
            Debug.LogWarning("NO STARTER SEGMENT FOR LOOPING BG!", this);
            enabled = false;
            return;
        }

        Init_MobileObject();
        FindRoom();
        if (!FocalPoint) {
            FocalPoint = myTransform;
        }

        SpeedMax /= 10;
        Accelerate /= 10;
        Deaccelerate /= 10;

        SpeedMax += SpeedMax * (DifficultyMultiplier * Stage_Manager.CurrentDifficultyInt);

        // StartMe runs before PrePopulateSegments so the status is already Running while the queue
        // is built; BeginStopped makes it accelerate from zero.
        if (StartUp) {
            currentSpeed = BeginStopped ? 0 : SpeedMax;
            StartMe();
        }
        else {
            StopMe();
        }

        PrePopulateSegments();
    }

    void FixedUpdate () {
        thisTimeScale = Time.fixedDeltaTime * 50;

        // Skip work when stopped at zero speed or when this room is not the one the camera shows.
        if ((amUp == false && currentSpeed <= 0) || (myRoom && myRoom != Cam_Main.currentRoom))
            return;


        // Once Done with the end piece current, speed is held until the distance to its positive
        // joint is within the stopping distance v²/(2a); v 0.4 and a 0.05 give 1.6 units.
        if (!(myLoopStatus == LoopStatus.Done && currentSegment.mySourceSegment == EndSegment && Vector3.Distance(currentSegment.jointPositive.position, FocalPoint.position) > Mathf.Pow(currentSpeed, 2) / (2 * currentAccel))) {
            currentSpeed = Mathf.MoveTowards(currentSpeed, targetSpeed, currentAccel * thisTimeScale);
        }

        if (FocalPointMoves) {
            currentSegment.MoveFocalPoint(currentSpeed * thisTimeScale, FocalPoint);
        }
        else {
            currentSegment.Move(currentSpeed * thisTimeScale, FocalPoint);
        }

        // With the current segment passed, promote the next queued one; with none left, stop and
        // snap its positive joint onto the focal point.
        if (currentSegment.ReturnSegmentPassed(FocalPoint.position) == true) {
            if (nextSegments.Count > 0) {
                CycleInNewSegment();
            }
            else {
                if (FocalPointMoves) {
                    Cam_Main.CancelFocusOverride(FocalPoint.GetComponent<World_Object>());
                }
                StopMe();
                currentSpeed = 0;
                currentSegment.CenterMe_Positive(FocalPoint);
            }
        }

        // The completion event is nulled after running so it cannot fire twice.
        if (currentSpeed == 0 && myLoopStatus == LoopStatus.Done) {
            Event_Manager.CheckAndRunEventTicket(CompletionEvent);
            CompletionEvent = null;
            for (int i = 0; i < EnableOnStop.Count; i++) {
                EnableOnStop[i].SetActive(true);
            }
            for (int i = 0; i < DisableOnStop.Count; i++) {
                DisableOnStop[i].SetActive(false);
            }
        }

        // In focal-point mode segments stay put, so the chain only needs re-snapping when segments
        // move.
        if (!FocalPointMoves) {
            AlignAllSegments();
        }

    }

    /// <summary>
    /// Turning off while running ends gracefully through EndMe so the end piece can arrive; turning
    /// off while already off just stops.
    /// </summary>
    public override void SetState(bool inActive) {
        bool lastState = amUp;
        base.SetState(inActive);

        if (inActive) {
            StartMe();
        }
        else {
            if (lastState) {
                EndMe();
            }
            else {
                StopMe();
            }
        }

    }

    [ContextMenu("Start Me")]
    public void StartMe() {

        // Only Waiting becomes Running, so restarting after an end has been queued does not resume
        // normal spawning.
        if (myLoopStatus == LoopStatus.Waiting) {
            myLoopStatus = LoopStatus.Running;
        }

        amUp = true;
        targetSpeed = SpeedMax;
        currentAccel = Accelerate;

        for (int i = 0; i < EnableOnStart.Count; i++) {
            EnableOnStart[i].SetActive(true);
        }
        for (int i = 0; i < DisableOnStart.Count; i++) {
            DisableOnStart[i].SetActive(false);
        }
    }

    [ContextMenu("Stop Me")]
    public void StopMe() {
        amUp = false;
        targetSpeed = 0;
        currentAccel = Deaccelerate;


        // With the end piece queued, stopping marks Done; an end segment keeps the target at 0.05
        // so the chain creeps until that piece is passed and FixedUpdate zeroes the speed.
        if (myLoopStatus == LoopStatus.EndCreated) {
            myLoopStatus = LoopStatus.Done;
            if (EndSegment) {
                targetSpeed = 0.05f;
            }


            for (int i = 0; i < EnableOnComlete.Count; i++) {
                EnableOnComlete[i].SetActive(true);
            }
            for (int i = 0; i < DisableOnComplete.Count; i++) {
                DisableOnComplete[i].SetActive(false);
            }

        }
        else if (myLoopStatus == LoopStatus.Running) {
            // A plain stop from Running returns to Waiting so a later StartMe resumes spawning.
            myLoopStatus = LoopStatus.Waiting;
        }
    }

    [ContextMenu("End Me")]
    public void EndMe() {
        if (myLoopStatus == LoopStatus.Waiting) {
            StartMe();
        }
        // Acts only on a running loop; repeated calls after the end is queued do nothing.
        if (myLoopStatus != LoopStatus.Running) {
            return;
        }
        

        // With no end piece, or pre-set segments still waiting, this just stops; setting
        // EndCreated first makes StopMe go straight to Done.
        if (!EndSegment || PreSetSegmentsToSpawn.Count > 0) {
            if (!EndSegment) {
                myLoopStatus = LoopStatus.EndCreated;
            }
            StopMe();
            return;
        }


        myLoopStatus = LoopStatus.EndStarted;

        // Keep only the nearest upcoming segment and drop the rest, then rebuild the queue as a
        // path to the end piece.
        while (nextSegments.Count > 1) {
            nextSegments[1].DeSpawn();
            nextSegments.RemoveAt(1);
        }
        PreSetSegmentsToSpawn.Clear();

        // A bridge is searched only when the end piece names entrants, the kept segment is not one
        // of them, and the end piece's first link is not itself.
        if (EndSegment.LinkedSegments.Count > 0 && !EndSegment.LinkedSegments.Contains(nextSegments[0].mySourceSegment) && EndSegment.LinkedSegments[0] != EndSegment) {
            // Walk links from the queue tail, preferring a link the end piece accepts, else a
            // random link, until the tail is accepted or a segment has no links.
            while (PreSetSegmentsToSpawn.Count == 0 || !EndSegment.LinkedSegments.Contains(PreSetSegmentsToSpawn[PreSetSegmentsToSpawn.Count - 1])) {

                checkVersusSegment = PreSetSegmentsToSpawn.Count == 0 ? nextSegments[0] : PreSetSegmentsToSpawn[PreSetSegmentsToSpawn.Count - 1];
                checkVersusSegment = checkVersusSegment.LinkedSegments.Find((Background_Segment o) => { return EndSegment.LinkedSegments.Contains(o); });

                if (!checkVersusSegment) {

                    checkVersusSegment = PreSetSegmentsToSpawn.Count == 0 ? nextSegments[0] : PreSetSegmentsToSpawn[PreSetSegmentsToSpawn.Count - 1];
                    checkVersusSegment = checkVersusSegment.LinkedSegments.Count > 0 ? PriteVan.RandomElement(checkVersusSegment.LinkedSegments) : null;

                }
                if (!checkVersusSegment) {
                    break;
                }
                else {
                    PreSetSegmentsToSpawn.Add(checkVersusSegment);
                }
            }
        }
        PreSetSegmentsToSpawn.Add(EndSegment);

        // Fills only up to segmentsTotal; leftover path pieces are taken one per cycle by
        // CycleInNewSegment.
        while (nextSegments.Count < segmentsTotal && PreSetSegmentsToSpawn.Count > 0) {
            AttemptCreatePreSetSegment();
        }

        AlignAllSegments();
    }


    /// <summary>
    /// Cursor shared by EndMe and AlignAllSegments for the segment last handled.
    /// </summary>
    Background_Segment checkVersusSegment;
    /// <summary>
    /// Lays the chain outward from the current segment: past ones so each positive joint meets the
    /// next one's negative joint, upcoming ones the reverse, rewiring point links as it goes.
    /// </summary>
    void AlignAllSegments() {

        checkVersusSegment = currentSegment;
        for (int i = pastSegments.Count - 1; i >= 0; i--) {
            pastSegments[i].AlignToNegative(checkVersusSegment);
            checkVersusSegment = pastSegments[i];
        }

        checkVersusSegment = currentSegment;
        for (int i = 0; i < nextSegments.Count; i++) {
            nextSegments[i].AlignToPositive(checkVersusSegment);
            checkVersusSegment = nextSegments[i];
        }
    }


    /// <summary>
    /// Also used by PrePopulateSegments to build history; callers must ensure nextSegments is not
    /// empty.
    /// </summary>
    void CycleInNewSegment() {
        pastSegments.Add(currentSegment);
        currentSegment.name = "Past   [" + currentSegment.originalName + "]";
        currentSegment = nextSegments[0];
        nextSegments.RemoveAt(0);
        currentSegment.name = "Current   [" + currentSegment.originalName + "]";


        // The end piece becoming current turns StopMe into Done, after which nothing more spawns.
        if (myLoopStatus == LoopStatus.EndCreated && currentSegment.mySourceSegment == EndSegment) {
            StopMe();
        }

        if (myLoopStatus == LoopStatus.EndCreated || myLoopStatus == LoopStatus.Done) {
            return;
        }

        // New segments attach after the queue tail, or after the current one if the queue has just
        // emptied.
        Background_Segment spawnNextFromHere = nextSegments.Count == 0 ? currentSegment : nextSegments[nextSegments.Count - 1];

        if (!AttemptCreatePreSetSegment()) {

            nextSegments.Add(spawnNextFromHere.CreateNextSegment());

        }


        if (pastSegments.Count > segmentsTotal) {
            pastSegments[0].DeSpawn();
            pastSegments.RemoveAt(0);
        }

        // Only the new tail is aligned here; the full chain is realigned in FixedUpdate when
        // segments move.
        nextSegments[nextSegments.Count - 1].AlignToPositive(spawnNextFromHere);
    }


    /// <summary>
    /// The start clone's negative joint is centred on the focal point, so scrolling begins from
    /// that joint.
    /// </summary>
    void PrePopulateSegments() {
        currentSegment = StartSegment.DuplicateSelf();
        currentSegment.CenterMe_Negative(FocalPoint);

        if (!AttemptCreatePreSetSegment()) {

            nextSegments.Add(currentSegment.CreateNextSegment());

        }


        while (nextSegments.Count < segmentsTotal) {
            if (!AttemptCreatePreSetSegment()) {

                nextSegments.Add(nextSegments[nextSegments.Count - 1].CreateNextSegment());

            }
        }


        // Cycling pushes the current segment forward; it is moved back by each past segment's span
        // from positive to negative joint before AlignAllSegments lays the history behind it.
        if (PreCreatePastSegments) {
            while (pastSegments.Count < segmentsTotal) {
                CycleInNewSegment();
            }
            for (int i = 0; i < pastSegments.Count; i++) {
                currentSegment.transform.position +=
                    pastSegments[i].jointNegative.position - pastSegments[i].jointPositive.position;
            }
        }

        AlignAllSegments();
    }

    /// <summary>
    /// Dequeues the first pre-set and appends an unaligned clone, flagging EndCreated for the end
    /// piece; returns false on an empty list so callers fall back to a random linked segment.
    /// </summary>
    bool AttemptCreatePreSetSegment() {
        if (PreSetSegmentsToSpawn.Count == 0) {
            return false;
        }

        nextSegments.Add(PreSetSegmentsToSpawn[0].DuplicateSelf());
        if (PreSetSegmentsToSpawn[0] == EndSegment) {
            myLoopStatus = LoopStatus.EndCreated;
        }
        PreSetSegmentsToSpawn.RemoveAt(0);
        return true;

    }

    /// <summary>
    /// A new list each call: oldest past first, then current, then nearest upcoming.
    /// </summary>
    public List<Background_Segment> ReturnOrderedSegments() {

        List<Background_Segment> retVal = new List<Background_Segment>();
        retVal.AddRange(pastSegments);
        retVal.Add(currentSegment);
        retVal.AddRange(nextSegments);
        return retVal;
    }
}
