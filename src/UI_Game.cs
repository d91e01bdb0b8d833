/*
 * Drives the in-game HUD through one live instance held in currentUI_Game, which most of the
 * static entry points reach through and which a newer instance replaces on Awake. It keeps ordered
 * lists of per-player stat panels, squadmate icons and boss bars. Each list is filled from a
 * hidden template prefab wired up during Awake and rejects duplicate targets. HUD visibility comes
 * from static flags that combine the requested state with the game options, a local lock and
 * cutscene mode, and is pushed to the UI camera's quadrant animator. Update drains queued
 * squadmates, fades the damage overlay and paces the timed notification and mini-notice queues,
 * while a coroutine plays the room-lock indicator.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_Game : MonoBehaviour
{
    /// <summary>
    /// Template for player stat panels; Awake prepares it once through InitPrefab, and
    /// AddPlayerLocal passes it to CreateIcon_Player for each new player.
    /// </summary>
    public UI_Game_PlayerStats prefab_PlayerStats;
    /// <summary>
    /// Template storage for squadmate icons; InitSquadmatePrefab attaches a SquadmateUI to it and
    /// maps its slots by index.
    /// </summary>
    public UI_Ref_Storage SquadmatePrefab;
    /// <summary>
    /// Template storage for boss bars, set up the same way by InitBossfightPrefab.
    /// </summary>
    public UI_Ref_Storage BossfightPrefab;
    /// <summary>
    /// Awake gives Name a different font, italic style and size 28 when Game_Manager is already
    /// initialized.
    /// </summary>
    public Text Name;
    public Text Title;
    /// <summary>
    /// Timer, TimerHelp, Kills, KillsPlus and GameDifficulty all start disabled in Awake; TimerHelp
    /// is then recomputed every frame from Timer.
    /// </summary>
    public Text Timer;
    public Text TimerHelp;
    public Text Kills;
    public Text KillsPlus;
    public Text GameDifficulty;
    /// <summary>
    /// Ordered list of stat panels for linked players; index 0 is what LinkedCharacter reports, and
    /// Count decides single- versus multiplayer for the damage overlay.
    /// </summary>
    [HideInInspector]
    public List<UI_Game_PlayerStats> allPlayerStats = new List<UI_Game_PlayerStats>();

    /// <summary>
    /// Null when no player is linked, otherwise the character of the earliest panel still in the
    /// list.
    /// </summary>
    public Combatant_Base LinkedCharacter => (allPlayerStats.Count <= 0) ? null : allPlayerStats[0].linkedCharacter;

    /// <summary>
    /// ClearUICamera has an empty body, so this only instantiates a new UI camera.
    /// </summary>
    public static void InitGameUI()
    {
        ClearUICamera();
        CreateNewUICamera();
    }

    public static void CreateNewUICamera()
    {
        // Loads the camera prefab from Resources and places it 300 units up on y, facing world
        // forward.
        Instantiate(Resources.Load("Cameras/Cam_UI_Game"), new Vector3(0f, 300f, 0f), Quaternion.LookRotation(Vector3.forward));
    }

    public static void ClearUICamera()
    {
    }

    /// <summary>
    /// Only a newly added character rebuilds the squad icons from its squad, rescales the panels
    /// and reports the new player count; a duplicate link does none of this.
    /// </summary>
    public static void LinkCharacter(Combatant_Base inChar)
    {
        if (AddPlayer(inChar))
        {
            currentUI_Game.InitMySquadmates(inChar);
            currentUI_Game.AdjustPlayerStatsScale();
            Game_Manager.SetMultiplayerDetails(currentUI_Game.allPlayerStats.Count);
        }
    }

    /// <summary>
    /// After a successful removal, this rebuilds squad icons from the removed character's squad and
    /// reports the reduced count; unknown characters are ignored.
    /// </summary>
    public static void UnLinkCharacter(Combatant_Base inChar)
    {
        if (RemovePlayer(inChar))
        {
            currentUI_Game.InitMySquadmates(inChar);
            currentUI_Game.AdjustPlayerStatsScale();
            Game_Manager.SetMultiplayerDetails(currentUI_Game.allPlayerStats.Count);
        }
    }

    public static void SwapLinkedCharacter(Combatant_Base currentChar, Combatant_Base newChar)
    {
    }

    private void AdjustPlayerStatsScale()
    {
    }

    /// <summary>
    /// Forwards the flag to each existing panel; panels added afterwards are not touched by this
    /// call.
    /// </summary>
    public static void SetForMultiplayer(bool inAmMultiplayer)
    {
        for (int i = 0; i < currentUI_Game.allPlayerStats.Count; i++)
        {
            currentUI_Game.allPlayerStats[i].FormatForMultiplayer(inAmMultiplayer);
        }
    }

    /// <summary>
    /// Keeps one live instance: an older instance's whole GameObject is destroyed before this one
    /// takes currentUI_Game, so static callers reach the newest HUD.
    /// </summary>
    private void Awake()
    {
        if (currentUI_Game)
        {
            Destroy(currentUI_Game.gameObject);
        }
        currentUI_Game = this;

        Timer.enabled = false;
        TimerHelp.enabled = false;
        Kills.enabled = false;
        KillsPlus.enabled = false;
        this.GameDifficulty.enabled = false;
        // Template setup has to come before any AddPlayer, AddSquadmate or AddBoss call, because
        // those clone these prefabs with the components and slot mappings added here.
        prefab_PlayerStats.InitPrefab();
        InitSquadmatePrefab();
        InitBossfightPrefab();
        InitObjectivePrefab();
        QuestMarker.gameObject.SetActive(false);
        QuestMarker_Kill.gameObject.SetActive(false);
        QuestMarker_Help.gameObject.SetActive(false);

        if (Game_Manager.ManagerInitialized)
        {
            Name.font = Resources.Load("Popup/Fonts/Chatter/neuropolitical rg") as Font;
            Name.fontStyle = FontStyle.Italic;
            Name.fontSize = 28;
        }
        HelpTextSinglePlayer.gameObject.SetActive(false);
        NotificationPrefab.gameObject.SetActive(false);
        MiniNoticePrefab.gameObject.SetActive(false);
        Notice_SummonMinions.SetActive(false);
        // The damage overlay keeps its RGB but starts fully transparent, so only FlashHit and
        // Update set its alpha.
        myDamageOverlay2.color = new Color(myDamageOverlay2.color.r, myDamageOverlay2.color.g, myDamageOverlay2.color.b, 0f);
    }

    /// <summary>
    /// The cutscene bars are turned off before the HUD is shown, because
    /// SetVisible_CutsceneBars(true) clears activeCutscene, which SetVisible_GameHud reads.
    /// Reversing the calls would leave the HUD hidden if a cutscene flag was still set.
    /// </summary>
    private void Start()
    {
        CombatLock.gameObject.SetActive(false);

        SetVisible_CutsceneBars(true);
        SetVisible_GameHud(true);
    }

    /// <summary>
    /// The HUD flags are static and outlive this instance, so they are reset to their defaults
    /// here; otherwise a lock or cutscene state would carry into the next HUD.
    /// </summary>
    private void OnDestroy()
    {
        localHudLock = false;
        activeHUD = true;
        activeHUD_Apparent = true;
        activeCutscene = false;
    }

    /// <summary>
    /// Reapplies the last requested HUD state, so unlocking restores whatever visibility was asked
    /// for while locked.
    /// </summary>
    public static void LockHud(bool amLocked)
    {
        localHudLock = amLocked;
        RefreshVisible_GameHud();
    }

    public static bool HudLocked()
    {
        return localHudLock;
    }

    public static void RefreshVisible_GameHud()
    {
        SetVisible_GameHud(activeHUD);
    }

    /// <summary>
    /// Reports the effective visibility, not the request; asking for the HUD during a cutscene
    /// leaves this false.
    /// </summary>
    public static bool HudOn()
    {
        return activeHUD_Apparent;
    }

    /// <summary>
    /// activeHUD keeps the caller's request, and the local copy is ANDed with the option, the lock
    /// and the cutscene flag. Example: request true, option on, unlocked, cutscene active gives
    /// activeHUD true but activeHUD_Apparent false.
    /// </summary>
    public static void SetVisible_GameHud(bool inActiveHud)
    {

        activeHUD = inActiveHud;
        inActiveHud &= (Game_Manager.gameOptions.UI_Hud_Enabled && !localHudLock && !activeCutscene);
        activeHUD_Apparent = inActiveHud;
        Target_Main.ToggleTargetVisible_UI_Menu(inActiveHud);

        // By C# precedence this reads (first frame and hiding) or paused. In those cases layer 0
        // jumps straight to the end of the On or Off state at normalized time 1, so no transition
        // is seen.
        if (Time.frameCount <= 1 && !inActiveHud || Game_Manager.ReturnPaused())
        {
            if (Cam_UI.currentCamUI)
            {
                if (Cam_UI.currentCamUI.QuadrantAnimator)
                {
                    Cam_UI.currentCamUI.QuadrantAnimator.Play(inActiveHud ? "On" : "Off", 0, 1f);
                }
            }
        }

        if (Cam_UI.currentCamUI)
        {
            // AmOn drives the normal animated transition and keeps the animator parameter matching
            // the state chosen above.
            Cam_UI.currentCamUI.QuadrantAnimator.SetBool("AmOn", inActiveHud);
        }
    }

    /// <summary>
    /// The parameter means HUD active, so true turns the bars off and false turns them on. The
    /// HUD's apparent state only changes on the next SetVisible_GameHud or RefreshVisible_GameHud
    /// call.
    /// </summary>
    public static void SetVisible_CutsceneBars(bool inActiveHud)
    {
        activeCutscene = !inActiveHud;

        if (Time.frameCount <= 1)
        {
            if (Cam_UI.currentCamUI)
            {
                // On the first frame, layer 1 plays at normalized time 999, so the bars start at
                // their final pose instead of animating in.
                Cam_UI.currentCamUI.QuadrantAnimator.Play(!inActiveHud ? "On" : "Off", 1, 999f);
            }
        }
        if (Cam_UI.currentCamUI)
        {
            Cam_UI.currentCamUI.QuadrantAnimator.SetBool("CutsceneOn", !inActiveHud);
        }
    }

    private void Update()
    {
        if (dudesToAdd.Count > 0)
        {
            UI_Game.ApplySquadmates();
        }
        Color c = myDamageOverlay2.color;
        // Alpha eases toward half the corpus percent with one player, or toward 0 otherwise, by at
        // most 0.04 per unit of timeReal. Example: corpusPercent 0.6 gives target 0.3; from alpha
        // 1 with timeReal 1 it settles in about 18 frames.
        c.a = Mathf.MoveTowards(c.a, (allPlayerStats.Count <= 1) ? (myCamUI.corpusPercent * 0.5f) : 0f, 0.04f * Game_Manager.timeReal);
        myDamageOverlay2.color = c;

        // The timer hint shows only while the timer shows, the mode is Arena and no wave is
        // running.
        TimerHelp.enabled = Timer.enabled && Game_Manager.currentGameMode == GameModes.Arena && Wave_Manager.NoWavesActive();

        CheckEndNotification();
        CheckStartNotification();
        CheckStartNotice();
    }

    /// <summary>
    /// Single player only: refreshes the corpus percent, then sets alpha between it and 1 with
    /// weight max(0.3, damage/10). Example: percent 0.2 and damage 5 give weight 0.5 and alpha 0.6;
    /// damage 1 gives 0.44; damage 10 or more reaches 1.
    /// </summary>
    public static void FlashHit(float inDmg)
    {
        if (currentUI_Game.allPlayerStats.Count > 1) { return; }
        currentUI_Game.myCamUI.UpdateCorpusPercent();
        Color c = currentUI_Game.myDamageOverlay2.color;
        c.a = Mathf.Lerp(currentUI_Game.myCamUI.corpusPercent, 1f, Mathf.Max(0.3f, inDmg / 10f));
        currentUI_Game.myDamageOverlay2.color = c;
    }

    /// <summary>
    /// Adds a CorpusBlockUI and binds slots by index: Images 0 fill, 1 border, 2 flash, 3 timer
    /// fill, 4 arrow, Animators 0 heal. The storage therefore needs at least five images and one
    /// animator. The fill is reset to a 1x1 size delta, and the object is deactivated to serve as a
    /// template.
    /// </summary>
    public static SubClass.CorpusBlockUI InitCorpusPrefab(UI_Ref_Storage inPrefab)
    {
        SubClass.CorpusBlockUI t = inPrefab.gameObject.AddComponent<SubClass.CorpusBlockUI>();
        t.myRectTransform = inPrefab.GetComponent<RectTransform>();
        t.myBorderImage = inPrefab.Images[1];
        t.myFill = inPrefab.Images[0].rectTransform;
        t.myFill.sizeDelta = Vector2.one;
        t.myFillImage = inPrefab.Images[0];
        t.myFlashImage = inPrefab.Images[2];
        t.gameObject.SetActive(false);
        t.myTimerFill = inPrefab.Images[3];
        t.myArrow = inPrefab.Images[4];
        t.myHealAnimator = inPrefab.Animators[0];
        return t;
    }

    [HideInInspector]
    public List<SubClass.SquadmateUI> SquadmateIcons = new List<SubClass.SquadmateUI>();

    [HideInInspector]
    public List<SubClass.BossfightUI> BossfightIcons = new List<SubClass.BossfightUI>();

    public static bool ReturnIsFocusCharacter(Combatant_Base inChar)
    {
        // True only when the character has a health UI and a panel is linked to it; the Find
        // result converts to bool through Unity's object check.
        return inChar.myHealthUI && currentUI_Game.allPlayerStats.Find(o => o.linkedCharacter == inChar);
    }

    /// <summary>
    /// Kill counter and difficulty label switch together. Turning them on also hides the combat
    /// lock, since SetCombatLockOn refuses to act while Kills is enabled.
    /// </summary>
    public static void SetKillCounterOn(bool inActive)
    {
        currentUI_Game.Kills.enabled = inActive;
        currentUI_Game.KillsPlus.enabled = inActive;
        SetGameDifficultyOn(inActive, Stage_Manager.currentDifficulty);

        if (inActive)
        {
            currentUI_Game.CombatLock.gameObject.SetActive(false);
        }
    }

    public static void SetCombatLockOn(bool inActive)
    {
        // Returns early when no HUD exists, when asked to hide a lock that is already hidden, or
        // when the kill counter is visible. It also returns when the mode lacks WaveLockdown and
        // the stage is not an arena stage in Contract mode.
        if (!currentUI_Game || currentUI_Game.CombatLock.gameObject.activeSelf == inActive && !inActive
        || (currentUI_Game.Kills.enabled || (!Game_Manager.IsGameModeFeature(Game_Manager.ModeFeatures.WaveLockdown) && (!Stage_Manager.currentStage || !Stage_Manager.currentStage.MenuType_Arena || (Stage_Manager.currentStage as StatCard_Stage_Arena).ArenaMode != Arena_Manager.ArenaMode.Contract))))
        return;
        // No room lock is shown without player one, or once that player's HaveRunKillMe is set.
        if (!Controller_Base.PlayerOne || Controller_Base.PlayerOne.HaveRunKillMe)
        {
            return;
        }
        // The neverending-wave badge updates on every accepted call, even when the lock state
        // itself is unchanged.
        currentUI_Game.CombatLockInfinite.SetBool("ToggleMe", inActive && Wave_Manager.NeverendingWaveActive());

        // roomLockStatus holds the last request, so repeats stop here; a change cancels any
        // running visual, so only the newest request plays.
        if (inActive == currentUI_Game.roomLockStatus) { return; }
        currentUI_Game.roomLockStatus = inActive;
        if (currentUI_Game.roomLockVisualCoroutine != null)
        {
            currentUI_Game.StopCoroutine(currentUI_Game.roomLockVisualCoroutine);
        }
        currentUI_Game.roomLockVisualCoroutine = currentUI_Game.StartCoroutine(currentUI_Game.SetRoomLockVisual(inActive));
    }

    public Animator CombatLock;
    public Animator CombatLockInfinite;
    public GameObject Notice_SummonMinions;

    /// <summary>
    /// Uses real time so pause and time scale do not stretch the delays: 0.2 s before acting, then,
    /// when unlocking, polling every 0.1 s until slow motion ends.
    /// </summary>
    public IEnumerator SetRoomLockVisual(bool inLock)
    {
        yield return new WaitForSecondsRealtime(0.2f);
        while (!inLock && Game_Manager.AmSlowMo())
        {
            yield return new WaitForSecondsRealtime(0.1f);
        }
        // The previous ToggleMe is read before it is overwritten, so the clear sound plays only
        // for a real locked-to-unlocked change while the HUD is visibly on.
        bool wasLocked = currentUI_Game.CombatLock.GetBool("ToggleMe");
        currentUI_Game.CombatLock.gameObject.SetActive(true);
        currentUI_Game.CombatLock.SetBool("ToggleMe", inLock);
        yield return new WaitForSecondsRealtime(0.15f);
        if (!inLock && wasLocked && activeHUD_Apparent)
        {
            Audio_Manager.PlaySound_Menu("event:/Menu Sounds/RoomClear", 1.5f);
        }
        // Clearing the handle lets SetCombatLockOn tell a finished visual from one still running.
        roomLockVisualCoroutine = null;
    }

    public static void UpdateKillsCounter()
    {
        currentUI_Game.Kills.text = Wave_Manager.currentManager.ReturnMissionKillsRemaining().ToString();
        currentUI_Game.KillsPlus.text = "Remaining";
    }

    public static void SetGameDifficultyOn(bool inActive, GameDifficulty inDifficulty)
    {
        currentUI_Game.GameDifficulty.enabled = inActive;
        // Shows the difficulty name in square brackets, colored with the wave color for that
        // difficulty.
        currentUI_Game.GameDifficulty.text = "[" + Stage_Manager.ReturnDifficultyName[inDifficulty] + "]";
        currentUI_Game.GameDifficulty.color = Stage_Manager.ReturnDifficultyColor_Wave(inDifficulty);
    }

    public static void SetArenaModeOn(bool inActive, string inText)
    {
        currentUI_Game.GameDifficulty.enabled = inActive;
        currentUI_Game.GameDifficulty.text = "[" + inText + "]";
        // Uses the caller's text but colors it from the current stage difficulty.
        currentUI_Game.GameDifficulty.color = Stage_Manager.ReturnDifficultyColor_Wave(Stage_Manager.currentDifficulty);
    }

    public static void CheckKillCharUI(Combatant_Base inDude)
    {
        if (!inDude.myHealthUI) { return; }
        inDude.myHealthUI.FlashHit();
    }

    public static void CheckRemoveCharUI(Combatant_Base inDude)
    {
        if (!inDude.myHealthUI) { return; }
        inDude.myHealthUI.CheckAndRemoveCharacterIfValid();
    }

    public static int PlayerCount()
    {
        return currentUI_Game.allPlayerStats.Count;
    }

    public static bool AddPlayer(Combatant_Base inPlayer)
    {
        return currentUI_Game && currentUI_Game.AddPlayerLocal(inPlayer);
    }

    private bool AddPlayerLocal(Combatant_Base inPlayer)
    {
        // A character that already has a panel is rejected, and the false return makes
        // LinkCharacter skip its refresh.
        if (allPlayerStats.Find(o => o.linkedCharacter == inPlayer))
        {
            return false;
        }

        allPlayerStats.Add(UI_Game_PlayerStats.CreateIcon_Player(inPlayer, prefab_PlayerStats));
        // A new player is dropped from the pending squadmate queue, so ApplySquadmates will not
        // give them a squad icon too.
        dudesToAdd.Remove(inPlayer.myData);
        return true;
    }

    public static bool RemovePlayer(Combatant_Base inPlayer)
    {
        return currentUI_Game && currentUI_Game.RemovePlayerLocal(inPlayer);
    }

    private bool RemovePlayerLocal(Combatant_Base inPlayer)
    {
        // Calls EndMe on the panel before removing it from the list; returns false when the
        // character had no panel.
        UI_Game_PlayerStats myStats = ReturnPlayerStats(inPlayer);
        if (!myStats)
        {
            return false;
        }
        myStats.EndMe();
        allPlayerStats.Remove(myStats);
        return true;
    }

    private UI_Game_PlayerStats ReturnPlayerStats(Combatant_Base inPlayer)
    {
        for (int i = 0; i < allPlayerStats.Count; i++)
        {
            if (allPlayerStats[i].linkedCharacter == inPlayer)
            {
                return allPlayerStats[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Uses the same mapping as the squadmate template, with the boss corpus block in
    /// AdditionalRefs[0]. The template stays inactive while its parent container is activated.
    /// </summary>
    public void InitBossfightPrefab()
    {
        SubClass.BossfightUI t = BossfightPrefab.gameObject.AddComponent<SubClass.BossfightUI>();
        t.myName = BossfightPrefab.Text[0];
        t.CorpusBlock_Prefab = InitCorpusPrefab(BossfightPrefab.AdditionalRefs[0]);
        t.gameObject.SetActive(false);
        t.transform.parent.gameObject.SetActive(true);
    }

    public static void AddBoss(Target_Object inTarget)
    {
        if (currentUI_Game)
        {
            currentUI_Game.AddBossLocal(inTarget);
        }
    }

    /// <summary>
    /// Ignores duplicate targets. Only the first boss is shown, and later ones are created hidden.
    /// Example: adding A then B shows A's bar and keeps B hidden until A is detached.
    /// </summary>
    private void AddBossLocal(Target_Object inTarget)
    {
        if (BossfightIcons.Find(o => o.linkedTarget == inTarget))
        {
            return;
        }

        BossfightIcons.Add(SubClass.CharUI.CreateIcon(inTarget, BossfightPrefab) as SubClass.BossfightUI);

        if (BossfightIcons.Count == 1)
        {
            BossfightIcons[0].ShowMe(true);
        }
        else
        {
            BossfightIcons[BossfightIcons.Count - 1].HideMe();
        }
    }

    public static void RemoveBoss(Target_Object inTarget)
    {
        if (currentUI_Game)
        {
            currentUI_Game.RemoveBossLocal(inTarget);
        }
    }

    private void RemoveBossLocal(Target_Object inTarget)
    {
        SubClass.BossfightUI myIcon = ReturnBossIcon(inTarget);
        if (!myIcon)
        {
            return;
        }
        myIcon.EndMe();
        DetachBossfightUI(myIcon);
    }

    /// <summary>
    /// When the removed icon was the one on screen, it is hidden and the new first icon, if any,
    /// takes its place; removing a hidden icon changes nothing visible.
    /// </summary>
    public void DetachBossfightUI(SubClass.BossfightUI inIcon)
    {
        BossfightIcons.Remove(inIcon);

        if (inIcon == SubClass.BossfightUI.currentVisible)
        {
            inIcon.HideMe();
            if (BossfightIcons.Count > 0)
            {
                BossfightIcons[0].ShowMe(true);
            }
        }
    }

    private SubClass.BossfightUI ReturnBossIcon(Target_Object inTarget)
    {
        for (int i = 0; i < BossfightIcons.Count; i++)
        {
            if (BossfightIcons[i].linkedTarget == inTarget)
            {
                return BossfightIcons[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Skips icons whose target is gone, and an empty list counts as all dead.
    /// </summary>
    public static bool ReturnBossesAreDead()
    {
        for (int i = 0; i < currentUI_Game.BossfightIcons.Count; i++)
        {
            if (!currentUI_Game.BossfightIcons[i].linkedTarget)
            {
                continue;
            }
            if (!currentUI_Game.BossfightIcons[i].linkedTarget.AmDead())
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// The loop removes nothing itself, so it ends only if each EndMe takes its icon out of
    /// BossfightIcons.
    /// </summary>
    public static void ClearAllBosses()
    {
        while (currentUI_Game.BossfightIcons.Count > 0)
        {
            currentUI_Game.BossfightIcons[0].EndMe();
        }
    }
    /// <summary>
    /// Static HUD state: the lock, the requested visibility, the visibility actually applied, and
    /// cutscene mode. OnDestroy restores these defaults.
    /// </summary>
    private static bool localHudLock = false;
    private static bool activeHUD = true;
    private static bool activeHUD_Apparent = true;
    private static bool activeCutscene = false;

    public static void SetVisibleSquad(bool inActive)
    {
        UI_Manager.GlobalRaiseEvent(GlobalEvent.UI_Squad, inActive);
    }

    /// <summary>
    /// Binds by index: Text 0 name; Images 0 background, 1 border, 2 corners, 3 action icon, 4
    /// selection; Buttons 0; and the corpus block from AdditionalRefs[0]. Action icon sprites come
    /// from StatCards[0] through OrOverride and are stored statically for all squadmate icons.
    /// </summary>
    public void InitSquadmatePrefab()
    {
        SubClass.SquadmateUI t = SquadmatePrefab.gameObject.AddComponent<SubClass.SquadmateUI>();
        t.myName = SquadmatePrefab.Text[0];
        t.myBG = SquadmatePrefab.Images[0];
        t.myBorder = SquadmatePrefab.Images[1];
        t.myCorners = SquadmatePrefab.Images[2];
        t.myActionIcon = SquadmatePrefab.Images[3];
        t.mySelected = SquadmatePrefab.Images[4];
        t.myButton = SquadmatePrefab.Buttons[0];
        t.CorpusBlock_Prefab = InitCorpusPrefab(SquadmatePrefab.AdditionalRefs[0]);
        t.gameObject.SetActive(false);
        SubClass.SquadmateUI.ActionIconSprites = StatCardExtensions.OrOverride(SquadmatePrefab.StatCards[0] as StatCard_Textures);
    }

    /// <summary>
    /// Moves the squadLinkedToUI flag from the previous squad to the new one, destroys every
    /// current icon and queues each non-player roster member. Icons are created later by
    /// ApplySquadmates, once each member has a combatant.
    /// </summary>
    public void InitMySquadmates(Combatant_Base inChar)
    {
        if (!inChar || inChar.myData.mySquad == null) { return; }
        if (SubClass.SquadmateUI.RepresentedSquad != null)
        {
            SubClass.SquadmateUI.RepresentedSquad.squadLinkedToUI = false;
        }
        SubClass.SquadmateUI.RepresentedSquad = inChar.myData.mySquad;
        inChar.myData.mySquad.squadLinkedToUI = true;

        while (SquadmateIcons.Count > 0)
        {
            Destroy(SquadmateIcons[0].gameObject);
            SquadmateIcons.RemoveAt(0);
        }

        foreach (Char_Data c in inChar.myData.mySquad.myRoster)
        {
            if (c.ReturnAmPlayerCharacter())
            {
                continue;
            }
            AddSpritelessSquadmate(c);
        }
    }

    /// <summary>
    /// Squad members waiting for an icon; an entry stays here until its combatant exists, which may
    /// take several frames.
    /// </summary>
    private List<Char_Data> dudesToAdd = new List<Char_Data>();
    public static void AddSpritelessSquadmate(Char_Data inData)
    {
        currentUI_Game.dudesToAdd.Add(inData);
    }

    /// <summary>
    /// Members without a combatant are skipped and kept for later. Dead members not lockedIntoSquad
    /// are skipped yet still removed below, so they never get an icon. Every entry with a combatant
    /// leaves the queue.
    /// </summary>
    public static void ApplySquadmates()
    {
        for (int i = 0; i < currentUI_Game.dudesToAdd.Count; i++)
        {
            if (!currentUI_Game.dudesToAdd[i].ReturnMyCombatant())
            {
                continue;
            }
            if (!currentUI_Game.dudesToAdd[i].lockedIntoSquad && currentUI_Game.dudesToAdd[i].ReturnMyCombatant().myState == StateList.Dead)
            {
                continue;
            }
            AddSquadmate(currentUI_Game.dudesToAdd[i].ReturnMyCombatant());
        }

        currentUI_Game.dudesToAdd.RemoveAll(o => o.ReturnMyCombatant() != null);
    }

    public static void AddSquadmate(Target_Object inTarget)
    {
        if (currentUI_Game)
        {
            currentUI_Game.AddSquadmateLocal(inTarget);
        }
    }

    public void AddSquadmateLocal(Target_Object inTarget)
    {
        // Ignores a target that already has an icon.
        if (SquadmateIcons.Find(o => o.linkedTarget == inTarget))
        {
            return;
        }

        SquadmateIcons.Add(SubClass.SquadmateUI.CreateIcon_Squadmate(inTarget, SquadmatePrefab));
    }

    public static void RemoveSquadmate(Target_Object inTarget)
    {
        if (currentUI_Game)
        {
            currentUI_Game.RemoveSquadmateLocal(inTarget);
        }
    }

    public void RemoveSquadmateLocal(Target_Object inTarget)
    {
        // EndMe runs before the icon leaves the list; an unknown target does nothing.
        SubClass.SquadmateUI myIcon = ReturnSquadmateIcon(inTarget);
        if (!myIcon)
        {
            return;
        }
        myIcon.EndMe();
        DetachSquadmateUI(myIcon);
    }

    public void DetachSquadmateUI(SubClass.SquadmateUI inIcon)
    {
        SquadmateIcons.Remove(inIcon);
    }

    public static SubClass.SquadmateUI ReturnSquadmateIcon(Target_Object inTarget)
    {
        for (int i = 0; i < currentUI_Game.SquadmateIcons.Count; i++)
        {
            if (currentUI_Game.SquadmateIcons[i].linkedTarget == inTarget)
            {
                return currentUI_Game.SquadmateIcons[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Hides the mission panel template and its first child transform.
    /// </summary>
    public void InitObjectivePrefab()
    {
        MissionPanelPrefab.gameObject.SetActive(false);
        MissionPanelPrefab.Transforms[0].gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns null when no HUD exists, so callers have to handle a missing panel.
    /// </summary>
    public static SubClass.MissionPanel NewMissionPanel(Mission_Manager.MissionProgressTracker inTracker)
    {
        if (!currentUI_Game)
        {
            return null;
        }
        return SubClass.MissionPanel.NewMission(inTracker);
    }

    public static void NewNotification(string inString)
    {
        // Queues the text and tries to start it at once; if the gap or load conditions are not
        // met, Update retries.
        if (!currentUI_Game) { return; }
        currentUI_Game.PendingNotifications.Add(inString);
        currentUI_Game.CheckStartNotification();
    }

    /// <summary>
    /// Notification timing is in scaled scene frames: the stamps for the last end and start, and
    /// how long the current notification stays up.
    /// </summary>
    public List<string> PendingNotifications = new List<string>();
    private float myFrame_LastNotificationEnd = 0;
    private float myFrame_LastNotificationStart = -1;
    private float notificationRunLength = 60f;
    private void CheckStartNotification()
    {
        // Starts only when something is queued, 75 scaled frames have passed since the last end,
        // and the map is loaded with cutscenes done.
        if (PendingNotifications.Count == 0 || !PriteVan.ScaledTimerFrameReached(myFrame_LastNotificationEnd, 75f) || !Game_Manager.MapLoadedReadyAndCutscenesComplete) { return; }
        NotificationPrefab.gameObject.SetActive(true);
        NotificationPrefab.Text[0].text = PendingNotifications[0];

        // Only the tag openers and closers are stripped, so tag values still count. At 8.5 per
        // character clamped to 300–700: 20 characters give 300, 40 give 340, 100 give 700.
        int chars = PendingNotifications[0].Replace("<color=", "").Replace("</color>", "").Replace("<size=", "").Replace("</size>", "").Length;

        NotificationPrefab.Text[0].GetComponent<LayoutElement>().preferredWidth = Mathf.Clamp(chars * 8.5f, 300f, 700f);
        LayoutRebuilder.ForceRebuildLayoutImmediate((NotificationPrefab.Text[0]).rectTransform);
        // The end stamp is set to -1 here and replaced by a real time when the notification
        // closes.
        myFrame_LastNotificationEnd = -1f;
        myFrame_LastNotificationStart = Game_Manager.timeInSceneScaled;

        // Uses the raw length with tags: 120 frames plus 6 per character, so 40 characters stay up
        // 360 frames.
        notificationRunLength = 120f + (PendingNotifications[0].Length * 6f);

        UI_ButtonEvents.MenuSound(Audio_Manager.ButtonSounds.NotifyOpen);
        PendingNotifications.RemoveAt(0);
    }

    private void CheckEndNotification()
    {
        // Closes once the run length has passed since the start stamp, then stamps the end time
        // that CheckStartNotification's 75-frame gap counts from.
        if (!PriteVan.ScaledTimerFrameReached(myFrame_LastNotificationStart, notificationRunLength))
        {
            return;
        }
        NotificationPrefab.gameObject.SetActive(false);
        myFrame_LastNotificationStart = -1f;
        myFrame_LastNotificationEnd = Game_Manager.timeInSceneScaled;
        UI_ButtonEvents.MenuSound(Audio_Manager.ButtonSounds.NotifyClose);
    }

    public List<string> PendingNotices = new List<string>();
    public static void NewNotice(string inString)
    {
        if (!currentUI_Game) { return; }
        currentUI_Game.PendingNotices.Add(inString);
        currentUI_Game.CheckStartNotice();
    }

    private float myFrame_LastNoticeStart = 0;
    private void CheckStartNotice()
    {
        // Mini notices need only 20 scaled frames between starts and do not wait for the previous
        // one to end, so several can show at once; each clone runs itself through MiniNotice.
        if (PendingNotices.Count == 0 || !PriteVan.ScaledTimerFrameReached(myFrame_LastNoticeStart, 20f) || !Game_Manager.MapLoadedReadyAndCutscenesComplete) { return; }
        UI_Ref_Storage miniNotice = UI_Ref_Storage.ReturnMatchedClone(MiniNoticePrefab);
        miniNotice.Text[0].text = PendingNotices[0];
        miniNotice.gameObject.AddComponent<MiniNotice>();
        myFrame_LastNoticeStart = Game_Manager.timeInSceneScaled;

        Audio_Manager.PlaySound("event:/Ambience/BulbOn", 1.9f);

        PendingNotices.RemoveAt(0);
    }

    /// <summary>
    /// Opens its object on y, holds for 420 scaled frames from Start, then closes it and destroys
    /// the whole object.
    /// </summary>
    public class MiniNotice : MonoBehaviour
    {
        private float frame_Start;

        private bool amDone;

        private void Start()
        {
            transform.localScale = new Vector3(1, 0, 1);
            frame_Start = Game_Manager.timeInSceneScaled;
        }

        private void Update()
        {
            if (!amDone)
            {
                // Grows y by up to 0.1 per timeScaled unit; with timeScaled at 1 per frame it is
                // fully open in 10 frames.
                this.transform.localScale = Vector3.MoveTowards(this.transform.localScale, Vector3.one, 0.1f * Game_Manager.timeScaled);
                if (PriteVan.ScaledTimerFrameReached(frame_Start, 420f))
                {
                    amDone = true;
                }
            }
            else
            {
                this.transform.localScale = Vector3.MoveTowards(this.transform.localScale, new Vector3(1, 0, 1), 0.1f * Game_Manager.timeScaled);
                // Destroys the object once y is at or below 0.001 instead of waiting for exactly
                // zero.
                if (transform.localScale.y <= 0.001f)
                {
                    Destroy(this.gameObject);
                }
            }
        }
    }

    public Image QuestMarker;
    public Image QuestMarker_Kill;
    public Image QuestMarker_Help;
    /// <summary>
    /// Set in Awake; many static methods dereference it without a check, so they should only run
    /// while a HUD exists.
    /// </summary>
    public static UI_Game currentUI_Game;
    public Cam_UI myCamUI;
    public UI_Ref_Storage MissionPanelPrefab;
    public UI_Ref_Storage HelpTextSinglePlayer;
    public UI_Ref_Storage NotificationPrefab;
    public UI_Ref_Storage MiniNoticePrefab;
    [HideInInspector]
    public int currentCorpus = 0;
    public RawImage myDamageOverlay2;

    /// <summary>
    /// Last lock state requested through SetCombatLockOn, and the running visual coroutine, which
    /// is null when none runs.
    /// </summary>
    private bool roomLockStatus = false;
    private Coroutine roomLockVisualCoroutine;
}
