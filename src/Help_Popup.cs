/*
 * Shows a series of popup menus shortly after the main camera enters this object's room. The timer
 * is set once the room matches and no transition is running. When it fires, every entry in
 * AllPopups opens as a game-pausing menu with a title, text and one button, and the object
 * destroys itself.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Help_Popup : World_Object
{
  [Serializable]
  public class PopupData
    {
    public string Title;
    [TextArea(3,10)]
    public string Text;
    public string ButtonText;
    }
  [Space(10)]
  public List<PopupData> AllPopups = new List<PopupData>();
  public float SecondsTilStart = 1;
  public bool Debug_SkipInDeveloperMode;
  /// <summary>
  /// -1 marks the timer as not yet started; Update only arms it while it still holds -1.
  /// </summary>
  float timer = -1;
  [Space(10)]
  public GameObject myCanvas;

  void Start()
    {
    // In debug builds this flag removes the popup object without showing anything.
    if (Debug_SkipInDeveloperMode && Debug.isDebugBuild)
      {
      Destroy(this.gameObject);
      return;
      }
    Init_WorldObject();
    FindRoom();
    Destroy(myCanvas);
    }

  void Update()
    {
    if (PriteVan.RealTimerFrameReached(timer))
      {
      StartPopup();
      Destroy(gameObject);
      return;
      }

    if (timer == -1 && myRoom == Cam_Main.currentRoom)
      {
      if (!Transitions_Main.ReturnTransitionRunning())
        {
        // SecondsTilStart is multiplied by 60 before it is added to the real scene time, so the
        // default of 1 gives an offset of 60.
        timer = Game_Manager.timeInSceneReal + SecondsTilStart * 60;
        }
      }
    }

  public void StartPopup()
    {
    foreach (PopupData myPopup in AllPopups)
      {
      List<string> fItems = new List<string>();
      fItems.Add(myPopup.Title);
      fItems.Add(myPopup.Text);
      List<UI_MenuButtons.ButtonInfo> fButtons = new List<UI_MenuButtons.ButtonInfo>();
      fButtons.Add(new UI_MenuButtons.ButtonInfo(myPopup.ButtonText, null));
      UI_MenuButtons.NewMenu(fItems, null, fButtons, pauseGame: true);
      }
    }
  }
