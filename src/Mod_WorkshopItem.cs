using System.Collections.Generic;
using System.IO;
using Steamworks;

///A container class for mod information and loaded-in Mod Objects.
public class ModItem
{
    #region Properties
    /// <summary>
    /// A message to show on the Mods list in the Title.
    /// </summary>
    public string Name;
    /// <summary>
    /// The longer description to fit into the grayish Subscribable area.
    /// </summary>
    public string Description;
    /// <summary>
    /// A message to show under the item as it's clicked.
    /// Displays with the word By in front of it.
    /// </summary>
    public string Author;
    /// <summary>
    /// The labels for this mod.  Each is shown as a small colorful tab.
    /// </summary>
    public string[] Tags;
    /// <summary>
    /// PublisedFileIDs for any Mods that this depends on.
    /// </summary>
    public ulong[] Dependencies;
    /// <summary>
    /// A local flag for whether this mod is enabled for this game session.
    /// </summary>
    [System.NonSerialized]
    public bool AmEnabled;
    /// <summary>
    /// Cache of objects from the Unity asset bundle.
    /// </summary>
    [System.NonSerialized]
    public List<UnityEngine.Object> MyObjs;
    /// <summary>
    /// Cache of any custom Scene mappings associated with this mod.
    /// </summary>
    [System.NonSerialized]
    public List<ModScene> MyScenes;
    /// <summary>
    /// Cache of CardDatas from the custom cards in this mod.
    /// </summary>
    [System.NonSerialized]
    public List<MadCard> MyCards;
    /// <summary>
    /// Cache of CardDatas from the custom Event Cards in this mod.
    /// </summary>
    [System.NonSerialized]
    public List<EventCard> MyEvents;
    /// <summary>
    /// Cache of CardDatas from the custom Cutscene Cards in this mod.
    /// </summary>
    [System.NonSerialized]
    public List<CutsceneCard> MyCutscenes;
    /// <summary>
    /// Cache of CardDatas from the custom Driver Cards in this mod.
    /// </summary>
    [System.NonSerialized]
    public List<DriverCard> MyDrivers;
    /// <summary>
    /// Cache of CardDatas from the custom Missions in this mod.
    /// </summary>
    [System.NonSerialized]
    public List<MissionCard> MyMissions;
    /// <summary>
    /// Property with the path this Mod is loaded from.
    /// When viewing WorkshopItems, this one holds, possibly empty or non-existent,
    /// folder to see if a local copy is downloaded.
    /// </summary>
    [System.NonSerialized]
    public DirectoryInfo Directory;
    /// <summary>
    /// PublishedFileIDs of any dependencies, as Steamworks PublishedFileId_t values.
    /// </summary>
    [System.NonSerialized]
    public PublishedFileId_t[] DependencyIDs
        ;
    /// <summary>
    /// A flag for whether something has made the mod fail.
    /// These mods cannot be activated.
    /// </summary>
    public bool AssetBundlesFailed;
    #endregion

    #region Methods

    /// <summary>
    /// An override to easily track which mods are from workshop or local files,
    /// because they must be handled differently occasionally.
    /// </summary>
    public virtual bool AmWorkshop { get { return false; } }

    /// <summary>
    /// Utility to cast array of metadata tags into a nicely formatted string with commas.
    /// If no valid tags, shows a grayish "No Tags" message, or nothing.
    /// </summary>
    /// <param name="blankIfEmpty">Whether to output a gray text message of no tags, or empty strings.</param>
    /// <returns>The string representation of the tags.</returns>
    public string ReturnTagString(bool blankIfEmpty)
    {
        // A null Tags array falls through to the same result as an array holding only blank
        // entries.
        if (Tags != null)
        {
            // The list is a copy, so removing blanks never alters the Tags array itself.
            List<string> tagList = new List<string>(Tags);
            // Only null and "" are dropped, so whitespace-only tags still appear in the output.
            tagList.RemoveAll(delegate (string o) { return (o == null || o == ""); });
            if (tagList.Count > 0)
            {
                // Example: {"Cars", "", null, "Maps"} gives "Cars, Maps".
                return string.Join(", ", tagList);
            }
        }
        // This is Unity rich text and only shows as gray where rich text is rendered.
        if (!blankIfEmpty) return "<color=#777777>No Tags</color>";
        return "";
    }

