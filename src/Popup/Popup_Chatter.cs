/*
 * Simple popup that ends outright once its lifespan passes maxLifespan. It skips the scale-down
 * that Popup_Simple does.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Popup
{
    public class Popup_Chatter : Popup_Simple
    {
        public override void UpdateDefault()
        {
            base.UpdateDefault();

            if (myLifespan > maxLifespan)
            {
                EndPopup();
                return;
            }
        }
    }
}
