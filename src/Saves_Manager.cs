using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System;

public class Saves_Manager
{
	//Deep cloning for variable saves.
	public static T DeepClone<T>( T toClone )
	{
		// Round-trips the whole object graph through an in-memory BinaryFormatter copy. Every type
		// reachable from toClone must be [Serializable], or Serialize throws.
		using (MemoryStream ms = new MemoryStream())
		{
			BinaryFormatter bf = new BinaryFormatter();
			bf.Serialize(ms, toClone);
			// Rewinding is required because Serialize leaves the stream at its end, and
			// Deserialize reads from the current position.
			ms.Position = 0;

			return (T) bf.Deserialize(ms);
		}
	}

	[Serializable]
	public class PlayerLog
	{
		//The return name of the most recently modified career. This is what appears on the continue button.
		public string lastPlayedCareer;

		public static PlayerLog Create( string inLastCareer )
		{
			return new PlayerLog
			{
				lastPlayedCareer = inLastCareer
			};
		}
	}

	public static PlayerLog Save_PlayerLog( GameModes inGameMode, string inLog )
	{
		PlayerLog log = PlayerLog.Create( inLog );
		// One log per game mode per Steam user, e.g. SaveLogs/<mode>Log.log.
		Save_GeneralData( log, Saves_SteamCloud.FileDirectory_SteamUser() + FileDirectory_PlayerLog(), FileNameAndType_PlayerLog( inGameMode) );

		return log;
	}

	public static PlayerLog Load_PlayerLog( GameModes inGameMode )
	{
		return Load_GeneralData<PlayerLog>( Saves_SteamCloud.FileDirectory_SteamUser() + FileDirectory_PlayerLog(), FileNameAndType_PlayerLog( inGameMode ) );
	}

	// Checks if a save for game mode exists
	public static bool CheckExists_PlayerLog( GameModes inGameMode )
	{
		// return true if a player log exists for game mode and the last player career in it exists
		if (CheckExists_GeneralData( Saves_SteamCloud.FileDirectory_SteamUser() + FileDirectory_PlayerLog(), FileNameAndType_PlayerLog( inGameMode ) ) == false)
			return false;
		PlayerLog log = Load_PlayerLog( inGameMode );
		// lastPlayedCareer holds a career uniqueID without extension; CheckCareerExists appends
		// ".car".
		return log != null && CheckCareerExists( inGameMode, log.lastPlayedCareer );
	}


	[System.Serializable]
	public class GameOptions
	{
		public enum OptionBool
		{
			/// <summary>
			/// NEW must stay the first member (value 0). BinaryFormatter does not run constructors
			/// or field initializers, so an enum field missing from an older file deserializes to 0
			/// = NEW.
			/// </summary>
			NEW,		Enabled,	Disabled
		}

		public string currentVersion = "NEW", vers_Ext = "a";
		//Version Properties
		public float vers_Number;

		//Misc
		public string lastSteamID = "";
		
		//Audio
		public float Audio_Vol_Master = 1, Audio_Vol_SFX = 1, Audio_Vol_Music = 0.8f, Audio_Vol_Ambient = 0.85f, Audio_Vol_Voices = 0.85f;
		public bool Audio_MuteAll;
		public bool Audio_On_SFX = true, Audio_On_Music = true, Audio_On_Ambient = true, Audio_On_Voices = true;

		//Graphics
		public int Graphics_Quality = 3, Graphics_Bodies = 8, Graphics_Debris = 30, Graphics_Holes = 50, Graphics_Splats = 250;
		public bool Graphics_On_VSync = true, Graphics_On_Grain = true, Graphics_On_Bloom = true, Graphics_On_Damage = true, Graphics_On_Fog = true;
		public int Graphics_AntiAlias = 3;
		public bool Graphics_DisableDreamFilter;
		public int Graphics_Resolution;
		public bool Graphics_Fullscreen = true;

