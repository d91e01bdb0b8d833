/*
 * Sets up a trophy stand for its linked stage from the current career's results, then removes the
 * component. Unbeaten stages hide the trophies, label, text and icons. Beaten stages show the
 * trophy and icon for the highest difficulty beaten and unlock the stand's interaction.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class Deet_Trophy : MonoBehaviour
{
    public List<GameObject> DifficultyIcons = new List<GameObject>();
    public StatCard_Stage LinkedStage;
    public GameObject TrophyWorst;
    public GameObject TrophyBad;
    public GameObject TrophyGood;
    public GameObject Label;
    public Text Label_Text;
    public Interactive_Main Interact;

    private void Start()
    {
        // Without a stage nothing is configured.
        if (!LinkedStage) { Debug.LogError("NO STAGE ON TROPHY STAND"); return; }

        if(!Game_Manager.currentCareer.HaveBeatenStage(LinkedStage))
        {
            Label.SetActive(false);
            Label_Text.transform.parent.gameObject.SetActive(false);

            TrophyWorst.SetActive(false);
            TrophyBad.SetActive(false);
            // TrophyGood may be left unassigned, hence the null-conditional.
            TrophyGood?.SetActive(false);

            DifficultyIcons[0].transform.parent.gameObject.SetActive(false);
            return;
        }
        else
        {
            // Easy shows the worst trophy and Normal the bad one. Hard or above shows the good
            // trophy and the label, and leaves the text empty.
            GameDifficulty trophy = Game_Manager.currentCareer.HighestDifficultyBeaten(LinkedStage);

            TrophyWorst.SetActive(trophy == GameDifficulty.Easy);
            TrophyBad.SetActive(trophy == GameDifficulty.Normal);
            TrophyGood?.SetActive(trophy >= GameDifficulty.Hard);
            Label.SetActive(trophy >= GameDifficulty.Hard);

            Label_Text.text = (trophy >= GameDifficulty.Hard) ? "" : LinkedStage.ShortName.ToUpper();

            this.Interact.allPurposes[0].Get_TextHighlight = LinkedStage.FullName;
            Interact.SetHighlightText(LinkedStage.FullName);
            this.Interact.allPurposes[0].SetLockedStatus(false);

            // The icon at the same index as the difficulty's enum value is the only one left
            // active.
            for (int i = 0; i < DifficultyIcons.Count; i++) DifficultyIcons[i].SetActive(i == (int)trophy);
        }

        Destroy( this );
    }
}
