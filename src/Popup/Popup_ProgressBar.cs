/*
 * Progress bar popup that follows its source at a fixed camera distance. Its first image is the
 * bar. UpdateBar sets fill and colour goals, and each frame the visible bar is lerped toward them
 * by lerpBarFill. Direct setters change the visible bar until the next lerp pulls it back toward
 * the goals.
 */
using UnityEngine;
using UnityEngine.UI;
using Cutscene;

namespace Popup
{
    public class Popup_ProgressBar : Popup_Base
    {
        public Image myBar;
        private float fillGoal;
        private Color colorGoal;
        /// <summary>
        /// Lerp factor per frame: 1 snaps straight to the goal, and 0.1 closes 10% of the remaining
        /// gap each frame.
        /// </summary>
        public float lerpBarFill = 1f;

        public bool mustBeVisible;

        protected override void StartupCalibrate()
        {
            myBar = myPopup.imageAssets[0];
            mySizeBuffer = 0.25f;
            AdjustText();
            AdjustPosition();
            AdjustFacing();
            // The bar starts aiming for empty and blue until a caller sets new goals.
            UpdateBar(0, Color.blue);
        }

        public override void UpdateDefault()
        {
            base.UpdateDefault();
            AdjustPosition();
            AdjustFacing();

            // Because this lerps every frame, values from SetBarFill or FlashColor last only until
            // they are pulled back toward the goals.
            myBar.fillAmount = Mathf.Lerp(myBar.fillAmount, fillGoal, lerpBarFill);
            myBar.color = Color.Lerp(myBar.color, colorGoal, lerpBarFill);
        }

        private void AdjustPosition()
        {
            if (Cam_Main.gameCam)
            {
                float distance = 22f;
                float down = 0.4f;
                myTransform.position = Cam_Main.gameCam.myTransform.position + (mySource.position - Cam_Main.gameCam.myTransform.position).normalized * distance;
                myTransform.position -= Cam_Main.gameCam.myTransform.up * down;
            }
        }

        /// <summary>
        /// Sets the visible fill only; fillGoal is unchanged, so with lerpBarFill 1 the next frame
        /// restores the goal.
        /// </summary>
        public void SetBarFill(float inAmount)
        {
            myBar.fillAmount = inAmount;
        }

        /// <summary>
        /// Checks the displayed fill, not the goal, so it can lag behind UpdateBar while the lerp
        /// catches up.
        /// </summary>
        public bool BarFull()
        {
            return myBar.fillAmount >= 1;
        }

        public void UpdateBar(float inAmount, Color inBarColor)
        {
            fillGoal = inAmount;
            colorGoal = inBarColor;
        }

        /// <summary>
        /// Momentary colour: the per-frame lerp fades it back toward colorGoal.
        /// </summary>
        public void FlashColor(Color inColor)
        {
            myBar.color = inColor;
        }

        public override void EndPopup()
        {
            base.EndPopup();
        }
    }
}