		//Game
		public GameDifficulty Game_LastDifficulty = GameDifficulty.Normal;
		public bool Game_HitHelper_On = true, Game_Blood_On = true, Game_Gore_On = true, Game_Chatter_On = true;
		public bool Effects_MeleeZoom_On = true;
		public bool Effect_Slowmo_On = true;
		public OptionBool Effect_Indicators_On = OptionBool.Enabled;			// don't change
		public OptionBool Effect_PlayerIndicators_On = OptionBool.Disabled;			// don't change

		//Inputs
		public List<KeyCode> Inputs_Keybindings;

		//UI
		public bool UI_Cursor_AlwaysOn;
		public bool UI_Hud_Enabled = true, UI_Tooltips_Enabled = true;
		public bool UI_ShowDamage;
		public bool UI_HitReg = true;

		public static OptionBool ConvertBool( bool inBool )
		{
			if (inBool == false)
			{
				return OptionBool.Disabled;
			}
			else 
			{
				return OptionBool.Enabled;
			}
		}

		// Default options
		public GameOptions()
		{
			// These assignments run after the field initializers and win over them. For example,
			// Audio_Vol_Music ends up 0.85, not 0.8.
			currentVersion = "NEW";
			vers_Number = 0;
			vers_Ext = "a";

			lastSteamID = SteamManager.Initialized ? Steamworks.SteamUser.GetSteamID().ToString() : "";

			Audio_Vol_Master = 1;
			Audio_Vol_SFX = 1;
			Audio_Vol_Music = 0.85f;
			Audio_Vol_Ambient = 0.65f;
			Audio_Vol_Voices = 0.8f;

			Audio_MuteAll = false;
			Audio_On_SFX = true;
			Audio_On_Music = true;
			Audio_On_Ambient = true;
			Audio_On_Voices = true;

			Graphics_Quality = 3;
			Graphics_Bodies = 8;
			Graphics_Debris = 30;
			Graphics_Holes = 50;
			Graphics_Splats = 250;
			Graphics_On_VSync = true;
			Graphics_On_Grain = true;
			Graphics_On_Bloom = true;
			Graphics_On_Damage = true;
			Graphics_On_Fog = true;
			Graphics_AntiAlias = 3;
			Graphics_DisableDreamFilter = false;
			// Defaults to the last entry of Screen.resolutions, or -1 if that list is empty.
			Graphics_Resolution = Screen.resolutions.Length - 1;
			Graphics_Fullscreen = true;

			Inputs_Keybindings = new List<KeyCode>();

			Game_LastDifficulty = GameDifficulty.Normal;
			Game_HitHelper_On = true;
			Game_Blood_On = true;
			Game_Gore_On = true;
			Game_Chatter_On = true;
			Effects_MeleeZoom_On = true;
			Effect_Slowmo_On = true;
			Effect_Indicators_On = OptionBool.Enabled;
			Effect_PlayerIndicators_On = OptionBool.Disabled;

			UI_Cursor_AlwaysOn = false;
			UI_Hud_Enabled = true;
			UI_Tooltips_Enabled = true;
			UI_HitReg = true;
		}

		void UpdateNewValues()
		{
			// Maps fields that were absent from an older save to their intended defaults. This
			// runs only when the stored version string differs from the game's.
			if (Effect_Indicators_On == OptionBool.NEW)
			{
				Effect_Indicators_On = OptionBool.Enabled;
			}
			if (Effect_PlayerIndicators_On == OptionBool.NEW)
			{
				Effect_PlayerIndicators_On = OptionBool.Disabled;
			}
		}

	/// <summary>
	/// IndexOf returns -1 for any character not in this list (capitals, digits), so such characters
	/// rank before "a".
	/// </summary>
	private static List<string> Alphabet = new List<string>() { "a", "b", "c", "d", "e", "f", "g", "h", "i", "j", "k", "l", "m", "n", "o", "p", "q", "r", "s", "t", "u", "v", "w", "x", "y", "z" };

