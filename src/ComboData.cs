/*
 * Tracks a running hit count for one combatant and decides when that combo has expired. Hit adds
 * hits and stamps frame_LastHit. The first counted hit hooks Update_Combo into the owner's update
 * delegate, and CancelCombo unhooks it. Expiry comes from the scaled timer check in AmObsolete,
 * and Update_Combo shifts the hit time by the owner's state. The owner's health UI, when set, is
 * told about each flash and each end.
 */
using UnityEngine;

public class ComboData
{
    #region Variables, Getters, and Setters

    private Combatant_Base myOwner;
    private int totalHits;

    /// <summary>
    /// -1 marks "no hit yet". CancelCombo restores it.
    /// </summary>
    private float frame_LastHit;
    

    /// <summary>
    /// Reads 0 as soon as the timer lapses, even before Update_Combo has run CancelCombo.
    /// </summary>
    public int TotalHits { get => (AmObsolete()) ? 0 : totalHits; }
    #endregion

    public ComboData(Combatant_Base inOwner)
    {
        myOwner = inOwner;
        totalHits = 0;
        frame_LastHit = -1;
    }

    public bool AmObsolete()
    {
        
        return !PriteVan.ScaledTimerFrameNotReached(frame_LastHit, 90f);
    }

    public void Hit(int inHits, bool amCrit = false)
    {
        // An expired combo is cleared first, so the new hits start a fresh count instead of adding
        // to a stale one.
        if (AmObsolete())
        {
            CancelCombo();
        }
        if (inHits > 0)
        {
            // Subscribing only when the count is 0 keeps Update_Combo attached once per combo.
            // Example: Hit(2) subscribes and sets the count to 2; a later Hit(1) only raises it to
            // 3.
            if (totalHits == 0)
            {
                myOwner.myUpdateFunction += Update_Combo;
            }
            totalHits += inHits;

            if (myOwner.myHealthUI)
            {
                myOwner.myHealthUI.ComboFlash(totalHits, amCrit);
            }
        }
        // Runs even when inHits is 0, so a zero-hit call refreshes the timer without adding hits
        // or subscribing.
        frame_LastHit = Game_Manager.timeInSceneScaled;
        
    }

    public void CancelCombo()
    {
        totalHits = 0;
        frame_LastHit = -1;
        myOwner.myUpdateFunction -= Update_Combo;

        if (myOwner.myHealthUI)
        {
            myOwner.myHealthUI.ComboEnd();
        }
    }

    private void Update_Combo()
    {
        // Each branch adds a share of Game_Manager.timeScaled to frame_LastHit: 0.4 in Dodge, 0.7
        // in Melee or Charging, and the full amount when synched. Otherwise it adds nothing, so
        // the recorded hit time moves later by a different amount per state.
        if (AmObsolete())
        {
            CancelCombo();
        }
        else if (myOwner.myState == StateList.Dodge)
        {
            frame_LastHit += Game_Manager.timeScaled * 0.4f;
        }
        else if (myOwner.myState == StateList.Melee || myOwner.myState == StateList.Charging)
        {
            frame_LastHit += Game_Manager.timeScaled * 0.7f;
        }
        else
        {
            if (myOwner.amSynched)
            {
                frame_LastHit += Game_Manager.timeScaled;
            }
        }
    }

}
