/*
 * Squad member panel built on CharUI that adds a coloured action icon, a selection highlight and a
 * right-click that selects the squadmate through the player controller. CreateIcon_Squadmate runs
 * the base creation, then sets the icon to Ready, clears the highlight, hooks RightClick on the
 * button and sets up the selector ring. The static ChangeActionIcon and AdjustSelected find a
 * target's panel through UI_Game and do nothing when there is none. Death overrides any requested
 * icon.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SubClass
{
    public class SquadmateUI : CharUI
    {
        public static Squad_Main RepresentedSquad;
        public enum ActionIconTypes
        {
            Ready,
            Moving,
            Holding,
            Fighting,
            Following,
            Dead,
            Interact,
            Pickup,
        }

        public Image myBorder, myCorners, myBG, myActionIcon, mySelected;

        public Button myButton;

        public static StatCard_Textures ActionIconSprites;
        /// <summary>
        /// One colour per ActionIconTypes member in declaration order, eight in all;
        /// ChangeActionIconLocal indexes this list and Sprites1 by that position.
        /// </summary>
        public static List<Color> ActionColors = new List<Color>() { Color.white, (Color.white + Color.green) / 2, (Color.white + Color.cyan) / 2, (Color.yellow + Color.red) / 2, (Color.white + Color.green) / 2, Color.red, Color.yellow, Color.yellow };

        //Selector Ring
        public Target_Selector linkedSelector;

        public override bool AmSquadmate()
        {
            return true;
        }

        static public SquadmateUI CreateIcon_Squadmate(Target_Object inTarget, UI_Ref_Storage inPrefab)
        {
            // The prefab must carry a SquadmateUI, or the as cast yields null and the next call
            // throws.
            SquadmateUI newScript = CreateIcon(inTarget, inPrefab) as SquadmateUI;
            newScript.ChangeActionIconLocal(ActionIconTypes.Ready);
            newScript.AdjustSelectedLocal(false);
            newScript.myButton.gameObject.AddComponent<RightClick>().rightClick = newScript.ToggleSelect;
            newScript.ResetMySelector();

            return newScript;
        }

        protected override string GetName(Target_Object inLinked)
        {
            return inLinked.ReturnName();
        }

        /// <summary>
        /// After the base recomputes the index, -1 means dead and sets the Dead icon.
        /// </summary>
        public override void SetCorpus()
        {
            base.SetCorpus();
            if (currentCorpus < 0)
            {
                ChangeActionIcon(linkedTarget, ActionIconTypes.Dead);
            }
        }

        public override void EndMe()
        {
            UI_Game.currentUI_Game.DetachSquadmateUI(this);
            base.EndMe();
        }

        /// <summary>
        /// Squadmate panels are never removed through this check.
        /// </summary>
        public override bool CheckAndRemoveCharacterIfValid()
        {
            return false;
        }

        //Selector Ring
        public void AdjustSelectedLocal(bool inSelected)
        {
            mySelected.enabled = inSelected;
        }

        static public void AdjustSelected(Target_Object inTarget, bool inSelected)
        {
            SquadmateUI targetIcon = UI_Game.ReturnSquadmateIcon(inTarget);
            if (!targetIcon)
            {
                return;
            }
            targetIcon.AdjustSelectedLocal(inSelected);
        }

        static public void ChangeActionIcon(Target_Object inTarget, ActionIconTypes inAction)
        {
            SquadmateUI targetIcon = UI_Game.ReturnSquadmateIcon(inTarget);
            if (!targetIcon)
            {
                return;
            }
            targetIcon.ChangeActionIconLocal(inAction);
        }

        public void ChangeActionIconLocal(ActionIconTypes inAction)
        {
            if (Health_Manager.ReturnCharacterDead(linkedTarget))
            {
                inAction = ActionIconTypes.Dead;
            }
            // Position in Enum.GetValues matches declaration order here since values are implicit
            // 0 to 7; Fighting gives 3, the fourth sprite and colour.
            int inAct = new List<ActionIconTypes>((ActionIconTypes[])System.Enum.GetValues(typeof(ActionIconTypes))).IndexOf(inAction);
            myActionIcon.sprite = ActionIconSprites.Sprites1[inAct];
            myActionIcon.color = ActionColors[inAct];
        }

        /// <summary>
        /// Always returns true; does nothing without a player controller or when myType_Combatant
        /// is missing.
        /// </summary>
        public bool ToggleSelect()
        {
            if (Controller_Player.PlayerController == null || !linkedTarget.myType_Combatant)
            {
                return true;
            }
            Controller_Player.PlayerController.SelectSquadmate_SelectOrToggle(linkedTarget.myType_Combatant,true);
            return true;
        }

        /// <summary>
        /// With indicators enabled it creates or updates a pale blue-grey ring; otherwise it ends
        /// any ring the target already has.
        /// </summary>
        public override void ResetMySelector()
        {
            if (Game_Manager.gameOptions.Effect_Indicators_On == Saves_Manager.GameOptions.OptionBool.Enabled)
            {
                linkedSelector = Target_Selector.CreateOrSetSelector(linkedTarget, new Color(0.8f, 0.8f, 0.9f, 1), 0.75f, 1, true);
                return;
            }
            if (linkedTarget.mySelectionRing)
            {
                linkedTarget.mySelectionRing.EndMe();
            }
        }
    }

    public class RightClick : MonoBehaviour, UnityEngine.EventSystems.IPointerClickHandler
    {
        public UI_MenuButtons.ButtonAction rightClick;

        public void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
        {
            // Only right-button clicks reach the delegate, and any return value is discarded.
            if (eventData.button == UnityEngine.EventSystems.PointerEventData.InputButton.Right)
            {
                rightClick();
            }
        }
    }
}
