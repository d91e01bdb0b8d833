using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An area whose staged interactives are linked to it; when one of them is given a new purpose the
/// area starts its tracking over, so whoever already stands inside counts again.
/// </summary>
public class Event_Area_StagingGround : Event_Area {
    [Header("  STAGING GROUND  ")]
    [Space (30)]
    public List<Interactive_Base> StagedObjects = new List<Interactive_Base>();

    protected override void InitArea() {
        base.InitArea();
        for (int i = 0; i < StagedObjects.Count; ++i) {
            if (StagedObjects[i]) StagedObjects[i].LinkToStagingGround(this);
        }
    }

    public void ResetStagingGround() {
        for (int i = 0; i < allPurposes.Count; ++i) {
            allPurposes[i].TrackedObjects.Clear();
            ApplyOccupantsToNewPurpose(allPurposes[i]);
        }
        CheckAnyPurposeActive();
    }
}
