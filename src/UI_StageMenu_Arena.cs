/*
 * Builds and runs the arena version of the stage menu. The static factory closes any open menu,
 * loads the arena prefab and calls Init. Init sets up the squad, picks the checkpoint or mission
 * panel and fills the stage panel. SetAll_CheckpointsAndStageValues rebuilds the checkpoint nodes,
 * the reward preview, the lifetime stats and the skip button together. Each of those steps reads
 * checkpoint_Current again from the career's stored stage data, so buying a skip or changing
 * difficulty only has to change that data and then call the full refresh.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;



public class UI_StageMenu_Arena : UI_StageMenu
{
    /// <summary>
    /// Arena card this menu was opened for. Every checkpoint, reward and stat lookup uses it as the
    /// key into the career's stage data, so Init sets it before anything else.
    /// </summary>
    protected StatCard_Stage_Arena targetStage;

    
    [Header("\tARENA VALUES")]
    [Space(20)]

    public Text NextCash;
    public Text NextXP;
    public Text Stat_Kills;
    public Text Stat_Cash;
    public Text Stat_Waves;
    /// <summary>
    /// Slot 0 is the warchest-access icon and slot 1 the summon-minions icon. UpdateStagePanel only
    /// switches them on.
    /// </summary>
    public Image[] UpgradeIcons = new Image[2];
    /// <summary>
    /// Template cloned to pad the upgrade row; the clones are placed under its parent.
    /// </summary>
    public Image UpgradePlaceholder;

    /// <summary>
    /// Index 0 shows for every arena mode except Contract, and index 1 only for Contract. Init
    /// keeps the two exclusive.
    /// </summary>
    public GameObject[] CheckpointOrMission = new GameObject[2];

    [Header("\tCheckpoints")]
    [Space(10)]

    public HorizontalLayoutGroup CheckpointGroup;
    public Image CheckpointBar;
    /// <summary>
    /// Hidden template; CreateCheckpointNode clones it once per checkpoint.
    /// </summary>
    public UI_Ref_Storage CheckpointNode;
    public UI_Ref_Storage SkipCheckpoint;

    /// <summary>
    /// Clones made by CreateCheckpointNode, all destroyed before each rebuild.
    /// </summary>
    private List<UI_Ref_Storage> allCheckpointNodes = new List<UI_Ref_Storage>();
    /// <summary>
    /// Cast to int and sent to each node's animator as "Status": Off = 0, On = 1, Current = 2.
    /// </summary>
    private enum CheckpointStatus
    {
        Off,
        On,
        Current
    }



    /// <summary>
    /// A null career logs an error and returns null before CloseLevelSelect, so any menu already
    /// open stays. Otherwise the old menu is closed first, so currentLevelSelect only ever points
    /// at the new one.
    /// </summary>
    public static UI_StageMenu CreateStageMenu_Arena(Career_Data inCareer, StatCard_Stage_Arena inStage)
    {
        if (inCareer == null)
        {
            Debug.LogError("No Career_Data being sent to UI_LevelSelect! Aborting.");
            return null;
        }

        CloseLevelSelect();

        currentLevelSelect = (Instantiate(Resources.Load("Cameras/Camera_StageMenu_Arena")) as GameObject).GetComponentInChildren<UI_StageMenu_Arena>();
        (currentLevelSelect as UI_StageMenu_Arena).Init(inCareer, inStage);

        return currentLevelSelect;
    }


    public void Init(Career_Data inCareer, StatCard_Stage_Arena inStage)
    {
        targetStage = inStage;
        Init(inCareer);
        SetStageBeatenValues(inCareer, inStage);




        //SQUAD ASSIGNMENT:
        int maxSquadSize = (inStage.MaxPlayerSquadSize < 0) ? 999 : inStage.MaxPlayerSquadSize;
        List<Char_Data> squadChars = new List<Char_Data>(inCareer.chars_Favorites);
        if (squadChars.Count > maxSquadSize) //If player deckSize is higher than needed, remove unusable portion
            squadChars.RemoveRange(maxSquadSize, squadChars.Count - maxSquadSize);
        // Core characters are added after the trim, so the limit only applies to favourites. For
        // example, with a max of 3, five favourites and two core characters, three favourites are
        // kept and five characters are passed on.
        squadChars.InsertRange(0, inCareer.chars_Core); //Insert CoreTeam at front
        SquadSetup.CreateNewSquad(squadChars, inCareer, haveBeatenStage, maxSquadSize);




        CheckpointOrMission[0].SetActive(inStage.ArenaMode != Arena_Manager.ArenaMode.Contract);
        CheckpointOrMission[1].SetActive(CheckpointOrMission[0].activeSelf == false);


        // Once a checkpoint is reached (above 0), the difficulty saved with that run is used.
        // Otherwise the last difficulty from options is used, which matches CanChangeDifficulty
        // allowing changes only at checkpoint 0.
        UpdateStagePanel(targetStage, (inCareer.ReturnStageDataByCard(targetStage).checkpoint_Current > 0) ? inCareer.ReturnStageDataByCard(targetStage).currentDifficulty : Game_Manager.gameOptions.Game_LastDifficulty);



        SetAll_CheckpointsAndStageValues();

    }


    public override void UpdateStagePanel(StatCard_Stage inStage, GameDifficulty inDifficulty)
    {
        if (!inStage)
            return;

        StatCard_Stage_Arena cardToUse = inStage as StatCard_Stage_Arena;

        base.UpdateStagePanel(inStage, inDifficulty);

        // ArenaModeColor is indexed by the enum value, so it needs an entry for each mode.
        Mission_Tier.text = "[" + targetStage.ArenaMode + "]";
        Mission_Tier.color = Arena_Manager.ArenaModeColor[(int)targetStage.ArenaMode];


        buttonLaunch.interactable = true;
        buttonCancel.interactable = true;



        // Six row slots, one fewer per unlocked upgrade, and the loop from 1 adds spaceStart − 1
        // placeholders. No upgrades gives five placeholders; both upgrades give three.
        int spaceStart = 6;

        if (Headquarters_Manager.UpgradeUnlocked(cardToUse, Headquarters_Manager.ArenaStageUpgrades.WarchestAccess))
        {
            UpgradeIcons[0].gameObject.SetActive(true);
            spaceStart--;
        }

        if (Headquarters_Manager.UpgradeUnlocked(cardToUse, Headquarters_Manager.ArenaStageUpgrades.SummonMinions))
        {
            UpgradeIcons[1].gameObject.SetActive(true);
            spaceStart--;
        }


        for (int loop = 1; loop < spaceStart; ++loop)
            Instantiate(UpgradePlaceholder, UpgradePlaceholder.transform.parent);
    }





    public override void CancelLevelSelect()
    {
        base.CancelLevelSelect();

        UI_MissionMap.ReOpenMe();
    }


    public override void LaunchLevel()
    {
        // Ignores launch presses while a scene transition is running.
        if (Transitions_Main.ReturnTransitionRunning())
            return;





        // The mission map is closed and the headquarters launch is started with the chosen
        // difficulty before the base launch runs and this menu closes.
        UI_MissionMap.CloseMissionMap();

        Headquarters_Manager.LaunchLevel(targetStage, targetDifficulty);


        base.LaunchLevel();
        CloseLevelSelect();
    }



    //======================================== CHECKPOINTS AND HARD REFRESH ========================================
    private void SetAll_CheckpointsAndStageValues()
    {
        // Nodes first, then rewards and stats, then the skip button. Call this after any change to
        // the stored checkpoint or difficulty.
        ResetWaveCheckpoints();
        RefreshStats();

        SetSkipCheckpointButton();
    }

    private void ResetWaveCheckpoints()
    {
        CheckpointNode.gameObject.SetActive(false);
        ClearCheckpointNodes();

        int checkpointCurrent = selectedCareer.ReturnStageDataByCard(targetStage).checkpoint_Current;


        // Runs WaveSequences.Count + 1 times: one node per checkpoint plus a final node, marked
        // amFinal. With three sequences and checkpoint 1, the nodes are On, Current, Off, Off
        // (final).
        for (int loop = 0; loop <= targetStage.WaveSequences.Count; ++loop)
        {
            CreateCheckpointNode(loop == targetStage.WaveSequences.Count, targetStage.ConvertCheckpointToDisplayWave(loop), (loop > checkpointCurrent ? CheckpointStatus.Off : (loop < checkpointCurrent ? CheckpointStatus.On : CheckpointStatus.Current)));
        }


        // Multiplying by 1f forces float division: checkpoint 1 of 3 sequences fills 0.333.
        CheckpointBar.fillAmount = 1f * checkpointCurrent / targetStage.WaveSequences.Count;
        // Spacing starts at 620 and is multiplied by 0.6 once per sequence, so three sequences
        // give 620 × 0.216 ≈ 133.9.
        CheckpointGroup.spacing = 620;

        for (int loop = 1; loop <= targetStage.WaveSequences.Count; ++loop)
            CheckpointGroup.spacing *= 0.6f;
    }


    private void CreateCheckpointNode(bool amFinal, int inWave, CheckpointStatus inStatus)
    {
        UI_Ref_Storage clone = UI_Ref_Storage.ReturnMatchedClone(CheckpointNode);
        clone.Text[0].text = inWave.ToString();

        // Transforms 0–2 are shown only on the final node, so the template needs at least three
        // entries.
        for (int loop = 0; loop <= 2; ++loop)
            clone.Transforms[loop].gameObject.SetActive(amFinal);


        Animator myAnimator = clone.GetComponent<Animator>();
        myAnimator.SetInteger("Status", (int)inStatus);
        // Advancing the animator by one second makes the node show its status state straight away
        // instead of animating into it.
        myAnimator.Update(1);


        allCheckpointNodes.Add(clone);
    }

    private void ClearCheckpointNodes()
    {
        // Empties the list from the front and destroys each node's GameObject.
        while (allCheckpointNodes.Count > 0)
        {
            Destroy(allCheckpointNodes[0].gameObject);
            allCheckpointNodes.RemoveAt(0);
        }
    }

    private void RefreshStats()
    {
        int checkpointCurrent = selectedCareer.ReturnStageDataByCard(targetStage).checkpoint_Current;
        Arena_Wave_Sequence waveSequence = targetStage.ReturnWaveSequence(checkpointCurrent);

        int cash = 0;
        int XP = 0;
        string indicator = "";

        // The infinite final sequence shows only wave 0's reward, with a "+" suffix unless the
        // mode is Contract. Other sequences show the sum over all their waves.
        if (waveSequence == targetStage.FinalInfiniteSequence)
        {
            cash = waveSequence.ReturnReward_Cash(0, targetDifficulty);
            XP = waveSequence.ReturnReward_XP(0, targetDifficulty);

            if (targetStage.ArenaMode != Arena_Manager.ArenaMode.Contract)
                indicator = "+";
        }
        else
        {
            for (int loop = 0; loop < waveSequence.TotalWaves; ++loop)
            {
                cash += waveSequence.ReturnReward_Cash(loop, targetDifficulty);
                XP += waveSequence.ReturnReward_XP(loop, targetDifficulty);
            }
        }


        NextCash.text = TextFormatter.ConvertToDollars(cash) + indicator;
        NextXP.text = XP.ToString() + indicator;

        Stat_Kills.text = selectedCareer.ReturnStageDataByCard(targetStage).stat_totalKills.ToString();
        Stat_Cash.text = TextFormatter.ConvertToDollars(selectedCareer.ReturnStageDataByCard(targetStage).stat_totalCash);
        Stat_Waves.text = selectedCareer.ReturnStageDataByCard(targetStage).stat_waveHighest.ToString();
    }

    private void SetSkipCheckpointButton()
    {
        int checkpointCurrent = selectedCareer.ReturnStageDataByCard(targetStage).checkpoint_Current;
        int cost = CostToSkipCheckpoint(checkpointCurrent);

        // Shown only when the current checkpoint is below the highest one this career has reached
        // on the stage.
        SkipCheckpoint.gameObject.SetActive(checkpointCurrent < selectedCareer.ReturnStageDataByCard(targetStage).checkpoint_Highest);

        // The button stays visible but is not clickable when the career can't pay.
        SkipCheckpoint.Buttons[0].interactable = Market_Main.CanAfford(selectedCareer, cost);
        SkipCheckpoint.Text[0].text = TextFormatter.ConvertToDollars(cost);

        EventSystem.current.SetSelectedGameObject(null);
    }

    /// <summary>
    /// Sums the current sequence's cash rewards, then returns the floor of the larger of 10% of
    /// that total and a lerp from 0 to total/1.5 by difficulty/3. For a total of 900: difficulty 2
    /// gives max(90, 400) = 400, and difficulty 0 gives 90.
    /// </summary>
    private int CostToSkipCheckpoint(int inCheckpoint)
    {
        int checkpointCurrent = selectedCareer.ReturnStageDataByCard(targetStage).checkpoint_Current;
        Arena_Wave_Sequence waveSequence = targetStage.ReturnWaveSequence(checkpointCurrent);

        int cash = 0;
        for (int loop = 0; loop < waveSequence.TotalWaves; ++loop)
            cash += waveSequence.ReturnReward_Cash(loop, targetDifficulty);

        cash = Mathf.FloorToInt(Mathf.Max(cash * 0.1f, Mathf.Lerp(0, cash / 1.5f, (int)targetDifficulty / 3f)));

        return cash;
    }

    public void Button_SkipCheckpoint()
    {
        int checkpointCurrent = selectedCareer.ReturnStageDataByCard(targetStage).checkpoint_Current;

        int cost = CostToSkipCheckpoint(checkpointCurrent);
        // On a successful purchase the checkpoint moves up by one and the career is saved. The
        // refresh runs in every case, so affordability and the shown cost update.
        if (Market_Main.AttemptPurchase(selectedCareer, cost))
        {
            selectedCareer.ReturnStageDataByCard(targetStage).SetCheckpoint(checkpointCurrent + 1);
            Game_Manager.SaveCareer();
        }

        SetAll_CheckpointsAndStageValues();
    }

    public override void ChangeDifficulty(GameDifficulty inDifficulty)
    {
        // CanChangeDifficulty is false whenever a checkpoint is in progress. Choosing a different
        // difficulty from the stored one then resets the checkpoint to 0, while choosing the
        // stored difficulty keeps the progress.
        if (!CanChangeDifficulty(inDifficulty) && inDifficulty != selectedCareer.ReturnStageDataByCard(targetStage).currentDifficulty)
            selectedCareer.ReturnStageDataByCard(targetStage).SetCheckpoint(0);


        base.ChangeDifficulty(inDifficulty);


        SetAll_CheckpointsAndStageValues();
        SetSkipCheckpointButton();
    }

    public override bool CanChangeDifficulty(GameDifficulty inDifficulty)
    {
        return selectedCareer.ReturnStageDataByCard(targetStage).checkpoint_Current == 0;
    }
}
