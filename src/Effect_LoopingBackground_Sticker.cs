/*
 * Keeps this object on a looping background's chain of segment points, keeping its own x and
 * taking y and z from the line between the current point and the next one. Start picks the first
 * point of the segment whose negative joint is nearest. LateUpdate runs only while the camera is
 * in this room and advances along the nextPoint links once the object has passed the next point.
 * storedNextPoint holds the following point, so the chain can continue if currentPoint is lost.
 */
using UnityEngine;

public class Effect_LoopingBackground_Sticker : MonoBehaviour
{
    [Header("Use to Follow Along the Looping Background's Path")]
    [Space(20)]
    public Background_Looping LinkedBackground;
    Transform myTransform;
    Room_Main myRoom;

    #region Follow Path
    void Start ()
    {
        myTransform = transform;
        myRoom = GetComponentInParent<Room_Main>();

        SetCurrentPoint();
    }

    Vector3 checkPoint, myDir;

    protected Background_Segment.SegmentPoint currentPoint, storedNextPoint;

    void LateUpdate ()
    {
        #region Render Skip
        if (myRoom != Cam_Main.currentRoom)
        {
            return;
        }
        #endregion

        #region Set Points
        if (currentPoint == null)
        {
            currentPoint = storedNextPoint;
            if (currentPoint == null)
            {
                SetCurrentPoint();
            }
        }
        #endregion

        #region Last Frame
        checkPoint = currentPoint.myTransform.position;
        // With no next point, myDir keeps last frame's direction.
        if(currentPoint.nextPoint)
            myDir = currentPoint.nextPoint.myTransform.position - checkPoint;
        #endregion

        #region Check Distance Between Points
        Debug.DrawRay(checkPoint, Vector3.up * 200, Color.yellow);
        Debug.DrawRay(checkPoint, myDir, Color.yellow);

        float missingDist = myTransform.position.x - checkPoint.x;

        float ourDist = myDir.x;
        // Projects by x: with the current point at x 10 and the next at x 20 and 4 units higher,
        // myDir is (10,4,0); an object at x 15 gives a ratio of 0.5 and lands 2 units above the
        // current point.
        myTransform.position = checkPoint + myDir *(missingDist / ourDist);
        #endregion

        #region Next Point
        // When no next point is stored, this frame only stores one and skips the advance check.
        if (storedNextPoint == null)
        {
            storedNextPoint = currentPoint.nextPoint;
            return;
        }

        // A non-positive dot product means the next point is no longer ahead along myDir, so it
        // has been reached or passed.
        if (Vector3.Dot(myDir, (currentPoint.nextPoint.myTransform.position - myTransform.position)) <= 0)
        {
            currentPoint = storedNextPoint;
            storedNextPoint = currentPoint.nextPoint;

            Debug.Log("<color=orange>NEXT POINT</color>: " + currentPoint.name, currentPoint.gameObject);
        }
        #endregion
    }

    public void SetCurrentPoint()
    {
        float shortestDist = 999999;
        Background_Segment bestSeg = null;
        var allSegments = LinkedBackground.ReturnOrderedSegments();

        for (int i = 0; i < allSegments.Count; i++)
        {
            // Squared distances avoid a square root; the starting bound ignores segments farther
            // than about 1000 units, and <= makes ties go to the later segment.
            float thisSegDist = (myTransform.position - allSegments[i].jointNegative.position).sqrMagnitude;
            if (thisSegDist <= shortestDist)
            {
                shortestDist = thisSegDist;
                bestSeg = allSegments[i];
            }
        }

        // An empty list, or no segment within the bound, removes this component.
        if (bestSeg == null)
        {
            Debug.LogWarning("Couldn't find a Background_Segment for " + name + " to connect to!");
            this.enabled = false;
            Destroy(this);
            return;
        }

        currentPoint = bestSeg.allPoints[0];
        storedNextPoint = currentPoint.nextPoint;
        Debug.Log("<color=red>DEFAULTED TO POINT</color>: " + currentPoint.name, currentPoint.gameObject);
    }
    #endregion
}
