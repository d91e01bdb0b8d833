using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static SceneBuilder;

// Jobs 26-30: card catalogs and lookup, mods, custom stages, sound and music, workshop items.
public class ContentTests : GameTest
{
	// A mod folder in the data folder, with the info card Mod_Manager.LoadItems looks for.
	string Mod(string inDir, params (string file, string text)[] inFiles)
	{
		string dir = Directory.CreateDirectory(Path.Combine(DataPath, "Mods", inDir)).FullName;
		File.WriteAllText(Path.Combine(dir, "info.json"), "{\"Name\":\"" + inDir + "\",\"Description\":\"test mod\",\"Author\":\"me\"}");
		foreach (var f in inFiles)
			File.WriteAllText(Path.Combine(dir, f.file), f.text);
		return dir;
	}

	// What the mod scene's preload and the mod menu's Apply do: scan the Mods folder, then commit.
	static void LoadAndCommitMods()
	{
		IEnumerator load = Mod_Manager.LoadItems();
		while (load.MoveNext()) ;
		Mod_Manager.CommitAllModsIfPending(false);
	}

	// Mods and card registries are static: leave them empty for the next test.
	public override void Dispose()
	{
		UI_MenuButtons.CloseCurrentMenu();
		EngineLoop.Assets.Clear();
		StatCard_Base.RegisterAllUnmoddedCardCatalogs();
		Mod_Manager.AllMods_Local.Clear();
		Mod_Manager.CommitAllModsIfPending(false);
		base.Dispose();
	}

	string ModsFile(string inName) => Path.Combine(DataPath, "Mods", inName);

	// Job 27: the start program loads the data folder's mods at boot: a card with no Root starts from a blank card, an
	// event with a tracked-event condition registers, and the enabled list and log are written.
	[Fact]
	public void Mods_LoadedAtBoot_RegisterCardAndEvent()
	{
		Mod("Blades", ("weapons.json", "{\"Melee\": [ {\"Filename\":\"MySword\",\"Name\":\"My Sword\",\"MeleeDamage\":30} ]}"));
		Mod("Story", ("story.txt", "{\"Type\":\"Event\",\"Filename\":\"BellRing\",\"Conditions\":[{\"Type\":\"TrackedEvent\",\"SerialNumber\":\"bell\"}]}"));

		string log = RunStartProgram();

		Assert.DoesNotContain("MOD ERROR", log);
		Assert.DoesNotContain("Exception", log);
		Assert.Contains("Card <color=white>MySword</color>", log);
		Assert.Contains("EVENT</color> <color=white>BellRing</color>", log);
		Assert.Contains("Blades", File.ReadAllText(ModsFile("enabled.txt")));
		Assert.Contains("ADDED: MySword", File.ReadAllText(ModsFile("mods.log")));
	}

	// What the mod menu's Apply does after boot: a local mod's JSON cards become stat cards that lookups and the wave
	// catalog find.
	[Fact]
	public void Mods_LoadAndCommit_RegistersCardsForLookupAndWaves()
	{
		Boot();
		Frames(2);
		Mod("AxeMod", ("weapons.json", "{\"Melee\": [ {\"Filename\":\"ModAxe\",\"Name\":\"Mod Axe\",\"MeleeDamage\":42,\"Tier\":3,\"Store\":\"NONE\"} ]}"));

		LoadAndCommitMods();

		StatCard_Weapon axe = StatCard_Base.ReturnCardByName<StatCard_Weapon>(WeaponCategories.Melee, "ModAxe");
		Assert.NotNull(axe);
		Assert.Equal("Mod Axe", axe.FullName);
		Assert.Equal(42, axe.MeleeDamage);
		Assert.True(axe.AmMadCard && axe.AmNewCard);
		Assert.Contains(axe, Catalog_Weapons.allWaveWeapons_Tier[3]);
	}

