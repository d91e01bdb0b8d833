/*
 * Models one background piece whose movement follows joints from its negative joint through
 * optional intermediate joints to its positive joint. Clones come from a source prefab and, when
 * initialised, register their entrances and path nodes with the enclosing room. Neighbouring
 * pieces are placed end to end by matching joints. Moving the segment or the focal point steps
 * along the current leg, switching legs when the next joint is reached. A linked list of
 * SegmentPoint components runs through the joints and across neighbouring segments.
 */
using System.Collections.Generic;
using UnityEngine;

public class Background_Segment : MonoBehaviour {

    [Header("Connector Joints")]
    [Tooltip("Where the background will scroll toward. Connects with the negative joint of other segments.")] public Transform jointPositive;
    [Tooltip("Connects with the positive joint of other segments.")] public Transform jointNegative;

    /// <summary>
    /// An empty array makes the path a single straight leg from jointNegative to jointPositive.
    /// </summary>
    public Transform[] jointsBetween = new Transform[0];

    [Header("Segments that Follow Me (Empty = Duplicate Me)")]
    [Tooltip("NOTE: For End Segments, these links are the valid segments that can transition INTO this.")]
    public List<Background_Segment> LinkedSegments = new List<Background_Segment>();

    [HideInInspector] public string originalName;

    /// <summary>
    /// coreDir runs negative to positive and decides when the whole segment is passed; myDir is the
    /// current leg's direction and drives movement.
    /// </summary>
    Vector3 coreDir;
    Vector3 myDir = Vector3.zero;

    Transform myTransform;
    Rigidbody myRigidbody;

    Room_Main myRoom;
    [HideInInspector] public Background_Segment mySourceSegment;

    Path_Node[] myPathNodes;
    Interactive_Main[] myInteractives;
    Entrance_Base[] myEntrances;
    Cover_Main[] myCover;

    public bool amPrefab = true;

    /// <summary>
    /// Ends of the leg being travelled; currentJoint indexes jointsBetween, and any value at or
    /// past its length means the leg ends at jointPositive.
    /// </summary>
    Transform prevJoint;
    Transform nextJoint;
    int currentJoint;

    public void MoveTo_Rigidbody(Vector3 inPos) {
        myRigidbody.MovePosition(inPos);
    }
    public void MoveTo_Transform(Vector3 inPos) {
        myTransform.position = inPos;
    }
    /// <summary>
    /// Set in Init: MovePosition when a Rigidbody is attached, otherwise a direct transform write.
    /// </summary>
    delegate void MoveFunction(Vector3 inPos);
    MoveFunction MoveTo;

    /// <summary>
    /// Must run before any movement, since it sets the path state and the MoveTo used by Move and
    /// AdvanceNextJoint.
    /// </summary>
    public void Init(Background_Segment inSourcePrefab) {

        gameObject.SetActive(true);

        mySourceSegment = inSourcePrefab;
        originalName = inSourcePrefab ? inSourcePrefab.name : name;

        myTransform = transform;
        myRigidbody = GetComponent<Rigidbody>();

        currentJoint = 0;
        prevJoint = jointNegative;
        coreDir = (jointPositive.position - jointNegative.position).normalized;

        SetNextJoint();

        if (myRigidbody) {
            MoveTo = MoveTo_Rigidbody;
        }
        else {
            MoveTo = MoveTo_Transform;
        }

        // Destroyed or unassigned links are dropped; with none left the segment links to its own
        // source, so the chain repeats it.
        LinkedSegments.RemoveAll((Background_Segment o) => { return !o; });
        if (LinkedSegments.Count == 0) {
            LinkedSegments.Add(mySourceSegment);
        }

        myRoom = GetComponentInParent<Room_Main>();
        myEntrances = GetComponentsInChildren<Entrance_Base>();
        myInteractives = GetComponentsInChildren<Interactive_Main>();
        myCover = GetComponentsInChildren<Cover_Main>();
        myPathNodes = GetComponentsInChildren<Path_Node>();

        // Every entrance is initialised before any logs its connections, so each log sees all
        // siblings set up.
        for (int i = 0; i < myEntrances.Length; i++) {
            if (myEntrances[i].disableSpawn == false && myEntrances[i].AmLinkedToActiveEntranceInScene() == false) {
                myRoom.AddDoor(myEntrances[i]);
            }
            myEntrances[i].AlignToFloor();
            myEntrances[i].Init();
        }
        for (int i = 0; i < myEntrances.Length; i++) {
            myEntrances[i].LogEntranceConnections();
        }

        // Nodes already in the room are skipped so re-initialising adds no duplicates.
        for (int i = 0; i < myPathNodes.Length; i++) {
            if (!myRoom.myNodes.Contains(myPathNodes[i])) {
                myPathNodes[i].Init(myRoom, myTransform);
                myRoom.myNodes.Add(myPathNodes[i]);
            }
        }
        if (myPathNodes.Length > 0) {
            myRoom.ResetAllNodePaths();
        }
    }

