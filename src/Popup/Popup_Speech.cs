/*
 * Speech bubble with two modes. A small bubble (text height up to 30) hovers near its source, and
 * a big one is pinned to a top corner of the screen opposite its focus. Only one big bubble is
 * kept: a newly big one ends the previous one. Each frame it refreshes text, position, facing,
 * pointer arrow and a four-point connecting line. It ends on lifespan, a submit press, a room
 * change or a cutscene that disables controls.
 */
using UnityEngine;
using UnityEngine.UI;
using Cutscene;
using System.Collections.Generic;

namespace Popup
{
    public class Popup_Speech : Popup_Base
    {
        /// <summary>
        /// Margin in world units kept between a big bubble and the screen corner.
        /// </summary>
        private static readonly int screenPlacementBuffer = 1;

        /// <summary>
        /// Registry of live bubbles: added in StartupCalibrate, removed in OnDestroy.
        /// </summary>
        public static List<Popup_Speech> allSpeech = new List<Popup_Speech>();
        private LineRenderer myLine;

        private Image arrowLeft;
        private Image arrowRight;
        private Image arrowUp;
        private Image arrowDown;
        private Image arrowTarget;
        private Image currentArrow;

        /// <summary>
        /// The single big bubble allowed at once, set in LateUpdate.
        /// </summary>
        private static Popup_Speech currentBigPopup;

        private bool amSmall;
        private Vector3 sourcePos;
        private bool amLeftSide;

        private void Awake()
        {
        }

        /// <summary>
        /// LocalInit runs after StartupCalibrate and reparenting. It snaps to the source first so
        /// the first lerp starts there, not at the prefab position, and then sets updateMe so
        /// LateUpdate measures the text again.
        /// </summary>
        protected override void LocalInit()
        {
            base.LocalInit();
            if (mySource)
            {
                myTransform.position = mySource.transform.position;
            }
            UpdateDefault();
            updateMe = true;
        }

        protected override void StartupCalibrate()
        {
            allSpeech.Add(this);
            myLine = GetComponent<LineRenderer>();
            myLine.positionCount = 4;
            // Expects imageAssets in the order left, right, up, down, target.
            arrowLeft = myPopup.imageAssets[0];
            arrowRight = myPopup.imageAssets[1];
            arrowUp = myPopup.imageAssets[2];
            arrowDown = myPopup.imageAssets[3];
            arrowTarget = myPopup.imageAssets[4];
            currentArrow = arrowRight;

            AdjustText();
            AdjustPosition();
            AdjustFacing();
            AdjustArrows();
            AdjustLine();
        }

        public override void UpdateDefault()
        {
            base.UpdateDefault();

            if (maxLifespan > -1)
            {
                myLifespan += PriteVan.ReturnFrameTime_Scaled();
                if (myLifespan > maxLifespan)
                {
                    EndPopup();
                }
            }

            AdjustText();
            AdjustPosition();
            AdjustFacing();
            AdjustArrows();
            AdjustLine();

            // Ends the bubble whenever UI_Keystrokes.ReserveButton_MenuSubmit returns true.
            if (UI_Keystrokes.ReserveButton_MenuSubmit())
            {
                EndPopup();
            }

            CheckRoom();
        }

        /// <summary>
        /// Measures the text once per frame until layout gives it a height, then stops.
        /// </summary>
        private void LateUpdate()
        {
            if (!updateMe)
            {
                return;
            }

            // A zero height means layout has not run yet, so measuring continues on later frames.
            if (myPopup.myText.rectTransform.sizeDelta.y > 0.01f)
            {
                updateMe = false;
            }

            // Text height decides the mode; over 30 is big.
            amSmall = myPopup.myText.rectTransform.sizeDelta.y <= 30f;
            // A new big bubble ends any existing big one, so there is at most one at a time.
            if (!amSmall && currentBigPopup != this)
            {
                if (currentBigPopup)
                {
                    currentBigPopup.EndPopup();
                }
                currentBigPopup = this;
            }
        }

