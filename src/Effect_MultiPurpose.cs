/*
 * Applies a chosen list of behaviours to effect objects tied to a character. Init tints
 * affectedObjects once with the character's effect colour, and chains the per-frame actions into
 * one delegate that Update invokes. Nothing runs per frame until Init is called, and calling Init
 * again adds each action a second time.
 */
using System.Collections.Generic;
using UnityEngine;

public class Effect_MultiPurpose : MonoBehaviour
{
    public List<EffectAction> myActions;
    public List<GameObject> affectedObjects;
    public AnimController_Base.PartObject ParentPart = AnimController_Base.PartObject.Chest;

    private Combatant_Base myChar;
    private Transform myTransform;

    private delegate void EffectDelegate();
    private EffectDelegate myEffectActions;

    bool amActive;

    public void Init(Combatant_Base inChar)
    {
        myChar = inChar;
        amActive = true;
        myTransform = transform;

        if (myActions.Contains(EffectAction.ColorMatch))
        {
            Color thisColor = Effects_ObjectVisuals.ReturnEffectColor(inChar);
            // Black or fully transparent colours are skipped, leaving the objects' own colours.
            if (thisColor != Color.black && thisColor.a > 0)
            { Effects_ObjectVisuals.ApplyColor_AllTypes(affectedObjects, thisColor); }
        }
        if (myActions.Contains(EffectAction.OffUnlessActive))
        {
            myEffectActions += Effect_OffUnlessAcive;
        }
        if (myActions.Contains(EffectAction.MakeUpright))
        {
            myEffectActions += Effect_MakeUpright;
        }
    }
    
    private void Update()
    {
        myEffectActions?.Invoke();
    }


    private void Effect_MakeUpright()
    {
        myTransform.up = Vector3.up;
    }

    private void Effect_OffUnlessAcive()
    {
        // Once the character is gone, the objects stay as they are.
        if (myChar)
        {
            // The two sides match only when the objects' state is out of date, for example active
            // while the character is dead or in a repository, so objects are toggled only on a
            // change.
            if (amActive == (myChar.AmDead() || myChar.currentRepository))
            {
                amActive = !amActive;
                for (int i = 0; i < affectedObjects.Count; i++)
                {
                    affectedObjects[i].SetActive(amActive);
                }
            }
        }
    }
    
    public enum EffectAction
    {
        ColorMatch,
        MakeUpright,
        OffUnlessActive

    }
}
