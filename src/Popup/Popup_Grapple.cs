/*
 * Grapple prompt built on Popup_Simple, showing a pair of sprites chosen by index. It plays a mash
 * animation on each keystroke and stops updating when it has no character.
 */
using UnityEngine;
using UnityEngine.UI;
using Cutscene;

namespace Popup
{
    public class Popup_Grapple : Popup_Simple
    {
        private Animator myAnimator;

        private float mashFrame = -1;

        private float mashSpeed;

        public static Popup_Grapple CreatePopup(Target_Object inSource, Vector3 inOffset, Room_Main inRoom, float inSizeMod, Vector3 globalDirMod, int inImageIndex)
        {
            // Built with empty text and lifespan -1, so Popup_Simple's expiry never triggers.
            Popup_Grapple grapplePopup = (UI_Popup.CreatePopup(UI_Popup.PopupType.Grapple, inSource.myTransform, inRoom, inSource, "", -1, inSizeMod, globalDirMod) as Popup_Grapple);
            grapplePopup.myOffset = inOffset;

            // Each image index owns two consecutive library sprites; index 3 uses sprites 6 and 7.
            grapplePopup.myPopup.imageAssets[0].sprite = grapplePopup.myPopup.LibrarySprites[inImageIndex * 2];
            grapplePopup.myPopup.imageAssets[1].sprite = grapplePopup.myPopup.LibrarySprites[(inImageIndex * 2) + 1];

            return grapplePopup;
        }

        protected override void StartupCalibrate()
        {
            base.StartupCalibrate();
            myAnimator = GetComponent<Animator>();
        }

        public void ApplyKeystroke(int inStroke, bool inInverted)
        {
            // Steps toward 2.5 by at most 1 per keystroke: 0, 1, 2, then 2.5.
            mashSpeed = Mathf.MoveTowards(mashSpeed, 2.5f, 1);
            mashFrame = Game_Manager.timeInSceneReal;
            // The animation state name is "Mash" followed by the number from PriteVan.randNum(1,
            // 2).
            myAnimator.Play("Mash" + PriteVan.randNum(1, 2), 0);
        }

        public override void UpdateDefault()
        {
            // Without a character the base update is skipped entirely, lifespan included.
            // Popup_Simple's FixedUpdate still moves and turns the popup.
            if (!myChar)
            {
                return;
            }
            
            base.UpdateDefault();
        }

        public override void AdjustFacing()
        {
            base.AdjustFacing();
        }
    }
}
