/*
 * Shows a one-time popup saying the player has reached the current end of a game mode. Start
 * removes the component unless the mode matches and the previous stage is one of FinalStages. The
 * last stage's data must also be absent or have completion None, and the career must have beaten
 * NextStage's prerequisites. Update then waits for 120 seconds of scaled scene time before it
 * builds the menu, sets AlreadyWarned and destroys itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class Dev_ProgressWarning : MonoBehaviour
{
    public GameModes TargetGameMode = GameModes.Arena;
    public List<StatCard_Stage> FinalStages = new List<StatCard_Stage>();
    public StatCard_Stage NextStage = null;
    public string TextTitle = "That's All fror Now :(";
    [TextArea(5, 20)] public string TextBody = "You've reached the (current) end of Arena Mode in the Project NexusBeta. There are only a few stages left to go, so it won't take long!\n\nIt's been years in the making and we're doing our best to get it done as quickly as we can for you. In the meantime, try out the completed StoryCampaign!";
    /// <summary>
    /// Static, so the popup appears at most once across every instance while the field keeps its
    /// value.
    /// </summary>
    public static bool AlreadyWarned;
    private void Start()
    {
        if (AlreadyWarned || Game_Manager.currentGameMode != TargetGameMode || !Stage_Manager.previousStage || !FinalStages.Contains(Stage_Manager.previousStage)
            || Stage_Manager.lastStageData != null && Stage_Manager.lastStageData.completion != StageCompletion.None)
        { enabled = false; Destroy(this); }

        if (Game_Manager.currentCareer == null || !NextStage || !Game_Manager.currentCareer.HaveBeatenStages(NextStage.PrerequisitesStages))
        { enabled = false; Destroy(this); }
    }
    private void Update()
    {
        if (!AlreadyWarned && Game_Manager.timeInSceneScaled > 120f)
        {
            AlreadyWarned = true;
            var messages = new List<string>();
            messages.Add(TextTitle); var robust = TextBody;
            // Wraps the body text at 80 characters per line before it is shown.
            robust = TextFormatter.AddLineBreaksByMaxLineLength(80, robust);
            messages.Add(robust);
            // One colour for each message, in the same order as the messages list.
            var messageColors = new List<Color>();
            messageColors.Add(Color.magenta);
            messageColors.Add(Color.magenta);
            var buttonInfos = new List<UI_MenuButtons.ButtonInfo>();
            buttonInfos.Add(new UI_MenuButtons.ButtonInfo("HURRY UP!!"));
            UI_MenuButtons.NewMenu(messages, messageColors, buttonInfos);

            enabled = false; Destroy(this);
        }
    }
}