		// Older Version checker. Returns true only when older!
		public bool IsVersionOlderThan( float inVersion, string inExt )
		{
			//1/Equal cases
			if (vers_Number != inVersion)			return  vers_Number < inVersion;
			// A longer extension counts as newer, so "z" is older than "aa". For example, (1.2,
			// "b") vs (1.2, "ab") returns true.
			if (vers_Ext.Length != inExt.Length)	return  vers_Ext.Length < inExt.Length;

			//2/Edge case
			for (int i = 0; i < vers_Ext.Length; ++i)
			{
				//3/Check each letter
				if (vers_Ext.Substring(i,1) != inExt.Substring(i,1))
				{
					// The first differing letter decides. For example, "ac" vs "ab" returns false,
					// because index 2 is not less than index 1.
					return Alphabet.IndexOf(vers_Ext.Substring(i,1)) < Alphabet.IndexOf(inExt.Substring(i,1));
				}
			}

			//4/All cases
			return false; //Same numbers, same length, same letters
		}

		/** Returns the newly updated version (PASS THIS INTO UPDATING FUNC)
		 */
		public static GameOptions CheckVersion( GameOptions inOptions )
		{
			// Determine if null, if not, check version.
			if (inOptions == null) //First time
			{
				// A missing or unreadable options file yields defaults with currentVersion "NEW".
				// That takes the update branch below whenever the game version string differs from
				// "NEW".
				inOptions = new GameOptions();
			}

			//Clean Save Options if needed, here
			string inVersion = Game_Manager.ReturnGameVersion();
			if (inOptions.currentVersion != inVersion)
			{
				Debug.Log( "<color=#44BB44>[Updating Options Version from " + inOptions.currentVersion + " to " + inVersion + "]</color>\n" );

				inOptions.UpdateNewValues();

				inOptions.currentVersion = inVersion;

				inOptions.vers_Number = Game_Manager.gameVersion_ByType[Game_Manager.currentReleaseStatus];
				inOptions.vers_Ext = Game_Manager.gameVersionExt_ByType[Game_Manager.currentReleaseStatus];
				// Saving happens only on a version change. The lastSteamID refresh below is not
				// written until the next save.
				Saves_Manager.Save_GameOptions(inOptions);
			}

			// save last steam name to options. Steam doesn't allow cross platform saving. check last steam ID to see if they are the same, and then you could determine if it's a different user trying to load a game...?
			if (SteamManager.Initialized)
			{
				inOptions.lastSteamID = Steamworks.SteamUser.GetSteamID().ToString();
			}

			return inOptions;
		}
	}

	public static bool Debugs_MuteLoadCareer { get; set; } // sets debug muting if we should spam load career info when we load. This is for situations where we want to just check if a thing exists (which loads the career by using Where.career != null to check for existence)


	//Complex data functions
	public static void Save_GameOptions()
	{
		Save_GameOptions( Game_Manager.gameOptions );
	}

	public static void Save_GameOptions( GameOptions inOptions )
	{
		Debug.Log("<color=#66FF66>Saving options</color>");
		// Options live directly under persistentDataPath, not under the Steam user folder. They
		// are therefore shared by all users on the machine, unlike careers and player logs.
		Save_GeneralData( inOptions, "GameOptions", "GameOptions.dat");
	}

	public static GameOptions Load_GameOptions()
	{
		GameOptions options = null;

		//First Time?
		if (CheckExists_GameOptions() == false)
		{
			Debug.Log("<color=#76FF76>Creating New Options...</color>\n");
		}
		else
		{
			options = Load_GeneralData<GameOptions>( "GameOptions", "GameOptions.dat" );
			if (options != null)
			{
				Debug.Log("<color=#44DD44>Loading Options...</color>\n");
			}
			else
			{
				Debug.Log("<color=#FF4444>Loading Options FAILED!</color>\n");
			}
		}

		//Check Version, Last Saved or Not
		return Saves_Manager.GameOptions.CheckVersion( options );
	}

	public static bool CheckExists_GameOptions()
	{
		return CheckExists_GeneralData("GameOptions", "GameOptions.dat");
	}

	//Normal Save for non integrated savefile things... like options, music customization etc. (no temp / check things)
	public static void Save_GeneralData_NoTest<T>( T inObjectToSave, string inFilePath )
	{
		BinaryFormatter bf = new BinaryFormatter();
		FileStream file = File.Create(inFilePath);
		bf.Serialize(file, inObjectToSave);
		file.Close();
	}