    private void Awake() {
        // Scene templates without a source stay inactive; clones are activated by DuplicateSelf
        // and Init.
        gameObject.SetActive(mySourceSegment != null);
        RegisterPoints();
    }

    public void DeSpawn() {

        for (int i = 0; i < myEntrances.Length; i++) {
            if (myEntrances[i]) {
                myEntrances[i].DeSpawn();
            }
        }
        for (int i = 0; i < myCover.Length; i++) {
            if (myCover[i]) {
                myCover[i].DeSpawn();
            }
        }
        for (int i = 0; i < myInteractives.Length; i++) {
            if (myInteractives[i]) {
                myInteractives[i].DeSpawn();
            }
        }
        for (int i = 0; i < myPathNodes.Length; i++) {
            if (myPathNodes[i]) {
                myPathNodes[i].DeSpawn();
            }
        }
        if (myPathNodes.Length > 0) {
            myRoom.ResetAllNodePaths();
        }

        Destroy(this);
        Destroy(gameObject);
    }



    public Vector3 ReturnCoreDir() {
        return coreDir;
    }
    public Vector3 ReturnDir() {
        return myDir;
    }

    /// <summary>
    /// True once the focal point is at or past the positive joint along coreDir: coreDir (1,0,0),
    /// joint at x 5 and focal point at x 6 give a dot of -1.
    /// </summary>
    public bool ReturnSegmentPassed(Vector3 inFocalPoint) {
        return Vector3.Dot(ReturnCoreDir(), jointPositive.position - inFocalPoint) <= 0;
    }

    /// <summary>
    /// On the final leg this does nothing; otherwise it switches legs and pulls the segment back
    /// along the new direction by the focal point's distance from the joint just reached.
    /// </summary>
    public void AdvanceNextJoint(Vector3 inFocalPoint) {
        if (currentJoint >= jointsBetween.Length) { return; }
        prevJoint = nextJoint;

        currentJoint++;
        SetNextJoint();

        float distToCut = (inFocalPoint - prevJoint.position).magnitude;
        MoveTo(prevJoint.position + (myTransform.position - prevJoint.position) - (ReturnDir() * distToCut));

    }

    public void SetNextJoint() {
        if (currentJoint >= jointsBetween.Length) {
            nextJoint = jointPositive;
        }
        else {
            nextJoint = jointsBetween[currentJoint];
        }
        myDir = (nextJoint.position - prevJoint.position).normalized;
    }

    public void CenterMe_Negative(Transform inCenterPoint) {
        CenterMe(inCenterPoint, jointNegative);
    }
    public void CenterMe_Positive(Transform inCenterPoint) {
        CenterMe(inCenterPoint, jointPositive);
    }
    /// <summary>
    /// Translates the segment so the given joint lands exactly on the centre point.
    /// </summary>
    void CenterMe(Transform inCenterPoint, Transform inJoint) {
        myTransform.position = inCenterPoint.position - (inJoint.position - myTransform.position);
    }