	// Job 26: boot registers the game's card assets for lookup and the wave catalog; cards become item and
	// character data through the generators.
	[Fact]
	public void Catalogs_RegisterLookUpAndGenerateFromCards()
	{
		StatCard_Ranged gun = ScriptableObject.CreateInstance<StatCard_Ranged>();
		gun.name = "TestGun";
		gun.Category = WeaponCategories.Pistol;
		gun.Damage = 30;
		gun.Ammo = 12;
		gun.Automatic = true;
		gun.AmmoType = ScriptableObject.CreateInstance<StatCard_Ammo>();
		gun.AmmoType.name = "TestAmmo";
		StatCard_Armor hat = ScriptableObject.CreateInstance<StatCard_Armor>();
		hat.name = "TestHat";
		hat.Slot = Catalog_Armor.ArmorSlots.Hat;
		hat.ArmorRating = new Vector2(4, 75);
		StatCard_Character dude = ScriptableObject.CreateInstance<StatCard_Character>();
		dude.name = "TestDude";
		dude.FullName = "Test Dude";
		dude.Health = 25;
		dude.Attributes = new[] { 7, 6, 5, 4 };
		dude.CorpusBlocks = new[] { ScriptableObject.CreateInstance<StatCard_Corpus>() };
		EngineLoop.Assets["Stats/Weapon/Pistol/TestGun"] = gun;
		Boot();
		Frames(2);
		// Boot's one-time catalog steps (run once a process, so again here for this test's card asset).
		StatCard_Base.RegisterAllUnmoddedCardCatalogs();
		Catalog_Weapons.CatalogAllWeapons();

		EngineLoop.Assets.Clear();	// found through the registry now, not a Resources load
		Assert.Same(gun, StatCard_Base.ReturnCardByName<StatCard_Weapon>(WeaponCategories.Pistol, "TestGun"));
		Assert.Contains(gun, StatCard_Base.ReturnAllWeapons());
		Assert.Contains(gun, Catalog_Weapons.allWaveWeapons);

		Item_Data_RangedWeapon weapon = Catalog_Weapons.GenerateWeapon(gun) as Item_Data_RangedWeapon;
		Item_Data_Armor armor = Catalog_Armor.GenerateArmor(hat);
		Char_Data character = Catalog_Characters.GenerateCharacter(dude);

		Assert.Equal(12, weapon.myRangedStats_Modded.myAmmo);
		Assert.Equal(30, weapon.myRangedStats_Modded.myDmg);
		Assert.True(weapon.amAutomatic);
		Assert.Same(gun, weapon.myCard);
		Assert.Equal(Catalog_Armor.ArmorSlots.Hat, armor.myArmorSlot);
		Assert.Equal(4, armor.myProtection);
		Assert.Equal("Test Dude", character.myName);
		Assert.Equal(7, character.myAttributes[AttributeList.Strength]);
	}

	// A mod holding only an event (a .txt of braced cards) is kept and its event registered; a card with
	// no Filename is logged once and dropped while the rest convert; a child card takes its Root's values.
	[Fact]
	public void Mods_EventOnlyMod_MissingFilename_AndRootInheritance()
	{
		Boot();
		Frames(2);
		Mod("EventMod", ("events.txt", "{\"Type\":\"Event\",\"Filename\":\"ModEvent\",\"RepeatEvent\":true}"));
		Mod("CardMod", ("cards.json", "{\"Melee\": [ {\"Name\":\"No File\"}, "
			+ "{\"Filename\":\"ChildAxe\",\"Root\":\"ParentAxe\",\"Name\":\"Child\"}, "
			+ "{\"Filename\":\"ParentAxe\",\"Name\":\"Parent\",\"MeleeDamage\":17} ]}"));

		LoadAndCommitMods();

		Assert.Equal(2, Mod_Manager.AllMods_Local.Count);
		Assert.True(Converter_Event.HaveEvent("ModEvent"));
		StatCard_Weapon child = StatCard_Base.ReturnCardByName<StatCard_Weapon>(WeaponCategories.Melee, "ChildAxe");
		Assert.Equal("Child", child.FullName);
		Assert.Equal(17, child.MeleeDamage);
		string log = File.ReadAllText(ModsFile("mods.log"));
		Assert.Single(System.Text.RegularExpressions.Regex.Matches(log, "missing Filename"));
	}