        private void AdjustPosition()
        {
            if (!Cam_Main.gameCam)
            {
                return;
            }

            // The cutscene check ends the popup but does not return, so positioning still runs
            // this frame.
            if (Cutscene_Instance.currentCutscene && Cutscene_Instance.currentCutscene.DisableControls != 0)
            {
                EndPopup();
            }

            // A small bubble needs its source to position itself; a big one can use the focal
            // character instead.
            if (!mySource && (amSmall || !Cam_Main.FocalCharacter_Global))
            {
                return;
            }

            if (amSmall)
            {
                // Aims 2 units above the source and 1 unit sideways toward screen centre: right
                // when the source is in the left half of the viewport. The lerp factor is timeReal
                // * 0.05.
                myTransform.position = Vector3.Lerp(myTransform.position, mySource.position + Vector3.up * 2f + Vector3.right * ((Cam_Main.gameCam.myCamera.WorldToViewportPoint(mySource.position).x < 0.5f) ? 1 : -1) , Game_Manager.timeReal * 0.05f);
            }
            else
            {
                // A big bubble follows the focal character when there is one, otherwise the
                // source.
                sourcePos = Cam_Main.gameCam.myCamera.WorldToScreenPoint(Cam_Main.FocalCharacter_Global ? Cam_Main.FocalCharacter_Global.myTransform.position : mySource.position);
                // Hysteresis stops flicker. On a 1000-pixel-wide screen the bubble moves to the
                // left corner only once the focus passes x 600, and returns only when the focus
                // drops to 400 or less.
                amLeftSide = sourcePos.x > Screen.width * (amLeftSide ? 0.4f : 0.6f);
                Vector3 inter = new Vector3(amLeftSide ? 0 : Screen.width, Screen.height, 30);// Arbitrary distance to plane the camera sees when plugged into ScreenToWorldPoint
                Vector3 goalDest = Cam_Main.gameCam.myCamera.ScreenToWorldPoint(inter);

                // Pulled down from the top edge by half the text's world height plus the buffer.
                goalDest -= myPopup.transform.up * (screenPlacementBuffer + (myPopup.myText.rectTransform.sizeDelta.y * myPopup.myText.rectTransform.lossyScale.y * 0.5f));
                // Pulled inward by half the text's world width plus the buffer; the sign flips so
                // a left-corner bubble moves right.
                goalDest -= myPopup.transform.right * (screenPlacementBuffer + myPopup.myText.rectTransform.sizeDelta.x * myPopup.myText.rectTransform.lossyScale.x * 0.5f) * (amLeftSide ? -1 : 1);
                myTransform.position = Vector3.Lerp(myTransform.position, goalDest, Game_Manager.timeReal * 0.3f);
            }
        }

        private void AdjustArrows()
        {
            // Clears all four direction arrows so at most the one chosen below is shown.
            arrowRight.enabled = arrowLeft.enabled = arrowUp.enabled = arrowDown.enabled = false;
            currentArrow = ReturnActiveArrow();
            arrowTarget.enabled = currentArrow != null;
            if (!currentArrow)
            {
                return;
            }

            // The target marker sits 0.25 units along the chosen arrow's right axis from the
            // source.
            arrowTarget.transform.position = mySource.position + (currentArrow.transform.right * 0.25f);

            currentArrow.enabled = true;
        }

        /// <summary>
        /// Tests left, right, up, then down; the first arrow whose screen position is more than 10
        /// pixels short of the source wins. With the source at x 100 and the left arrow at x 200,
        /// 100 is below 190, so left is chosen. It returns null with no source, or for a big bubble
        /// whose source the camera cannot see.
        /// </summary>
        private Image ReturnActiveArrow()
        {
            if (!mySource || (!amSmall && !Cam_Main.ReturnCameraSees(mySource.position)))
            {
                return null;
            }

            Vector3 point = Cam_Main.gameCam.myCamera.WorldToScreenPoint(mySource.position);
            Vector3 checkPoint = Cam_Main.gameCam.myCamera.WorldToScreenPoint(arrowLeft.transform.position);
            if (point.x < checkPoint.x - 10f)
            {
                return arrowLeft;
            }

            checkPoint = Cam_Main.gameCam.myCamera.WorldToScreenPoint(arrowRight.transform.position);
            if (point.x > checkPoint.x + 10f)
            {
                return arrowRight;
            }

            checkPoint = Cam_Main.gameCam.myCamera.WorldToScreenPoint(arrowUp.transform.position);
            if (point.y > checkPoint.y + 10f)
            {
                return arrowUp;
            }

            checkPoint = Cam_Main.gameCam.myCamera.WorldToScreenPoint(arrowDown.transform.position);
            if (point.y < checkPoint.y - 10f)
            {
                return arrowDown;
            }

            return null;
        }

        private void AdjustLine()
        {
            // The line shows only with both an arrow and a source, so it hides together with the
            // target marker.
            myLine.enabled = currentArrow && mySource;

            if (!myLine.enabled)
            {
                return;
            }

            // Points 0 and 1 start 0.1 units behind the arrow and run one unit along the arrow's
            // negative right axis.
            Vector3 pos = currentArrow.transform.position - currentArrow.transform.right * 0.1f;
            myLine.SetPosition(0, pos);
            pos += -currentArrow.transform.right;
            myLine.SetPosition(1, pos);
            // Point 2 sits one unit out from the target while point 1 is still short of it, and
            // 0.1 units out once past it.
            pos = arrowTarget.transform.position + currentArrow.transform.right * (Vector3.Dot(-currentArrow.transform.right, (arrowTarget.transform.position + currentArrow.transform.right) - pos) > 0 ? 1 : 0.1f); // If we passed the point, then the dot product would be negative
            // Points 2 and 3 are shifted 0.1 along the camera's forward axis.
            myLine.SetPosition(2, pos + Cam_Main.gameCam.myTransform.forward * 0.1f);
            pos = arrowTarget.transform.position + currentArrow.transform.right * 0.1f;
            myLine.SetPosition(3, pos + Cam_Main.gameCam.myTransform.forward * 0.1f);
        }

        private void OnDestroy()
        {
            // Removes itself from allSpeech so the shared list holds no destroyed bubbles.
            allSpeech.Remove(this);
            EndPopup();
        }

        public override void EndPopup()
        {
            base.EndPopup();
        }
    }
}