    /// <summary>
    /// Basic getter for whether the Mod holds no cards, objects, scenes, events, cutscenes, drivers or missions.
    /// </summary>
    /// <returns>Whether the mod is truly empty.</returns>
    public bool AmEmptyMod()
    {
        // Throws if a content list is still null, so call it only after those caches exist.
        return ((MyCards).Count + (MyObjs).Count + MyScenes.Count + MyEvents.Count + MyCutscenes.Count + MyDrivers.Count + MyMissions.Count == 0);
    }

    #endregion
}

/// <summary>
/// All the Steam fields here are NonSerialized, so they are filled at runtime and never read back
/// from saved data.
/// </summary>
public class WorkshopItem : ModItem
{
    #region Properties

    [System.NonSerialized]
    public CSteamID SteamID;
    [System.NonSerialized]
    public string PreviewURL;
    [System.NonSerialized]
    public PublishedFileId_t ID;
    [System.NonSerialized]
    public ERemoteStoragePublishedFileVisibility Visibility;
    [System.NonSerialized]
    public string MetaData;
    [System.NonSerialized]
    public SteamUGCDetails_t Details_Storage;

    #endregion

    #region Methods

    /// <summary>
    /// An override to easily track which mods are from workshop or local files,
    /// because they must be handled differently occasionally.
    /// </summary>
    public override bool AmWorkshop { get { return true; } }

    #endregion
}

/// <summary>
/// Maps one scene path to the .SOBJ bundle it was found in.
/// </summary>
public class ModScene
{
    public string Path;
    public string LinkedBundle;

    /// <summary>
    /// Constructor method for the mod scene object.
    /// </summary>
    /// <param name="inPath">The directory-based path to the scene, as required by SceneManager.</param>
    /// <param name="inBundle">The name of the .SOBJ asset bundle the scene is stored in.</param>
    public ModScene(string inPath, string inBundle)
    {
        Path = inPath;
        LinkedBundle = inBundle;
        // Logs on construction, so scenes that ApplyScene later rejects are still logged.
        UnityEngine.Debug.Log("<color=#7799FF> + CUSTOM SCENE </color><color=white>" + Path + "</color> from <color=white>" + LinkedBundle + "</color>");
    }

    /// <summary>
    /// Adds the scene into Mod_Manager's Library_ScenesWithBundleNames collection,
    /// using the Path as the key and LinkedBundle as the value.
    /// Does not load the scene or test it.
    /// </summary>
    /// <returns>Whether the scene was added successfully.</returns>
    public bool ApplyScene()
    {
        // The first bundle to register a path keeps it. Later duplicates are reported to the Unity
        // console and the mod log, and the existing mapping stays unchanged.
        if (Mod_Manager.Library_ScenesWithBundleNames.ContainsKey(Path))
        {
            UnityEngine.Debug.LogError("ERROR!  Scene \"" + Path + "\" from .SOBJ \"" + LinkedBundle + "\" cannot be registered! Already registered by .SOBJ \"" + Mod_Manager.Library_ScenesWithBundleNames[Path] + "\"!");
            Mod_Manager.AddToLog("  ! ERROR: Scene \"" + Path + "\" from .SOBJ \"" + LinkedBundle + "\" cannot be registered! Already registered by .SOBJ \"" + Mod_Manager.Library_ScenesWithBundleNames[Path] + "\"!", Mod_Manager.LogType.Standard);
            return false;
        }
        // This check keeps Dictionary.Add from throwing on a duplicate key.
        Mod_Manager.Library_ScenesWithBundleNames.Add(Path, LinkedBundle);
        return true;
    }

    /// <summary>
    /// A little trimming and clarification utility for scene path names.
    /// Use for mod-spawnable checkboxes, or anything else that needs the names to be clean.
    /// </summary>
    /// <param name="inPath">A string scene path that should be trimmed.
    /// If passed a bundle name, that is also gracefully handled.</param>
    /// <returns>A processed string that will (hopefully) not produce stranger-to-visit Playgrounds.</returns>
    public static string ConvertPathToDisplay(string inPath)
    {
        // "_PG.unity" must be removed before ".unity", or a trailing "_PG" would survive and
        // become " PG". Example: "Assets/Maps/Big_Yard_PG.unity" becomes "Big Yard". A null path
        // throws.
        inPath = inPath.Replace("_PG.unity", "").Replace(".unity", "");
        // With no slash, LastIndexOf gives -1, so the start is 0 and the whole string is kept.
        // This is how bundle names pass through.
        inPath = inPath.Substring(inPath.LastIndexOf("/") + 1);
        // Underscores are replaced only after the folders are cut off.
        inPath = inPath.Replace("_", " ");
        return inPath;
    }
}