	// A mod card named as one of the game's cards overrides it: lookups find the mod's version.
	[Fact]
	public void Mods_CardNamedAsGameCard_Overrides()
	{
		StatCard_Weapon knife = ScriptableObject.CreateInstance<StatCard_Weapon>();
		knife.name = "Knife";
		knife.FullName = "Knife";
		EngineLoop.Assets["Stats/Weapon/Melee/Knife"] = knife;
		Boot();
		Frames(2);
		Mod("KnifeMod", ("knife.json", "{\"Melee\": [ {\"Filename\":\"Knife\",\"Name\":\"Mod Knife\"} ]}"));

		LoadAndCommitMods();

		StatCard_Weapon found = StatCard_Base.ReturnCardByName<StatCard_Weapon>(WeaponCategories.Melee, "Knife");
		Assert.NotSame(knife, found);
		Assert.Equal("Mod Knife", found.FullName);
		Assert.False(found.AmNewCard);
		Assert.Contains("OVERRIDE: Knife", File.ReadAllText(ModsFile("mods.log")));
	}

	// Committing again clears what the last commit registered: mod textures and cards of a mod now disabled.
	[Fact]
	public void Mods_Recommit_ClearsStaleAssetsAndDisabledCards()
	{
		Boot();
		Frames(2);
		Mod("AxeMod", ("weapons.json", "{\"Melee\": [ {\"Filename\":\"ModAxe\",\"Name\":\"Mod Axe\"} ]}"));
		LoadAndCommitMods();
		Texture2D stale = new Texture2D(4, 4) { name = "ModTex" };
		Assert.True(Storage_GameAssets.RegisterAsset(stale));

		Mod_Manager.AllMods_Local[0].AmEnabled = false;
		Mod_Manager.CommitAllModsIfPending(false);

		Assert.Null(Storage_GameAssets.LoadTexture("ModTex"));
		Assert.Null(StatCard_Base.ReturnCardByName<StatCard_Weapon>(WeaponCategories.Melee, "ModAxe"));
		Assert.DoesNotContain("AxeMod", File.ReadAllText(ModsFile("enabled.txt")));
	}

	// The mod menu's Cancel goes back to what the last Apply committed: a mod turned off and applied stays off when
	// the menu is opened again and cancelled.
	[Fact]
	public void ModMenu_CancelAfterApply_KeepsTheAppliedMods()
	{
		Boot();
		Frames(2);
		Mod("AxeMod", ("weapons.json", "{\"Melee\": [ {\"Filename\":\"ModAxe\"} ]}"));
		LoadAndCommitMods();
		MenuTests.MenuPrefabs();
		new GameObject("MainMenu").AddComponent<UI_MainMenu>();
		Mod_Manager mods = Fill(new GameObject("Mods").AddComponent<Mod_Manager>());
		ModItem axe = Mod_Manager.AllMods_Local[0];

		mods.Button_OpenModMenu();
		mods.Button_EnableMod(false);
		MenuTests.Press(0);	// Apply
		Frames(1);
		mods.Button_OpenModMenu();
		MenuTests.Press(1);	// Cancel

		Assert.False(axe.AmEnabled);
		Assert.Null(StatCard_Base.ReturnCardByName<StatCard_Weapon>(WeaponCategories.Melee, "ModAxe"));
	}

	// Job 27: an animation profile exported to its mod form and read back with no names given keeps each of its
	// animations: the angry emote and the rear smash each come back as themselves.
	[Fact]
	public void AnimationProfile_ReadBack_KeepsAngryEmoteAndRearSmash()
	{
		StatCard_AnimSet profile = AnimSet();
		profile.AngryEmotes = Card<StatCard_Animation>("Angry");
		profile.RearSmash = Card<StatCard_Animation>("Smash");
		MadCard_AnimationProfile mod = new MadCard_AnimationProfile();
		Converter_SC.ApplyToMadCard(mod, profile);
		StatCard_AnimSet back = Card<StatCard_AnimSet>("Back");
		Converter_SC.ApplyToStatCard(back, mod);
		Assert.Same(profile.AngryEmotes, back.AngryEmotes);
		Assert.Same(profile.RearSmash, back.RearSmash);
	}

