/*
 * Relays calls to the owning entrance: door state changes, addon effects, and forcing the doors
 * closed once no occupants remain.
 */
using UnityEngine;

internal class Entrance_AnimatorTrigger : Entrance_Peripheral
{
    public void ToggleOpen(int inOpenClosed)
    {
        myEntrance.SetDoorsOpen(inOpenClosed);
    }

    public void TriggerAddonEffects()
    {
        // Unity's bool test also skips a destroyed effects object.
        if ((bool)myEntrance.myAddonEffects)
        {
            myEntrance.myAddonEffects.EffectsCheck_AnimEvent();
        }
    }

    public void CheckEndIfUsersDead()
    {
        if (!myEntrance.HaveOccupants())
        {
            myEntrance.SetDoorsOpen(Entrance_Base.DoorStatus.Closed);
            // Clearing ToggleMe and jumping to Closed on layer 0 brings the animator in line with
            // the closed doors at once.
            myEntrance.myAnimator.SetBool("ToggleMe", false);
            myEntrance.myAnimator.Play("Closed", 0);
        }
    }
}
