/*
 * Name label kept 22 units from the camera toward its source, 0.4 units below that line and
 * shifted by myDirMod. It is repositioned and turned to the camera every frame, and it can gain
 * icons that are loaded as prefabs.
 */
using UnityEngine;
using UnityEngine.UI;
using Cutscene;

namespace Popup
{
    public class Popup_Name : Popup_Base
    {
        public enum IconTypes { Twohanded, Shield, ExtraMag }

        private float distance = 22f;
        private float down = 0.4f;

        protected override void StartupCalibrate()
        {
            mySizeBuffer = 0.25f;
            AdjustText();
            AdjustPosition();
            AdjustFacing();
        }

        public override void UpdateDefault()
        {
            base.UpdateDefault();

            AdjustPosition();
            AdjustFacing();
        }

        private void AdjustPosition()
        {
            if (Cam_Main.gameCam)
            {
                // Projects the source onto a fixed distance along the camera ray, so the label
                // keeps a steady on-screen size whatever the source's depth.
                myTransform.position = Cam_Main.gameCam.myTransform.position + (mySource.position - Cam_Main.gameCam.myTransform.position).normalized * distance;
                myTransform.position -= Cam_Main.gameCam.myTransform.up * down;
                myTransform.position += myDirMod;
            }
        }

        public void AddIcon(IconTypes inType, bool putToFront)
        {
            // The prefab path comes from the enum name; Shield loads "UI/Popups/Icon_Shield".
            Transform icon = Instantiate(Resources.Load("UI/Popups/Icon_" + inType.ToString()) as GameObject).transform;
            // The icon goes into the "Icons" child that shares a parent with the background.
            icon.SetParent(myPopup.myBG.transform.parent.Find("Icons"));
            // Local scale, position and rotation are reset after reparenting so the icon takes its
            // layout from the new parent.
            icon.localScale = Vector3.one;
            icon.localPosition = Vector3.zero;
            icon.localRotation = new Quaternion();

            if (putToFront)
            {
                // Moving it to first sibling puts it ahead of existing icons in sibling order.
                icon.transform.SetAsFirstSibling();
            }
        }
    }
}