	// Job 29: menu sounds play through the FMOD stand-in at the SFX volume; the music channel starts, crossfades and stops its tracks.
	[Fact]
	public void Audio_PlaySoundAndMusicTracks()
	{
		Boot();
		Frames(2);
		FMOD.Studio.EventInstance click = default;
		Audio_Manager.PlaySound_ReplacePrevious(ref click, "/Menu Sounds/Accept", 0.5f);
		FMOD.Studio.EventInstance first = click;
		Audio_Manager.PlaySound_ReplacePrevious(ref click, "event:/Menu Sounds/Accept", 0.5f);

		click.getPlaybackState(out FMOD.Studio.PLAYBACK_STATE state);
		click.getVolume(out float volume, out float _);
		first.getPlaybackState(out FMOD.Studio.PLAYBACK_STATE firstState);
		Assert.Equal(FMOD.Studio.PLAYBACK_STATE.PLAYING, state);
		Assert.Equal(0.5f * Audio_Manager.VolumeMult_SFX, volume, 3);
		Assert.Equal(FMOD.Studio.PLAYBACK_STATE.STOPPED, firstState);

		Music_Manager.EnableTrack(Music_Manager.TrackTypes.Music, true);
		Music_Manager.PlayTrack("event:/Music/ThemeA", Music_Manager.TrackTypes.Music, 1);
		Music_Manager.PlayTrack("event:/Music/ThemeB", Music_Manager.TrackTypes.Music, 1);
		Music_Manager.LoopingTrack music = Music_Manager.track_Music;
		Assert.Equal("event:/Music/ThemeB", music.currentTrackName);
		Assert.Equal("event:/Music/ThemeA", music.prevTrackName);
		Frames(120);
		music.currentTrack.getVolume(out float musicVol, out float _);
		Assert.Equal(music.ReturnVol_Current(), musicVol, 3);

		Music_Manager.StopTrack(Music_Manager.TrackTypes.Music);
		Assert.False(music.currentTrack.isValid());
	}

	// Job 29: a crossfade whose fade-out outlasts the new track's fade-in still fades the old track out and stops it.
	[Fact]
	public void Music_LongFadeOutStopsPreviousTrack()
	{
		Boot();
		Frames(2);
		Music_Manager.EnableTrack(Music_Manager.TrackTypes.Music, true);
		Music_Manager.PlayTrack("event:/Music/ThemeA", Music_Manager.TrackTypes.Music, 1);
		Frames(120);
		Music_Manager.LoopingTrack music = Music_Manager.track_Music;
		FMOD.Studio.EventInstance themeA = music.currentTrack;
		Music_Manager.PlayTrack("event:/Music/ThemeB", Music_Manager.TrackTypes.Music, 1, 3f);
		Frames(240);
		themeA.getPlaybackState(out FMOD.Studio.PLAYBACK_STATE state);
		Assert.Equal(FMOD.Studio.PLAYBACK_STATE.STOPPED, state);
		Assert.False(music.previousTrack.isValid());
	}

	// Job 30: the mod-loading scene's workshop integration scans local and workshop items again after boot's scan
	// (Steam is off, none subscribed), lists each local mod once and moves on to the main menu.
	[Fact]
	public void Workshop_PreloadWithNoneSubscribed_GoesToMainMenu()
	{
		Boot();
		Frames(2);
		Mod("AxeMod", ("weapons.json", "{\"Melee\": [ {\"Filename\":\"ModAxe\"} ]}"));
		LoadAndCommitMods();	// boot's scan, before the scene scans again
		GameObject scene = new GameObject("Workshop");
		scene.SetActive(false);
		Steam_WorkshopIntegration workshop = scene.AddComponent<Steam_WorkshopIntegration>();
		workshop.Txt_TotalMods = Text("Total");
		workshop.Txt_Progress = Text("Progress");
		workshop.Txt_ObjCt = Text("Objs");
		workshop.Txt_SceneCt = Text("Scenes");
		workshop.Txt_FailCt = Text("Fails");
		workshop.Prefab_ModEntry = new GameObject("Entry").AddComponent<UI_Ref_Storage>();
		workshop.Prefab_ModEntry.Text = new System.Collections.Generic.List<Text> { Text("EntryText") };
		scene.SetActive(true);

		Frames(120);

		Assert.Equal("0_MainMenu", SceneManager.GetActiveScene().name);
		Assert.Empty(Steam_WorkshopIntegration.AllMods_Workshop);
		Assert.Single(Mod_Manager.AllMods_Local);
		Assert.Equal("1/1", workshop.Txt_TotalMods.text);
	}

	static Text Text(string inName) => new GameObject(inName).AddComponent<Text>();
}
