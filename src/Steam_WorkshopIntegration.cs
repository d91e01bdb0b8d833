/*
 * Scans the user's subscribed Steam Workshop items, builds a WorkshopItem for each installed one,
 * fills in details from a Steam query, and then loads each mod's assets. Progress is reported to a
 * loading screen throughout. Awake registers the component as currentIntegrator and starts the mod
 * preload. The static helpers that use currentIntegrator skip their UI work while it is null.
 * LoadItems reads local install folders and info files, waits for the query callback only when
 * loadAsync is set, and then hands every collected item to AssetBundle_Handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using Steamworks;

/// <summary>
/// Loads and handles Workshop files
/// </summary>
public class Steam_WorkshopIntegration : MonoBehaviour
{
    /// <summary>
    /// Holds the instance that last ran Awake. The static helpers check it before touching any UI.
    /// </summary>
    public static Steam_WorkshopIntegration currentIntegrator;
    public Text Txt_TotalMods, Txt_Progress, Txt_ObjCt, Txt_SceneCt, Txt_FailCt;
    public UI_Ref_Storage Prefab_ModEntry;
    /// <summary>
    /// Static and shared. LoadItems clears and refills it, and the query callback looks items up in
    /// it by ID.
    /// </summary>
    public static List<WorkshopItem> AllMods_Workshop = new List<WorkshopItem>();
    /// <summary>
    /// This prefix must match the literal string that SetIconText_Success removes, because that
    /// method builds its own copy rather than using this field.
    /// </summary>
    public static readonly string LOADINGTEXT = "<color=red>" + "LOADING:" + "</color>" + " ";
    public Image Img_Blackout;
    int TotalObjs, TotalScenes, TotalFais;
    /// <summary>
    /// The entry created most recently. AddToText appends to it, and CreateIcon sets it back to the
    /// template colour when a newer entry arrives.
    /// </summary>
    private UI_Ref_Storage newestTextObj;

    private void Awake()
    {
        currentIntegrator = this;

        // Hides the template entry that CreateIcon clones.
        Prefab_ModEntry.gameObject.SetActive(false);
        TotalObjs = TotalScenes = TotalFais = 0;
        Txt_ObjCt.text = Txt_SceneCt.text = Txt_FailCt.text = "<color=grey>0</color>";
        // The preload coroutine runs on this component, so destroying or deactivating this object
        // stops it.
        StartCoroutine(Mod_Manager.AsyncPreloadAllMods());
    }

    /// <summary>
    /// The counters start at zero in Awake and only ever increase. Each call also refreshes its
    /// label.
    /// </summary>
    public static void AddObj()
    {
        if (currentIntegrator)
        {
            currentIntegrator.TotalObjs++;
            currentIntegrator.Txt_ObjCt.text = currentIntegrator.TotalObjs.ToString();
        }
    }
    public static void AddScene()
    {
        if (currentIntegrator)
        {
            currentIntegrator.TotalScenes++;
            currentIntegrator.Txt_SceneCt.text = currentIntegrator.TotalScenes.ToString();
        }
    }
    public static void AddFail()
    {
        if (currentIntegrator)
        {
            currentIntegrator.TotalFais++;
            currentIntegrator.Txt_FailCt.text = currentIntegrator.TotalFais.ToString();
        }
    }
    public static void AddToText(string s)
    {
        if (currentIntegrator)
        {
            currentIntegrator.newestTextObj.Text[0].text += s;
        }
    }

    
    /// <summary>
    /// The red LOADING prefix marks the entry as in progress until SetIconText_Success swaps it for
    /// the elapsed time.
    /// </summary>
    public static Text UI_CreateIcon_Loading(ModItem inMod)
    {
        return UI_CreateIcon(LOADINGTEXT + inMod.Name + " ");
    }
        
    public static Text UI_CreateIcon(string inText)
    {
        if (currentIntegrator)
        {
            return currentIntegrator.CreateIcon(inText).Text[0];
        }
        else
        {
            return null;
        }
    }
    /// <summary>
    /// Each new entry becomes the first child of its parent and is shown in white, while the
    /// previous entry returns to the template colour. ForceUpdateCanvases rebuilds the layout right
    /// away instead of waiting for the end of the frame.
    /// </summary>
    UI_Ref_Storage CreateIcon(string inText)
    {
        if (newestTextObj)
        {
            newestTextObj.Text[0].color = Prefab_ModEntry.Text[0].color;
        }
        newestTextObj = Instantiate(Prefab_ModEntry);
        UI_Ref_Storage.MatchNewToOriginal(newestTextObj.transform, Prefab_ModEntry.transform);
        newestTextObj.transform.SetSiblingIndex(0);
        newestTextObj.Text[0].color = Color.white;
        newestTextObj.Text[0].text = inText;
        Canvas.ForceUpdateCanvases();

        return newestTextObj;
    }

    public static void SetIconText_Fail(Text inText)
    {
        // The icon helpers return null when no integrator exists, so a null Text here is simply
        // ignored.
        if (!inText)
        { return; }

        inText.text += "<color=red>!! FAILED !! </color>";
        Canvas.ForceUpdateCanvases();
    }
    public static void SetIconText_Success(Text inText, TimeSpan inTime)
    {
        if (!inText)
        { return; }
        // Prepends the elapsed seconds, passed through PriteVan.Round2Decimal, in white at size
        // 16, and strips the red LOADING prefix. For example, a loading entry for Foo becomes
        // "[<seconds> s] Foo ".
        inText.text = "<size=16>" + "[<color=white>" + PriteVan.Round2Decimal((float)inTime.TotalSeconds, 2) + " s" + "</color>]" + "</size>" + " " + inText.text.Replace("<color=red>" + "LOADING:" + "</color>" + " ", "");
        Canvas.ForceUpdateCanvases();
    }
    public static void UI_UpdateTotalMods(int inCount, int inTotal)
    {
        if (currentIntegrator)
        {
            currentIntegrator.Txt_TotalMods.text = inCount + "/" + inTotal.ToString();
            Canvas.ForceUpdateCanvases();
        }
    }
    public static void UI_SetProgressText(string inText)
    {
        if (currentIntegrator)
        {
            currentIntegrator.Txt_Progress.text = inText;
            Canvas.ForceUpdateCanvases();
        }
    }

    #region Main Workshop Item Loading
    /// <summary>
    /// Loads ALL Workshop Items, and technically does it Async, as well.
    /// </summary>
    /// <param name="loadAsync"></param>
    /// <returns></returns>
    public static IEnumerator LoadItems(bool loadAsync = false)
    {
        // Without an initialized Steam API, the coroutine ends before clearing AllMods_Workshop,
        // so the list keeps whatever an earlier scan left in it.
        if (!SteamManager.Initialized)
        { yield break; }
        
        AllMods_Workshop.Clear();

        UI_SetProgressText("Finding Workshop Items");

        Debug.Log("<color=#FFBB88>    > > > FINDING </color> <color=#2288FF>STEAM WORKSHOP DOWNLOADS</color>");
        Mod_Manager.AddToLog("\nScanning for Steam Workshop Mods...", Mod_Manager.LogType.Standard);

        // The subscription count sets the array size. GetSubscribedItems returns how many entries
        // it actually filled, and that number drives the loop.
        PublishedFileId_t[] SubbedItems = new PublishedFileId_t[SteamUGC.GetNumSubscribedItems()];
        uint TotalItems = SteamUGC.GetSubscribedItems(SubbedItems, (uint)SubbedItems.Length);

        // With no subscriptions, the coroutine ends before the query and asset-loading steps.
        if (TotalItems == 0)
        {
            Mod_Manager.AddToLog("[ No Workshop Mods Found ]", Mod_Manager.LogType.Standard);
            UI_CreateIcon("<color=#DDDDDD>" + "[ NO WORKSHOP ITEMS FOUND ]" + "</color>" + "\n");

            yield break;
        }

        UI_UpdateTotalMods(0, (int)TotalItems);
        UI_CreateIcon("<color=#FFAAEE>" + "[ WORKSHOP ITEMS ]" + "</color>" + "\n");

        #region find Workshop Items
        for (uint i = 0; i < TotalItems; i++)
        {
            System.DateTime timeStart_File = System.DateTime.Now;

            ulong sizeOnDisk;
            string installedContentFolder;
            uint timeStamp;
            bool success;

            // An item that is subscribed but not installed returns false here. It is skipped
            // without a list entry or a failure count.
            success = SteamUGC.GetItemInstallInfo(SubbedItems[i], out sizeOnDisk, out installedContentFolder, 1024, out timeStamp);
            if (success)
            {
                Debug.Log("<color=white>" + "[" + SubbedItems[i] + "] " + "<color=#2288FF>" + "Workshop Item Found!" + "</color>" + " " + "[ID " + SubbedItems[i] + "] " + " Scanning for content:" + "</color>" + "<color=grey>" + " " + installedContentFolder + "</color>");
                // CreateDirectory returns a DirectoryInfo for the install folder, creating the
                // folder only if it is absent. It is used here just to list files.
                DirectoryInfo modFolder = Directory.CreateDirectory(installedContentFolder);

                #region find info.txt first thing first
                // This first pass only checks the info files and logs problems. Its parsed result
                // is discarded.
                foreach (FileInfo f in modFolder.GetFiles("info.*"))
                {
                    string infoAsJson;
                    if (Mod_Manager.CheckInfoTextAndGetJSON(f, out infoAsJson))
                    {
                        try
                        {
                            WorkshopItem infoAsMod = JsonUtility.FromJson<WorkshopItem>(infoAsJson);
                            if (infoAsMod.Name == "" || infoAsMod.Name == null || infoAsMod.Description == "" || infoAsMod.Description == null)
                            {
                                Debug.LogWarning("info.txt contains no data");
                            }
                        }
                        catch (Exception e)
                        {
                            Debug.LogError("info.txt fail in " + modFolder.Name + "\n" + e);
                            Mod_Manager.AddToLog("  > FAILED: " + modFolder.FullName + "\n" + e, Mod_Manager.LogType.Standard);
                        }
                    }
                }
                #endregion

                try
                {
                    // modInfo ends up as the last info file that parses. If none parses, a
                    // placeholder named WORKSHOP is used so the item still loads.
                    WorkshopItem modInfo = null;

                    #region This code finds the info.txt file, where the modInfo is stored
                    foreach (FileInfo f in modFolder.GetFiles("info.*"))
                    {
                        string infoAsJson;
                        if (Mod_Manager.CheckInfoTextAndGetJSON(f, out infoAsJson))
                        {
                            try
                            {
                                modInfo = JsonUtility.FromJson<WorkshopItem>(infoAsJson);
                            }
                            catch (Exception e)
                            {
                                Debug.LogError("info.txt fail in " + modFolder.Name + "\n" + e);
                                Mod_Manager.AddToLog("  > FAILED: " + modFolder.FullName + "\n" + e, Mod_Manager.LogType.Standard);
                            }
                        }
                    }
                    #endregion

                    if (modInfo == null)
                    {
                        modInfo = new WorkshopItem() { Name = "WORKSHOP", Description = "LOADING" };
                    }

                    // These fields override whatever the JSON held. ID is the key the query
                    // callback matches on later.
                    modInfo.Directory = modFolder;
                    modInfo.AmEnabled = true;
                    modInfo.ID = SubbedItems[i];
                    AllMods_Workshop.Add(modInfo);
                    Mod_Manager.AddToLog("  > FOUND: " + modFolder.FullName, Mod_Manager.LogType.Standard);

                    // A third pass copies a non-empty Name from the info file. Unlike the passes
                    // above, a parse error here goes to the outer catch, which logs the item as
                    // failed even though it has already been added to the list.
                    foreach (FileInfo f in modFolder.GetFiles("info.*"))
                    {
                        string infoAsJson;
                        if (Mod_Manager.CheckInfoTextAndGetJSON(f, out infoAsJson))
                        {
                            WorkshopItem infoAsMod = JsonUtility.FromJson<WorkshopItem>(infoAsJson);

                            if (infoAsMod.Name != null && infoAsMod.Name != "")
                            {
                                modInfo.Name = infoAsMod.Name;
                            }
                           
                        }
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError("Workshop Item Fail: " + e);
                    Mod_Manager.AddToLog("  > FAILED: " + modFolder.FullName, Mod_Manager.LogType.Standard);
                }


                // The short realtime wait after each installed item lets the UI refresh between
                // items.
                yield return new WaitForSecondsRealtime(.001f);
            }
        }
        #endregion
        

        #region Get Subscribed Workshop Item Info
        // set up the query
        UGCQueryHandle_t query = SteamUGC.CreateQueryUGCDetailsRequest(SubbedItems, (uint)SubbedItems.Length);
        // Metadata and child IDs must be requested on the query before it is sent, or the callback
        // cannot read them.
        SteamUGC.SetReturnMetadata(query, true);
        SteamUGC.SetReturnChildren(query, true);

        // request the user's subscribed items
        SteamAPICall_t handle = SteamUGC.SendQueryUGCRequest(query);

        // The callback clears loadingWorkshop when it runs, and the wait loop below polls that
        // flag.
        CallResult<SteamUGCQueryCompleted_t> m_SteamUGCQueryCompleted = CallResult<SteamUGCQueryCompleted_t>.Create();
        bool loadingWorkshop = true;
        m_SteamUGCQueryCompleted.Set(handle, (param, ioFailure) =>
        {
            if (!ioFailure && param.m_eResult == EResult.k_EResultOK)
            {
                // Results are indexed from 0 to the returned count within the query. Each one is
                // matched to a collected item by m_nPublishedFileId.
                for (uint ID = 0; ID < param.m_unNumResultsReturned; ID++)
                {
                    SteamUGCDetails_t details;
                    SteamUGC.GetQueryUGCResult(query, ID, out details);
                    
                    string ObliviousMetaData;
                    bool got = SteamUGC.GetQueryUGCMetadata(query, ID, out ObliviousMetaData, 5000);

                    // Subscribed items that are not installed have no entry in the list, so they
                    // are logged and skipped.
                    WorkshopItem thisMod = AllMods_Workshop.Find(o => o.ID == details.m_nPublishedFileId);
                    if (thisMod == null)
                    {
                        Debug.LogError("ERROR: No Steam Workshop item matches ID <color=red>" + details.m_nPublishedFileId + "</color>! (Mod named " + details.m_rgchTitle + ")");
                        continue;
                    }

                    SteamFriends.RequestUserInformation((CSteamID)details.m_ulSteamIDOwner, true);
                    // Steam's title replaces any name taken from the info files and the
                    // placeholder.
                    thisMod.Name = details.m_rgchTitle;
                    thisMod.SteamID = (CSteamID)details.m_ulSteamIDOwner;
                    // Author starts as the SteamID's text form and is replaced by the persona name
                    // once that name is known.
                    thisMod.Author = thisMod.SteamID.ToString();
                    thisMod.Description = details.m_rgchDescription;
                    thisMod.Tags = details.m_rgchTags.Split(',');
                    thisMod.Visibility = details.m_eVisibility;
                    thisMod.MetaData = ObliviousMetaData;
                    thisMod.Details_Storage = details;
                    SteamUGC.GetQueryUGCPreviewURL(query, ID, out thisMod.PreviewURL, 1000);

                    // RequestUserInformation returns true when the persona name still has to be
                    // fetched. The PersonaStateChange callback then fills in Author for the
                    // matching SteamID.
                    if (SteamFriends.RequestUserInformation(thisMod.SteamID, true))
                    {
                        Callback<PersonaStateChange_t> personaChange = Callback<PersonaStateChange_t>.Create(cb =>
                        {
                            if (thisMod.SteamID == (CSteamID)cb.m_ulSteamID)
                                thisMod.Author = SteamFriends.GetFriendPersonaName(thisMod.SteamID);
                        });
                    }
                    else
                    {
                        //Name was already cached locally
                        thisMod.Author = SteamFriends.GetFriendPersonaName(thisMod.SteamID);
                    }

                    // Grab dependencies
                    var dependencyArray = new PublishedFileId_t[details.m_unNumChildren];
                    // The array is sized from m_unNumChildren, so every dependency ID fits.
                    SteamUGC.GetQueryUGCChildren(query, ID, dependencyArray, details.m_unNumChildren);
                    thisMod.DependencyIDs = dependencyArray;
                }
            }
            // The query is released and the flag cleared whether the request succeeded or failed,
            // so the wait loop always ends once the callback runs.
            SteamUGC.ReleaseQueryUGCRequest(query);
            loadingWorkshop = false;
        });
        // Without loadAsync there is no wait, so the query details may arrive after asset loading
        // has begun.
        while (loadingWorkshop && loadAsync)
        { yield return new WaitForFixedUpdate(); }



        #endregion

        for (int i = 0; i < AllMods_Workshop.Count; i ++)
        {
            // In async mode, yielding the IEnumerator lets Unity run it as a nested coroutine. In
            // sync mode, MoveNext drives it by hand within the current frame.
            IEnumerator modAssets = AssetBundle_Handler.FindAllModAssets(AllMods_Workshop[i], loadAsync);
            if (loadAsync)
            {
                yield return modAssets;
            }
            else
            {
                while (modAssets.MoveNext()) { }
            }
            // The progress label counts items whose assets have been processed, so it shows 3/5
            // after the third of five.
            UI_UpdateTotalMods(i + 1, AllMods_Workshop.Count);
        }
    }
    #endregion
}
