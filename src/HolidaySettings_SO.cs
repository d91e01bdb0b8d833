/*
 * Holds the list of live holiday events and builds a static spawn hook from it. Launch makes this
 * asset current and rebuilds the hook. The Halloween check subscribes qualifying combatants so
 * that a ghost may be created when they deactivate.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
[CreateAssetMenuAttribute(fileName = "HolidaySettings", menuName = "Settings Card/Holiday Settings", order = 2)]
public class HolidaySettings_SO : Settings_SO
{
    public static HolidaySettings_SO CurrentSettings;

    public List<HolidayEvents> LiveEvents = new List<HolidayEvents>();

    public delegate void HolidayCheck(Target_Object inTarget);
    static HolidayCheck myHolidayCheck;

    public override void Launch()
    {
        CurrentSettings = this;

        // Resets the chain to the empty handler so repeated launches don't stack checks, and so
        // CheckHolidaySpawnActions has a handler to call.
        myHolidayCheck = SpawnChecker_EMPTY;

        if (EventIsLive(HolidayEvents.Halloween))
            myHolidayCheck += SpawnChecker_Halloween;
    }

    public static bool EventIsLive(HolidayEvents inEvent)
    {
        // Returns false until some settings asset has been launched.
        return CurrentSettings && CurrentSettings.LiveEvents.Contains(inEvent);
    }
    public static void CheckHolidaySpawnActions(Target_Object inTarget)
    {
        myHolidayCheck(inTarget);
    }
    static void SpawnChecker_EMPTY(Target_Object inTarget)
    {

    }
    static void SpawnChecker_Halloween(Target_Object inTarget)
    {
        // Only non-neutral combatants in a custom campaign's (mission) hub stage.
        if (inTarget.myFaction == Factions.Neutral || !inTarget.myType_Combatant || Game_Manager.currentGameMode != GameModes.Custom || !Stage_Manager.currentStage || !Stage_Manager.currentStage.AmHub || !Arena_Manager.Check_GhostValid_Character(inTarget, 0.2f, false))
            return;

        // Removes the handler before adding it, so a target checked more than once still fires it
        // only once.
        inTarget.myType_Combatant.myAction_Deactivate -= Check_CreateGhost_Halloween;
        inTarget.myType_Combatant.myAction_Deactivate += Check_CreateGhost_Halloween;
    }
    public static void Check_CreateGhost_Halloween(Target_Object inVictim)
    {
        if (!Arena_Manager.Check_GhostValid_Conditions(inVictim))
            return;

        // The ghost joins the victim faction's squad in the victim's room and speaks a random line
        // from the victim's spawn chatter.
        Arena_Manager.CreateGhost(inVictim, inVictim.myRoom.ReturnSquadInRoomByTeam(inVictim.myFaction, false), false, PriteVan.RandomElement<string>(inVictim.MyChatter.Spawned));
    }
}
