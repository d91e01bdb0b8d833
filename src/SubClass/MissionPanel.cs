/*
 * Shows one mission's act title and its visible objectives in a panel that grows in horizontally
 * and shrinks away when the mission ends. NewMission clones the prefab held by UI_Game and calls
 * Init, which must run before Start because Start and Update read myRef. UpdateAct rewrites the
 * title from the tracker's current act and rebuilds the ObjectiveUI rows. myPhase drives Update: 0
 * grows the panel to full scale, 1 shrinks it and destroys it once nearly flat.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SubClass
{
    public class MissionPanel : MonoBehaviour
    {
        public Mission_Manager.MissionProgressTracker myTracker;
        public UI_Ref_Storage myRef;
        public List<ObjectiveUI> myObjectives = new List<ObjectiveUI>();

        public float myFrame;

        private Color startColor_Title;
        private int myPhase;

        //SETUP
        public MissionPanel Init(Mission_Manager.MissionProgressTracker inTracker)
        {
            myRef = GetComponent<UI_Ref_Storage>();
            myTracker = inTracker;
            startColor_Title = myRef.Text[0].color;
            return this;
        }

        private void Start()
        {
            // Starts at zero width with an overbright title (white times 4) that Update eases back
            // to the colour read in Init.
            transform.localScale = new Vector3(0, 1, 1);
            myRef.Text[0].color = Color.white * 4;
        }

        private void Update()
        {
            myRef.Text[0].color = Color.Lerp(myRef.Text[0].color, startColor_Title, 0.1f * Game_Manager.timeReal);
            if (myPhase == 0)
            {
                transform.localScale = Vector3.Lerp(transform.localScale, Vector3.one, 0.05f * Game_Manager.timeScaled);
            }
            else if (myPhase == 1)
            {
                transform.localScale = Vector3.Lerp(transform.localScale, new Vector3(0, 1, 1), 0.05f * Game_Manager.timeScaled);
            }
            // 0.005 is the cutoff because the lerp only approaches zero and never reaches it.
            if (myPhase == 1 && transform.localScale.x <= 0.005f)
            {
                Destroy(gameObject);
            }
        }

        public void UpdateAct(List<Mission_Manager.ObjectiveRefStorage> inObjectiveRefs)
        {
            string myAct = myTracker.myMission.Acts[myTracker.currentAct].myName;
            // Names under 40 characters wrap at 20 per line, longer ones at 25; a 30-character
            // name wraps at 20.
            myRef.Text[0].text = TextFormatter.AddLineBreaksByMaxLineLength((myAct.Length < 40) ? 20 : 25, myAct);
            myRef.Text[0].color = Color.white * 4;
            
                ClearObjectives();
                AddObjectives(inObjectiveRefs);

            // Later acts pop the panel to 1.2 scale, which the phase 0 lerp settles back to 1.
            if(myTracker.currentAct > 0)
            {
                transform.localScale = Vector3.one * 1.2f;
            }
        }

        //OBJECTIVES
        public static MissionPanel NewMission(Mission_Manager.MissionProgressTracker inTracker)
        {
            GameObject myNew = Instantiate(UI_Game.currentUI_Game.MissionPanelPrefab.gameObject);
            MissionPanel myPanelScript = myNew.AddComponent<MissionPanel>().Init(inTracker);
            UI_Ref_Storage.MatchNewToOriginal(myPanelScript.transform, UI_Game.currentUI_Game.MissionPanelPrefab.transform);
            return myPanelScript;
        }

        /// <summary>
        /// Hidden objectives are skipped; shown ones store their new row on the ref storage as well
        /// as in myObjectives.
        /// </summary>
        public void AddObjectives(List<Mission_Manager.ObjectiveRefStorage> inObjectiveRefs)
        {
            foreach (Mission_Manager.ObjectiveRefStorage newObjective in inObjectiveRefs)
            {
                if (newObjective.myObjective.amHidden == false)
                {
                    newObjective.myObjectiveUI = ObjectiveUI.NewObjective(this, newObjective);
                    myObjectives.Add(newObjective.myObjectiveUI);
                }
            }
        }

        public void ClearObjectives()
        {
            // Removes from the end so each RemoveAt leaves earlier indexes unchanged.
            while (myObjectives.Count > 0)
            {
                int lastMember = myObjectives.Count - 1;
                Destroy(myObjectives[lastMember].gameObject);
                myObjectives.RemoveAt(lastMember);
            }
        }

        public void EndMission()
        {
            myPhase = 1;
        }
    }
}
