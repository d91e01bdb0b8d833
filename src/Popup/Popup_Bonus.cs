/*
 * Bonus popup that sits 22 units from the camera along the line toward its source. It starts
 * slightly low and eases upward, and it ends once its lifespan passes maxLifespan, unless that is
 * -1.
 */
using UnityEngine;

namespace Popup
{
    public class Popup_Bonus : Popup_Base
    {
        private float distance = 22f;
        protected Vector3 startPos;
        /// <summary>
        /// Vertical offset is 0.5 minus this value, so it rises from 0.3 to 0.5 units above the
        /// line as this decays toward 0.
        /// </summary>
        protected float floatUp = 0.2f;

        private void Awake()
        {
        }

        protected override void StartupCalibrate()
        {
            myTransform.localScale *= 1.25f;
            startPos = mySource.position;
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
                    EndPopup();
                }
            }

            AdjustPosition();
            AdjustFacing();
        }

        public override void EndPopup()
        {
            base.EndPopup();
        }

        protected void AdjustPosition()
        {
            // If the source is destroyed, the last known position is kept so the popup stays put
            // instead of failing.
            startPos = mySource ? mySource.position : startPos;

            if (Cam_Main.gameCam)
            {
                myTransform.position = Cam_Main.gameCam.myTransform.position + (startPos - Cam_Main.gameCam.myTransform.position).normalized * distance;
                myTransform.position += Cam_Main.gameCam.myTransform.up * (0.5f + (-floatUp));
            }

            // Eases toward 0 by a fraction of timeReal * 0.05 per call; larger real frame times
            // shrink it faster.
            floatUp = Mathf.Lerp(floatUp, 0, Game_Manager.timeReal * 0.05f);
        }
    }
}
