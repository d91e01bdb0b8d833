/*
 * Keeps career and player-log saves in step between the local persistent data folder and Steam
 * Remote Storage. InitializeCloudSaves registers the async callbacks, moves any career and log
 * folders found directly under persistentDataPath into a per-Steam-ID folder, then pulls every
 * cloud file. Pulled logs are written locally at once, cloud careers are written only when no
 * local copy exists, and any career whose local copy differs or fails to load is queued.
 * CloudDiscrepency_Check shows one dialog for the head of that static queue, and each button
 * handler resolves it and calls AdvanceNextCheck to move on. Saving serializes data with
 * BinaryFormatter and writes careers synchronously and logs asynchronously.
 */
using Steamworks;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public class Saves_SteamCloud{

    /// <summary>
    /// Held statically so the CallResult stays alive until Steam reports an async write.
    /// PushCloudSave refuses every push, even a synchronous one, while this is null, so
    /// SetReadWriteCallbacks must run before any push.
    /// </summary>
    protected static CallResult<RemoteStorageFileWriteAsyncComplete_t> OnWrittenCallback;
    protected static CallResult<RemoteStorageFileReadAsyncComplete_t> OnReadCallback;

    public bool CloudSavesEnabled = true;
    /// <summary>
    /// True only when Steam is initialized and cloud storage is enabled both for the account and
    /// for this app. Pulling and pushing both stop when this is false.
    /// </summary>
    public static bool CloudSavesOn
    {
        get { return SteamManager.Initialized && SteamRemoteStorage.IsCloudEnabledForAccount() && SteamRemoteStorage.IsCloudEnabledForApp(); }
    }
    /// <summary>
    /// Checks the account flag alone. It can be true while CloudSavesOn is false, for example after
    /// SetCloudSaves(false).
    /// </summary>
    public static bool CloudSavesOn_Account
    {
        get { return SteamManager.Initialized && SteamRemoteStorage.IsCloudEnabledForAccount(); }
    }
    /// <summary>
    /// Changes only the per-app flag, and does nothing when Steam is not initialized.
    /// </summary>
    public static void SetCloudSaves(bool inEnabled)
    {
        if (!SteamManager.Initialized) { return; }
        SteamRemoteStorage.SetCloudEnabledForApp(inEnabled);
    }

    /// <summary>
    /// Returns the per-user folder prefix with a trailing slash. Without Steam it falls back to the
    /// last stored Steam ID from game options. If no ID was stored it returns an empty string, so
    /// callers get no user subfolder.
    /// </summary>
    public static string FileDirectory_SteamUser()
    {
        if (SteamManager.Initialized == false)
        {
            if (Game_Manager.gameOptions.lastSteamID != null && Game_Manager.gameOptions.lastSteamID != "") { return Game_Manager.gameOptions.lastSteamID + "/"; }
            else { return ""; }
        }
        else { return SteamUser.GetSteamID().ToString() + "/"; }
    }

    public static void InitializeCloudSaves()
    {
        // Registers the callbacks before the Steam check, so they exist even when the method
        // returns early.
        SetReadWriteCallbacks();

        if (SteamManager.Initialized == false) { return; }
        // Migration happens only when this user's folder does not exist yet. Career or log folders
        // that appear at the top level later are never moved.
        if (Directory.Exists(Application.persistentDataPath + "/" + SteamUser.GetSteamID()) == false)
        {
            Directory.CreateDirectory(Application.persistentDataPath + "/" + SteamUser.GetSteamID());

            if (Directory.Exists(Application.persistentDataPath + "/" + Saves_Manager.FileDirectory_Career() + "/"))
            {
                Directory.Move(Application.persistentDataPath + "/" + Saves_Manager.FileDirectory_Career()  + "/", Application.persistentDataPath + "/" + SteamUser.GetSteamID().ToString() + "/" + Saves_Manager.FileDirectory_Career() + "/");
            }
            if (Directory.Exists(Application.persistentDataPath + "/" + Saves_Manager.FileDirectory_PlayerLog() + "/"))
            {
                Directory.Move(Application.persistentDataPath + "/" + Saves_Manager.FileDirectory_PlayerLog() + "/", Application.persistentDataPath + "/" + SteamUser.GetSteamID().ToString() + "/" + Saves_Manager.FileDirectory_PlayerLog() + "/");
            }
        }


        // Pulls after the migration, so cloud files land in the same per-user folders as the moved
        // saves.
        PullAllCloudSaves();
    }

    /// <summary>
    /// Reads every cloud file synchronously. Any file whose name contains ".car" or ".log" is
    /// deserialized and written under the user folder, using the cloud file name as the relative
    /// path.
    /// </summary>
    public static void PullAllCloudSaves()
    {
        Debug.Log("<color=#2288FF>[CLOUD SAVE CHECKS] " +CloudSavesOn+ "</color> " + (SteamRemoteStorage.IsCloudEnabledForAccount() == true ? "<color=#77DD77>Account ON</color>" : "<color=#FF7777>Account OFF</color>")  + " || " + (SteamRemoteStorage.IsCloudEnabledForApp() == true ? "<color=#77DD77>App ON</color>" : "<color=#FF7777>App OFF</color>"));

        if (CloudSavesOn == false) { return; }

        // Clearing first means a repeated pull rebuilds the queue instead of adding duplicates.
        CareersNeedConfirmation.Clear();


        // Runs for the log folder and for each save-progress mode's career folder before any file
        // is written into them.
        Saves_Manager.ReturnDirectory(SteamUser.GetSteamID().ToString() + "/" + Saves_Manager.FileDirectory_PlayerLog());
        foreach (GameModes m in Game_Manager.GetModesByFeature(Game_Manager.ModeFeatures.SaveProgress))
        {
            Saves_Manager.ReturnDirectory(SteamUser.GetSteamID().ToString() + "/" + Saves_Manager.FileDirectory_Career(m));
        }

        string debugMessage = "<color=#2288FF>Found <color=white>" + SteamRemoteStorage.GetFileCount() + "</color> Cloud Files</color> <color=grey>CLICK TO VIEW</color>";

        for (int i = 0; i < SteamRemoteStorage.GetFileCount(); i++)
        {
            // The reported size becomes the buffer length, so the whole file is read in one call.
            string path = SteamRemoteStorage.GetFileNameAndSize(i, out int size);
            debugMessage += "\n<color=grey>Cloud File: " + path + "</color>";

            // Matching is by substring, and ".log" is tested first below. A name containing both
            // ".car" and ".log" is therefore treated as a player log.
            if (path.Contains(".car") || path.Contains(".log"))
            {
                byte[] loadedFile = new byte[size];
                SteamRemoteStorage.FileRead(path, loadedFile, size);

                using (MemoryStream memoryStream = new MemoryStream(loadedFile))
                {
                    BinaryFormatter formatter = new BinaryFormatter();

                    if (path.Contains(".log"))
                    {
                        Saves_Manager.PlayerLog deserializedFile = null;
                        // A thrown exception and a wrong type both leave null. The file is then
                        // logged and skipped with continue, so one bad file does not stop the
                        // rest.
                        try { deserializedFile = formatter.Deserialize(memoryStream) as Saves_Manager.PlayerLog; } catch (Exception) { }
                        if (deserializedFile == null) { Debug.LogWarning("Problem with <color=red>PlayerLog</color> type for " + path); continue; }
                        // The local path mirrors the cloud path. This works because PushCloudSave
                        // uploads with the same folder/name layout.
                        Saves_Manager.Save_GeneralData_NoTest(deserializedFile, Application.persistentDataPath + "/" + SteamUser.GetSteamID().ToString() + "/" + path);
                    }
                    else if (path.Contains(".car"))
                    {
                        Career_Data deserializedFile = null;
                        try { deserializedFile = formatter.Deserialize(memoryStream) as Career_Data; } catch (Exception) { }
                        if (deserializedFile == null) { Debug.LogWarning("Problem with <color=red>Career</color> type for " + path); continue; }
                        // Only careers missing locally are written here. Existing local files stay
                        // untouched until the user picks a side.
                        if (CheckCareerSaveForDiscrepency(deserializedFile) == true)
                        {
                            Saves_Manager.Save_GeneralData_NoTest(deserializedFile, Application.persistentDataPath + "/" + SteamUser.GetSteamID().ToString() + "/" + path);
                        }
                    }
                }
            }
        }

        Debug.Log(debugMessage);
    }
    /// <summary>
    /// Returns true only when no local career exists for this mode and unique ID. If the local copy
    /// loads and its record_LastPlayed equals the cloud's, it returns false and queues nothing. If
    /// the local copy fails to load (null) or its last-played record differs, the cloud career is
    /// queued and false is returned.
    /// </summary>
    static bool CheckCareerSaveForDiscrepency(Career_Data inCloudCareer)
    {
        if (Saves_Manager.CheckCareerExists(inCloudCareer.careerGameMode, inCloudCareer.uniqueID) == false) { return true; }
        Career_Data localCareer = ReturnLocalCareerFromCloudMirror(inCloudCareer);
        if (localCareer != null && localCareer.record_LastPlayed == inCloudCareer.record_LastPlayed) { return false; }
        CareersNeedConfirmation.Add(inCloudCareer); return false;
    }

    /// <summary>
    /// Callers can test this after a pull to decide whether to open the sync dialog.
    /// </summary>
    public static bool HaveSaveDiscrepencies { get { return CareersNeedConfirmation.Count > 0; } }
    static Career_Data ReturnLocalCareerFromCloudMirror(Career_Data inCloudSave)
    {
        // Mutes the load debug output only for this lookup and turns it back on afterwards.
        Saves_Manager.Debugs_MuteLoadCareer = true;
        Career_Data localCareer = Saves_Manager.Load_Career(inCloudSave.careerGameMode, inCloudSave.uniqueID, false);
        Saves_Manager.Debugs_MuteLoadCareer = false;
        return localCareer;
    }

    /// <summary>
    /// Lets a menu-triggered check show the dialog only once per run. Chained calls from
    /// AdvanceNextCheck pass false and so are never blocked.
    /// </summary>
    static bool InitialCloudSaveCheck = false;

    public static void CloudDiscrepency_Check(bool amMenuCheck)
    {
        Debug.Log("Checking Cloud Save Discrepencies (" + CareersNeedConfirmation.Count + " left)");
        // An empty queue returns before the flag is set. A later menu check can therefore still
        // open the dialog if careers are queued after that.
        if (CareersNeedConfirmation.Count == 0) { return; }
        if (amMenuCheck && InitialCloudSaveCheck == true) { return; }
        InitialCloudSaveCheck = true;

        Career_Data cloudCareer = CareersNeedConfirmation[0];
        Career_Data localCareer = ReturnLocalCareerFromCloudMirror(cloudCareer);

        List<string> messages = new List<string> { cloudCareer.careerGameMode + " Save Sync Issue" };
        List<UI_MenuButtons.ButtonInfo> buttons = new List<UI_MenuButtons.ButtonInfo>();

        if (localCareer != null)
        {
            // Index 1 decides the highlight. When the cloud copy sorts into index 1, the Local
            // line gets the MOST RECENT mark and Keep Local turns green. Otherwise the Cloud line
            // and Keep Cloud get them. Because the indices swap with the flag, each line still
            // shows that copy's own date.
            List<Career_Data> sortedDatas = new List<Career_Data> { localCareer, cloudCareer };
            sortedDatas.Sort(Career_Data.SortByDate);
            bool keepCloud_Highlight = sortedDatas[1] == CareersNeedConfirmation[0];
            string markLast = " <size=24><b>(<color=#66FF66>MOST RECENT</color></b>)</size>";
            string localMessage = "   A local <color=#EEEE55>" + cloudCareer.careerGameMode + "</color> Career save";

            // The extra career info comes from sortedDatas[0], which may be either copy.
            localMessage += ReturnCareerInfoForDiscrepencyCheck(sortedDatas[0]);
            localMessage += " is out of sync with your cloud save. Which will you keep?"; localMessage += "\n\n";
            localMessage += "   <b>Local</b>: " + sortedDatas[keepCloud_Highlight ? 0 : 1].record_LastPlayed; if (keepCloud_Highlight == true) { localMessage += markLast; } localMessage += "\n\n";
            localMessage += "   <b>Cloud</b>: " + sortedDatas[keepCloud_Highlight ? 1 : 0].record_LastPlayed; if (keepCloud_Highlight == false) { localMessage += markLast; }

            messages.Add(localMessage);

            buttons.Add(new UI_MenuButtons.ButtonInfo("<color=" + (keepCloud_Highlight == true ? "#66FF66": "#FF6666") + "> Keep Local </color>", CloudDiscrepency_KeepLocalCopy));
            buttons.Add(new UI_MenuButtons.ButtonInfo("<color=" + (keepCloud_Highlight == true ? "#FF6666" : "#66FF66") + "> Keep Cloud </color>", CloudDiscrepency_KeepCloudCopy));
        }
        else
        {
            // Reached when a local file exists for this mode and ID but fails to load. The only
            // choices are overwriting it with the cloud copy or ignoring it.
            string localMessage = "   A local <color=#EEEE55>" + cloudCareer.careerGameMode + "</color> Career save";

            localMessage += ReturnCareerInfoForDiscrepencyCheck(cloudCareer);
            localMessage += " isn't loading properly, and <color=#FF6666>may be out of version sync or even corrupted.</color> This can happen when playing the Beta Branch, or after some game crashes.";

            localMessage += "\n\n";
            localMessage += "<i>Do you want to overwrite your local file with its last Cloud save?</i>";

            messages.Add(localMessage);
            buttons.Add(new UI_MenuButtons.ButtonInfo("<color=#FF6666> Overwrite Corrupt Save </color>", CloudDiscrepency_KeepCloudCopy));
        }

        // Ignore drops the entry without writing either side.
        buttons.Add(new UI_MenuButtons.ButtonInfo("   Ignore   ", CloudDiscrepency_Ignore));

        UI_MenuButtons cloudConfirm = UI_MenuButtons.NewMenu(messages, null, buttons);
        // textObjects[1] holds the body message, which is the second entry of messages.
        cloudConfirm.textObjects[1].alignment = TextAnchor.UpperLeft;
        cloudConfirm.Modify_WidthMin(650);
    }

    /// <summary>
    /// Arena adds the first core character's name, and Story and Custom add the last stage and that
    /// name. Every other mode adds nothing. The first two branches read chars_Core[0].
    /// </summary>
    static string ReturnCareerInfoForDiscrepencyCheck(Career_Data inCareer)
    {
        if (inCareer.careerGameMode == GameModes.Arena) { return "<color=#99FF99> (" + inCareer.chars_Core[0].myName + ") </color>"; }
        else if (inCareer.careerGameMode == GameModes.Story || inCareer.careerGameMode == GameModes.Custom) { return "<color=#99FF99> (Last Stage Played: " + inCareer.record_LastStage + " as " + inCareer.chars_Core[0].myName + ") </color>"; }
        return "";
    }

    /// <summary>
    /// Reloads the local career and uploads it synchronously over the cloud copy, passing no log.
    /// If the reload fails, nothing is pushed, but the entry is still removed.
    /// </summary>
    static bool CloudDiscrepency_KeepLocalCopy()
    {
        // Returning early on an empty queue keeps AdvanceNextCheck from calling RemoveAt on an
        // empty list.
        if (CareersNeedConfirmation.Count == 0) { return true; }

        Career_Data localCareer = ReturnLocalCareerFromCloudMirror(CareersNeedConfirmation[0]);
        if (localCareer != null) { PushCloudSave(localCareer, null); }
        Debug.Log("<color=#AAFFAA>Local Career KEPT</color>");
        AdvanceNextCheck();
        return true;
    }
    static bool CloudDiscrepency_KeepCloudCopy()
    {
        if (CareersNeedConfirmation.Count == 0) { return true; }

        // Rebuilds the same user-folder/career-folder/file-name path used for local saves. The
        // local file is overwritten, and the cloud copy already matches.
        string savePath = Application.persistentDataPath + "/" + SteamUser.GetSteamID().ToString() + "/" + Saves_Manager.FileDirectory_Career(CareersNeedConfirmation[0].careerGameMode) + "/" + Saves_Manager.FileNameAndType_Career(CareersNeedConfirmation[0]);
        Saves_Manager.Save_GeneralData_NoTest(CareersNeedConfirmation[0], savePath);
        Debug.Log("<color=#AAFFAA>Cloud Career KEPT</color>");
        AdvanceNextCheck();
        return true;
    }
    static bool CloudDiscrepency_Ignore()
    {
        if (CareersNeedConfirmation.Count  == 0) { return true; }

        AdvanceNextCheck();
        return true;
    }

    /// <summary>
    /// Removing index 0 before checking again is what advances the queue. The recursive call ends
    /// once the queue is empty.
    /// </summary>
    static void AdvanceNextCheck()
    {
        CareersNeedConfirmation.RemoveAt(0);
        CloudDiscrepency_Check(false);
    }

    static List<Career_Data> CareersNeedConfirmation = new List<Career_Data>();

    /// <summary>
    /// Skips null careers and careers with no core characters. An exception from that count check
    /// is swallowed and the push continues.
    /// </summary>
    public static void PushCloudSave(Career_Data inCareer, Saves_Manager.PlayerLog inLog)
    {
        if (CloudSavesOn == false || inCareer == null) { return; }
        try { if (inCareer.chars_Core.Count == 0) { return; } }
        catch { }

        // Career Save will wait
        PushCloudSave(inCareer, true, Saves_Manager.FileDirectory_Career(inCareer.careerGameMode) + "/" + Saves_Manager.FileNameAndType_Career(inCareer));
        // Log Save do not wait
        if (inLog != null) { PushCloudSave(inLog, false, Saves_Manager.FileDirectory_PlayerLog() + "/" + Saves_Manager.FileNameAndType_PlayerLog(inCareer.careerGameMode)); }
    }

    /// <summary>
    /// Serializes inData into a byte array. saveInstant chooses a blocking FileWrite or a
    /// FileWriteAsync whose completion goes to WriteAsyncComplete. Any exception from serializing
    /// or from the Steam calls is caught and logged as one generic error.
    /// </summary>
    static void PushCloudSave(object inData, bool saveInstant, string inPathAndName)
    {
        if (CloudSavesOn == false) { return; }
        try
        {
            BinaryFormatter formatter = new BinaryFormatter();
            byte[] buffer = null;
            using (MemoryStream memoryStream = new MemoryStream())
            {
                formatter.Serialize(memoryStream, inData);
                buffer = memoryStream.ToArray();
            }

            if (buffer == null) { Debug.LogError("ERROR! Memory Stream had NULL bytes!"); return; }
            if (OnWrittenCallback == null) { Debug.LogError("ERROR! Written callback was NULL!"); return; }

            if (saveInstant == true) { SteamRemoteStorage.FileWrite(inPathAndName, buffer, buffer.Length); }
            else
            {
                SteamAPICall_t inProgressSave = SteamRemoteStorage.FileWriteAsync(inPathAndName, buffer, (uint)buffer.Length);
                // Set ties this call handle to the shared CallResult. A second async write started
                // before the first completes takes over the tracking, so only the latest
                // completion is reported.
                OnWrittenCallback.Set(inProgressSave);
                Debug.Log("[" + Time.frameCount + "] <color=green>API requested to save game file...</color> (" + buffer.Length + "): <color=grey>" + inPathAndName + "</color>");
            }
        }
        catch { Debug.LogError("ERROR! Failed to Push Cloud Save!"); }
    }

    public static void SetReadWriteCallbacks()
    {
        // Creating new CallResults replaces any earlier ones held in these fields.
        OnWrittenCallback = CallResult<RemoteStorageFileWriteAsyncComplete_t>.Create(WriteAsyncComplete);
        OnReadCallback = CallResult<RemoteStorageFileReadAsyncComplete_t>.Create(ReadAsyncComplete);
    }
    /// <summary>
    /// Only logs the outcome and the current cloud file count. No retry is made.
    /// </summary>
    static void WriteAsyncComplete(RemoteStorageFileWriteAsyncComplete_t _callback, bool _failure)
    {
        Debug.Log("[" + Time.frameCount + "] <color= " + (_failure == true ? "red" : "#00FF00") + "> Write Complete? " + (!_failure) + "</color>  " + _callback.m_eResult);
        Debug.Log("Total Files on Steam Cloud: " + SteamRemoteStorage.GetFileCount());
    }

    static void ReadAsyncComplete(RemoteStorageFileReadAsyncComplete_t _callback, bool _failure)
    {
        Debug.Log("[" + Time.frameCount + "] <color= " + (_failure == true ? "red" : "#00FF00") + "> Read Complete? " + (!_failure) + "</color>   (" + _callback.m_cubRead + " / " + _callback.m_nOffset + " / " + _callback.m_eResult + ") ");
        // Bytes are copied into a local array only when the read succeeded with an OK result. The
        // array goes no further than the log line.
        if (!_failure && _callback.m_eResult == EResult.k_EResultOK)
        {
            byte[] _result = new byte[_callback.m_cubRead];
            SteamRemoteStorage.FileReadAsyncComplete(_callback.m_hFileReadAsync, _result, _callback.m_cubRead);
            Debug.Log("Async Read Complete!: " + _result.Length);
        }
    }

    public static void DeleteCloudFile(string inFileName)
    {
        // Needs only Steam initialization, not the cloud-enabled flags, and does nothing when the
        // name is not in remote storage.
        if (SteamManager.Initialized == false || SteamRemoteStorage.FileExists(inFileName) == false) { return; }
        SteamRemoteStorage.FileDelete(inFileName);
        Debug.Log("<color=green>Deleted " + inFileName + "</color>   (DEBUG: Still exists? " + SteamRemoteStorage.FileExists(inFileName) + ")");
    }

    /// <summary>
    /// Loads every career saved under the Playground, Tutorial and None modes and passes each to
    /// Saves_Manager.Delete_Career. When none load, nothing is logged or deleted.
    /// </summary>
    public static void DeleteBadSaves()
    {
        List<Career_Data> badDatas = new List<Career_Data>();
        badDatas.AddRange(Saves_Manager.LoadAllCareers(GameModes.Playground));
        badDatas.AddRange(Saves_Manager.LoadAllCareers(GameModes.Tutorial));
        badDatas.AddRange(Saves_Manager.LoadAllCareers(GameModes.None));

        if (badDatas.Count > 0)
        {
            Debug.LogError("FOUND [" + badDatas.Count + "] PLAYGROUND / TUTORIAL/NONE CAREERS! Deleting from drive and cloud.");
        }
        foreach (Career_Data c in badDatas)
        {
            Saves_Manager.Delete_Career(c);
        }
    }
}