    /// <summary>
    /// Segments move against the leg direction, so content flows toward the focal point.
    /// </summary>
    public void Move(float inAmount, Transform inFocalPoint) {
        MoveTo(myTransform.position - (ReturnDir() * inAmount));
        CheckAdvance(inFocalPoint.position);
    }
    public void MoveFocalPoint(float inAmount, Transform inFocalPoint) {
        inFocalPoint.position += ReturnDir() * inAmount;
        CheckAdvance(inFocalPoint.position);
    }

    void CheckAdvance(Vector3 checkVsFocalPoint) {
        // The next joint counts as reached when the focal point is at or beyond it along the leg.
        if (Vector3.Dot(ReturnDir(), nextJoint.position - checkVsFocalPoint) <= 0) {
            AdvanceNextJoint(checkVsFocalPoint);
        }
    }

    /// <summary>
    /// Puts this negative joint on the other's positive joint and links the other's last point
    /// here; writes the transform directly even when a Rigidbody is attached.
    /// </summary>
    public void AlignToPositive(Background_Segment inSegment) {
        MoveTo_Transform(inSegment.jointPositive.position + (myTransform.position - jointNegative.position));
        inSegment.ConnectMeToNextSegment(this);
    }
    /// <summary>
    /// Puts this positive joint on the other's negative joint and links this last point to the
    /// other.
    /// </summary>
    public void AlignToNegative(Background_Segment inSegment) {
        MoveTo_Transform(inSegment.jointNegative.position + (myTransform.position - jointPositive.position));
        ConnectMeToNextSegment(inSegment);
    }


    public Background_Segment CreateNextSegment() {

        // This local shadows the field; it is the random link to clone.
        Background_Segment mySourceSegment = PriteVan.RandomElement(LinkedSegments);

        Background_Segment clone = mySourceSegment.DuplicateSelf();
        clone.gameObject.SetActive(true);
        clone.AlignToPositive(this);

        return clone;
    }

    /// <summary>
    /// Clones from the source prefab when known; with amPrefab false this instance is reinitialised
    /// and returned instead of a copy.
    /// </summary>
    public Background_Segment DuplicateSelf() {

        Background_Segment createFromSource = mySourceSegment ? mySourceSegment : this;

        Background_Segment retVal = !amPrefab ? this : Instantiate(createFromSource.gameObject, createFromSource.transform.parent).GetComponent<Background_Segment>();

        retVal.gameObject.SetActive(true);
        retVal.Init(createFromSource);
        retVal.gameObject.name = "Next   [" + originalName + "]";

        return retVal;
    }

    //Segment Points Implementation
    [HideInInspector] public List<SegmentPoint> allPoints;

    int currentPoint = 0;

    /// <summary>
    /// Added to each joint transform to form a singly linked path through and across segments.
    /// </summary>
    public class SegmentPoint : MonoBehaviour {
        public Transform myTransform;
        public SegmentPoint nextPoint;

        public static SegmentPoint New(Transform point) {
            SegmentPoint s = point.gameObject.AddComponent<SegmentPoint>();
            s.myTransform = point;

            return s;
        }
    }

    /// <summary>
    /// Points are linked in order: negative joint, intermediates, positive joint.
    /// </summary>
    public void RegisterPoints() {
        List<Transform> pointPositions = new List<Transform>();

        pointPositions.Add(jointNegative);
        pointPositions.AddRange(jointsBetween);
        pointPositions.Add(jointPositive);

        for (int i = 0; i < pointPositions.Count; i++) {
            allPoints.Add(SegmentPoint.New(pointPositions[i]));
            if (i > 0) { allPoints[i - 1].nextPoint = allPoints[i]; }
        }
    }
    /// <summary>
    /// Index 0 of the other segment is skipped because its negative joint sits on this positive
    /// joint after alignment; RegisterPoints adds at least two points, so index 1 exists.
    /// </summary>
    public void ConnectMeToNextSegment(Background_Segment inSegment) {
        allPoints[allPoints.Count - 1].nextPoint = inSegment.allPoints[1];
    }
}
