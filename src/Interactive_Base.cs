/*
 * Base for interactable objects. It holds delegates that decide whether a user may interact and
 * act when use starts and completes. It also holds links to a locker, vendor and staging ground,
 * and a progress-bar popup that is closed on despawn. Virtual defaults accept every user and
 * report no claims, and selection matches the Obstacle and TerrainObstacle layers.
 */
using UnityEngine;

public class Interactive_Base : Event_Object
{
    [HideInInspector] public Interactive_Target myType_Target;
    [HideInInspector] public Interactive_Main myType_Main;

    public Animator myAnimator;

    /// <summary>
    /// UseCheck has this shape and decides whether a user may interact; StartUseAction and
    /// CompletionAction use the second delegate shape.
    /// </summary>
    public delegate bool InteractCanUse(Target_Object inUser, Interactive_Base inObject);
    public delegate void InteractCompleteAction(Target_Object inUser, Interactive_Base inObject);
    public bool ResetPathNodesAfterUse = false;
    [HideInInspector] public Addon_LockerStorage myLinkedLocker = null;
    [HideInInspector] public Addon_VendingMachine myLinkedVendor = null;
    public void LinkLocker(Addon_LockerStorage inLocker)
    {
        myLinkedLocker = inLocker;
    }
    public void LinkVendor(Addon_VendingMachine inVendor)
    {
        myLinkedVendor = inVendor;
    }


    protected Popup.Popup_ProgressBar myBar = null;
    public bool BarVisibleEverywhere;
    public bool BarFillIsBad = false;

    public InteractCanUse UseCheck;
    public InteractCompleteAction StartUseAction = null;
    public InteractCompleteAction CompletionAction;


    public override void AssignQuestIcon(Transform inStickToObject, Sprite inIcon)
    {
        // No quest icon is attached while the animator's ToggleMe bool is set.
        if (myAnimator && myAnimator.GetBool("ToggleMe"))
            return;

        base.AssignQuestIcon(inStickToObject, inIcon);
    }
    public override void DeSpawn()
    {
        base.DeSpawn();

        // Ending the popup here keeps the progress bar from outliving the despawned object.
        if (myBar)
            myBar.EndPopup();
    }

    public virtual bool UserIsValid(Combatant_Base inSource)
    {
        return true;
    }

    
    protected Event_Area_StagingGround linkedStagingGround = null;
    public void LinkToStagingGround(Event_Area_StagingGround inArea)
    {
        linkedStagingGround = inArea;
    }
    protected void CheckResetStagingGround()
    {
        // Does nothing when no staging ground has been linked.
        if (linkedStagingGround)
            linkedStagingGround.ResetStagingGround();
    }

    public override bool ReturnMatchSelectionLayers(int inLayer)
    {
        return inLayer == LayerMask.NameToLayer("Obstacle") || inLayer == LayerMask.NameToLayer("TerrainObstacle");
    }


    /// <summary>
    /// Default is unclaimed for everyone; subclasses that track claims override both methods.
    /// </summary>
    public virtual bool AmClaimed()
    {
        return false;
    }
    public virtual bool AmClaimedBy(Target_Object inChecker)
    {
        return false;
    }
}
