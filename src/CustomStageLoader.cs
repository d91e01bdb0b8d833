/*
 * Stages a modded scene so it can be converted before it runs. CheckForModdedScene records the
 * scene name, PreInit moves every root object under a disabled holder and collects their RoomObj
 * components, Awake runs cleanup, scene rules and the marker and proxy converters on those roots,
 * and LoadComplete re-enables the holder, unparents each room's created object and destroys the
 * holder. The static fields carry this state between calls. Conversion in Awake happens only if
 * PreInit ran first and the holder still exists.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class CustomStageLoader : MonoBehaviour
{
    public static string ModdedScene;
    /// <summary>
    /// Guards PreInit so repeat calls do nothing until CheckForModdedScene clears it for the next
    /// scene.
    /// </summary>
    public static bool RanPreInit = false;

    public static Transform TEMP_RoomStagingParent;
    private static GameObject[] RootObjects;
    private static HashSet<RoomObj> FoundRooms;
    /// <summary>
    /// True from PreInit until the holder is destroyed in LoadComplete, since Unity's != treats a
    /// destroyed object as null.
    /// </summary>
    private static bool AmModdedScene => TEMP_RoomStagingParent != null;

    public static void CheckForModdedScene(string inScene)
    {
        // Null when Mod_Manager reports no custom scene for this name.
        ModdedScene = (Mod_Manager.HaveCustomScene(inScene)) ? inScene : null;
        RanPreInit = false;
    }
    public static void PreInit()
    {
        if (RanPreInit )
        {
            return;
        }

        Debug.LogWarning("                <color=white>=== <color=#DDDD99>PRE-CONVERTING CUSTOM STAGE</color> ===</color>   <color=grey>(" + ModdedScene + ")</color>");

        RanPreInit = true;
        RootObjects = SceneManager.GetActiveScene().GetRootGameObjects();
        FoundRooms = new HashSet<RoomObj>();

        TEMP_RoomStagingParent = new GameObject("DISABLED ROOM HOLDER").transform;
        // The holder is disabled before anything is moved into it, so every reparented root stays
        // inactive in the hierarchy until LoadComplete.
        TEMP_RoomStagingParent.gameObject.SetActive(false);

        foreach (var o in RootObjects)
        {
            // RootObjects was read before the holder was created, so the holder itself is not in
            // the array.
            if (o != TEMP_RoomStagingParent)
            {
                // A root without a RoomObj adds null to the set, and LoadComplete skips null
                // entries.
                FoundRooms.Add(o.GetComponent<RoomObj>());
                o.transform.SetParent(TEMP_RoomStagingParent);
            }              
        }
    }
    private void Awake()
    {
        if (AmModdedScene)
        {
            Debug.LogWarning("                <color=white>=== <color=#FFFFAA>CONVERTING CUSTOM STAGE</color> ===</color>   <color=grey>(" + ModdedScene + ")</color>  <color=white>" + (RootObjects != null ? RootObjects.Length.ToString() : "NULL") + "</color> Root Objects");

            ClearExtraAssets();
            // All scans run before any conversion, proxies convert before markers, and both
            // converters end only after both have converted.
            ApplySceneRules(RootObjects);
            Converter_Marker.RunScan(RootObjects);
            Converter_Proxy.RunScan(RootObjects);
            Converter_Proxy.RunConversion();
            Converter_Marker.RunConversion();
            Converter_Marker.EndConversion();
            Converter_Proxy.EndConversion();

            Debug.LogWarning("                <color=white>=== <color=#FFFFAA>PROXIES/MARKERS APPLIED</color> ===</color> ");
        }

        // Cleared on every Awake, including when no conversion ran.
        ModdedScene = "";
    }

    static void ClearExtraAssets()
    {
        foreach (var o in RootObjects)
        {
            var rootCam = o.GetComponent<Camera>();
            // Destroys a root that has a Light, or a Camera with neither Cam_Main nor Cam_UI.
            if (o.GetComponent<Light>() || (rootCam && !rootCam.GetComponent<Cam_Main>() && !rootCam.GetComponent<Cam_UI>()))
                Destroy(o);
        }

        // These passes match only objects with no parent; the staged roots are now children of the
        // holder.
        foreach (var lightObj in GameObject.FindObjectsOfType<Light>())
            if (lightObj.transform.parent == null)
                Destroy(lightObj.gameObject);

        foreach (var camObj in GameObject.FindObjectsOfType<Camera>())
            if (camObj.transform.parent == null && !camObj.GetComponent<Cam_Main>() && !camObj.GetComponent<Cam_UI>())
                Destroy(camObj.gameObject);
    }
    static void ApplySceneRules(GameObject[] inRootObjs)
    {
        Event_Manager EM = GameObject.FindObjectOfType<Event_Manager>();
        if (!EM) { Debug.LogError(" ERROR!!  Could not find Event_Manager during Scene Conversion!"); return; }

        SceneRules SR = null;
        foreach (var o in inRootObjs)
        {
            // The first root carrying SceneRules wins; any later ones are ignored.
            SR = o.GetComponent<SceneRules>();
            if (SR)
                break;
        }
        if (!SR)
            return;

        // Event names with no matching converted event are skipped without a log.
        foreach (var s in SR.EventCards)
            if (Converter_Event.HaveEvent(s))
                EM.RegisterEvent(Converter_Event.ReturnEvent(s));

        // The SceneRules object is destroyed once its events are registered.
        Destroy(SR.gameObject);
    }
    public static void LoadComplete()
    {
        ModTestTools.CheckCreateModTestTools();
        if (!AmModdedScene)
            return;

        // Reactivating the holder makes all staged roots active together.
        TEMP_RoomStagingParent.gameObject.SetActive(true);

        // Created objects are moved to the scene root first, because destroying the holder also
        // destroys its children.
        foreach (var r in FoundRooms)
            if (r != null && r.CreatedObject)
                r.CreatedObject.transform.SetParent(null);

        RootObjects = null;
        FoundRooms = null;
        Destroy(TEMP_RoomStagingParent.gameObject);

        // Checked again after cleanup, so the modded path calls it twice.
        ModTestTools.CheckCreateModTestTools();
    }
}