	//Normal Save for non integrated savefile things... like options, music customization etc.
	private static bool lastGeneralDataSaved;

	/// <summary>
	/// Writes to a temp file in the same folder, reads it back, and only then replaces the real
	/// file. An unreadable write leaves the previous save untouched.
	/// </summary>
	public static void Save_GeneralData<T>( T inObjectToSave, string inFolder, string inFilename )
	{
		// Cleared before the null check, so a null object or a failed read-back both leave the
		// flag false. Save_Career reads this flag after the call.
		lastGeneralDataSaved = false;
		//Get paths
		if(inObjectToSave == null){
		// Don't save a null save!!
			return;
		}

		DirectoryInfo dir = ReturnDirectory(inFolder);
		string trueFilePath = (dir.FullName + inFilename);

		//Temp file path for testing if we can read the write we wrote!
		string tempFilePath = "temp_" + TextFormatter.ReturnRandomLettersAndNumbers(20, 0.5f) + "_" + inFilename;
		string tempTrueFilePath = (dir.FullName + tempFilePath);

		//Get temp path saved.
		Save_GeneralData_NoTest<T>(inObjectToSave, tempTrueFilePath);


		//Test if can read.
		bool couldProperlyWrite = Load_GeneralData<T>( inFolder, tempFilePath ) != null;

		//If can't properly write the save, we have an error. Don't overwrite other file. Thanks steam/Discord/e.t.c. for borking up saves and somehow not giving me access to the file!
		if (couldProperlyWrite == false)
		{
			Debug.LogError("<color=red>ERROR! Saved file unreadable. Deleting temp file: " + inFilename + "!</color>");
			File.Delete(tempTrueFilePath);
		}
		else
		{
			Debug.LogWarning("<color=green>SAVE " + inFilename + " SUCCESSFUL </color>");
			//Replace real file path with the local one because we know it worked...
			File.Delete(trueFilePath);
			// File.Move throws if the destination exists, so the old file is deleted first.
			// File.Delete does nothing when the file is absent, which covers a first save.
			File.Move(tempTrueFilePath,trueFilePath);
			lastGeneralDataSaved = true;
		}
	}

	//Load normal data, usually used right after game opents, maybe in map loads? For non integrated stuff like options, who cares if you save file is not loaded
	protected static T Load_GeneralData<T>( string inFolder, string inFilename )
	{
		DirectoryInfo dir = ReturnDirectory(inFolder);
		string trueFilePath = (dir.FullName + inFilename);
		T loadedObject = Load_GeneralData<T>(trueFilePath);

		return loadedObject;
	}

	//Load normal data, usually used right after game opents, maybe in map loads? For non integrated stuff like options, who cares if you save file is not loaded
	protected static T Load_GeneralData<T>( string inFilePath )
	{
		T loadedObject = default(T);
		try
		{
			BinaryFormatter bf = new BinaryFormatter();
			// The inner catch keeps a bad deserialize from skipping Close. The outer catch covers
			// open failures such as a missing file or a sharing violation. Either way the result
			// is default(T).
			FileStream file = File.Open(inFilePath, FileMode.Open );
			try
			{
				loadedObject = (T) bf.Deserialize(file);
			}
			catch (System.Exception e)
			{
				// This flag mutes load errors for all general data, not just careers.
				if (Debugs_MuteLoadCareer == false)
				{
					Debug.LogError("<color=red>ERROR #1! Load failed for " + inFilePath + "! PROBABLY CORRUPT OR WRONG TYPE</color>\n" + e);
				}
			}
			file.Close();
		}
		catch (System.Exception e)
		{
			if (Debugs_MuteLoadCareer == false)
			{
				Debug.LogError("<color=red>ERROR #2! Load failed for " + inFilePath + "! PROBABLY COULDN'T OPEN BECAUSE FILE ALREADY OPEN (User OS problem) Search for: IOException: Sharing violation</color>\n" + e);
			}
		}
		return loadedObject;
	}

	//Check if normal data exists
	protected static bool CheckExists_GeneralData(string inFolder, string inFilename )
	{
		DirectoryInfo dir = ReturnDirectory(inFolder);
		string trueFilePath = (dir.FullName + inFilename);
		return File.Exists(trueFilePath);
	}


