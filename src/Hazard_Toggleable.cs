/*
 * Base class for automated hazards. It adds flags for waves, room focus and automation, and
 * switches the hazard off whenever automation turns off. CheckTriggerArea accepts only colliders
 * tagged Character, and optionally only those in the player squad.
 */
using UnityEngine;

public class Hazard_Toggleable : Toggleable_Main
{
    public bool OnlyRunDuringWaves;
    public bool RunWhenRoomNotFocus;
    public bool AutomatorEnabled = true;

    protected override void Init()
    {
        base.Init();
    }

    protected override void Update_Toggle()
    {
        base.Update_Toggle();
    }

    public virtual void SetAutomation(PriteVan.BoolOps inBool)
    {
        AutomatorEnabled = PriteVan.AlterBoolByOperator(AutomatorEnabled, inBool);
        if (!AutomatorEnabled)
            SetState(false);
    }

    public bool CheckTriggerArea(Collider inCollider, bool onlyPlayerFaction)
    {
        if (inCollider.tag != "Character")
            return false;

        if (onlyPlayerFaction && !Squad_Main.AmPlayerSquad(inCollider.GetComponent<Target_Object>().MySquad))
            return false;

        return true;
    }
}
