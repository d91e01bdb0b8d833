/*
 * Tracks which stage is being played and at what difficulty, and carries a stage from selection
 * through setup to its end. Stage and difficulty are static, so they survive between scenes. The
 * one live instance, set in Awake, holds per-scene state: the start time, the completion flag, the
 * death flag and the weighted XP buckets. Selection goes through PlayStage and SetStage, Start
 * calls Init to register events and missions, and death events or explicit calls lead into
 * EndStage, which hands off to a per-mode handler and then clears the stage. Arena XP is gathered
 * per damage type during play and later turned into per-type XP, cash and tokens for the squad.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FMODUnity;
using UnityEngine;

public class Stage_Manager : MonoBehaviour
{
	/// <summary>
	/// Callback run after a player-death delay, either restarting the level, failing the arena wave
	/// or ending the stage.
	/// </summary>
	private delegate void DeathEventEndMethod();

	public enum StoryProgress
	{
		NewGame = -100,
		cutscene_0 = 20,
		cutscene_1 = 40,
		cutscene_2 = 60,
		cutscene_3 = 80,
		cutscene_4 = 100
	}

	/// <summary>
	/// Signature of each combatant's XP hook, so BroadcastXP can route XP without knowing whether
	/// the recipient is a player, a clone or nobody.
	/// </summary>
	public delegate void GainXpDelegate(Combatant_Base inRecipient, DamageSource inDmgSource, float inValue);

	[EventRef]
	public string defaultMusic;

	public static Stage_Manager currentManager;

	public StatCard_Stage localStage;

	/// <summary>
	/// When set and a current stage exists, SetLocalStage swaps the current stage for localStage.
	/// </summary>
	public bool ReplaceCurrentStageWithLocal;

	public bool UseLocalSquad;

	/// <summary>
	/// When set, ClearStage builds a fresh squad for the career instead of only refreshing it.
	/// </summary>
	public bool WipePlayerSquadOnExit;

	public static StatCard_Stage currentStage;

	/// <summary>
	/// Filled by ClearStage so RetryFromCheckpoint and CheckForCustomSceneFromLeavingStage can
	/// still reach the stage just left.
	/// </summary>
	public static StatCard_Stage previousStage;

	public GameModes localGameModeTest;

	public static GameDifficulty currentDifficulty = GameDifficulty.Normal;

	public GameDifficulty localDifficulty;

	private static int currentDiffInt;

	/// <summary>
	/// Indexed by the difficulty's int value, so only values 0 to 3 fall inside these four entries.
	/// </summary>
	private static Color[] difficultyColor_Wave = new Color[4]
	{
		(Color.green + Color.white) / 2f,
		(Color.yellow + Color.white) / 2f,
		(Color.red + Color.yellow + Color.white) / 3f,
		Color.red
	};

	private static Color[] difficultyColor_Select = new Color[4]
	{
		(Color.green + Color.white) / 2f,
		(new Color(0f, 0.423f, 1f) + Color.white) / 2f,
		(Color.red + Color.yellow + Color.white) / 3f,
		Color.red
	};

	public static Dictionary<GameDifficulty, string> ReturnDifficultyName = new Dictionary<GameDifficulty, string>
	{
		{
			GameDifficulty.Easy,
			"Tourist"
		},
		{
			GameDifficulty.Normal,
			"Normal"
		},
		{
			GameDifficulty.Hard,
			"Tough"
		},
		{
			GameDifficulty.Madness,
			"Madness"
		}
	};

	/// <summary>
	/// True only when SetLocalStage had to start localStage itself because no stage was already
	/// set.
	/// </summary>
	public static bool PlayingLocalDevStage;

	[HideInInspector]
	public StageCompletion currentStageCompletion = StageCompletion.None;

	public static UI_StageEnd.StageEndData lastStageData;

	/// <summary>
	/// Scaled scene time at Start, -1 until then; ReturnCurrentStagePlaytime subtracts it from the
	/// current time.
	/// </summary>
	private float myFrame_StartStage = -1f;

	/// <summary>
	/// Latches after the first EndStage with a real completion, so later calls do nothing in this
	/// scene.
	/// </summary>
	private bool stageComplete;

	private bool DeathEventOccurred;

	/// <summary>
	/// Per character unique ID, the boosted XP gathered for each XP type during the stage;
	/// ApplyXPAndCashToPlayers converts it.
	/// </summary>
	private Dictionary<string, Dictionary<XP.Types, float>> weightedXPTypesByCharacter = new Dictionary<string, Dictionary<XP.Types, float>>();

	/// <summary>
	/// Multipliers applied in GiveXP_ArenaPlayer; a hit worth 10 counts as 30 Acrobatic, 10 Melee,
	/// 8 Ranged or 15 Unarmed.
	/// </summary>
	public static Dictionary<XP.Types, float> XP_BoostByType = new Dictionary<XP.Types, float>
	{
		{
			XP.Types.Acrobatic,
			3f
		},
		{
			XP.Types.Melee,
			1f
		},
		{
			XP.Types.Ranged,
			0.8f
		},
		{
			XP.Types.Unarmed,
			1.5f
		}
	};

	public static int CurrentDifficultyInt
	{
		get
		{
			return currentDiffInt;
		}
		// Setting through the property, not the field, also makes AI_TargetClaimer recompute its
		// maximum melee attackers for the new level.
		set
		{
			currentDiffInt = value;
			AI_TargetClaimer.DefineMaxMeleeAttackers();
		}
	}

	public static GameDifficulty[] ReturnDifficultyArray()
	{
		return PriteVan.ReturnEnumArray<GameDifficulty>();
	}

	public static int ReturnDifficultyInt(GameDifficulty inDifficulty)
	{
		return (int)inDifficulty;
	}

	public static float ReturnDifficultyMult(GameDifficulty inDifficulty)
	{
		// Maps the enum's int to a multiplier: 0 gives 0.5, 1 gives 1.0, 2 gives 1.5 and 3 gives
		// 2.0.
		return (float)(1 + ReturnDifficultyInt(inDifficulty)) / 2f;
	}

	public static Color ReturnDifficultyColor_Wave(GameDifficulty inDifficulty)
	{
		return difficultyColor_Wave[(int)inDifficulty];
	}

	public static Color ReturnDifficultyColor_Select(GameDifficulty inDifficulty)
	{
		return difficultyColor_Select[(int)inDifficulty];
	}

	public static float ReturnTierDifficulty()
	{
		// Falls back to tier 4 when no stage is set.
		return (float)(currentStage ? currentStage.Tier : 4);
	}

	/// <summary>
	/// Runs on the Stage_Manager attached to the Game_Manager object. In Custom mode, when the
	/// current stage is a hub, localStage is replaced by the campaign hub whose scene matches the
	/// loaded scene. A set stage is then swapped for localStage if asked or if localStage is a hub.
	/// Only when no stage is set at all is localStage played, with the local difficulty before the
	/// game is post-initialized, and that run is marked as a local dev stage.
	/// </summary>
	public static void SetLocalStage()
	{
		Stage_Manager component = Game_Manager.currentManager.gameObject.GetComponent<Stage_Manager>();
		PlayingLocalDevStage = false;
		if (Game_Manager.currentGameMode == GameModes.Custom && (bool)currentStage && currentStage.AmHub && Game_Manager.currentCareer.GetCampaign(out var outCampaign))
		{
			foreach (StatCard_Stage hub in outCampaign.Hubs)
			{
				if (hub.SceneName == Game_Manager.currentScene)
				{
					component.localStage = hub;
					Debug.LogError("ASSIGNING HUB BY SCENE: " + hub.name + " (" + hub.SceneName + ")");
					break;
				}
			}
		}
		if ((bool)currentStage && (bool)component.localStage && (component.ReplaceCurrentStageWithLocal || component.localStage.AmHub))
		{
			SetStage(component.localStage, currentDifficulty);
		}
		if ((bool)currentStage)
		{
			return;
		}
		PlayStage(component.localStage, Game_Manager.GamePostInitialized ? currentDifficulty : component.localDifficulty);
		// Takes the game mode from the stage when it names one, otherwise uses the inspector's
		// test mode.
		Game_Manager.SetCurrentGameMode(((bool)currentStage && currentStage.ReturnGameMode() != GameModes.None) ? currentStage.ReturnGameMode() : component.localGameModeTest);
		PlayingLocalDevStage = true;
	}

	/// <summary>
	/// Arena stages register the squad's core characters for XP first. Then, if a stage with
	/// pregenerated events is set, it registers those event clusters, the stage's mission cards,
	/// its modded missions and the missions generated from its pregen entries, in that order.
	/// </summary>
	public void Init()
	{
		if (Arena_Manager.AmArenaStage())
		{
			RegisterPlayerSquadForXP();
		}
		if (!(currentStage != null) || currentStage.PregeneratedEvents == null)
		{
			return;
		}
		Event_Generator.PregenEvents[] pregeneratedEvents = currentStage.PregeneratedEvents.ToArray();
		foreach (Event_Generator.PregenEvents pregeneratedEvent in pregeneratedEvents)
		{
			Event_Manager.currentManager.RegisterEventList(Event_Generator.ReturnPregenEventCluster(pregeneratedEvent).AllEvents);
		}
		StatCard_Mission[] missions = currentStage.Missions.ToArray();
		foreach (StatCard_Mission inMission in missions)
		{
			Mission_Manager.RegisterMission(inMission.Mission);
		}
		Mission_Instance[] missions_Modded = currentStage.Missions_Modded.ToArray();
		for (int i = 0; i < missions_Modded.Length; i++)
		{
			Mission_Manager.RegisterMission(missions_Modded[i]);
		}
		PregeneratedMissions[] pregenMissions = currentStage.PregenMissions.ToArray();
		for (int j = 0; j < pregenMissions.Length; j++)
		{
			Mission_Manager.RegisterMission(Mission_Generator.CreateMission(pregenMissions[j]));
		}
	}

	private void Awake()
	{
		currentManager = this;
	}

	/// <summary>
	/// Init runs before the start time is stored, so anything it does is not counted in the stage's
	/// playtime.
	/// </summary>
	private void Start()
	{
		Init();
		myFrame_StartStage = Game_Manager.timeInSceneScaled;
	}

	public static float ReturnCurrentStagePlaytime()
	{
		return Game_Manager.timeInSceneScaled - currentManager.myFrame_StartStage;
	}

	public static bool ReturnStageIsOverworldHub()
	{
		// With no stage set, the scene is treated as a hub.
		return !currentStage || currentStage.AmHub;
	}

	public static void StageSelectedFromMenu(StatCard_Stage inStage, GameDifficulty inDifficulty)
	{
		// The stage is set first, then the career is refreshed and saved, so the save holds the
		// new selection.
		PlayStage(inStage, inDifficulty);
		Game_Manager.RefreshCareer(true);
		Game_Manager.SaveCareer();
	}

	private static void SetStage(StatCard_Stage inMission, GameDifficulty inDifficulty)
	{
		currentStage = inMission;
		// Difficulty is applied on every stage change, including a change to no stage.
		SetDifficulty(inDifficulty);
		if ((bool)currentStage)
		{
			Debug.Log("Now Playing: <color=yellow>" + currentStage.name + "</color>");
		}
		else
		{
			Debug.Log("Now Playing: <color=red>NONE</color>");
		}
	}

	public static void SetDifficulty(GameDifficulty inDifficulty)
	{
		currentDifficulty = inDifficulty;
		CurrentDifficultyInt = ReturnDifficultyInt(inDifficulty);
		Health_Manager.SetHealthMultByDifficulty(inDifficulty);
		AI_TargetClaimer.SetAttackPulseRangeByDifficulty(inDifficulty);
	}

	/// <summary>
	/// Only the Tutorial mode defaults to Easy; every other mode gets Normal.
	/// </summary>
	public static GameDifficulty ReturnDefaultDifficulty(GameModes inMode)
	{
		if (inMode != GameModes.Tutorial)
		{
			return GameDifficulty.Normal;
		}
		return GameDifficulty.Easy;
	}

	public static void ClearStage()
	{
		ClearStage(storePreviousStage: true);
	}

	public static void ClearStage(bool storePreviousStage)
	{
		Debug.LogWarning(" <color=#FFAA77>======================= CLEAR STAGE (" + storePreviousStage.ToString() + ") =======================</color>");
		// When storing, previousStage becomes the stage being cleared, or keeps its old value if
		// none is set; without storing it is reset to null.
		previousStage = ((!storePreviousStage) ? null : (currentStage ? currentStage : previousStage));
		currentStage = null;
		if ((bool)currentManager && currentManager.WipePlayerSquadOnExit && Game_Manager.currentCareer != null)
		{
			Game_Manager.currentCareer.CreateMySquad(forceNewSquad: true);
		}
		else
		{
			Game_Manager.RefreshCareer(false);
		}
	}

	public static void ClearLastStageData()
	{
		lastStageData = null;
	}

	/// <summary>
	/// A stage that is not a hub gets the new stage queued in the career before currentStage is
	/// overwritten, and stage progress is restarted afterwards.
	/// </summary>
	private static void PlayStage(StatCard_Stage inMission, GameDifficulty inDifficulty)
	{
		if ((bool)currentStage && !currentStage.AmHub)
		{
			Career_Data.CheckAndSetQueuedStage(Game_Manager.currentCareer, inMission);
		}
		SetStage(inMission, inDifficulty);
		Checkpoint_Start.StartNewStageProgress();
	}

	/// <summary>
	/// ClearStage moves the current stage into previousStage, so the SetStage call that follows
	/// puts the same stage back with the same difficulty before checkpoint progress is reloaded
	/// from it.
	/// </summary>
	public static void RetryFromCheckpoint()
	{
		ClearStage();
		SetStage(previousStage, currentDifficulty);
		Checkpoint_Start.LoadStageProgressFromPrev();
		Debug.Log("<color=blue>REPLAY: Current " + (currentStage ? currentStage.name : "NONE") + " // Previous " + (previousStage ? previousStage.name : "NONE") + ", " + currentDifficulty + " (" + CurrentDifficultyInt + ")</color>");
	}

	public static void CheckForCustomSceneFromLeavingStage(StageCompletion inCompletion)
	{
		// Only a non-victory exit from a stage whose custom menu flag is set applies the failure
		// transition scene.
		if (inCompletion != StageCompletion.Victory && previousStage.MenuType_Custom)
		{
			ApplyTransitionScene(inVictory: false);
		}
	}

	public static void EndStage()
	{
		EndStage(currentManager.currentStageCompletion);
	}

	public static void EndStage(StageCompletion completion)
	{
		EndStage(completion, ReturnCurrentStagePlaytime());
	}

	/// <summary>
	/// Does nothing without a stage or after the stage is already complete. The mode handler runs
	/// for any completion, so a call with None still records arena results. Only a real completion
	/// sets the latch, clears the stage and cancels all waves; ClearStage runs after the handler,
	/// so the handler still sees currentStage.
	/// </summary>
	public static void EndStage(StageCompletion completion, float timeToComplete)
	{
		if (!currentStage)
		{
			return;
		}
		if (currentManager.stageComplete)
		{
			return;
		}
		switch (currentStage.ReturnGameMode())
		{
		case GameModes.Story:
			EndStage_Story(completion, timeToComplete);
			break;
		case GameModes.Arena:
			EndStage_Arena(completion, timeToComplete);
			break;
		case GameModes.Custom:
			EndStage_Custom(completion, timeToComplete);
			break;
		}
		if (completion != StageCompletion.None)
		{
			currentManager.stageComplete = true;
			ClearStage();
			Wave_Manager.CancelAllWaves();
		}
	}

	/// <summary>
	/// Custom stages reuse the story ending unchanged.
	/// </summary>
	private static void EndStage_Custom(StageCompletion completion, float inTimeToComplete)
	{
		EndStage_Story(completion, inTimeToComplete);
	}

	/// <summary>
	/// Records the result in the career. On victory it grants each prize loadout and outfit not
	/// already owned and lists every prize as a bonus, even one already owned. It can wipe the
	/// squad, then builds the end-screen data from the checkpoint kill count and the time rounded
	/// up to whole seconds. Kills are added to the Steam stat unless the stage failed, and end
	/// music plays before the completion achievements are checked.
	/// </summary>
	private static void EndStage_Story(StageCompletion completion, float inTimeToComplete)
	{
		GameDifficulty gameDifficulty = (!currentStage) ? GameDifficulty.Normal : currentDifficulty;
		ApplyTransitionScene(completion == StageCompletion.Victory);
		List<UI_StageEnd.BonusData> list = new List<UI_StageEnd.BonusData>();
		if ((bool)currentStage && Game_Manager.currentCareer != null)
		{
			Career_Data.SetStagePlayed(currentStage, currentDifficulty, new StageSaveData(0f, inTimeToComplete, Wave_Manager.currentManager.totalMissionWaveDeaths), completion == StageCompletion.Victory);
			if (completion == StageCompletion.Victory)
			{
				StatCard_Loadout[] prize_Loadout = (currentStage as StatCard_Stage_CAMPAIGN).Prize_Loadout.ToArray();
				foreach (StatCard_Loadout statCard_Loadout in prize_Loadout)
				{
					if (!Game_Manager.currentCareer.myLoadouts.Contains(statCard_Loadout.name))
					{
						Game_Manager.currentCareer.myLoadouts.Add(statCard_Loadout.name);
					}
					list.Add(new UI_StageEnd.BonusData("New Loadout", statCard_Loadout.FullName, UI_StageEnd.BonusCategory.Loadout));
				}
				StatCard_Loadout_Wardrobe[] prize_Wardrobe = (currentStage as StatCard_Stage_CAMPAIGN).Prize_Wardrobe.ToArray();
				foreach (StatCard_Loadout_Wardrobe statCard_Loadout_Wardrobe in prize_Wardrobe)
				{
					if (!Game_Manager.currentCareer.myWardrobes.Contains(statCard_Loadout_Wardrobe.name))
					{
						Game_Manager.currentCareer.myWardrobes.Add(statCard_Loadout_Wardrobe.name);
					}
					list.Add(new UI_StageEnd.BonusData("New Outfit", statCard_Loadout_Wardrobe.FullName, UI_StageEnd.BonusCategory.Wardrobe));
				}
			}
		}
		if (completion == StageCompletion.Victory && ((StatCard_Stage_CAMPAIGN)currentStage).WipeSquadAfterVictory)
		{
			Game_Manager.currentCareer.mySquad.RemoveAllMembers();
		}
		lastStageData = new UI_StageEnd.StageEndData(gameDifficulty, completion, Checkpoint_Start.stageProgress_Current.totalKills, Mathf.CeilToInt(inTimeToComplete), list);
		UI_StageEnd.CreateEndScreen(lastStageData, true, GameModes.Story);
		if (lastStageData.completion != StageCompletion.Failure)
		{
			Steam_Achievements.AddStat(Steam_Achievements.MPN_Stats.Kills_Total, lastStageData.kills);
		}
		PlayEndMusic(completion);
		if (completion == StageCompletion.Victory)
		{
			Career_Data.Achievements_CheckCompletion(currentStage);
		}
	}

	/// <summary>
	/// Plays a voice line for victory or failure, stores the completion on the manager and saves
	/// the stage as won only on a victory at the final checkpoint. Each roster member is checked as
	/// a round survivor against the new end data, and contract arenas open the wave-stats UI for
	/// any real completion.
	/// </summary>
	private static void EndStage_Arena(StageCompletion completion, float inTimeToComplete)
	{
		if (completion == StageCompletion.Victory)
		{
			Audio_Manager.PlaySound("/Menu Sounds/Mission And Objectives/ArenaVictoryVO", 1.5f);
		}
		else if (completion == StageCompletion.Failure)
		{
			Audio_Manager.PlaySound("/Menu Sounds/Mission And Objectives/ArenaFailVO", 1.65f);
		}
		currentManager.currentStageCompletion = completion;
		Career_Data.SetStagePlayed(currentStage, currentDifficulty, new StageSaveData(0f, inTimeToComplete, Wave_Manager.currentManager.totalMissionWaveDeaths), completion == StageCompletion.Victory && Arena_Manager.OnFinalCheckpoint());
		lastStageData = new UI_StageEnd.StageEndData((!currentStage) ? GameDifficulty.Normal : currentDifficulty, completion);
		foreach (Char_Data myRoster in Squad_Main.playerSquad.myRoster)
		{
			Squad_Hireling.CheckRoundSurvivor(lastStageData, myRoster);
		}
		if (completion != StageCompletion.None && (currentStage as StatCard_Stage_Arena).ArenaMode == Arena_Manager.ArenaMode.Contract)
		{
			Arena_Manager.BeginWaveStatsUI();
		}
		if (completion == StageCompletion.Victory && Arena_Manager.OnFinalCheckpoint())
		{
			Career_Data.Achievements_CheckCompletion(currentStage);
		}
	}

	public static void PlayEndMusic(StageCompletion completion)
	{
		// Any completion other than Failure, None included, plays the victory loop; the other
		// music layers and audio emitters are paused.
		Music_Manager.PlayTrack((completion != StageCompletion.Failure) ? "/Music/Locknar/VictoryLoop" : "/Music/Locknar/FailOneShot", Music_Manager.TrackTypes.Music, 1f);
		Music_Manager.ForceTrack(Music_Manager.TrackTypes.Music);
		Music_Manager.PauseTrack(Music_Manager.TrackTypes.Ambience, inPause: true);
		Music_Manager.PauseTrack(Music_Manager.TrackTypes.Corpus, inPause: true);
		Audio_Manager.PauseEmitters(true, true);
	}

	public static void ApplyTransitionScene(bool inVictory)
	{
		if ((bool)currentStage)
		{
			currentStage.ApplyTransitionScene(inVictory);
		}
	}

	/// <summary>
	/// Ignored once a death event has already fired, or for a victim with no career or one who is a
	/// hireling. The loss is also avoided while any living squadmate other than the victim shares
	/// its unique ID, is a core character, or can be taken over by the victim's player controller.
	/// Otherwise failure starts after one second, restarting the level in a hub and failing the
	/// wave elsewhere.
	/// </summary>
	public static void DeathEvent_ArenaPlayer(Combatant_Base inVictim)
	{
		if (PlayerSquadDefeated())
		{
			return;
		}
		if (inVictim.myData.myCareer == null || inVictim.myData.myCareer.chars_Hired.Contains(inVictim.myData))
		{
			return;
		}
		foreach (Combatant_Base squadmateSprite in inVictim.MySquad.ReturnSquadmateSprites())
		{
			if (!(squadmateSprite == inVictim) && !squadmateSprite.AmDead())
			{
				if (squadmateSprite.myData.myUniqueID == inVictim.myData.myUniqueID)
				{
					return;
				}
				if (squadmateSprite.myData.myCareer != null && squadmateSprite.myData.myCareer.chars_Core.Contains(squadmateSprite.myData))
				{
					return;
				}
				if (inVictim.amPlayer && inVictim.myController.myType_Player.CanBePlayerControlled(squadmateSprite))
				{
					return;
				}
			}
		}
		DeathEvent_Common(1f, (!currentStage || currentStage.AmHub) ? new DeathEventEndMethod(Game_Manager.GameTransitions.RestartLevel) : new DeathEventEndMethod(Arena_Manager.WaveFail));
	}

	/// <summary>
	/// Story and custom death: the loss only triggers once no other squadmate is alive, then after
	/// four seconds it restarts the level in a hub or ends the stage elsewhere.
	/// </summary>
	public static void DeathEvent_StoryPlayer(Combatant_Base inVictim)
	{
		if (PlayerSquadDefeated())
		{
			return;
		}
		foreach (Combatant_Base squadmateSprite in inVictim.MySquad.ReturnSquadmateSprites())
		{
			if (!(squadmateSprite == inVictim) && !squadmateSprite.AmDead())
			{
				return;
			}
		}
		DeathEvent_Common(4f, (!currentStage || currentStage.AmHub) ? new DeathEventEndMethod(Game_Manager.GameTransitions.RestartLevel) : new DeathEventEndMethod(EndStage));
	}

	/// <summary>
	/// Stages flagged to ignore player death skip all of this. Otherwise the death flag is set
	/// first so repeated deaths return early, time is slowed, completion is marked Failure and the
	/// delayed end method is started on the manager.
	/// </summary>
	private static void DeathEvent_Common(float delay, DeathEventEndMethod thisEndMethod)
	{
		if (!(bool)currentStage || !currentStage.IgnorePlayerDeathLoss)
		{
			currentManager.DeathEventOccurred = true;
			Game_Manager.SlowMo(0.125f, 0.04f, 0.4f);
			currentManager.currentStageCompletion = StageCompletion.Failure;
			currentManager.StartCoroutine(EndStage_Done(delay, thisEndMethod));
		}
	}

	public static bool PlayerSquadDefeated()
	{
		return currentManager.DeathEventOccurred;
	}

	/// <summary>
	/// The delay uses real time, so the slow motion set just before does not stretch it; the
	/// callback also waits until no cutscene is playing.
	/// </summary>
	private static IEnumerator EndStage_Done(float delay, DeathEventEndMethod inEvent)
	{
		yield return new WaitForSecondsRealtime(delay);
		while (Cutscene.Cutscene_Instance.currentCutscene != null)
		{
			yield return new WaitForEndOfFrame();
		}
		inEvent?.Invoke();
		yield return true;
	}

	/// <summary>
	/// Zeroes each bucket that already exists for each registered character but keeps the
	/// characters and their keys.
	/// </summary>
	public static void ClearAndResetWeightedXP()
	{
		foreach (string key in currentManager.weightedXPTypesByCharacter.Keys)
		{
			XP.Types[] array = PriteVan.ReturnEnumArray<XP.Types>();
			foreach (XP.Types types in array)
			{
				if (currentManager.weightedXPTypesByCharacter[key].ContainsKey(types))
				{
					currentManager.weightedXPTypesByCharacter[key][types] = 0f;
				}
			}
		}
	}

	public void RegisterPlayerSquadForXP()
	{
		if (Game_Manager.currentCareer == null)
		{
			return;
		}
		foreach (Char_Data myRoster in Game_Manager.currentCareer.mySquad.myRoster)
		{
			if (Game_Manager.currentCareer.chars_Core.Contains(myRoster))
			{
				RegisterCharacterAsXPRecipient(myRoster);
			}
		}
	}

	/// <summary>
	/// A character is added only once, with a bucket dictionary built by Stats_Manager. The
	/// combatant's XP hook is always reassigned: characters with the Replicate trait get the clone
	/// path, all others the player path.
	/// </summary>
	public static void RegisterCharacterAsXPRecipient(Char_Data inRecipient)
	{
		if (!currentManager.weightedXPTypesByCharacter.ContainsKey(inRecipient.myUniqueID))
		{
			currentManager.weightedXPTypesByCharacter.Add(inRecipient.myUniqueID, Stats_Manager.InitWaveXPDictionary(new Dictionary<XP.Types, float>()));
		}
		inRecipient.ReturnMyCombatant().myGainXPMethod = (Stats_Manager.HaveSpecialTrait(inRecipient, SkillsList.Replicate) ? new GainXpDelegate(GiveXP_ArenaClone) : new GainXpDelegate(GiveXP_ArenaPlayer));
	}

	/// <summary>
	/// Calls whatever hook the recipient holds, so a combatant never registered here gets only the
	/// hook it was created with.
	/// </summary>
	public static void BroadcastXP(Combatant_Base inRecipient, DamageSource inDmgSource, float inValue)
	{
		inRecipient.myGainXPMethod(inRecipient, inDmgSource, inValue);
	}

	public static void GiveXP_Empty(Combatant_Base inRecipient, DamageSource inDmgSource, float inValue)
	{
	}

	/// <summary>
	/// Clone XP counts only while the combatant is player-controlled, then follows the normal
	/// player path.
	/// </summary>
	private static void GiveXP_ArenaClone(Combatant_Base inRecipient, DamageSource inDmgSource, float inValue)
	{
		if (!inRecipient.amPlayer)
		{
			return;
		}
		GiveXP_ArenaPlayer(inRecipient, inDmgSource, inValue);
	}

	/// <summary>
	/// Sources without a case fall back to Acrobatic, the same as Thrown, Explosion and Terrain.
	/// The recipient must already be registered, since the bucket is read by its unique ID.
	/// </summary>
	private static void GiveXP_ArenaPlayer(Combatant_Base inRecipient, DamageSource inDmgSource, float inValue)
	{
		XP.Types inType = XP.Types.Acrobatic;
		switch (inDmgSource)
		{
		case DamageSource.Unarmed:
			inType = XP.Types.Unarmed;
			break;
		case DamageSource.Melee:
			inType = XP.Types.Melee;
			break;
		case DamageSource.Ranged:
			inType = XP.Types.Ranged;
			break;
		case DamageSource.Thrown:
			inType = XP.Types.Acrobatic;
			break;
		case DamageSource.Explosion:
			inType = XP.Types.Acrobatic;
			break;
		case DamageSource.Terrain:
			inType = XP.Types.Acrobatic;
			break;
		}
		inValue *= XP_BoostByType[inType];
		currentManager.weightedXPTypesByCharacter[inRecipient.myData.myUniqueID][inType] += inValue;
	}

	/// <summary>
	/// Each registered core character gets its weighted buckets converted into per-type XP for the
	/// shared player total, plus the same cash and tokens. The returned dictionary is the first
	/// character's conversion, or null if none are registered. Living hirelings in the squad get
	/// flat Generic XP, and those at or above the level cap have that XP reset to 0 and are listed
	/// for headquarters.
	/// </summary>
	public static Dictionary<XP.Types, int> ApplyXPAndCashToPlayers(int inXP_Players, int inXP_Hireling, int inCash, int inTokens)
	{
		Dictionary<XP.Types, int> result = null;
		foreach (Char_Data chars_Core in Game_Manager.currentCareer.chars_Core)
		{
			if (!currentManager.weightedXPTypesByCharacter.ContainsKey(chars_Core.myUniqueID))
			{
				continue;
			}
			Debug.Log("Looking at XP for Player: " + chars_Core.myName + " ---  XP: Total [" + inXP_Players + "] / Types [" + currentManager.weightedXPTypesByCharacter[chars_Core.myUniqueID].Count + "]", chars_Core.ReturnMyCombatant());
			Dictionary<XP.Types, int> dictionary = Stats_Manager.ConvertWeightedXP(currentManager.weightedXPTypesByCharacter[chars_Core.myUniqueID], Mathf.CeilToInt(inXP_Players), chars_Core);
			chars_Core.GiveXP_All(dictionary);
			result = result ?? dictionary;
			chars_Core.Earn_Cash(inCash);
			chars_Core.Earn_Tokens(inTokens);
			// Once any payout includes tokens, the career's first-token flag stays set.
			Game_Manager.currentCareer.Token_GotFirstOne |= inTokens > 0;
		}
		int num = ReturnNPC_XP_Cap();
		foreach (Char_Data myRoster in Game_Manager.currentCareer.mySquad.myRoster)
		{
			if (!myRoster.AmDead() && Game_Manager.currentCareer.chars_Hired.Contains(myRoster))
			{
				myRoster.GiveXP(XP.Types.Generic, inXP_Hireling);
				if (myRoster.myLevel >= num)
				{
					myRoster.myXP[XP.Types.Generic].current = 0;
					Headquarters_Manager.NPCsAtLevelCap.Add(myRoster);
				}
				Debug.Log("Looking at XP for Hireling: " + myRoster.myName + ", giving " + inXP_Hireling + " for a total of " + myRoster.myXP[XP.Types.Generic].current + " of " + myRoster.XpToLevelHireling() + " (level max is " + num + ")");
			}
		}
		return result;
	}

	public static int ReturnNPC_XP_Cap()
	{
		int value_Hireling_MaxLevel = Game_Manager.currentCareer.arenaStats.Value_Hireling_MaxLevel;
		// The base cap from arena stats is raised by the first core character's hireling-level
		// bonus and rounded down, so that list must not be empty.
		return Mathf.FloorToInt(Bonus_Manager.ReturnValueWithBonus(Game_Manager.currentCareer.chars_Core[0], BonusType.MaxHirelingLevel, value_Hireling_MaxLevel));
	}

	/// <summary>
	/// Collects every locker linked to an interactive in any room and copies the loadout's
	/// stockpile into a new list without nulls, so the loadout's own list is never changed.
	/// </summary>
	public static void RefillLockers(StatCard_Loadout inLoadout)
	{
		if (inLoadout == null || inLoadout.WeaponsStockpile == null || inLoadout.WeaponsStockpile.Count == 0)
		{
			return;
		}
		List<Addon_LockerStorage> list = new List<Addon_LockerStorage>();
		foreach (Room_Main allRoom in Room_Main.allRooms)
		{
			foreach (Interactive_Main myInteractive in allRoom.myInteractives)
			{
				if ((bool)myInteractive && (bool)myInteractive.myLinkedLocker)
				{
					list.Add(myInteractive.myLinkedLocker);
				}
			}
		}
		List<StatCard_Weapon> list2 = new List<StatCard_Weapon>();
		list2.AddRange(inLoadout.WeaponsStockpile);
		list2.RemoveAll((StatCard_Weapon o) => o == null);
		RefillLockers(list2, list);
	}

	/// <summary>
	/// All lockers are reset before any weapon is placed. Each weapon then goes to a random locker,
	/// so one locker may hold several weapons and another none, and the given weapon list is
	/// emptied.
	/// </summary>
	public static void RefillLockers(List<StatCard_Weapon> allWeapons, List<Addon_LockerStorage> allLockers)
	{
		foreach (Addon_LockerStorage allLocker in allLockers)
		{
			allLocker.ResetLockerAndInteractive();
		}
		while (allWeapons.Count > 0)
		{
			PriteVan.RandomElement(allLockers).GiveItemsToLocker(allWeapons[0]);
			allWeapons.RemoveAt(0);
		}
	}
}