	public static string FileDirectory_PlayerLog()
	{
		return "SaveLogs";
	}

	public static string FileNameAndType_PlayerLog( GameModes inGameMode )
	{
		return inGameMode.ToString() + "Log.log";
	}

	public static string FileDirectory_Career()
	{
		return "Careers";
	}

	public static string FileDirectory_Career( GameModes inGameMode )
	{
		return FileDirectory_Career() +"\\"+ inGameMode.ToString();
	}

	public static string FileNameAndType_Career( Career_Data inCareer )
	{
		return inCareer.uniqueID + ".car";
	}

	public static DirectoryInfo ReturnDirectory( string inPath )
	{
		// Creates the folder if it is missing, so even existence checks and loads create
		// directories. Backslashes become "/", so "Careers\\<mode>" works on every platform. The
		// trailing "/" keeps the callers' FullName + filename concatenation correct.
		return Directory.CreateDirectory((Application.persistentDataPath + "/" + inPath + "/").Replace('\\', '/'));
	}

	//Checks if a career file exists with the name inFilename
	public static bool CheckCareerExists( GameModes inGameMode, string inFilename )
	{
		// Demo builds never report careers, whatever files exist.
		if (Game_Manager.AmDemoVersion()) return false; // no careers in demo
		return File.Exists(ReturnDirectory(Saves_SteamCloud.FileDirectory_SteamUser() + FileDirectory_Career( inGameMode )).FullName + inFilename + ".car");
	}
	
	public static bool CheckAnyCareersExist( GameModes inGameMode )
	{
		if (Game_Manager.AmDemoVersion()) return false; // no careers in demo
		return ReturnCareerFilesByGameMode( inGameMode ).Length > 0;
	}
	
	// Save the career file and add the save to our save log
	public static bool Save_Career( Career_Data inCareer )
	{
		Debug.Log("<color=green>Saving Career: </color><color=white>" + inCareer.uniqueID + "</color><color=green>...</color>");

		// Save actual career
		// pass #1: convert the player data to a storage safe form, return false if we can't convert
		try
		{
			// A conversion failure aborts before any file is written.
			Career_Data.ConvertToStorage( inCareer );
		}
		catch (Exception e)
		{
			Debug.LogWarning("<color=red>CAREER CONVERSION ERROR</color> ABORTING SAVE!\n" + e);
			return false;
		}

		// pass #2: save the file
		try
		{
			Saves_Manager.Save_GeneralData( inCareer, Saves_SteamCloud.FileDirectory_SteamUser() + FileDirectory_Career( inCareer.careerGameMode ), FileNameAndType_Career( inCareer ) );
		}
		catch (Exception e)
		{
			Debug.LogError("<color=red>Error saving " + inCareer.uniqueID + " career!</color>\n" + 
				e + "\n" + "<color=red>____________________________________</color>");
			return false;
		}

		// Save_GeneralData reports an unreadable write through this flag rather than an exception.
		if (lastGeneralDataSaved == false)
		{
			return false;
		}

		// we saved all data successfully

		PlayerLog save = Save_PlayerLog( inCareer.careerGameMode, inCareer.uniqueID );

		Saves_SteamCloud.PushCloudSave( inCareer, save );

		Debug.Log("<color=green>...Career</color><color=white> " + inCareer.uniqueID + " </color><color=green>SAVED!</color>!");

		return true;
	}
	
