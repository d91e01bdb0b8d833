/*
 * Default floating popup. In FixedUpdate it is placed along the camera ray toward its source at a
 * clamped distance, drifted by myDirMod and turned to the camera. When its lifespan passes
 * maxLifespan, it is squashed vertically each frame until its height is nearly zero, then
 * destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using Cutscene;

namespace Popup
{
    public class Popup_Simple : Popup_Base
    {
        private float down = 0.4f;

        protected override void StartupCalibrate()
        {
            AdjustText();
            AdjustPosition();
            AdjustFacing();
        }

        public override void UpdateDefault()
        {
            base.UpdateDefault();

            if (maxLifespan > -1)
            {
                myLifespan += PriteVan.ReturnFrameTime_Scaled();
                if (myLifespan > maxLifespan)
                {
                    // Once expired, the y scale shrinks each frame instead of the popup vanishing
                    // at once.
                    Vector3 scale = myTransform.localScale;
                    // When frame time is at least 1 the factor is 0.7, so a y scale of 1 falls
                    // below 0.001 after 20 frames (0.7^20 is about 0.0008).
                    scale.y *= Mathf.Min(1, PriteVan.ReturnFrameTime_Scaled()) * 0.7f;
                    myTransform.localScale = scale;
                    if (myTransform.localScale.y < 0.001f)
                    {
                        EndPopup();
                    }
                }
            }
        }

        /// <summary>
        /// Movement runs on the physics step, separately from the per-frame expiry in
        /// UpdateDefault.
        /// </summary>
        private void FixedUpdate()
        {
            UpdateDirMod();
            AdjustPosition();
            AdjustFacing();
        }

        public override void EndPopup()
        {
            base.EndPopup();
        }

        public virtual void AdjustPosition()
        {
            if (Cam_Main.gameCam && mySource)
            {
                // Distance is the source's distance minus 5, kept between 16 and 22. A source 30
                // away gives 22, and one 18 away gives 16.
                float dist = Mathf.Clamp(Vector3.Distance(mySource.position, Cam_Main.gameCam.myTransform.position) - 5f, 16f, 22f);
                myTransform.position = Cam_Main.gameCam.myTransform.position + (mySource.position - Cam_Main.gameCam.myTransform.position).normalized * dist;
                myTransform.position -= Cam_Main.gameCam.myTransform.up * down;
                myTransform.position += myDirMod;
            }
        }

        public override void UpdateDirMod()
        {
            // Drift is twice the base rate until lifespan 90, then falls linearly to zero at 180.
            // At lifespan 135 the factor is 0.5.
            myDirMod += myStrings.myFloatDir * Game_Manager.timeScaled * 2f * Mathf.Clamp01(2f - (myLifespan / 90f));
        }
    }
}
