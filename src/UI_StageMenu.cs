/*
 * Level-select panel base: the static CreateStageMenu picks the story/custom or arena menu for a
 * stage and remembers that stage. Init stores the career and pauses the game, and CloseMe destroys
 * the panel's parent, unpauses and turns the main menu back on. UpdateStagePanel fills in the
 * title, description, numbered objectives, difficulty and snapshot. ChangeDifficulty writes the
 * chosen difficulty into the career's data for the remembered stage, so CreateStageMenu must run
 * before it.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_StageMenu : MonoBehaviour
{
    /// <summary>
    /// Static handle to the open panel; CloseLevelSelect does nothing while it is null.
    /// </summary>
    public static UI_StageMenu currentLevelSelect;
    
    [Header("\tCOMMON VALUES")]
    public Text Mission_Title;
    public Text Mission_Difficulty;
    public Text Mission_Tier;
    public Text Mission_Description;
    public Text Mission_Objectives;
    public MaskableGraphic Mission_Beaten;
    public RawImage Mission_Snapshot;
    public bool DisableDefaultSnapshotIfNone;
    public UI_Difficulty DifficultyPanel;
    public Button buttonLaunch;
    public Button buttonCancel;
    public UnityEngine.UI.Scrollbar myScrollbar;
    public UI_SquadSetup SquadSetup;
    
    [HideInInspector]
    public Career_Data selectedCareer;
    
    protected GameDifficulty targetDifficulty = GameDifficulty.Normal;
    /// <summary>
    /// Stage chosen by the last CreateStageMenu call; ChangeDifficulty uses it to look up career
    /// data.
    /// </summary>
    private static StatCard_Stage localStageRemember;
    protected bool haveBeatenStage;
    protected bool haveBeatenHard;

    void Start()
    {
        myScrollbar = GetComponentInChildren<UnityEngine.UI.Scrollbar>();
    }

    void Update()
    {
        // Cancel input closes the panel only while the cancel button is interactable.
        if (buttonCancel.interactable && UI_Keystrokes.ReserveButton_MenuCancel())
            CancelLevelSelect();
    }

    public static UI_StageMenu CreateStageMenu(StatCard_Stage inStage)
    {
        return CreateStageMenu(inStage, Game_Manager.currentCareer);
    }

    public static UI_StageMenu CreateStageMenu(StatCard_Stage inStage, Career_Data inCareer)
    {
        // The stage goes through OrOverride first, and the result is what gets remembered and
        // passed on.
        inStage = inStage.OrOverride();
        try
        {
            localStageRemember = inStage;
            // Story/custom is checked before arena. A stage with neither flag gives null, and any
            // exception while building is logged and also gives null.
            return inStage.MenuType_StoryOrCustom
                ? UI_StageMenu_Story.CreateStageMenu_Story(inCareer, inStage as StatCard_Stage_CAMPAIGN)
                : (inStage.MenuType_Arena
                    ? UI_StageMenu_Arena.CreateStageMenu_Arena(inCareer, inStage as StatCard_Stage_Arena)
                    : null);
        }
        catch (System.Exception e)
        {
            Debug.LogError($"<color=red>STAGE MENU ERROR </color>\n{e}");
            return null;
        }
    }

    public virtual void Init(Career_Data inCareer)
    {
        selectedCareer = inCareer;
        Game_Manager.PauseGame(this);
    }

    public static void CloseLevelSelect()
    {
        if (!currentLevelSelect)
            return;
        currentLevelSelect.CloseMe();
    }
    
    protected virtual void CloseMe()
    {
        Destroy(transform.parent.gameObject);
        Game_Manager.UnpauseGame(this);
        currentLevelSelect = null;
        if(UI_MainMenu.currentMenu)
            UI_MainMenu.currentMenu.TurnOn();
    }

    public virtual void UpdateStagePanel(StatCard_Stage inStage, GameDifficulty inDifficulty)
    {
        Mission_Title.text = inStage.FullName;
        Mission_Description.text = inStage.Description;
        if (Mission_Objectives)
        {
            Mission_Objectives.text = "";
            var iterate = 1;
            // Numbering advances only for present missions and non-empty extra objectives, so
            // numbers stay in sequence; for example, missions {A, null, B} and extras {"", "C"}
            // give 1) A, 2) B, 3) C.
            for (int i = 0; i < inStage.Missions.Count; i++)
            {
                if (inStage.Missions[i])
                {
                    Mission_Objectives.text += iterate + ") " + inStage.Missions[i].Mission.myDescription + "\n";
                    iterate++;
                }
            }
            for (int i = 0; i<inStage.AdditionalObjectives.Count; i++)
                if (inStage.AdditionalObjectives[i] != "")
                {
                    Mission_Objectives.text += iterate + ") " + inStage.AdditionalObjectives[i] + "\n";
                    iterate++;
                }
        }

        var enableHighestDiff = CanPlayHighestDifficulty();
        
        // Madness falls back to Hard when it isn't unlocked, before the difficulty is stored and
        // the panel is locked and given its default.
        if (inDifficulty == GameDifficulty.Madness && !enableHighestDiff)
            inDifficulty = GameDifficulty.Hard;
        
        ChangeDifficulty(inDifficulty);
        
        DifficultyPanel.LockMadnessDifficulty(!enableHighestDiff);
        DifficultyPanel.SetDefault(inDifficulty);
        
        // Without a snapshot, the previous texture stays unless DisableDefaultSnapshotIfNone hides
        // the image.
        if (inStage.Snapshot)
            Mission_Snapshot.texture = inStage.Snapshot;
        else if (DisableDefaultSnapshotIfNone && !inStage.Snapshot)
            Mission_Snapshot.enabled = false;
    }

    protected void SetStageBeatenValues(Career_Data inCareer, StatCard_Stage inStage)
    {
        haveBeatenStage = inCareer.HaveBeatenStage(inStage);
        haveBeatenHard = inCareer.HaveBeatenStage(inStage, GameDifficulty.Hard);
        for (var i = 0; i < DifficultyPanel.AllCheckmarks.Count; i++) 
        {
            // Checkmark i is matched to the difficulty whose enum value is i, so the panel order
            // must follow the enum.
            DifficultyPanel.AllCheckmarks[i].enabled = inCareer.HaveBeatenStage(inStage, (GameDifficulty) i);
        }
            

        if (Mission_Beaten)
        {
            // The beaten marker is hidden whether or not the stage was beaten.
            Mission_Beaten.gameObject.SetActive(false);
        }
    }

    protected virtual bool CanPlayHighestDifficulty()
    {
        // By default, Madness unlocks only after the stage has been beaten on Hard.
        return haveBeatenHard;
    }

    public virtual void CancelLevelSelect()
    {
        CloseLevelSelect();
        UI_ButtonEvents.MenuSound(Audio_Manager.ButtonSounds.Close);
        UI_MissionMap.ReOpenMe();
    }

    public virtual void LaunchLevel()
    {
        UI_ButtonEvents.MenuSound(Audio_Manager.ButtonSounds.Restart);
    }

    public virtual void SkipLevel()
    {
        //May be overriden
    }

    public virtual void ChangeDifficulty(GameDifficulty inDifficulty)
    {
        targetDifficulty = inDifficulty;
        // Stores the choice in the career's data for the stage remembered by CreateStageMenu;
        // selectedCareer comes from Init.
        selectedCareer.ReturnStageDataByCard(localStageRemember).currentDifficulty = targetDifficulty;
    }

    public virtual bool CanChangeDifficulty(GameDifficulty inDifficulty)
    {
        return true;
    }
}