	//Load normal data, usually used right after game opents, maybe in map loads? For non integrated stuff like options, who cares if you save file is not loaded
	public static Career_Data Load_Career( GameModes inGameMode, string inFilename, bool formatCareerForPlay = true )
	{
		if (Debugs_MuteLoadCareer == false)
			Debug.Log("<color=green>Loading Career...</color><color=white>" + inFilename + "</color>");

		// Load and convert save file
		Career_Data inCareer;

		// Try catch on the full save process.
		try
		{
			// pass #1, get generic Saves_Manager to load
			inCareer = Saves_Manager.Load_GeneralData<Career_Data>(Saves_SteamCloud.FileDirectory_SteamUser() + Saves_Manager.FileDirectory_Career( inGameMode ), inFilename + ".car");
		}
		catch ( System.Exception e)
		{
			if (Debugs_MuteLoadCareer == false)
			{
				Debug.LogError("<color=red>Error loading " + inFilename + "! (Could be a field removed from Char_Data): </color>\n" + 
					e + "\n" + "<color=red>____________________________________</color>");
			}

			return null;
		}

		// Try catch after loading information for conversion on each.
		try
		{
			// A failed read returns null instead of throwing. That null reaches this call, which
			// is why the handler below separates the null case.
			Career_Data.ConvertFromStorage( inCareer, formatCareerForPlay );
		}
		catch (Exception e)
		{
			if (Debugs_MuteLoadCareer == false)
			{
				if (inCareer == null)
					Debug.LogError("<color=red>LOAD CAREER FROM FILE ERROR: " + inFilename + "! We couldn't load it! </color>\n" + 
						e + "\n" + "<color=red>____________________________________</color>");
				else
					Debug.LogError("<color=red>Error converting " + inFilename + "! (An Item may be broken): </color>\n" + 
						e + "\n" + "<color=red>____________________________________</color>");
			}

			return null;
		}

		Career_Data.VersionCheck( inCareer );

		if (Debugs_MuteLoadCareer == false)
			Debug.Log("<color=green>...Career</color><color=white> " + inFilename + " </color><color=green>LOADED!</color>!");
		return inCareer;
	}

	//Delete a career file
	public static void Delete_Career( Career_Data inCareer )
	{
		File.Delete(ReturnDirectory(Saves_SteamCloud.FileDirectory_SteamUser() + FileDirectory_Career( inCareer.careerGameMode )).FullName + inCareer.uniqueID + ".car");
		// The cloud path is relative to the Steam user folder, so it omits the
		// FileDirectory_SteamUser prefix used for the local file.
		Saves_SteamCloud.DeleteCloudFile( FileDirectory_Career( inCareer.careerGameMode ) + "/" + inCareer.uniqueID + ".car");
	}

	//Load all careers. We check all .cars in the chosen folder and append all valid ones, determined by the career not being
	//Null. This seems hacky, but safe for now.
	public static Career_Data[] LoadAllCareers(GameModes inGameMode)
	{
		FileInfo[] inFileInfos = ReturnCareerFilesByGameMode( inGameMode );
		// create list, then cast to array on return
		List<Career_Data> careers = new List<Career_Data>();

		// Check each file for errors, sort those which are errors as invalid; only allow valid into the AllCareers array.
		// Done this way to avoid crashing the game on load because one mod or version has an error
		for (int i = 0; i < inFileInfos.Length; i++)
		{
			// For example, "abc.car" becomes "abc". Every ".car" in the name is removed, not only
			// the extension.
			string filename = inFileInfos[i].Name.Replace(".car", "");
			// false skips formatting for play, since the list only needs the stored data.
			Career_Data c = Load_Career(inGameMode, filename, false);
			// Outside debug builds, a career whose stored uniqueID differs from its file name is
			// skipped. In debug builds it is kept, and its uniqueID is reset to the file name so
			// later saves and deletes target that file.
			if (c != null && (Debug.isDebugBuild || c.uniqueID == filename))	// hide palette swapped characters by uniqueID
			{
				careers.Add( c );
				c.uniqueID = filename;
			}
		}

		//NEW! Sort by date
		try
		{
			// If sorting throws, the error is logged and the careers are returned in file order.
			careers.Sort( Career_Data.SortByDate ); //List.Sort
		}
		catch
		{
			Debug.LogError("<color=red>ERROR!!</color> Sort Save Game Failed!");
		}

		//And.... return
		return careers.ToArray();
	}

	//Return the file info for each career file.
	public static FileInfo[] ReturnCareerFilesByGameMode( GameModes inGameMode )
	{
		return ReturnDirectory( Saves_SteamCloud.FileDirectory_SteamUser() + FileDirectory_Career( inGameMode ) ).GetFiles("*.car");
	}

}
