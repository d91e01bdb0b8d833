/*
 * Scrolls texture offsets on a renderer's materials. ResetMatsAndOffsets keeps materials that have
 * Property and a nonzero starting offset, optionally only at listed indices. It swaps in what
 * ReturnMaterialCloned returns, files each material under X and/or Y, and sets a start offset.
 * Update then moves each one along its axis every frame, scaled by Game_Manager.timeScaled unless
 * IgnoreTimeScale was called.
 */
using System.Collections.Generic;
using UnityEngine;

public class Effect_AnimateOffsetTexture : MonoBehaviour {

    public Vector2 offsetShift = Vector2.right * -0.01f;
    public bool RandomizeStartOffset = true;

    public List<Material> shiftingMatsX = new List<Material>();
    public List<Material> shiftingMatsY = new List<Material>();
    public string Property = "_MainTex";

    public Renderer linkedOffsetRenderer;
    public List<int> OnlyUseTheseMaterials = new List<int>();


    private Vector2 thisOffset;

    delegate float TimeScaleToUse();
    TimeScaleToUse myTimeScale;

    void Awake()
    {
        if (linkedOffsetRenderer == null)
        {
            linkedOffsetRenderer = GetComponent<Renderer>();
            if (linkedOffsetRenderer == null)
            {
                Destroy(this);
                return;
            }
        }
        ResetMatsAndOffsets();
    }

    public void ResetMatsAndOffsets()
    {
        shiftingMatsX.Clear();
        shiftingMatsY.Clear();

        Material[] myMats = linkedOffsetRenderer.sharedMaterials;
        for (int i = 0; i < myMats.Length; i++)
        {
            if (!myMats[i])
            {
                continue;
            }
            if (myMats[i].HasProperty(Property) == false)
            {
                continue;
            }
            if (OnlyUseTheseMaterials != null && OnlyUseTheseMaterials.Count > 0)
            {
                if (!OnlyUseTheseMaterials.Contains(i))
                {
                    continue;
                }
            }
            thisOffset = myMats[i].GetTextureOffset(Property);
            // A zero offset marks a material as not scrolling, even when its index is listed.
            if (thisOffset == Vector2.zero)
            {
                continue;
            }
            myMats[i] = Effects_ObjectVisuals.ReturnMaterialCloned(myMats[i]);
            // With an index filter set, a material joins both lists and scrolls on both axes, even
            // if only one axis started nonzero.
            if (thisOffset.x != 0f || OnlyUseTheseMaterials.Count > 0)
            {
                shiftingMatsX.Add(myMats[i]);
                thisOffset.x = RandomizeStartOffset ? PriteVan.randNum(1, 100) / 100f : 0f;
            }
            if (thisOffset.y != 0f || OnlyUseTheseMaterials.Count > 0)
            {
                shiftingMatsY.Add(myMats[i]);
                thisOffset.y = RandomizeStartOffset ? PriteVan.randNum(1, 100) / 100f : 0f;
            }

            myMats[i].SetTextureOffset(Property, thisOffset);
        }
        linkedOffsetRenderer.sharedMaterials = myMats;
        myTimeScale = new TimeScaleToUse(TimeScale_ScaledTime);
        // Disabling halts Update when nothing scrolls; a later call re-enables it if materials are
        // found.
        enabled = shiftingMatsX.Count + shiftingMatsY.Count > 0;
    }

    void Update ()
    {
        for (int i = 0; i < shiftingMatsX.Count; i++)
        {
            ApplyShift(shiftingMatsX[i], Vector2.right);
        }
        for (int i = 0; i < shiftingMatsY.Count; i++)
        {
            ApplyShift(shiftingMatsY[i], Vector2.up);
        }
    }

    public void IgnoreTimeScale()
    {
        // Must come after Awake, because ResetMatsAndOffsets resets the delegate to scaled time.
        myTimeScale = new TimeScaleToUse(TimeScale_UncaledTime);
    }

    float TimeScale_ScaledTime()
    {
        return Game_Manager.timeScaled;
    }
    float TimeScale_UncaledTime()
    {
        return 1f;
    }



    void ApplyShift(Material inMat, Vector2 inAxis)
    {
        // Example: offsetShift (-0.01, 0) on the X axis gives a step of (-0.01, 0). At a time
        // scale of 1, an offset of (0.005, 0.3) becomes (-0.005, 0.3), and subtracting the floor
        // (-1) wraps x to 0.995, keeping both components in 0 to 1.
        inAxis *= offsetShift;
        thisOffset = inMat.GetTextureOffset(Property) + (inAxis * myTimeScale());
        thisOffset.x -= Mathf.Floor(thisOffset.x);
        thisOffset.y -= Mathf.Floor(thisOffset.y);
        inMat.SetTextureOffset(Property, thisOffset);
    }
}
