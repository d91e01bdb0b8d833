/*
 * Loads card definitions from every .txt and .json file under a directory tree into five lists:
 * general MadCards plus event, mission, cutscene and driver cards. A .txt file is cut into
 * brace-delimited objects, and each object's "Type" value picks a class that is created by
 * reflection and filled by a per-kind ApplyJSON or by MadCard.StoreJSON. A .json file is read by
 * JsonUtility into one container whose arrays are named after card kinds. Those arrays serve two
 * purposes: they show which MadCard types the file holds, and they supply the event, mission,
 * cutscene and driver lists directly. For each MadCard type found, the file text is scanned by
 * hand for that type's array, and each object in it is rebuilt from its raw text. LoadFile and
 * SaveFile read or write a whole file, log any exception and report success as a bool.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class Converter_JSON
{
    /// <summary>
    /// JsonUtility target for .json files: each field name is the top-level key it reads. Every
    /// list starts empty, so a key missing from the file leaves an empty list rather than null, and
    /// the AddRange calls in Convert_ToJsonContainer need no null checks.
    /// </summary>
    public class MadCardJSONContainer
    {
        public List<MadCard_Animations> Animations = new List<MadCard_Animations>();
        public List<MadCard_VoiceSet> VoiceSet = new List<MadCard_VoiceSet>();
        public List<MadCard_SoundPack> SoundPack = new List<MadCard_SoundPack>();
        public List<MadCard_SkillGroup> SkillGroup = new List<MadCard_SkillGroup>();
        public List<MadCard_Swatch> Swatch = new List<MadCard_Swatch>();
        public List<MadCard_Skin> Skin = new List<MadCard_Skin>();
        public List<MadCard_Chatter> Chatter = new List<MadCard_Chatter>();
        public List<MadCard_DoT> DoT = new List<MadCard_DoT>();
        public List<MadCard_VisualStockpile> VisualStockpile = new List<MadCard_VisualStockpile>();
        public List<MadCard_AnimationProfile> AnimationProfile = new List<MadCard_AnimationProfile>();
        public List<MadCard_Corpus> Corpus = new List<MadCard_Corpus>();
        public List<MadCard_Execution> Execution = new List<MadCard_Execution>();
        public List<MadCard_Explosion> Explosion = new List<MadCard_Explosion>();
        public List<MadCard_ITEM> Item = new List<MadCard_ITEM>();
        public List<MadCard_Melee> Melee = new List<MadCard_Melee>();
        public List<MadCard_Armor> Armor = new List<MadCard_Armor>();
        public List<MadCard_Ammo> Ammo = new List<MadCard_Ammo>();
        public List<MadCard_Addon> Addon = new List<MadCard_Addon>();
        public List<MadCard_Thrown> Thrown = new List<MadCard_Thrown>();
        public List<MadCard_Ranged> Ranged = new List<MadCard_Ranged>();
        public List<MadCard_Keycard> Keycard = new List<MadCard_Keycard>();
        public List<MadCard_AddonGroup> AddonGroup = new List<MadCard_AddonGroup>();
        public List<MadCard_Character> Character = new List<MadCard_Character>();
        public List<MadCard_Loadout> Loadout = new List<MadCard_Loadout>();
        public List<MadCard_Wardrobe> Wardrobe = new List<MadCard_Wardrobe>();
        public List<MadCard_Origin> Origin = new List<MadCard_Origin>();
        public List<MadCard_Stage_Arena> Stage_Arena = new List<MadCard_Stage_Arena>();
        public List<MadCard_Stage_Story> Stage_Story = new List<MadCard_Stage_Story>();
        public List<MadCard_Stage_Custom> Stage_Custom = new List<MadCard_Stage_Custom>();
        public List<MadCard_Campaign> Campaign = new List<MadCard_Campaign>();
        public List<MadCard_Gang> Gang = new List<MadCard_Gang>();
        public List<MadCard_Dungeon> Dungeon = new List<MadCard_Dungeon>();
        public List<MadCard_Stage_Dungeon> Stage_Dungeon = new List<MadCard_Stage_Dungeon>();
        /// <summary>
        /// These four lists hold card kinds that are not gathered as MadCards;
        /// Convert_ToJsonContainer copies them out exactly as JsonUtility built them.
        /// </summary>
        public List<EventCard> Event = new List<EventCard>();
        public List<MissionCard> Mission = new List<MissionCard>();
        public List<CutsceneCard> Cutscene = new List<CutsceneCard>();
        public List<DriverCard> Driver = new List<DriverCard>();
    }

    /// <summary>
    /// Each out list is created new here, so results never merge with an earlier call. All .txt
    /// files are handled before any .json file, so within each list the .txt-derived cards come
    /// first.
    /// </summary>
    public static void ConvertDirectoryToMadCards(DirectoryInfo inDirectory, out List<MadCard> toConvert_MadCards, out List<EventCard> toConvert_Events, out List<MissionCard> toConvert_Missions, out List<CutsceneCard> toConvert_Cutscenes, out List<DriverCard> toConvert_Drivers)
    {
        toConvert_MadCards = new List<MadCard>();
        toConvert_Events = new List<EventCard>();
        toConvert_Missions = new List<MissionCard>();
        toConvert_Cutscenes = new List<CutsceneCard>();
        toConvert_Drivers = new List<DriverCard>();
        foreach (FileInfo item in inDirectory.GetFiles("*.txt", SearchOption.AllDirectories))
        {
            // Files that Mod_Manager identifies as info cards are skipped in both passes.
            if (Mod_Manager.AmInfoCard(item.Name))
                continue;
            string contents;
            if (LoadFile(item.FullName, out contents))
            {
                // The whole file is split into brace-delimited parts, and each part is handled as
                // one card's JSON.
                List<string> allJSONs = TextFormatter.GetAllTextParts(contents, "{", "}");
                Convert_AllJsonToObjects(allJSONs, ref toConvert_MadCards, ref toConvert_Events, ref toConvert_Missions, ref toConvert_Cutscenes, ref toConvert_Drivers);
            }
        }
        foreach (FileInfo item in inDirectory.GetFiles("*.json", SearchOption.AllDirectories))
        {
            if (Mod_Manager.AmInfoCard(item.Name))
                continue;
            string contents2;
            if (LoadFile(item.FullName, out contents2))
            {
                Convert_ToJsonContainer(contents2, ref toConvert_MadCards, ref toConvert_Events, ref toConvert_Missions, ref toConvert_Cutscenes, ref toConvert_Drivers);
            }
        }
    }

    /// <summary>
    /// Maps the object's "Type" value to a class, or returns null if it is missing, empty or
    /// unresolvable. EVENT, MISSION, CUTSCENE and DRIVER are compared case-insensitively; any other
    /// value gets the prefix and is resolved by exact name. For example, "Melee" becomes
    /// MadCard_Melee, but "melee" becomes MadCard_melee.
    /// </summary>
    private static Type ReturnTypeFromJson(string inJSON)
    {
        try
        {
            string jsonVariable = GetJsonVariable(inJSON, "Type");
            if (jsonVariable == null || jsonVariable == "")
            {
                return null;
            }
            if (jsonVariable.ToLower() == "EVENT".ToLower())
            {
                return typeof(EventCard);
            }
            if (jsonVariable.ToLower() == "MISSION".ToLower())
            {
                return typeof(MissionCard);
            }
            if (jsonVariable.ToLower() == "CUTSCENE".ToLower())
            {
                return typeof(CutsceneCard);
            }
            if (jsonVariable.ToLower() == "DRIVER".ToLower())
            {
                return typeof(DriverCard);
            }
            return Type.GetType("MadCard_" + jsonVariable);
        }
        catch (Exception ex)
        {
            Debug.Log("TYPE FAIL: There was some kinda error?\n" + ex);
            return null;
        }
    }

    /// <summary>
    /// Returns the first quoted text that follows the first occurrence of the quoted key name. For
    /// {"Type": "Melee"}, the key is found at 1 and the search resumes at 1+4+2=7. The opening
    /// quote is found at 9 and the closing quote at 15, so Substring(10, 5) gives "Melee".
    /// </summary>
    private static string GetJsonVariable(string inJSON, string inVar)
    {
        try
        {
            int num = inJSON.IndexOf("\"" + inVar + "\"");
            if (num == -1)
            {
                return null;
            }
            num = inJSON.IndexOf("\"", num + (inVar.Length + 2));
            if (num == -1)
            {
                Debug.Log("TYPE FAIL: No value for Type specified!\n" + inJSON);
                return null;
            }
            int num2 = inJSON.IndexOf("\"", num + 1);
            if (num2 == -1)
            {
                Debug.Log("TYPE FAIL: Type value missing close quotes!\n" + inJSON);
                return null;
            }
            return inJSON.Substring(num + 1, num2 - num - 1);
        }
        catch (Exception ex)
        {
            Debug.Log("TYPE FAIL: There was some kinda error?\n" + ex);
            return null;
        }
    }

    /// <summary>
    /// Turns typographic double quotes into plain ones, so both the quote-based scanning here and
    /// the JSON parsers treat them as delimiters.
    /// </summary>
    private static string CleanJSON(string inJSON)
    {
        inJSON = inJSON.Replace("“", "\"").Replace("”", "\"");
        return inJSON;
    }

    /// <summary>
    /// Yields a new instance through the parameterless constructor only if the type exists and
    /// MadCard.AmValidType accepts it. Every failure logs its reason, returns false and leaves
    /// newObj null.
    /// </summary>
    private static bool CreateObjectFromType(Type inType, out object newObj)
    {
        newObj = null;
        if (inType == null)
        {
            Debug.Log("<color=red>TYPE ERROR!</color> Type Doesn't Exist!");
            return false;
        }
        if (!MadCard.AmValidType(inType))
        {
            Debug.Log($"<color=red>TYPE ERROR!</color> Can't import type <color=red>{inType.ToString().Replace("MadCard_", "")}</color>");
            return false;
        }
        try
        {
            newObj = Activator.CreateInstance(inType);
            return true;
        }
        catch (Exception ex)
        {
            Debug.Log($"<color=red>JSON ERROR #2a</color> for type {inType} {ex.Message}");
            Mod_Manager.AddToLog("  X JSON READ ERROR for type " + ((inType == null) ? "UNKNOWN" : inType.ToString()) + ": " + ex.Message);
            return false;
        }
    }

    /// <summary>
    /// Processes each part on its own. A part with an unknown or rejected type, or whose converter
    /// throws, is logged and dropped, and the loop moves on to the next part. An object that
    /// matches none of the branches is dropped without a log entry.
    /// </summary>
    private static void Convert_AllJsonToObjects(List<string> allJSONs, ref List<MadCard> outCards, ref List<EventCard> outEvents, ref List<MissionCard> outMissions, ref List<CutsceneCard> outCutscenes, ref List<DriverCard> outDrivers)
    {
        if (allJSONs == null)
        {
            return;
        }
        for (int i = 0; i < allJSONs.Count; i++)
        {
            string inJSON = CleanJSON(allJSONs[i]);
            if (!CreateObjectFromType(ReturnTypeFromJson(inJSON), out var newObj))
            {
                continue;
            }
            try
            {
                // The four special kinds are compared by exact type, so they are routed before the
                // general MadCard branch. MissionCard also goes through Converter_Event.
                if (newObj.GetType() == typeof(EventCard))
                {
                    outEvents.Add(Converter_Event.ApplyJSON(newObj as EventCard, inJSON));
                }
                else if (newObj.GetType() == typeof(MissionCard))
                {
                    outMissions.Add(Converter_Event.ApplyJSON(newObj as MissionCard, inJSON));
                }
                else if (newObj.GetType() == typeof(CutsceneCard))
                {
                    outCutscenes.Add(Converter_Cutscene.ApplyJSON(newObj as CutsceneCard, inJSON));
                }
                else if (newObj.GetType() == typeof(DriverCard))
                {
                    outDrivers.Add(Converter_Driver.ApplyJSON(newObj as DriverCard, inJSON));
                }
                else if (typeof(MadCard).IsAssignableFrom(newObj.GetType()))
                {
                    // StoreJSON's return value, not newObj itself, is what gets added.
                    outCards.Add((newObj as MadCard).StoreJSON(inJSON));
                }
            }
            catch (Exception ex)
            {
                Debug.Log($"<color=red>JSON ERROR #2b</color> for type {newObj.GetType()} {ex.Message}");
                Mod_Manager.AddToLog($"  X JSON READ ERROR for type {newObj.GetType()}: {ex.Message}");
            }
        }
    }

    /// <summary>
    /// If the container cannot be parsed, the error is logged and nothing from this file is added
    /// to any list.
    /// </summary>
    private static void Convert_ToJsonContainer(string inJSON, ref List<MadCard> outCards, ref List<EventCard> outEvents, ref List<MissionCard> outMissions, ref List<CutsceneCard> outCutscenes, ref List<DriverCard> outDrivers)
    {
        var container = new MadCardJSONContainer();
        try
        {
            JsonUtility.FromJsonOverwrite(inJSON, container);
        }
        catch (Exception ex)
        {
            Debug.Log($"<color=red>JSON ERROR #1</color> Could not read: \n{inJSON}\n\n{ex}");
            return;
        }
        // The deserialized MadCards are gathered only to learn their runtime types; the objects
        // themselves are discarded afterwards.
        List<MadCard> everythingRaw = new List<MadCard>();
        everythingRaw.AddRange(container.Animations);
        everythingRaw.AddRange(container.VoiceSet);
        everythingRaw.AddRange(container.SoundPack);
        everythingRaw.AddRange(container.SkillGroup);
        everythingRaw.AddRange(container.Swatch);
        everythingRaw.AddRange(container.Skin);
        everythingRaw.AddRange(container.Chatter);
        everythingRaw.AddRange(container.DoT);
        everythingRaw.AddRange(container.VisualStockpile);
        everythingRaw.AddRange(container.AnimationProfile);
        everythingRaw.AddRange(container.Corpus);
        everythingRaw.AddRange(container.Execution);
        everythingRaw.AddRange(container.Explosion);
        everythingRaw.AddRange(container.Item);
        everythingRaw.AddRange(container.Melee);
        everythingRaw.AddRange(container.Armor);
        everythingRaw.AddRange(container.Ammo);
        everythingRaw.AddRange(container.Addon);
        everythingRaw.AddRange(container.Thrown);
        everythingRaw.AddRange(container.AddonGroup);
        everythingRaw.AddRange(container.Ranged);
        everythingRaw.AddRange(container.Keycard);
        everythingRaw.AddRange(container.Character);
        everythingRaw.AddRange(container.Loadout);
        everythingRaw.AddRange(container.Wardrobe);
        everythingRaw.AddRange(container.Origin);
        everythingRaw.AddRange(container.Stage_Arena);
        everythingRaw.AddRange(container.Stage_Story);
        everythingRaw.AddRange(container.Stage_Custom);
        everythingRaw.AddRange(container.Campaign);
        everythingRaw.AddRange(container.Gang);
        everythingRaw.AddRange(container.Stage_Dungeon);
        everythingRaw.AddRange(container.Dungeon);
        // A set makes each type's array be located once, however many entries it has.
        HashSet<Type> hashSet = new HashSet<Type>();
        for (int i = 0; i < everythingRaw.Count; i++)
        {
            hashSet.Add(everythingRaw[i].GetType());
        }
        foreach (Type item in hashSet)
        {
            // The array key is the type name without the prefix; MadCard_Melee, for example, is
            // searched as "Melee" in quotes.
            string text = item.ToString().Replace("MadCard_", "");
            int num = 0;
            // The sequence that must follow the key: a colon, then an opening bracket, with only
            // spaces and tabs allowed before each.
            string[] array = new string[2] { ":", "[" };
            // For each match of the quoted key, num moves just past its closing quote and then
            // tries to match the colon and the bracket. On success, num stays on the bracket. On a
            // mismatch, num steps one character forward and the search resumes. For "Melee": [ the
            // colon and bracket both match; for "Melee", the comma fails and the search continues.
            while (inJSON.Length > num)
            {
                int found = inJSON.IndexOf("\"" + text + "\"", num);
                if (found == -1)
                {
                    // Setting num to the length marks that no array was found, so the check below
                    // skips this type.
                    num = inJSON.Length;
                    break;
                }
                num = found + text.Length + 2;
                bool flag = false;
                string[] array2 = array;
                foreach (string text2 in array2)
                {
                    while (num < inJSON.Length && (inJSON.Substring(num, 1) == " " || inJSON.Substring(num, 1) == "\t"))
                    {
                        num++;
                    }
                    if (num < inJSON.Length && inJSON.Substring(num, 1) == text2)
                    {
                        if (text2 == array[array.Length - 1])
                        {
                            flag = true;
                            break;
                        }
                        num++;
                        continue;
                    }
                    num++;
                    break;
                }
                if (flag)
                {
                    break;
                }
            }
            if (num == inJSON.Length)
            {
                continue;
            }
            // Extracts the bracketed array text that starts at the found bracket; a null result
            // skips this type.
            string textPart = TextFormatter.GetTextPart(inJSON, num, out var _, "[", "]");
            if (textPart == null)
            {
                continue;
            }
            // Each brace-delimited object inside the array becomes a fresh instance of the type
            // with its raw JSON stored.
            List<string> allTextParts = TextFormatter.GetAllTextParts(textPart, "{", "}");
            foreach (string item2 in allTextParts)
            {
                if (CreateObjectFromType(item, out var newObj))
                {
                    outCards.Add((newObj as MadCard).StoreJSON(item2));
                }
            }
        }
        // These kinds are taken as deserialized, without the ApplyJSON step that .txt files go
        // through.
        outEvents.AddRange(container.Event);
        outMissions.AddRange(container.Mission);
        outCutscenes.AddRange(container.Cutscene);
        outDrivers.AddRange(container.Driver);
    }

    /// <summary>
    /// Joins the mod folder and the subfolder with a backslash, then hands the path to
    /// Saves_Manager.ReturnDirectory.
    /// </summary>
    public static DirectoryInfo ReturnModDirectory(string inSubFolder)
    {
        return Saves_Manager.ReturnDirectory(Mod_Manager.ModDirectory + "\\" + inSubFolder);
    }

    /// <summary>
    /// Replaces any existing file content (append is false). The method returns true only after the
    /// write, and any exception is logged and yields false.
    /// </summary>
    public static bool SaveFile(string inPath, string inContents)
    {
        try
        {
            using (StreamWriter streamWriter = new StreamWriter(inPath, append: false))
            {
                streamWriter.Write(inContents);
                Debug.Log("<color=#BBFFBB>Write Success!</color> <color=grey>" + inPath + "</color>");
                return true;
            }
        }
        catch (Exception ex)
        {
            Debug.Log("<color=red>LOAD ERROR</color> Could not read: " + ex);
        }
        return false;
    }

    /// <summary>
    /// Reads the whole file as one string. On any exception, outContents stays null and the method
    /// returns false.
    /// </summary>
    public static bool LoadFile(string inPath, out string outContents)
    {
        outContents = null;
        try
        {
            using (StreamReader streamReader = new StreamReader(inPath))
            {
                outContents = streamReader.ReadToEnd();
                return true;
            }
        }
        catch (Exception ex)
        {
            Debug.Log("<color=red>READ ERROR</color> Could not read: " + ex);
        }
        return false;
    }
}
