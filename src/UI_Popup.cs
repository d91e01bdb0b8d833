/*
 * Builds world-space popups from prefabs held in a static table keyed by PopupType. DefinePopups
 * must run before CreatePopup, which looks up the prefab, places it at the source or the origin
 * facing the game camera, adds the Popup_Base subclass for the type, and initializes it with the
 * UI_Popup component from the prefab. StringSet packs a title, text and style into UI_Strings,
 * which narration also uses. ReturnCursorString gives a blinking cursor based on the frame count.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

public class UI_Popup : MonoBehaviour {

    public static RectTransform refSpeech;
    public static RectTransform refHelp;

    public Sprite[] LibrarySprites = new Sprite[0];

    public Canvas myCanvas;
    public Text myTitle;
    public Text myText;
    public Image myFrame;
    public Image myBG;
    public Image[] imageAssets;

    private bool amImportant;

    /// <summary>
    /// Null until DefinePopups fills it; CreatePopup can only build types added there.
    /// </summary>
    public static Dictionary<PopupType, Object> Default_Popups = null;

    public enum PopupType { Speech, Help, Bonus, Name, ProgressBar, Announcement, Simple, Chatter, Alert, Grapple, Image, Tick, Incap }

    public static UI_Strings StringSet(string inTitle, string inText)
    {
        return new UI_Strings() { myTitle = inTitle, myText = inText };
    }
    public static UI_Strings StringSet(string inTitle, string inText, Font inFont, FontStyle inStyle, int inSize, Color inColor, Vector3 inFloatDir)
    {
        // The float direction is stored at a tenth of the given vector.
        return new UI_Strings() { myTitle = inTitle, myText = inText, myFont = inFont, myFontStyle = inStyle, myFontSize = inSize, myColor = inColor, myFloatDir = inFloatDir * 0.1f };
    }

    public class UI_Strings
    {
        public string myTitle;
        public string myText;
        public Font myFont;
        public FontStyle myFontStyle;
        /// <summary>
        /// -1 and black stay in place when the two-string StringSet is used.
        /// </summary>
        public int myFontSize = -1;
        public Color myColor = Color.black;
        public Vector3 myFloatDir = Vector3.zero;
    }

    public static void DefinePopups()
    {
        Default_Popups = new Dictionary<PopupType, Object>();
        Default_Popups.Add(PopupType.Speech, Resources.Load("UI/UI_Popup_Speech"));
        // Chatter, Bonus and Simple share one prefab; their behaviour comes from the component
        // CreatePopup adds.
        Default_Popups.Add(PopupType.Chatter, Resources.Load("UI/UI_Popup_Simple"));
        Default_Popups.Add(PopupType.Name, Resources.Load("UI/UI_Popup_Name"));
        Default_Popups.Add(PopupType.Bonus, Resources.Load("UI/UI_Popup_Simple"));
        Default_Popups.Add(PopupType.ProgressBar, Resources.Load("UI/UI_Popup_ProgressBar"));
        Default_Popups.Add(PopupType.Announcement, Resources.Load("UI/UI_Popup_Announcement"));
        Default_Popups.Add(PopupType.Simple, Resources.Load("UI/UI_Popup_Simple"));
        Default_Popups.Add(PopupType.Alert, Resources.Load("UI/UI_Popup_Alert"));
        Default_Popups.Add(PopupType.Grapple, Resources.Load("UI/UI_Popup_Grapple"));
        Default_Popups.Add(PopupType.Incap, Resources.Load("UI/UI_Popup_IncapHelp"));
        Default_Popups.Add(PopupType.Image, Resources.Load("UI/UI_Popup_Image"));
        Default_Popups.Add(PopupType.Tick, Resources.Load("UI/UI_Popup_Tick"));
    }

    public static Popup.Popup_Base CreatePopup(PopupType inType, Transform inSource, Room_Main inRoom, Target_Object inChar, string inString, int inLifespan, float inSizeMod, Vector3 globalDirMod)
    {
        return CreatePopup(inType, inSource, inRoom, inChar, StringSet("", inString), inLifespan, inSizeMod, globalDirMod);
    }

    public static Popup.Popup_Base CreatePopup(PopupType inType, Transform inSource, Room_Main inRoom, Target_Object inChar, UI_Strings inStrings, int inLifespan, float inSizeMod, Vector3 globalDirMod)
    {
        // Spawns at the source's position, or at the world origin when there is no source, with
        // the game camera's rotation so it faces the view.
        GameObject RawPanel = (GameObject)Instantiate(Default_Popups[inType], inSource ? inSource.position : Vector3.zero, Cam_Main.gameCam.myTransform.rotation);
        Popup.Popup_Base returnPopup = null;

        if (inType == PopupType.Speech)
        {
            //Show message with speaker name
            returnPopup = RawPanel.AddComponent<Popup.Popup_Speech>();
        }
        else if (inType == PopupType.Chatter)
        {
            //Show message with speaker name
            returnPopup = RawPanel.AddComponent<Popup.Popup_Chatter>();
        }
        else if (inType == PopupType.Name)
        {
            //Show speakers name without the need for text
            returnPopup = RawPanel.AddComponent<Popup.Popup_Name>();
        }
        else if (inType == PopupType.Bonus)
        {
            //Show xp, aps, limcoins, statpoints, differences after battle
            returnPopup = RawPanel.AddComponent<Popup.Popup_Bonus>();
        }
        else if (inType == PopupType.ProgressBar)
        {
            //Show a progress bar on the map
            returnPopup = RawPanel.AddComponent<Popup.Popup_ProgressBar>();
        }
        else if (inType == PopupType.Announcement)
        {
            returnPopup = RawPanel.AddComponent<Popup.Popup_Announcement>();
        }
        else if (inType == PopupType.Simple)
        {
            returnPopup = RawPanel.AddComponent<Popup.Popup_Simple>();
        }
        else if (inType == PopupType.Alert)
        {
            //Warning that pops up
            returnPopup = RawPanel.AddComponent<Popup.Popup_Alert>();
        }
        else if (inType == PopupType.Grapple)
        {
            //Hold to Escape
            returnPopup = RawPanel.AddComponent<Popup.Popup_Grapple>();
        }
        else if (inType == PopupType.Incap)
        {
            //Tell player to smash or not to smash defeated characters
            returnPopup = RawPanel.AddComponent<Popup.Popup_Image>();
        }
        else if (inType == PopupType.Image)
        {
            //Show animated image based on string
            returnPopup = RawPanel.AddComponent<Popup.Popup_Image>();
        }
        else if (inType == PopupType.Tick)
        {
            //Create a popup that updates it's appearance over time
            Debug.LogError("DO NOT DO THIS! Use Popup_Ticker.NewTick() instead!");
            // Tick popups are refused here with an error and a null result.
            return null;
        }

        // Init receives the UI_Popup already on the prefab, together with the placement, strings,
        // lifespan and size settings.
        returnPopup.Init(RawPanel.GetComponent<UI_Popup>(), inSource, inRoom, inChar, inStrings, inLifespan, inSizeMod, globalDirMod);
        RawPanel.name = "Popup_" + inType.ToString();

        return returnPopup;
    }

    public static string ReturnCursorString()
    {
        // Uses the last decimal digit of the frame count: 0-5 show the cursor and 6-9 hide it, a
        // blink of 6 frames on and 4 off; frame 1234 shows it and frame 1237 does not.
        if (int.Parse(Time.frameCount.ToString()[Time.frameCount.ToString().Length - 1].ToString()) < 6)
        {
            return "|";
        }
        return "";
    }

	public void EndEvent()
	{
		// Removes the whole popup object.
		Destroy(gameObject);
	}
}
