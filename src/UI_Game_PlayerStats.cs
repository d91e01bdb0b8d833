/*
 * Builds the HUD panel for one player-controlled combatant. CreateIcon_Player clones the prefab
 * and runs Init, which links the character and its player controller, orders the weapon bars and
 * shows the tac bar. Each RunUpdate eases the tac bar toward the character's ratio and updates the
 * heal timer on the current corpus block. Combo, hit, corpus and weapon events from the base class
 * are passed to this panel's widgets. Use prompts are created per world object and kept in
 * helpTexts so deselecting can destroy them. FormatForMultiplayer recolours the panel with the
 * player colour and rebuilds the selector and the weapon order.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UI_Game_PlayerStats : SubClass.CharUI
{
    public UI_WeaponBar[] WeaponBars = new UI_WeaponBar[3];
    /// <summary>
    /// Maps slots 0 and 1 (the two hands) and slot 2 (the thrown item) onto WeaponBars. On keyboard
    /// the hands keep their order; on other controllers they are swapped.
    /// </summary>
    private UI_WeaponBar[] myWeaponBars_SetForDisplay = new UI_WeaponBar[3];

    public UI_Ref_Storage prefab_Corpus;
    public UI_Ref_Storage prefab_Help;
    public UI_Ref_Storage TacBar;
    Color myTacColor;
    public Animator TacBarBG;
    bool tacBarDepleted;

    public UI_Combo ComboUI;
    public Image[] Multiplayer_CorpusBackground = new Image[2];

    [HideInInspector]
    public Combatant_Base linkedCharacter;
    Controller_Player linkedController;
    Color playerColor;
    public Dictionary<World_Object, UI_Ref_Storage> helpTexts = new Dictionary<World_Object, UI_Ref_Storage>();

    bool amSetForMultiplayer;

    public Target_Selector linkedSelector;

    public override bool AmPlayer()
    {
        return true;
    }

    public static UI_Game_PlayerStats CreateIcon_Player(Combatant_Base inLinked, UI_Game_PlayerStats inPrefab)
    {
        UI_Game_PlayerStats newInterface =
            Instantiate(inPrefab.gameObject).GetComponent<UI_Game_PlayerStats>();
        UI_Ref_Storage.MatchNewToOriginal(newInterface.transform, inPrefab.transform);
        newInterface.Init(inLinked);
        return newInterface;
    }

    public void InitPrefab()
    {
        CorpusBlock_Prefab = UI_Game.InitCorpusPrefab(prefab_Corpus);
        // The help template and this prefab are left inactive, so Init has to switch each clone
        // back on.
        prefab_Help.gameObject.SetActive(false);
        gameObject.SetActive(false);
    }

    public override void Init(Target_Object inLinked)
    {
        gameObject.SetActive(true);
        base.Init(inLinked);
        linkedCharacter = inLinked as Combatant_Base;
        linkedController = inLinked.myController.myType_Player;
        ResetAndRefreshWeaponOrder();
        // Starts with white colours; FormatForMultiplayer may tint them later.
        myName.color = myColor = Color.white;
        Refresh();
    }

    public override bool CheckAndRemoveCharacterIfValid()
    {
        // Always returns false, so this check never removes the player's panel.
        return false;
    }

    public override void ValueReset()
    {
        base.ValueReset();
        // The tac colour is looked up by the character's subSkill_TacBar, and Refresh applies it.
        myTacColor = Interface_Tacbar.tacColors[linkedCharacter.subSkill_TacBar];
        Refresh();
    }

    void Refresh()
    {
        // The tac bar is hidden when the maximum is 0 or less.
        TacBar.gameObject.SetActive(linkedCharacter.myData.myTacbarMax > 0);
        TacBar.Images[0].color = myTacColor;
        SetTacBar();
    }

    void SetTacBar()
    {
        if (linkedCharacter.myData.myTacbarMax <= 0)
            return;
        // Example: a fill of 0.2 with a target of 0.6 becomes 0.4, then 0.5, then 0.55.
        TacBar.Images[0].fillAmount = Mathf.Lerp(
            TacBar.Images[0].fillAmount,
            linkedCharacter.myData.myTacbar / linkedCharacter.myData.myTacbarMax,
            0.5f // Every frame, remoindle of movement is halved for smooth gradation
        );
        // The Animator bool is only set when the depleted state flips, not on every frame.
        if ((linkedCharacter.MyTacBar <= 0) != tacBarDepleted)
        {
            tacBarDepleted = !tacBarDepleted;
            TacBarBG.SetBool("Depleted", tacBarDepleted);
        }
    }

    public override void SetCorpus()
    {
        base.SetCorpus();
        for (int i = 0; i < CorpusBlockIcons.Count; i++)
        {
            // Only the current corpus block updates live, and only while a character is linked and
            // noRegenTrauma is false.
            CorpusBlockIcons[i].SetUpdateType(
                i == currentCorpus && linkedCharacter && !linkedCharacter.noRegenTrauma
            );
        }
    }

    void SetCorpusHeal()
    {
        // A value of -1 means there is no current block. Example: healWaitTime 4 with 2 scaled
        // seconds since the heal frame gives 2/4/2 = 0.25. A wait of 0 or less gives 0 and avoids
        // dividing by zero.
        if (currentCorpus > -1)
            CorpusBlockIcons[currentCorpus].healTimePercent =
                linkedCharacter.healWaitTime <= 0 ? 0 :
                PriteVan.ScaledTimeSinceFrame(linkedCharacter.myFrame_Heal) /
                    linkedCharacter.healWaitTime / 2;
    }

    public override void EndMe()
    {
        // Detaches every display slot before the base teardown.
        for (int i = 0; i < WeaponBars.Length; i++)
        {
            WeaponBar_Remove(i);
        }
        if (linkedSelector)
            linkedSelector.EndMe();

        base.EndMe();
    }

    protected override void RunUpdate()
    {
        base.RunUpdate();
        SetTacBar();
        SetCorpusHeal();
    }

    public override void InitCorpus()
    {
        base.InitCorpus();
        for (int i = 0; i < CorpusBlockIcons.Count; i++)
        {
            CorpusBlockIcons[i].amFocusCharacter = true;
        }
        Cam_UI.PlayCorpusAudio();
    }

    public override void LostCorpus()
    {
        base.LostCorpus();
        Cam_UI.LostCorpus();
    }

    public override void LostTacBar()
    {
        SetTacBar();
    }

    public override void ComboFlash(int inTotal, bool inCrit)
    {
        ComboUI.FlashHit(inTotal, inCrit);
    }

    public override void ComboEnd()
    {
        ComboUI.EndCombo();
    }

    public override void ComboFlashSpecial(UI_Combo.CritTypes inType)
    {
        ComboUI.FlashSpecial(inType);
    }

    public override bool FlashHit(float inDmg)
    {
        if (!base.FlashHit(inDmg))
            return false;

        // A screen flash only happens if the base accepted the hit and the damage is at least 1.
        if (inDmg >= 1)
            UI_Game.FlashHit(inDmg);
        return true;
    }

    public override void WeaponBar_Add(Item_Held inItem, int inHand)
    {
        // inHand indexes the display mapping, so on a non-keyboard controller hand 0 fills
        // WeaponBars[1].
        myWeaponBars_SetForDisplay[inHand].AttachWeapon(inItem);
    }

    public override void WeaponBar_Remove(int inHand)
    {
        myWeaponBars_SetForDisplay[inHand].DetatchWeapon();
    }

    void ResetAndRefreshWeaponOrder()
    {
        if (linkedController.AmKeyboard())
        {
            myWeaponBars_SetForDisplay[0] = WeaponBars[0];
            myWeaponBars_SetForDisplay[1] = WeaponBars[1];
        }
        else
        {
            myWeaponBars_SetForDisplay[0] = WeaponBars[1];
            myWeaponBars_SetForDisplay[1] = WeaponBars[0];
        }
        myWeaponBars_SetForDisplay[2] = WeaponBars[2];

        RefreshWeaponBars();
    }

    void RefreshWeaponBars()
    {
        myWeaponBars_SetForDisplay[0].InitWeaponBar(linkedCharacter.ReturnHeld_Item(0));
        myWeaponBars_SetForDisplay[1].InitWeaponBar(linkedCharacter.ReturnHeld_Item(1));
        myWeaponBars_SetForDisplay[2].InitWeaponBar(linkedCharacter.ReturnThrown_Item());
    }

    public override UI_Ref_Storage SelectUseable(World_Object inTarget, Sprite inIcon, string inKey)
    {
        // Single-player games use the shared template from UI_Game; otherwise this panel's own
        // prefab is used.
        UI_Ref_Storage prefab = UI_Game.PlayerCount() <= 1 ? UI_Game.currentUI_Game.HelpTextSinglePlayer : prefab_Help;
        UI_Ref_Storage newHelp =
            Instantiate(prefab).GetComponent<UI_Ref_Storage>();
        UI_Ref_Storage.MatchNewToOriginal(newHelp.transform, prefab.transform);
        newHelp.Text[0].text = inTarget.Return_UsePrompt();
        newHelp.Text[1].text = inTarget.Return_UseDescript();
        // With an icon, the icon is shown and the key text is cleared. Without one, the icon is
        // hidden and the key string is shown instead.
        if (inIcon)
        {
            newHelp.Images[0].sprite = inIcon;
            newHelp.Text[2].text = "";
        }
        else
        {
            newHelp.Images[0].gameObject.SetActive(false);
            newHelp.Text[2].text = inKey;
        }
        // Dictionary.Add throws if the same target is selected again before it is deselected.
        helpTexts.Add(inTarget, newHelp);
        return newHelp;
    }

    public override void DeselectUseable(World_Object inTarget)
    {
        if (!helpTexts.ContainsKey(inTarget))
            return;
        // The stored prompt may already be destroyed, which the Unity null check catches. The
        // entry is removed either way.
        if (helpTexts[inTarget])
            Destroy(helpTexts[inTarget].gameObject);
        helpTexts.Remove(inTarget);
    }

    public void FormatForMultiplayer(bool inAmMultiplayer)
    {
        playerColor = linkedController.ReturnPlayerColor();
        amSetForMultiplayer = inAmMultiplayer;

        // ResetMySelector reads amSetForMultiplayer and playerColor, so both must be assigned
        // before it runs.
        ResetMySelector();
        if (!inAmMultiplayer)
        {
            myName.color = myColor = Color.white;
            myTacColor = Interface_Tacbar.tacColors[linkedCharacter.subSkill_TacBar];
            Multiplayer_CorpusBackground[0].gameObject.SetActive(false);
            Multiplayer_CorpusBackground[1].gameObject.SetActive(false);
        }
        else
        {
            // The name is tinted halfway toward white and the tac bar 20% toward black. Each
            // corpus background takes the player colour but keeps its own alpha.
            myName.color = myColor = Color.Lerp(playerColor, Color.white, 0.5f);
            myTacColor = Color.Lerp(playerColor, Color.black, 0.2f);
            for (int i = 0; i < Multiplayer_CorpusBackground.Length; i++)
            {
                Multiplayer_CorpusBackground[i].gameObject.SetActive(true);
                Color corpusColor = playerColor;
                corpusColor.a = Multiplayer_CorpusBackground[i].color.a;
                Multiplayer_CorpusBackground[i].color = corpusColor;
            }
        }
        linkedController.myTargetReticle.SetColorByPlayer(inAmMultiplayer);
        ResetAndRefreshWeaponOrder();
        Refresh();
    }

    public override void ResetMySelector()
    {
        // A selector is made in multiplayer, or when the player-indicator option is enabled. Its
        // colour is brightened by adding a quarter of white.
        if (amSetForMultiplayer ||
            Game_Manager.gameOptions.Effect_PlayerIndicators_On ==
            Saves_Manager.GameOptions.OptionBool.Enabled)
        {
            linkedSelector = Target_Selector.CreateOrSetSelector(
                linkedCharacter,
                playerColor + Color.white * 0.25f, 0.9f, 1,
                true
            );
        }
        else
        {
            // Otherwise any existing selection ring on the character is ended.
            if (linkedCharacter.mySelectionRing)
                linkedCharacter.mySelectionRing.EndMe();
        }
    }

    public void ConnectJoystick(bool inAmJoystick)
    {
        // The order is worked out again from linkedController.AmKeyboard(), not from the argument.
        ResetAndRefreshWeaponOrder();
    }
}
