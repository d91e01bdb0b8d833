/*
 * Story-mode version of the stage menu. The factory replaces any open menu with the story prefab,
 * and Init fills the squad from the stage's own character sets and shows the panel at the
 * last-used difficulty. LaunchLevel applies the loadouts, registers the stage and loads its scene.
 * SkipLevel instead despawns the core combatants and ends the stage as a victory without loading
 * anything.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;



public class UI_StageMenu_Story : UI_StageMenu
{
    [Space(10)]
    [Header("\tSTORY VALUES")]
    protected StatCard_Stage_CAMPAIGN targetStage;

    /// <summary>
    /// A null career logs an error and returns null before anything is closed.
    /// </summary>
    public static UI_StageMenu CreateStageMenu_Story(Career_Data inCareer, StatCard_Stage_CAMPAIGN inStage)
    {
        if (inCareer == null)
        {
            Debug.LogError("No Career_Data being sent to UI_LevelSelect! Aborting.");
            return null;
        }

        CloseLevelSelect();

        currentLevelSelect = (Instantiate(Resources.Load("Cameras/Camera_StageMenu_Story")) as GameObject).GetComponentInChildren<UI_StageMenu_Story>();
        (currentLevelSelect as UI_StageMenu_Story).Init(inCareer, inStage);

        return currentLevelSelect;
    }

    public void Init(Career_Data inCareer, StatCard_Stage_CAMPAIGN inStage)
    {
        Debug.LogWarning("    ============= <color=#CCFFDD>NEW STAGE START</color> =============  ");

        targetStage = inStage;
        Init(inCareer);
        SetStageBeatenValues(inCareer, inStage);
        // The squad comes from the stage's preset character sets, not the career's favourites, and
        // no size limit is passed.
        SquadSetup.CreateNewSquad(targetStage.ReturnCharacterSetsForStage(), inCareer, haveBeatenStage);

        // Always opens at the last difficulty chosen in options.
        UpdateStagePanel(targetStage, Game_Manager.gameOptions.Game_LastDifficulty);



        //Close character select if necessary
        UI_CharSelect.CloseCharSelect(false);
    }
    /// <summary>
    /// After the base close, turns the main menu's linked mod manager back on if there is one.
    /// </summary>
    protected override void CloseMe()
    {
        base.CloseMe();

        if (UI_MainMenu.currentMenu && UI_MainMenu.currentMenu.LinkedModManager)
            UI_MainMenu.currentMenu.LinkedModManager.TurnOn();
    }

    public override void UpdateStagePanel(StatCard_Stage inStage, GameDifficulty inDifficulty)
    {
        if (!inStage)
            return;




        base.UpdateStagePanel(inStage, inDifficulty);

        StatCard_Stage_CAMPAIGN cardToUse = inStage as StatCard_Stage_CAMPAIGN;
        // Uses the linked overworld's short name, or "Overworld" when none is set.
        Mission_Tier.text = "[" + (cardToUse.LinkedOverworld ? cardToUse.LinkedOverworld.ShortName : "Overworld") + "]";



        buttonLaunch.interactable = true;


        // If a stage end screen is still open, it is cancelled and this menu's cancel button is
        // disabled, leaving launch as the enabled button.
        if (UI_StageEnd.currentEndScreen != null)
        {
            buttonCancel.interactable = false;
            UI_StageEnd.currentEndScreen.CancelMe();
        }
        else
            buttonCancel.interactable = true;
    }





    public override void LaunchLevel()
    {
        // Switches the active career to the selected one before loadouts are applied to its
        // characters.
        if (selectedCareer != Game_Manager.currentCareer)
            Game_Manager.SelectCareer(selectedCareer);


        //Prepare squad
        SquadSetup.ApplyLoadoutsToRealCharacters(selectedCareer);




        // The stage and difficulty are registered before the scene load starts.
        Stage_Manager.StageSelectedFromMenu(targetStage, targetDifficulty);
        Mod_Manager.CustomStageLaunched();
        Game_Manager.GameTransitions.LoadScene(targetStage.SceneName, Transitions_Main.TransitionType.WipeSide);

        base.LaunchLevel();
    }


    public override void SkipLevel()
    {
        //Swapping back to your starting characters
        foreach (Char_Data squadChar in Game_Manager.currentCareer.chars_Core)
        {
            // Each core character that has a live combatant gets it hidden and despawned.
            if (squadChar.ReturnMyCombatant())
            {
                squadChar.ReturnMyCombatant().gameObject.SetActive(false);
                squadChar.ReturnMyCombatant().DeSpawn();
            }
        }


        // Registers the stage, resets the story squad for a new stage, then ends it as a victory
        // and closes this menu.
        Stage_Manager.StageSelectedFromMenu(targetStage, targetDifficulty);
        Career_Data.SetStoryModeSquadForNewStage(true);

        Stage_Manager.EndStage(StageCompletion.Victory, 216000);
        CloseLevelSelect();
    }
}
