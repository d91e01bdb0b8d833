/*
 * One objective row under a MissionPanel: the title and, when the objective tracks its first
 * completion condition, a bracketed count. NewObjective clones the panel's template and calls Init
 * before Start, which fixes the tracking mode, hides the count when not tracking and stores the
 * title's rest colour. Update eases the title toward that colour and refreshes the count each
 * frame; CompleteObjective shifts the rest colour and flashes white.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SubClass
{
    public class ObjectiveUI : MonoBehaviour
    {
        public Mission_Manager.ObjectiveRefStorage myObjectiveRef;
        public UI_Ref_Storage myRef;

        private Color startColor_Title;
        private bool checkScore, amCountdown;
        private int prev_Progress = -999;

        //SETUP
        public ObjectiveUI Init(Mission_Manager.ObjectiveRefStorage inObjectiveRef)
        {
            myRef = GetComponent<UI_Ref_Storage>();
            myObjectiveRef = inObjectiveRef;
            return this;
        }

        private void Start()
        {
            myRef.Text[0].text = myObjectiveRef.myObjective.myName;

            // Progress shows only when TrackFirstCondition is set and a non-null first completion
            // condition exists.
            checkScore = myObjectiveRef.myObjective.TrackFirstCondition && myObjectiveRef.myObjective.Conditions_Completion.Count > 0 && myObjectiveRef.myObjective.Conditions_Completion[0] != null;
            // Decided once at Start: a positive Amount_Remaining then makes the row a countdown
            // for its whole life.
            amCountdown = checkScore && myObjectiveRef.myObjective.Conditions_Completion[0].Amount_Remaining > 0;

            SetActiveText();
            UpdateScoreText();
            startColor_Title = myRef.Text[0].color;
            myRef.Text[0].color = Color.white * 4;
        }

        private void Update()
        {
            myRef.Text[0].color = Color.Lerp(myRef.Text[0].color, startColor_Title, 0.1f * Game_Manager.timeReal);
            UpdateScoreText();
        }

        /// <summary>
        /// When not tracking, clears and hides the count text and the row's first extra transform;
        /// tracked rows are left as they are.
        /// </summary>
        private void SetActiveText()
        {
            if (checkScore == false)
            {
                myRef.Text[1].text = "";
                myRef.Text[1].gameObject.SetActive(false);
                myRef.Transforms[0].gameObject.SetActive(false);
                checkScore = false;
            }
            else
            {
                return;
            }
        }

        public void UpdateScoreText()
        {
            if (checkScore == false)
            {
                return;
            }
            int currentProgress = (amCountdown) ? myObjectiveRef.myObjective.Conditions_Completion[0].Amount_Remaining : myObjectiveRef.myObjective.Conditions_Completion[0].Amount_Progress;
            if (prev_Progress == currentProgress)
            {
                return;
            }
            // Countdowns show the remaining amount, e.g. [3]; others show progress over target,
            // e.g. [2/5] for Amount_Progress 2 and Amount 5.
            myRef.Text[1].text = (amCountdown) ?
                "[" + currentProgress + "]" :
                "[" + currentProgress + "/" + myObjectiveRef.myObjective.Conditions_Completion[0].myParameters.Amount + "]";
        }

        //OBJECTIVES
        public static ObjectiveUI NewObjective(MissionPanel inMission, Mission_Manager.ObjectiveRefStorage inObjRef)
        {
            GameObject myNew = Instantiate(inMission.myRef.Transforms[0].gameObject);
            ObjectiveUI myObjectiveUI = myNew.AddComponent<ObjectiveUI>().Init(inObjRef);
            UI_Ref_Storage.MatchNewToOriginal(myObjectiveUI.transform, inMission.myRef.Transforms[0]);
            return myObjectiveUI;
        }

        public void CompleteObjective()
        {
            // Moves the rest colour toward white but not all the way: opaque red (1,0,0,1) becomes
            // about (0.67,0.33,0.33,0.67), so alpha drops too.
            startColor_Title = (startColor_Title + Color.white) / 3;
            myRef.Text[0].color = Color.white;
        }
    }
}
