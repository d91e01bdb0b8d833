/*
 * Fits a window into a wall at Start. It first resolves the "Mask" child and a parent to move. If
 * a wall collider was assigned, only that wall's materials are moved into the wall-mask render
 * queue. Otherwise a raycast from the mask locates the wall, and its materials are changed the
 * same way. If snapping is on, the window is also turned to face along the wall normal and its
 * parent is pulled against the wall.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;

public class Window_Main : MonoBehaviour
{
    public bool SnapToWall = true;
    public Collider myWall;
    public GameObject myMask;

    public Transform parentObject;

    void Start()
    {
        if (!myMask)
        {
            myMask = transform.Find("Mask").gameObject;
        }

        if (!parentObject && transform.parent != null)
        {
            parentObject = transform.parent;
        }

        if (myWall)
        {
            ChangeWallMaterials(myWall.GetComponent<Renderer>());
        }
        else
        {
            myWall = ReturnAndAlignToWall(transform, myMask.transform, parentObject, SnapToWall);
        }
    }

    void Update()
    {

    }

    public static Collider ReturnAndAlignToWall(Transform inObj, Transform inMask)
    {
        // Uses the object itself as the parent to move and always snaps.
        return ReturnAndAlignToWall(inObj, inMask, inObj, true);
    }

    public static void ChangeWallMaterials(Renderer r)
    {
        if (!r)
        {
            return;
        }
        Material[] mats = r.sharedMaterials;
        for (int m = 0; m < mats.Length; m++)
        {
            // Skips empty slots, materials already in the wall-mask queue and any named "Cutaway".
            // Each remaining slot gets the material returned by ReturnMaterialCloned before its
            // queue changes.
            if (mats[m] && mats[m].renderQueue != Silhouette_Blocker.queueOrder_WallMask && !mats[m].name.Contains("Cutaway"))
            {
                mats[m] = Effects_ObjectVisuals.ReturnMaterialCloned(mats[m]);
                mats[m].renderQueue = (int)Silhouette_Blocker.queueOrder_WallMask;
            }
        }
        // The sharedMaterials getter returns a copy of the array, so the edited array must be
        // assigned back.
        r.sharedMaterials = mats;
    }

    public static Collider ReturnAndAlignToWall(Transform inObj, Transform inMask, Transform inCoreObjectParent, bool snapToWall)
    {
        if (inMask == null)
        {
            return null;
        }
        Vector3 upOffset = Vector3.up * 0.2f;
        RaycastHit h;
        // Casts from one unit in front of the window and 0.2 above the mask, back toward the wall,
        // reaching at most 6 units on the door/wall layers.
        if (!Physics.Raycast(inMask.position + inObj.forward + upOffset, -inObj.forward * inMask.lossyScale.y, out h, 6f, Cam_Main.doorWallLayers))
        {
            return null;
        }
        // Drops the hit point back to mask height.
        h.point -= upOffset;


        ChangeWallMaterials(h.collider.GetComponent<Renderer>());

        if (snapToWall && inCoreObjectParent)
        {
            inObj.forward = h.normal;
            // The parent moves toward the wall by the mask-to-hit distance minus 0.075. A mask 0.5
            // from the hit point moves the parent 0.425, leaving a small gap.
            inCoreObjectParent.position -= inObj.forward * (Vector3.Distance(inMask.position, h.point) - 0.075f);
        }
        return h.collider;
    }
}
