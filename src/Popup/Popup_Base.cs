/*
 * Base component for world-space popups that drive a UI_Popup canvas. Init stores the owning
 * popup, source, room, character and string settings, and scales the object. It then runs the
 * StartupCalibrate hook, moves the canvas under the room's allDebris transform, and runs the
 * LocalInit hook, in that order. Each Unity Update forwards to UpdateDefault, which subclasses
 * override to move, face and expire the popup. EndPopup destroys the game object, and CheckRoom
 * calls it once the camera's current room is no longer the popup's room.
 */
using UnityEngine;
using UnityEngine.UI;
using Cutscene;

namespace Popup
{
    public class Popup_Base : MonoBehaviour
    {
        public UI_Popup myPopup;
        public RectTransform myCanvasRect;

        public Transform mySource;
        public Target_Object myChar;
        public Room_Main myRoom;
        public UI_Popup.UI_Strings myStrings;

        /// <summary>
        /// Time accumulated by subclasses. Those that test maxLifespan &gt; -1 treat -1 as no time
        /// limit.
        /// </summary>
        public float myLifespan;
        public int maxLifespan;

        /// <summary>
        /// World-space offset that some subclasses add to their position; UpdateDirMod grows it
        /// over time.
        /// </summary>
        public Vector3 myDirMod;

        public Vector3 myOffset;

        protected Transform myTransform;

        /// <summary>
        /// Read and cleared by Popup_Speech's LateUpdate while it waits for the text to get a
        /// height.
        /// </summary>
        public bool updateMe = true;
        public float mySizeBuffer = 1;

        public Popup_Base Init(UI_Popup inPopup, Transform inSource, Room_Main inRoom, Target_Object inChar, UI_Popup.UI_Strings inStrings, int inLifespan, float inSizeMod, Vector3 inGlobalDirMod)
        {
            myPopup = inPopup;
            mySource = inSource;
            myRoom = inRoom;
            myChar = inChar;
            myStrings = inStrings;
            maxLifespan = inLifespan;
            myCanvasRect = myPopup.myCanvas.transform as RectTransform;
            myDirMod = inGlobalDirMod;
            myTransform = transform;

            // The scale is multiplied here before StartupCalibrate, so subclass scaling compounds.
            // With inSizeMod 2, Popup_Bonus's extra 1.25 gives 2.5 times the prefab scale.
            myTransform.localScale *= inSizeMod;
            // Runs before the canvas is reparented and before LocalInit, so subclasses calibrate
            // against the original hierarchy.
            StartupCalibrate();

            // Reparenting happens only when a room was given; popups without a room also skip the
            // room check in CheckRoom.
            if (myRoom)
            {
                myCanvasRect.SetParent(myRoom.allDebris);
            }

            LocalInit();

            return this;
        }

        protected virtual void LocalInit()
        {
        }

        protected virtual void StartupCalibrate()
        {
        }

        public virtual void UpdateDefault()
        {
        }

        /// <summary>
        /// Unity calls this every frame, so overriding UpdateDefault is enough for per-frame popup
        /// behaviour.
        /// </summary>
        private void Update()
        {
            UpdateDefault();
        }

        public virtual void UpdateDirMod()
        {
            // Drift grows by myFloatDir per unit of scaled game time, so the offset builds up for
            // as long as this keeps being called.
            myDirMod += myStrings.myFloatDir * Game_Manager.timeScaled;
        }

        public void AddCursor()
        {
            // Appends to whatever text is already shown; calling it twice adds two cursor strings.
            myPopup.myText.text += UI_Popup.ReturnCursorString();
        }

        public virtual void EndPopup()
        {
            Destroy(gameObject);
        }

        public virtual void CheckRoom()
        {
            if (myRoom && myRoom != Cam_Main.currentRoom)
            {
                EndPopup();
            }
        }

        public void SetText(string inTitle, string inText)
        {
            // Chained assignment keeps the stored strings and the visible labels in step, so a
            // later AdjustText redraws the same text.
            myStrings.myTitle = myPopup.myTitle.text = inTitle;
            myStrings.myText = myPopup.myText.text = inText;
        }

        public void AdjustText()
        {
            if (myPopup.myTitle != null)
            {
                // An empty title hides the label instead of drawing a blank line; null is not
                // treated as empty here.
                if (myStrings.myTitle == "")
                {
                    myPopup.myTitle.enabled = false;
                }
                else
                {
                    myPopup.myTitle.text = myStrings.myTitle;
                    myPopup.myTitle.fontStyle = myStrings.myFontStyle;
                    if (myStrings.myFont != null)
                    {
                        myPopup.myTitle.font = myStrings.myFont;
                    }
                    if (myStrings.myFontSize > 0)
                    {
                        myPopup.myTitle.fontSize = myStrings.myFontSize;
                    }
                    // Black works as "no override", so a pure black colour in the strings leaves
                    // the prefab colour in place.
                    if (myStrings.myColor != Color.black)
                    {
                        myPopup.myTitle.color = myStrings.myColor;
                    }
                }
            }

            if (myPopup.myText != null)
            {
                if (myStrings.myText == "")
                {
                    myPopup.myText.enabled = false;
                    // Returning here skips the text styling below; the title has already been
                    // handled above.
                    return;
                }

                myPopup.myText.text = myStrings.myText;
                myPopup.myText.fontStyle = myStrings.myFontStyle;
                if (myStrings.myFont != null)
                {
                    myPopup.myText.font = myStrings.myFont;
                }
                if (myStrings.myFontSize > 0)
                {
                    myPopup.myText.fontSize = myStrings.myFontSize;
                }
                if (myStrings.myColor != Color.black)
                {
                    myPopup.myText.color = myStrings.myColor;
                }
            }
        }

        public virtual void AdjustFacing()
        {
            if (Cam_Main.gameCam)
            {
                // Copies the camera's facing and up vectors so the popup stays square to the
                // screen.
                myTransform.rotation = Quaternion.LookRotation(Cam_Main.gameCam.myTransform.forward, Cam_Main.gameCam.myTransform.up);
            }
        }
    }
}
