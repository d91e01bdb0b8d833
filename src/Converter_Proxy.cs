/*
 * Turns proxy components placed in the editor into working game objects, in three steps that must
 * run in order. RunScan gathers every ProxyObj under the given roots, including inactive ones,
 * into the shared ScannedProxies list and sorts it so RoomObj proxies come first. RunConversion
 * dispatches each proxy by runtime type. A ReplaceProxy overload instantiates a library prefab
 * beside the proxy, while a ConvertCustomObj overload adds the real component onto the proxy's own
 * GameObject. Either way, the result is stored in the proxy's CreatedObject. EndConversion then
 * runs FinalizeProxy on each entry to wire up links that need every conversion done, re-home
 * leftover children, destroy the proxies and empty the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scan state lives in static fields shared by all calls. RunScan only appends to the list and only
/// EndConversion clears it, so one scan, convert and finalize cycle has to complete before the next
/// scan begins.
/// </summary>
public static class Converter_Proxy
{
    /// <summary>
    /// Proxies found by RunScan, held in conversion order. The list is read by RunConversion and
    /// EndConversion and emptied at the end of EndConversion.
    /// </summary>
    static List<ProxyObj> ScannedProxies = new List<ProxyObj>();
    /// <summary>
    /// Sort keys are looked up by exact runtime type, and lower values convert earlier. Any type
    /// not listed gets 1000, so RoomObj at -100 converts first. That lets a room move its children
    /// under the new Room_Main before a playground among those children searches its parents for a
    /// Room_Main.
    /// </summary>
    static Dictionary<Type, int> SortPriorities = new Dictionary<Type, int>()
    {
        { typeof(RoomObj), -100 },
    };



    /// <summary>
    /// Passing true to GetComponentsInChildren also collects proxies on inactive objects. Disabled
    /// proxies are therefore converted too, and SetCoreValues carries their inactive state over to
    /// the replacement.
    /// </summary>
    public static void RunScan(GameObject[] inRootObjs)
    {
        //Gather all ProxyObj objects
        foreach (GameObject g in inRootObjs)
        {
            //Execution
            ScannedProxies.AddRange(g.GetComponentsInChildren<ProxyObj>(true));
        }

        // Sort by priority:
        ScannedProxies.Sort(delegate(ProxyObj a, ProxyObj b)
        {
            // The lookup matches the exact type, not inheritance, so a class derived from RoomObj
            // is not found in the table and gets 1000. List.Sort is not a stable sort, so proxies
            // with equal priority may not keep their scan order.
            int aPriority = ReturnSortPriority(a.GetType());
            int bPriority = ReturnSortPriority(b.GetType());
            // Example: a RoomObj (-100) compared with a door proxy (1000) gives a negative result,
            // so the room sorts ahead of the door.
            return aPriority.CompareTo(bPriority);
        });
    }

    /// <summary>
    /// Each proxy converts inside its own try/catch. An exception logs an error naming the proxy
    /// and the loop moves on to the next one. The failed proxy stays in the list, so EndConversion
    /// still finalizes and destroys it.
    /// </summary>
    public static void RunConversion()
    {
        //Declaration
        string listString = "";

        //For all converted objects...
        foreach (ProxyObj p in ScannedProxies)
        {
            //Convert to objects
            try
            {
                // A conversion that finds nothing to proxy logs its own error and returns
                // normally, so it still gets a success line below.
                ConvertToProxyObject(p);
                // This line is only added when ConvertToProxyObject returns without throwing. The
                // color tags are rich text for Unity's console.
                listString += $"  > Converting [<color=white>{p.name}</color>] as Proxy Type (<color=white>{p.GetType()}</color>)\n";
            }
            catch (Exception e) { Debug.LogError($" == PROXYOBJ ERROR == (" + ((p == null) ? "NULL OBJECT" : p.name) + ")" + e); }
        }

        //Log Conversions
        string totalText = $" >> All <color=white>Proxy</color> Conversions: [{ScannedProxies.Count}]\n{listString}";
        // The count is the whole scanned total, so it includes proxies that threw and therefore
        // have no line in the list after it.
        Debug.Log(totalText);
    }

    /// <summary>
    /// Must run after RunConversion. FinalizeProxy reads the CreatedObject of other proxies (linked
    /// doors, mutually exclusive doors, toggle targets), and those only exist once every proxy has
    /// been converted.
    /// </summary>
    public static void EndConversion()
    {
        //For all converted objects...
        foreach (ProxyObj p in ScannedProxies)
        {
            // FinalizeProxy destroys each proxy or its component, but Unity defers Object.Destroy
            // to the end of the frame. Later iterations can therefore still read CreatedObject on
            // proxies that were finalized earlier in this loop.
            FinalizeProxy(p);
        }
        // Emptying the list here matters because the next RunScan only appends to it.
        ScannedProxies.Clear();
    }



    static int ReturnSortPriority(Type inType)
    {
        // Example: typeof(RoomObj) is a key and returns -100; typeof(ProxyObj_Door) is not a key
        // and returns 1000.
        return SortPriorities.ContainsKey(inType) ? SortPriorities[inType] : 1000;
    }



    /// <summary>
    /// Dispatch uses IsAssignableFrom, so a subclass matches its base type's branch and the first
    /// matching check wins. The order of these checks therefore decides which overload handles a
    /// type that fits more than one.
    /// </summary>
    public static void ConvertToProxyObject(ProxyObj inObj)
    {
        //Convert @ Playground
        if (typeof(ProxyObj_Playground).IsAssignableFrom(inObj.GetType()))
        {
            // A playground's replacement is never stored in CreatedObject. FinalizeProxy therefore
            // skips straight to destroying the playground proxy.
            ReplaceProxy(inObj as ProxyObj_Playground);
            return;
        }

        //Convert @ Others
        MonoBehaviour replacedObj = null;
        // replacedObj stays null when none of the branches below matches the proxy's type, which
        // leads to the error further down.
        if (typeof(RoomObj).IsAssignableFrom(inObj.GetType()))
        {
            replacedObj = ReplaceProxy(inObj as RoomObj);
        }
        else if (typeof(ProxyObj_Door).IsAssignableFrom(inObj.GetType()))
        {
            replacedObj = ReplaceProxy(inObj as ProxyObj_Door);
        }
        else if (typeof(ProxyObj_Seat).IsAssignableFrom(inObj.GetType()))
        {
            replacedObj = ReplaceProxy(inObj as ProxyObj_Seat);
        }
        else if (typeof(ProxyObj_Cover).IsAssignableFrom(inObj.GetType()))
        {
            replacedObj = ReplaceProxy(inObj as ProxyObj_Cover);
        }
        else if (typeof(ProxyObj_Locker).IsAssignableFrom(inObj.GetType()))
        {
            replacedObj = ReplaceProxy(inObj as ProxyObj_Locker);
        }
        else if (typeof(ProxyObj_Interact).IsAssignableFrom(inObj.GetType()))
        {
            replacedObj = ReplaceProxy(inObj as ProxyObj_Interact);
        }
        else if (typeof(ProxyObj_Togglable).IsAssignableFrom(inObj.GetType()))
        {
            replacedObj = ReplaceProxy(inObj as ProxyObj_Togglable);
        }
        else if (typeof(CustomObj_Destructible).IsAssignableFrom(inObj.GetType()))
        {
            // Destructibles have no prefab variant and go straight to the custom converter, which
            // calls SetCoreValues itself.
            replacedObj = ConvertCustomObj(inObj as CustomObj_Destructible);
        }

        // Unity's bool conversion treats both null and destroyed objects as false. On this path
        // the proxy gets no CreatedObject, so finalization moves none of its children and only
        // destroys it.
        if (!replacedObj)
        {
            Debug.LogError($"ERROR! Cannot swap ProxyObj {inObj.name}...nothing to proxy!"); Mod_Manager.AddToLog($"  ! ERROR: ProxyObj named \"{inObj.name}\" could not find object to proxy.", Mod_Manager.LogType.Standard);
            return;
        }

        //Update references
        replacedObj.name = inObj.name;
        // During FinalizeProxy and in the swap helpers, other objects find this replacement
        // through this field. The name is copied first so the new object keeps the proxy's name.
        inObj.CreatedObject = replacedObj;
    }



    /// <summary>
    /// Shared first step of most converters. It carries the proxy's serial number onto the new
    /// object, then its enabled and active state.
    /// </summary>
    static void SetCoreValues(SceneObj inScenObj, World_Object inWO)
    {
        //Matching Data
        inWO.SerialNumber = inScenObj.SerialNumber;
        MatchEnabledAndActive(inScenObj, inWO);
    }

    /// <summary>
    /// Copies the component's enabled flag and the GameObject's own activeSelf flag, not
    /// activeInHierarchy. A proxy that is inactive only because of an inactive parent does not make
    /// its replacement inactive by itself.
    /// </summary>
    static void MatchEnabledAndActive(SceneObj inScenObj, MonoBehaviour inObj)
    {
        inObj.enabled = inScenObj.enabled;
        inObj.gameObject.SetActive(inScenObj.gameObject.activeSelf);
    }

    // # # #       Room Proxy       # # #
    static Room_Main ReplaceProxy(RoomObj inObj)
    {
        //Create object
        Room_Main myRoom = UnityEngine.Object.Instantiate(LibraryStorageList.Library.Proxy_Room, inObj.transform.position, inObj.transform.rotation, CustomStageLoader.TEMP_RoomStagingParent);

        //Carry-over stuff...
        SetCoreValues(inObj, myRoom);

        //Move Children
        List<Transform> transList = new List<Transform>();
        // Children are copied into a list first because reparenting while looping over a transform
        // would change the child set being walked. After the move the RoomObj has no children
        // left, so FinalizeProxy re-homes nothing and just destroys it.
        foreach (Transform transf in inObj.transform) { transList.Add(transf); }
        foreach (Transform transf in transList) { transf.SetParent(myRoom.transform); }

        // These fields take the objects assigned on the proxy as they are. If those objects were
        // children of the proxy, the move above has already put them under the room.
        myRoom.allCharacters = inObj.CharacterFolder;
        myRoom.allWaypoints = inObj.WaypointFolder;
        myRoom.allBackgrounds = inObj.BackgroundFolder;



        // > Object Other Name/Object Collections
        myRoom.allItems = new GameObject("Items");
        // The Items, Obstacles, Doors, Interactives and Events containers are created empty here
        // and parented under the new room, unlike the three folders above, which come from the
        // proxy.
        myRoom.allItems.transform.SetParent(myRoom.transform);

        myRoom.allObstacles = new GameObject("Obstacles");
        myRoom.allObstacles.transform.SetParent(myRoom.transform);

        myRoom.allDoors = new GameObject("Doors");
        myRoom.allDoors.transform.SetParent(myRoom.transform);

        myRoom.allInteract = new GameObject("Interactives");
        myRoom.allInteract.transform.SetParent(myRoom.transform);

        myRoom.allEvents = new GameObject("Events");
        myRoom.allEvents.transform.SetParent(myRoom.transform);


        // > Borders & Navigation
        myRoom.cameraTarget = inObj.CameraTarget;
        myRoom.startCamera = inObj.CameraPoint;

        // Each border array is an ordered pair: index 0 is the left or back border, and index 1 is
        // the right or forward border.
        myRoom.borderX = new GameObject[] { inObj.BorderLeft, inObj.BorderRight };
        myRoom.borderZ = new GameObject[] { inObj.BorderBack, inObj.BorderForward };

        // > Leeway
        myRoom.leewayPosition = inObj.Leeway_Pos;
        myRoom.leewayLookAt = inObj.Leeway_Look;
        myRoom.leewayMouse = inObj.Leeway_Mouse;



        // > Skybox & Lighting/Sound/Music
        myRoom.mySkybox = inObj.Skybox;
        myRoom.myAmbientLight = inObj.AmbientColor;
        myRoom.myAmbientSound = inObj.AmbientSound;
        myRoom.myAmbientVolume = inObj.AmbientVolume;

        // > Fog
        myRoom.myFog = inObj.FogColor;
        myRoom.fogMode = inObj.FogMode;
        myRoom.fogDensity = inObj.FogDensity;
        myRoom.fogLinearStartEnd = inObj.FogLinearStartEnd;



        // *    *    *       FLAGS / CHECKS       *    *    *

        // > Infil Exceptions
        myRoom.ForceSceneStartRoom = inObj.ForceStartingRoom;
        myRoom.disableLockout = inObj.DisableLockout_OnLeave;
        myRoom.disableLockoutEntering = inObj.DisableLockout_PrevRoom;
        myRoom.forcePrevRoomLockout = inObj.ForceLockout_PrevRoom;
        myRoom.keepRoomActiveOnLeave = inObj.SoftDeactivate;
        myRoom.notInfiltrationRoom = inObj.ArenaSafeRoom;

        // > Leave Lock
        myRoom.forceEnemyLeaveLock = inObj.LeaveLockRules == RoomObj.LeaveLock.Forced;
        // The three-way LeaveLock setting becomes two flags. Forced sets only forceEnemyLeaveLock,
        // Ignored sets only disableEnemyLeaveLock, and any other value leaves both false.
        myRoom.disableEnemyLeaveLock = inObj.LeaveLockRules == RoomObj.LeaveLock.Ignored;

        return myRoom;
    }

    // # # #       Playground Proxy       # # #
    static void ReplaceProxy(ProxyObj_Playground inObj)
    {
        //Create object
        GameObject newPlay = UnityEngine.Object.Instantiate
            (LibraryStorageList.Library.Proxy_Playground, inObj.transform.position, inObj.transform.rotation, inObj.transform.parent);

        //Search for Room parent
        Transform closestParent = inObj.transform.parent;
        // Walks up from the proxy's parent and stops at the first transform that holds a
        // Room_Main, or at the root of the hierarchy. Example: for a proxy under Shelf, under Room
        // (which has a Room_Main), under Stage, the walk stops at Room. With no Room_Main anywhere
        // above it, the walk stops at Stage.
        while (closestParent != null)
        {
            if (closestParent.parent == null || closestParent.GetComponent<Room_Main>()) { break; }
            closestParent = closestParent.parent;
        }
        // The loop can also stop at a root that has no Room_Main, so the component is fetched
        // again here and may be null.
        Room_Main rt = (closestParent != null) ? closestParent.GetComponent<Room_Main>() : null;

        //Exception
        if (!rt)
        {
            // Without an enclosing room there is no waypoint folder to receive the camera areas.
            // The new playground is discarded, and the proxy is left for FinalizeProxy to destroy.
            UnityEngine.Object.Destroy(newPlay);
            return;
        }

        //Close doors / reset playground
        Camera_Area[] areas = newPlay.GetComponentsInChildren<Camera_Area>(true);
        // Each camera area is activated, and then its parent, not the area itself, is moved under
        // the room's waypoint folder, taking the area along with it.
        foreach (Camera_Area a in areas)
        {
            Camera_Area aa = a as Camera_Area;
            aa.gameObject.SetActive(true);
            aa.transform.parent.SetParent(rt.allWaypoints.transform);
        }
        // Without the true flag, only windows on active objects are found. Each one found is shown
        // or hidden to match ApplyWindowMask.
        Window_Main[] windows = newPlay.GetComponentsInChildren<Window_Main>();
        foreach (Window_Main w in windows)
        {
            w.gameObject.SetActive(inObj.ApplyWindowMask);
        }
        // Transform.Find with a plain name searches only direct children, so the legs object must
        // sit directly under the playground's root.
        newPlay.transform.Find("PlaygroundLegs").gameObject.SetActive(inObj.ScaffoldLegs);
    }



    // # # #       Door Proxies       # # #
    static Entrance_Base ReplaceProxy(ProxyObj_Door inObj)
    {
        //Create object
        Entrance_Base newDoor;
        // Custom doors are converted in place on the proxy's own GameObject. Every other door
        // instantiates a library prefab with the proxy's position, rotation and parent.
        if (inObj.IsCustomObject())
        {
            newDoor = ConvertCustomObj(inObj as CustomObj_Door);
        }
        else
        {
            Entrance_Base proxy = null;
            // Each ProxyType selects its matching library prefab, and any value without a case
            // falls back to the standard door.
            switch (inObj.Type)
            {
                case ProxyObj_Door.ProxyType.EMPTY: proxy = LibraryStorageList.Library.Proxy_Door_EMPTY; break;
                case ProxyObj_Door.ProxyType.Standard: proxy = LibraryStorageList.Library.Proxy_Door_Standard; break;
                case ProxyObj_Door.ProxyType.Enemy: proxy = LibraryStorageList.Library.Proxy_Door_Enemy; break;
                case ProxyObj_Door.ProxyType.Side: proxy = LibraryStorageList.Library.Proxy_Door_Side; break;
                case ProxyObj_Door.ProxyType.FourthWall: proxy = LibraryStorageList.Library.Proxy_Door_FourthWall; break;
                case ProxyObj_Door.ProxyType.Swing: proxy = LibraryStorageList.Library.Proxy_Door_Swing; break;
                case ProxyObj_Door.ProxyType.Heavy: proxy = LibraryStorageList.Library.Proxy_Door_Heavy; break;
                case ProxyObj_Door.ProxyType.G03LM: proxy = LibraryStorageList.Library.Proxy_Door_G03LM; break;
                case ProxyObj_Door.ProxyType.Elevator: proxy = LibraryStorageList.Library.Proxy_Door_Elevator; break;
                case ProxyObj_Door.ProxyType.Garage: proxy = LibraryStorageList.Library.Proxy_Door_Garage; break;
                case ProxyObj_Door.ProxyType.Double: proxy = LibraryStorageList.Library.Proxy_Door_Double; break;

                case ProxyObj_Door.ProxyType.Manhole: proxy = LibraryStorageList.Library.Proxy_Door_Manhole; break;
                case ProxyObj_Door.ProxyType.FloorGrate: proxy = LibraryStorageList.Library.Proxy_Door_FloorGrate; break;
                case ProxyObj_Door.ProxyType.Fissure: proxy = LibraryStorageList.Library.Proxy_Door_Fissure; break;
                case ProxyObj_Door.ProxyType.FissureGlow: proxy = LibraryStorageList.Library.Proxy_Door_FissureGlow; break;
                case ProxyObj_Door.ProxyType.Ground: proxy = LibraryStorageList.Library.Proxy_Door_Ground; break;
                case ProxyObj_Door.ProxyType.GroundWood: proxy = LibraryStorageList.Library.Proxy_Door_GroundWood; break;
                case ProxyObj_Door.ProxyType.Vent: proxy = LibraryStorageList.Library.Proxy_Door_Vent; break;
                case ProxyObj_Door.ProxyType.VentDrop: proxy = LibraryStorageList.Library.Proxy_Door_VentDrop; break;
                case ProxyObj_Door.ProxyType.VentSide: proxy = LibraryStorageList.Library.Proxy_Door_VentSide; break;
                case ProxyObj_Door.ProxyType.VentFan: proxy = LibraryStorageList.Library.Proxy_Door_VentFan; break;
                case ProxyObj_Door.ProxyType.ZedFan: proxy = LibraryStorageList.Library.Proxy_Door_ZedFan; break;
                case ProxyObj_Door.ProxyType.Rapel: proxy = LibraryStorageList.Library.Proxy_Door_Rapel; break;

                case ProxyObj_Door.ProxyType.Transition: proxy = LibraryStorageList.Library.Proxy_Door_Transition; break;
                case ProxyObj_Door.ProxyType.Instant_x3: proxy = LibraryStorageList.Library.Proxy_Door_Instant_x3; break;
                case ProxyObj_Door.ProxyType.DropIn: proxy = LibraryStorageList.Library.Proxy_Door_DropIn; break;
                case ProxyObj_Door.ProxyType.DropIn_x5: proxy = LibraryStorageList.Library.Proxy_Door_DropIn_x5; break;
                case ProxyObj_Door.ProxyType.Launched_x3: proxy = LibraryStorageList.Library.Proxy_Door_Launched_x3; break;
                case ProxyObj_Door.ProxyType.Ledge: proxy = LibraryStorageList.Library.Proxy_Door_Ledge; break;
                case ProxyObj_Door.ProxyType.Ledge_x3: proxy = LibraryStorageList.Library.Proxy_Door_Ledge_x3; break;
                case ProxyObj_Door.ProxyType.Rail: proxy = LibraryStorageList.Library.Proxy_Door_Rail; break;

                default: proxy = LibraryStorageList.Library.Proxy_Door_Standard; break;
            }
            newDoor = UnityEngine.Object.Instantiate(proxy, inObj.transform.position, inObj.transform.rotation, inObj.transform.parent);
        }

        //Carry-over stuff...
        SetCoreValues(inObj, newDoor);
        // From here on, custom doors and prefab doors receive the same carried-over settings.
        newDoor.disableSpawn = inObj.DisableSpawn;
        newDoor.amLocked = inObj.Locked;
        // If a custom scene is found for the name, the resolved name from the out parameter is
        // stored; otherwise the raw name from the proxy is kept.
        newDoor.LinkedScene = Mod_Manager.HaveCustomScene_FindByName(inObj.LinkedScene, out string nextScene) ? nextScene : inObj.LinkedScene;
        newDoor.LinkedScene_Entry = inObj.LinkedSceneEntrance;
        // Applies the vocation rules and writes amLocked a second time, from the same Locked field
        // used just above.
        SetRepositoryValues(inObj, newDoor);

        // > Returns
        newDoor.noReturn = inObj.NoReturn;
        newDoor.ignoreStoryModeLockdown = inObj.IgnoreLockdown;

        // > Player Flags
        newDoor.UsersInvincible = inObj.UserInvincible;
        newDoor.UsersUntargetable = inObj.UserUntargetable;
        newDoor.UsersIntangibleOnEnter = inObj.UserIntangible;

        return newDoor;
    }

    // # # #       Custom Door       # # #
    static Entrance_Base ConvertCustomObj(CustomObj_Door inObj)
    {
        //Create Object
        Entrance_Base newDoor = inObj.gameObject.AddComponent<Entrance_Base>();
        // The Entrance_Base is added to the proxy's own GameObject, so the proxy's animator, mask
        // and points are used in place. FinalizeProxy later removes only the proxy component from
        // this object.
        newDoor.myAnimator = inObj.LinkedAnimator;
        newDoor.myWallMask = inObj.Mask;

        // > Flavors
        newDoor.myEnterAnimation = Converter_SC.ConvertToGameAsset(inObj.EnterAnim, null, Storage_GameAssets.LoadAnim, LibraryStorageList.Library.AnimClips);
        // Animation names are resolved through Converter_SC, with null as the second argument and
        // the library's clip list as the source. The list results are turned into arrays for the
        // entrance fields.
        newDoor.myIdleAnimLoops = Converter_SC.ConvertToGameAssets(inObj.IdleLoops, null, Storage_GameAssets.LoadAnim, LibraryStorageList.Library.AnimClips).ToArray();
        newDoor.myExitAnimations = Converter_SC.ConvertToGameAssets(inObj.ExitAnims, null, Storage_GameAssets.LoadAnim, LibraryStorageList.Library.AnimClips).ToArray();
        newDoor.EnterPoint = inObj.EnterPoint;
        newDoor.PressEnterRange = inObj.EnterRange;
        newDoor.PressEnterText = inObj.EnterText;
        newDoor.EnterSound = inObj.SoundEnter;
        newDoor.LeaveSound = inObj.SoundLeave;
        newDoor.LockSound = inObj.SoundLock;
        newDoor.OpenSound = inObj.SoundOpen;
        newDoor.CloseSound = inObj.SoundClose;
        newDoor.myUIPoint = inObj.Point_UI;

        // > Entrance Toggles
        newDoor.snapToFloor = inObj.SnapToFloor;
        newDoor.spawnWhenClosed = inObj.SpawnWhenClosed;
        newDoor.exitWhenClosed = inObj.ExitWhenClosed;
        newDoor.noClosingOrOpening = inObj.NoClosingOrOpening;
        newDoor.ForcePathLockOnExit = inObj.ForcePathLockExit;

        newDoor.userExitSpeed = inObj.ExitType;
        newDoor.useSpeedMult = inObj.UseSpeedMult;
        newDoor.spawnBuffer = inObj.SpawnBufferTime;
        newDoor.doorOpenTime = inObj.DoorOpenTime;
        newDoor.startupWaitTime = inObj.StartupWaitTime;
        newDoor.ClearStartupWaitAfterFirst = inObj.ClearStartupWaitAfterFirst;

        newDoor.myDoorStatus = inObj.StartingStatus;

        // > Access Lights
        if (inObj.AccessLights != null) { newDoor.AccessLights = new List<Animator>(inObj.AccessLights); }
        // The access-light list above is replaced by a copy only when the proxy supplies one;
        // otherwise the component keeps its own value.
        newDoor.DisableLightIfNoLink = inObj.DisableLightIfNoLink;

        // > Starting/Exit Points
        newDoor.SpawnPoints = (inObj.StartPoints != null && inObj.StartPoints.Length > 0 && inObj.StartPoints[0])
            ? new List<Transform>(inObj.StartPoints)
            : new List<Transform>() { newDoor.transform };
        // Spawn points above fall back to the door's own transform when the list is null, empty or
        // starts with a missing entry. Exit points instead fall back to an empty list, and their
        // entries are not checked for missing objects.
        newDoor.ExitPoints = (inObj.ExitPoints != null && inObj.ExitPoints.Length > 0) ? new List<Transform>(inObj.ExitPoints) : new List<Transform>();

        // Custom doors also receive an Entrance_AnimatorTrigger next to the new entrance
        // component.
        newDoor.gameObject.AddComponent<Entrance_AnimatorTrigger>();
        return newDoor;
    }



    // # # #       Repository Proxies       # # #
    static void SetRepositoryValues(ProxyObj_REPOSITORY inProxy, Person_Repository inRepository)
    {
        // > Repository Lock
        inRepository.amLocked = inProxy.Locked;

        // > Reqs/Restrictions
        if (inProxy.VocationRequired <= VocationList.NONE) { inRepository.VocationRequirement = inProxy.VocationRequired; }
        // Both vocation fields above and here are copied only when the proxy's value compares at
        // or below VocationList.NONE. Larger values leave the repository's existing setting
        // untouched.
        if (inProxy.VocationProhibit <= VocationList.NONE) { inRepository.VocationProhibited = inProxy.VocationProhibit; }
    }



    // # # #       Seat Proxies       # # #
    static Vehicle_Base ReplaceProxy(ProxyObj_Seat inObj)
    {
        //Create Object
        Vehicle_Base newSeat;
        // Same split as for doors: custom seats add a Seat in place, and other seats instantiate
        // the prefab for their ProxyType, falling back to the holding cell.
        if (inObj.IsCustomObject())
        {
            newSeat = ConvertCustomObj(inObj as CustomObj_Seat);
        }
        else
        {
            Vehicle_Base proxy = null;
            switch (inObj.Type)
            {
                case ProxyObj_Seat.ProxyType.HoldingCell: proxy = LibraryStorageList.Library.Proxy_Seat_HoldingCell; break;
                case ProxyObj_Seat.ProxyType.MagChamber: proxy = LibraryStorageList.Library.Proxy_Seat_MagChamber; break;
                case ProxyObj_Seat.ProxyType.SleeperBed: proxy = LibraryStorageList.Library.Proxy_Seat_SleeperBed; break;
                case ProxyObj_Seat.ProxyType.CloneVat: proxy = LibraryStorageList.Library.Proxy_Seat_CloneVat; break;
                case ProxyObj_Seat.ProxyType.MedBed: proxy = LibraryStorageList.Library.Proxy_Seat_MedBed; break;
                case ProxyObj_Seat.ProxyType.Stretcher1: proxy = LibraryStorageList.Library.Proxy_Seat_Stretcher1; break;
                case ProxyObj_Seat.ProxyType.Stretcher2: proxy = LibraryStorageList.Library.Proxy_Seat_Stretcher2; break;
                case ProxyObj_Seat.ProxyType.Cage1: proxy = LibraryStorageList.Library.Proxy_Seat_Cage1; break;
                case ProxyObj_Seat.ProxyType.Cage2a: proxy = LibraryStorageList.Library.Proxy_Seat_Cage2a; break;
                case ProxyObj_Seat.ProxyType.Cage2b: proxy = LibraryStorageList.Library.Proxy_Seat_Cage2b; break;

                default: proxy = LibraryStorageList.Library.Proxy_Seat_HoldingCell; break;
            }
            newSeat = UnityEngine.Object.Instantiate(proxy, inObj.transform.position, inObj.transform.rotation, inObj.transform.parent);
        }

        //Carry-over stuff...
        SetCoreValues(inObj, newSeat);
        // A null exit-module list keeps whatever the prefab already has; a non-null list replaces
        // it with a copy.
        if (inObj.NPC_ExitModules != null) { newSeat.NPC_ExitModules = new List<string>(inObj.NPC_ExitModules); }
        SetRepositoryValues(inObj, newSeat);

        return newSeat;
    }

    // # # #       Custom Seat       # # #
    static Vehicle_Base ConvertCustomObj(CustomObj_Seat inObj)
    {
        //Create Object
        Seat newSeat = inObj.gameObject.AddComponent<Seat>();
        // Seat is added to the proxy's object and returned as its Vehicle_Base. Two driver cards
        // are looked up by name through Converter_Driver, one general and one for the player.
        newSeat.DriverOverride = Converter_Driver.GetCardByName(inObj.DriverCard);
        newSeat.DriverOverride_Player = Converter_Driver.GetCardByName(inObj.DriverCard_Player);
        newSeat.AimReticleOn = inObj.AimReticleOn;

        // > Flavors
        newSeat.myAnimator = inObj.LinkedAnimator;
        // A seat takes a single idle clip, whereas a custom door takes an array of idle loops.
        newSeat.myEnterAnimation = Converter_SC.ConvertToGameAsset(inObj.EnterAnim, null, Storage_GameAssets.LoadAnim, LibraryStorageList.Library.AnimClips);
        newSeat.myIdleAnimLoop = Converter_SC.ConvertToGameAsset(inObj.IdleLoop, null, Storage_GameAssets.LoadAnim, LibraryStorageList.Library.AnimClips);
        newSeat.myExitAnimations = Converter_SC.ConvertToGameAssets(inObj.ExitAnims, null, Storage_GameAssets.LoadAnim, LibraryStorageList.Library.AnimClips).ToArray();
        newSeat.EnterPoint = inObj.EnterPoint;
        newSeat.PressEnterRange = inObj.EnterRange;
        newSeat.PressEnterText = inObj.EnterText;
        newSeat.pressExitText = inObj.ExitText;
        newSeat.EnterSound = inObj.SoundEnter;
        newSeat.LeaveSound = inObj.SoundLeave;
        newSeat.LockSound = inObj.SoundLock;
        newSeat.myUIPoint = inObj.Point_UI;

        // > Entry Flags
        newSeat.LeaveOnAnyAction = inObj.LeaveOnAnyAction;

        // > Sitting
        newSeat.SitPoint = inObj.SitPoint;
        newSeat.lookAtPeople = inObj.LookAtPeople;
        newSeat.walkAwayOnExit = inObj.WalkAwayOnExit;
        newSeat.amExitLocked = inObj.AmExitLocked;

        // > Use Restrictions
        if (inObj.AllowedSerials != null) { newSeat.AllowedSerials = new List<string>(inObj.AllowedSerials); }
        // The allowed-serials list above is replaced by a copy only when the proxy supplies one.
        newSeat.EnabledOnOccupied = inObj.EnabledOnOccupied;
        return newSeat;
    }



    // # # #       Cover Proxies       # # #
    static Cover_Main ReplaceProxy(ProxyObj_Cover inObj)
    {
        //Create Object
        Cover_Main newCover;
        // Custom covers are converted in place; other covers use the prefab for their ProxyType,
        // falling back to the barrel.
        if (inObj.IsCustomObject())
        {
            newCover = ConvertCustomObj(inObj as CustomObj_Cover);
        }
        else
        {
            Cover_Main proxy = null;
            switch (inObj.Type)
            {
                case ProxyObj_Cover.ProxyType.Barrel: proxy = LibraryStorageList.Library.Proxy_Cover_Barrel; break;
                case ProxyObj_Cover.ProxyType.Crate1: proxy = LibraryStorageList.Library.Proxy_Cover_Crate1; break;
                case ProxyObj_Cover.ProxyType.Crate2: proxy = LibraryStorageList.Library.Proxy_Cover_Crate2; break;
                case ProxyObj_Cover.ProxyType.Crate3: proxy = LibraryStorageList.Library.Proxy_Cover_Crate3; break;
                case ProxyObj_Cover.ProxyType.Crate4: proxy = LibraryStorageList.Library.Proxy_Cover_Crate4; break;
                case ProxyObj_Cover.ProxyType.Pallet: proxy = LibraryStorageList.Library.Proxy_Cover_Pallet; break;
                case ProxyObj_Cover.ProxyType.Desk1: proxy = LibraryStorageList.Library.Proxy_Cover_Desk1; break;
                case ProxyObj_Cover.ProxyType.Desk2: proxy = LibraryStorageList.Library.Proxy_Cover_Desk2; break;
                case ProxyObj_Cover.ProxyType.Counter: proxy = LibraryStorageList.Library.Proxy_Cover_Counter; break;
                case ProxyObj_Cover.ProxyType.Table: proxy = LibraryStorageList.Library.Proxy_Cover_Table; break;
                case ProxyObj_Cover.ProxyType.Wall1: proxy = LibraryStorageList.Library.Proxy_Cover_Wall1; break;
                case ProxyObj_Cover.ProxyType.Wall2: proxy = LibraryStorageList.Library.Proxy_Cover_Wall2; break;
                case ProxyObj_Cover.ProxyType.Wall3: proxy = LibraryStorageList.Library.Proxy_Cover_Wall3; break;
                case ProxyObj_Cover.ProxyType.Wall4a: proxy = LibraryStorageList.Library.Proxy_Cover_Wall4a; break;
                case ProxyObj_Cover.ProxyType.Wall4b: proxy = LibraryStorageList.Library.Proxy_Cover_Wall4b; break;
                case ProxyObj_Cover.ProxyType.Wall4c: proxy = LibraryStorageList.Library.Proxy_Cover_Wall4c; break;
                case ProxyObj_Cover.ProxyType.CornerR: proxy = LibraryStorageList.Library.Proxy_Cover_CornerR; break;
                case ProxyObj_Cover.ProxyType.CornerL: proxy = LibraryStorageList.Library.Proxy_Cover_CornerL; break;

                default: proxy = LibraryStorageList.Library.Proxy_Cover_Barrel; break;
            }
            newCover = UnityEngine.Object.Instantiate(proxy, inObj.transform.position, inObj.transform.rotation, inObj.transform.parent);
        }

        // Cover proxies carry nothing beyond the serial number and the enabled and active state.
        SetCoreValues(inObj, newCover);
        return newCover;
    }

    // # # #       Custom Cover       # # #
    static Cover_Main ConvertCustomObj(CustomObj_Cover inObj)
    {
        Cover_Main newCover = inObj.gameObject.AddComponent<Cover_Main>();
        // ToArray is called directly on the proxy's CoverPoints, so a missing list throws here.
        // The exception is caught by the per-proxy handler in RunConversion.
        newCover.CoverPoints = inObj.CoverPoints.ToArray();
        newCover.UserInvincibleFromFront = inObj.InvincibleFront;

        // Each clip is converted and assigned only when a name is given; otherwise the new
        // component keeps its default.
        if (inObj.AnimUse != "") { newCover.myCoverAnimation = Converter_SC.ConvertToGameAsset(inObj.AnimUse, null, Storage_GameAssets.LoadAnim, LibraryStorageList.Library.AnimClips); }
        if (inObj.AnimVault != "") { newCover.VaultAnim = Converter_SC.ConvertToGameAsset(inObj.AnimVault, null, Storage_GameAssets.LoadAnim, LibraryStorageList.Library.AnimClips); }
        return newCover;
    }



    // # # #       Locker / Vendor Proxies       # # #
    static Addon_LockerStorage ReplaceProxy(ProxyObj_Locker inObj)
    {
        //Create Object
        Addon_LockerStorage proxy;
        // Lockers have no in-place custom path. The default case is listed first, which does not
        // change how C# matches cases, and it selects the standard locker for any Type without a
        // case.
        switch (inObj.Type)
        {
            default: proxy = LibraryStorageList.Library.Proxy_Locker_Standard; break;
            case ProxyObj_Locker.ProxyType.Foot: proxy = LibraryStorageList.Library.Proxy_Locker_Foot; break;
            case ProxyObj_Locker.ProxyType.Short: proxy = LibraryStorageList.Library.Proxy_Locker_Short; break;
            case ProxyObj_Locker.ProxyType.Wide: proxy = LibraryStorageList.Library.Proxy_Locker_Wide; break;
            case ProxyObj_Locker.ProxyType.Pegboard: proxy = LibraryStorageList.Library.Proxy_Locker_Peg; break;
        }
        Addon_LockerStorage newLocker = UnityEngine.Object.Instantiate(proxy, inObj.transform.position, inObj.transform.rotation, inObj.transform.parent);

        //Setup
        SetCoreValues(inObj, newLocker);
        newLocker.ExtraMags = inObj.ExtraMags;
        // Content names are resolved to item cards and passed to the locker as an array.
        newLocker.GiveItemsToLocker(ConvertContents_Locker(inObj.Contents).ToArray());

        //Interactivity
        Interactive_Main myInt = newLocker.GetComponent<Interactive_Main>();
        // Only prefabs that carry an Interactive_Main receive the locker event. When the event
        // resolves to non-null, every purpose is flagged to run the owner's completion event.
        if (myInt)
        {
            myInt.CompletionEvent = Converter_Event.ReturnEvent(inObj.LockerEvent);
            if (myInt.CompletionEvent != null)
            {
                foreach (InteractivePurpose p in myInt.allPurposes) { p.RunOwnerInteractiveCompletionEvent = true; }
            }
        }

        // Passes false so the prefab keeps its own stick and drop points. If the proxy has no
        // CustomAddon_Locker, the call returns early.
        AddonCheck_Locker(inObj.GetComponent<CustomAddon_Locker>(), newLocker, false);

        CustomAddon_Vendor modVend = inObj.GetComponent<CustomAddon_Vendor>();
        if (modVend)
        {
            // Reuses a vending component already present on the prefab, or adds one if there is
            // none.
            Addon_VendingMachine myVend = (newLocker.GetComponent<Addon_VendingMachine>()) ? newLocker.GetComponent<Addon_VendingMachine>() : newLocker.gameObject.AddComponent<Addon_VendingMachine>();
            // AddonCheck_Vendor destroys any Addon_LockerStorage on the vendor's object, which
            // here is newLocker itself. Unity defers that destruction to the end of the frame, so
            // the reference returned below lives until then.
            AddonCheck_Vendor(modVend, myVend, false);
        }

        return newLocker;
    }



    // # # #       Interactable Proxies       # # #
    static Interactive_Main ReplaceProxy(ProxyObj_Interact inObj)
    {
        //Create Object
        Interactive_Main newInt, viewInt, compInt;
        // Three references track where settings land. newInt gets most carried-over settings and
        // the tasks, compInt gets the completion event, and viewInt is returned and becomes
        // CreatedObject. Except for the MedCabinet and BombSingle prefabs, all three are the same
        // object.
        if (inObj.IsCustomObject())
        {
            var custGen = ConvertCustomObj(inObj as CustomObj_Interact);
            newInt = custGen;
            compInt = custGen;
            viewInt = custGen;
        }
        else
        {
            Interactive_Main proxy = null;
            switch (inObj.Type)
            {
                case ProxyObj_Interact.ProxyType.EMPTY: proxy = LibraryStorageList.Library.Proxy_Interact_EMPTY; break;
                case ProxyObj_Interact.ProxyType.Ammo: proxy = LibraryStorageList.Library.Proxy_Interact_Ammo; break;
                case ProxyObj_Interact.ProxyType.AmmoGrenade: proxy = LibraryStorageList.Library.Proxy_Interact_AmmoGrenade; break;
                case ProxyObj_Interact.ProxyType.AmmoNega: proxy = LibraryStorageList.Library.Proxy_Interact_AmmoNega; break;
                case ProxyObj_Interact.ProxyType.BoxLift: proxy = LibraryStorageList.Library.Proxy_Interact_BoxLift; break;
                case ProxyObj_Interact.ProxyType.Button: proxy = LibraryStorageList.Library.Proxy_Interact_Button; break;
                case ProxyObj_Interact.ProxyType.Buttons: proxy = LibraryStorageList.Library.Proxy_Interact_Buttons; break;
                case ProxyObj_Interact.ProxyType.Elevator: proxy = LibraryStorageList.Library.Proxy_Interact_Elevator; break;
                case ProxyObj_Interact.ProxyType.Monitor: proxy = LibraryStorageList.Library.Proxy_Interact_Monitor; break;
                case ProxyObj_Interact.ProxyType.Laptop: proxy = LibraryStorageList.Library.Proxy_Interact_Laptop; break;
                case ProxyObj_Interact.ProxyType.Console1: proxy = LibraryStorageList.Library.Proxy_Interact_Console1; break;
                case ProxyObj_Interact.ProxyType.Console2: proxy = LibraryStorageList.Library.Proxy_Interact_Console2; break;
                case ProxyObj_Interact.ProxyType.Console2_Blue: proxy = LibraryStorageList.Library.Proxy_Interact_Console2Blue; break;
                case ProxyObj_Interact.ProxyType.Console3: proxy = LibraryStorageList.Library.Proxy_Interact_Console3; break;
                case ProxyObj_Interact.ProxyType.Console3_Blue: proxy = LibraryStorageList.Library.Proxy_Interact_Console3Blue; break;
                case ProxyObj_Interact.ProxyType.Console4: proxy = LibraryStorageList.Library.Proxy_Interact_Console4; break;
                case ProxyObj_Interact.ProxyType.Console5: proxy = LibraryStorageList.Library.Proxy_Interact_Console5; break;
                case ProxyObj_Interact.ProxyType.Console5_Blue: proxy = LibraryStorageList.Library.Proxy_Interact_Console5Blue; break;
                case ProxyObj_Interact.ProxyType.ConsoleAsylum: proxy = LibraryStorageList.Library.Proxy_Interact_ConsoleAsylum; break;
                case ProxyObj_Interact.ProxyType.ConsoleOffice: proxy = LibraryStorageList.Library.Proxy_Interact_ConsoleOffice; break;
                case ProxyObj_Interact.ProxyType.Switch: proxy = LibraryStorageList.Library.Proxy_Interact_Switch; break;
                case ProxyObj_Interact.ProxyType.LeverBig: proxy = LibraryStorageList.Library.Proxy_Interact_LeverBig; break;
                case ProxyObj_Interact.ProxyType.Phone: proxy = LibraryStorageList.Library.Proxy_Interact_Phone; break;
                case ProxyObj_Interact.ProxyType.Ticket: proxy = LibraryStorageList.Library.Proxy_Interact_Ticket; break;
                case ProxyObj_Interact.ProxyType.Viewfinder: proxy = LibraryStorageList.Library.Proxy_Interact_Viewfinder; break;
                case ProxyObj_Interact.ProxyType.BombsMany: proxy = LibraryStorageList.Library.Proxy_Interact_BombsMany; break;
                case ProxyObj_Interact.ProxyType.Keycard_Blue: proxy = LibraryStorageList.Library.Proxy_Interact_KeycardBlue; break;
                case ProxyObj_Interact.ProxyType.Keycard_Gold: proxy = LibraryStorageList.Library.Proxy_Interact_KeycardGold; break;
                case ProxyObj_Interact.ProxyType.Valve: proxy = LibraryStorageList.Library.Proxy_Interact_Valve; break;
                case ProxyObj_Interact.ProxyType.PaperStack: proxy = LibraryStorageList.Library.Proxy_Interact_PaperStack; break;
                case ProxyObj_Interact.ProxyType.Shelf: proxy = LibraryStorageList.Library.Proxy_Interact_Shelf; break;
                case ProxyObj_Interact.ProxyType.Trash: proxy = LibraryStorageList.Library.Proxy_Interact_Trash; break;
                case ProxyObj_Interact.ProxyType.FilingCabinet: proxy = LibraryStorageList.Library.Proxy_Interact_Cabinet; break;
                case ProxyObj_Interact.ProxyType.MedCabinet: proxy = LibraryStorageList.Library.Proxy_Interact_MedCabinet; break;
                case ProxyObj_Interact.ProxyType.BombSingle: proxy = LibraryStorageList.Library.Proxy_Interact_BombSingle; break;

                default: proxy = LibraryStorageList.Library.Proxy_Interact_Console1; break;
            }

            var genericConvert = UnityEngine.Object.Instantiate(proxy, inObj.transform.position, inObj.transform.rotation, inObj.transform.parent);
            newInt = genericConvert;
            compInt = genericConvert;
            viewInt = genericConvert;

            // For MedCabinet, the settings and the completion event go to the Interactive_Main
            // linked through Mod_LinkToWorldObject, while the outer object is still returned. For
            // BombSingle, only the completion event goes to the linked object.
            if (inObj.Type == ProxyObj_Interact.ProxyType.MedCabinet)
            {
                newInt = compInt = (viewInt.GetComponent<Mod_LinkToWorldObject>().LinkedObject as Interactive_Main);
            }
            else if (inObj.Type == ProxyObj_Interact.ProxyType.BombSingle)
            {
                compInt = (viewInt.GetComponent<Mod_LinkToWorldObject>().LinkedObject as Interactive_Main);
            }
        }

        //Carry-over stuff...
        SetCoreValues(inObj, newInt);
        newInt.StartOpen = inObj.StartUsed;
        // An InteractRange of zero or less keeps the prefab's range. Example: 2.5 replaces it,
        // while 0 leaves it as it was.
        newInt.interactRange = (inObj.InteractRange > 0) ? inObj.InteractRange : newInt.interactRange;
        // The &= can only switch snapping off. A prefab value of true becomes false when
        // IgnoreUserSnap is set, and false stays false either way.
        newInt.alignToSynchPoint &= !inObj.IgnoreUserSnap;

        // > Animation & Sound
        if (inObj.UseAnimSingle != "") { newInt.UseAnimation_Single = Converter_SC.ConvertToGameAsset(inObj.UseAnimSingle, newInt.UseAnimation_Single, Storage_GameAssets.LoadAnim, LibraryStorageList.Library.AnimClips); }
        // Both use-animation lines pass the current clip as the second argument to
        // ConvertToGameAsset, whereas the custom converters pass null.
        if (inObj.UseAnimLoop != "") { newInt.UseAnimation_Loop = Converter_SC.ConvertToGameAsset(inObj.UseAnimLoop, newInt.UseAnimation_Loop, Storage_GameAssets.LoadAnim, LibraryStorageList.Library.AnimClips); }

        // Each sound name replaces the prefab's sound only when one is given; otherwise the
        // default stays.
        if (inObj.UseSound != "") { newInt.useSound = inObj.UseSound; }
        if (inObj.DoneSound != "") { newInt.doneSound = inObj.DoneSound; }
        if (inObj.CancelSound != "") { newInt.cancelSound = inObj.CancelSound; }

        // > Use Requirements
        newInt.PlayerOnly = inObj.PlayerOnly;
        newInt.UseableIfLocked = inObj.UseableIfLocked;
        newInt.CannotUseIfUnqualified = inObj.CannotUseIfUnqualified;
        newInt.WaitForUserAnimation = inObj.WaitForUserAnim;

        // > Allowed Users
        newInt.Restriction_AllowedCharacters.AddRange(Converter_SC.ConvertToStatCardList<StatCard_Character>(inObj.AllowedCharacters, null));
        // The allowed-character list above is appended to, not replaced, so characters already set
        // on the prefab remain.
        newInt.Required_Vocation = inObj.VocationRequired;
        newInt.OptionalVocCharReq = inObj.AntiSoftlock;

        // > Restriction
        newInt.Restriction_Keycard =
            Converter_SC.ConvertToStatCard<StatCard_Weapon>(inObj.Keycard) ??
            Converter_SC.ConvertToStatCard<StatCard_Collectible>(inObj.Keycard) ??
            Converter_SC.ConvertToStatCard<StatCard_Item>(inObj.Keycard, newInt.Restriction_Keycard);

        // The keycard above is tried as a weapon card, then a collectible, then an item. Only the
        // item lookup receives the current keycard as its second argument.
        newInt.RemoveKeycardOnUse = inObj.RemoveKeycard;

        newInt.RestrictionMessage = inObj.RestrictionMessage;
        newInt.RequirementMessage = inObj.RequirementMessage;
        newInt.failSound = inObj.FailSound;

        // > Completion Event
        compInt.CompletionEvent = Converter_Event.ReturnEvent(inObj.TaskEvent);

        // > Tasks
        if (inObj.ClearDefaultTasks) { newInt.allPurposes.Clear(); }
        // With ClearDefaultTasks set, the prefab's purposes are removed first; otherwise the
        // converted tasks are appended after them.
        foreach (ProxyObj_Interact.InteractiveTask iT in inObj.Tasks)
        {
            newInt.allPurposes.Add(Converter_Event.Convert(iT));
        }

        // Returning viewInt makes the outer object the CreatedObject, even when the settings went
        // to a linked inner object.
        return viewInt;
    }

    // # # #       Custom Interactive       # # #
    static Interactive_Main ConvertCustomObj(CustomObj_Interact inObj)
    {
        //Create Object
        Interactive_Main myInteractive = inObj.gameObject.AddComponent<Interactive_Main>();
        // The component is added to the proxy's own object, which is why the GetComponent calls
        // below find addon components placed on the proxy.
        myInteractive.myAnimator = inObj.LinkedAnimator;
        myInteractive.ResetPathNodesAfterUse = inObj.ResetPathNodes;
        myInteractive.BarVisibleEverywhere = inObj.BarVisibleEverywhere;
        myInteractive.BarFillIsBad = inObj.BarFillIsBad;

        // > Toggle Objects
        myInteractive.EnabledObjects = inObj.EnabledWhileTask;
        myInteractive.DisabledObjects = inObj.DisabledWhileTask;
        myInteractive.LockedPurposeObjects = inObj.EnabledWhileLocked;
        myInteractive.UnlockedPurposeObjects = inObj.EnabledWhileUnlocked;
        myInteractive.OnlyShowLockedObjectsWhenLocked = inObj.LockedTaskIgnoresEnabled;

        // > Important Points
        myInteractive.myGrabPoint = inObj.Point_Grab;
        myInteractive.mySynchPoint = inObj.Point_Sync;
        myInteractive.myUIPoint = inObj.Point_UI;
        myInteractive.myReadPoint = inObj.Point_Read;

        // > Toggle States
        myInteractive.EnabledWhenOpen = inObj.EnabledIfUsed;
        myInteractive.EnabledWhenClosed = inObj.EnabledIfUnused;
        myInteractive.EnableWhenSelected = inObj.EnableWhileSelected;
        myInteractive.EnableWhenSelected_Fail = inObj.EnableWhileSelectedFail;
        myInteractive.DisableWhenSelected = inObj.DisableWhileSelected;

        // > Animation
        myInteractive.WaitForMyAnimation = inObj.WaitForMyAnimation;
        myInteractive.AnimatorDisabledWhenNotArmed = inObj.AnimatorDisabledWhenNotArmed;
        myInteractive.StayClosedUntilNoPurposes = inObj.StayClosedWhileTask;
        myInteractive.startIKonUse = inObj.StartIKonUse;
        myInteractive.lingerIK = inObj.LingerIK;

        // > Use Based On Role
        myInteractive.useStates = inObj.UseStates;
        myInteractive.UseAnimators = inObj.UseAnimators;
        myInteractive.useEnable = inObj.EnabledWhileUsed;
        myInteractive.useDisable = inObj.DisabledWhileUsed;
        myInteractive.useParticle = inObj.ParticlesWhileUsed;

        // > Done Toggles
        myInteractive.doneCreate = inObj.CreateOnDone;

        // > Determine Addons:
        CustomAddon_Locker modLocker = myInteractive.GetComponent<CustomAddon_Locker>();
        // A locker addon gets a fresh Addon_LockerStorage, and amCustomObj is true so the addon's
        // own stick and drop points are copied.
        if (modLocker) { AddonCheck_Locker(modLocker, myInteractive.gameObject.AddComponent<Addon_LockerStorage>(), true); }

        CustomAddon_Vendor modVend = myInteractive.GetComponent<CustomAddon_Vendor>();
        // When both addons are present, the vendor step destroys the Addon_LockerStorage just
        // added for the locker, because AddonCheck_Vendor removes any locker storage on its
        // object.
        if (modVend) { AddonCheck_Vendor(modVend, myInteractive.gameObject.AddComponent<Addon_VendingMachine>(), true); }

        return myInteractive;
    }

    // # # #       Destructible (Custom)       # # #
    static Interactive_Target ConvertCustomObj(CustomObj_Destructible inObj)
    {
        //Create Object
        Interactive_Target myDestruct = inObj.gameObject.AddComponent<Interactive_Target>();

        // > Carrys
        SetCoreValues(inObj, myDestruct);

        // > Toggle Restrictions
        myDestruct.ResetPathNodesAfterUse = inObj.ResetPathNodes;
        // Unlike the other custom converters, this one calls SetCoreValues itself, above, because
        // ConvertToProxyObject calls it directly without a ReplaceProxy wrapper.
        myDestruct.BarVisibleEverywhere = inObj.BarVisibleEverywhere;
        myDestruct.BarFillIsBad = inObj.BarFillIsBad;

        // > Toggle Objects
        myDestruct.EnabledObjects = inObj.EnabledWhileTask;
        myDestruct.DisabledObjects = inObj.DisabledWhileTask;
        myDestruct.LockedPurposeObjects = inObj.EnabledWhileLocked;
        myDestruct.UnlockedPurposeObjects = inObj.EnabledWhileUnlocked;
        myDestruct.OnlyShowLockedObjectsWhenLocked = inObj.LockedTaskIgnoresEnabled;

        // > Important Points
        myDestruct.AimTarget = inObj.AimTarget;
        myDestruct.IconPoint = inObj.IconPoint;

        // > Basic Inputs
        myDestruct.HitLocations = inObj.HitLocations;
        myDestruct.DestructionStates = inObj.DestructionStates;
        myDestruct.HitSound = inObj.HitSound;
        myDestruct.AdvanceStateSound = inObj.AdvanceStateSound;
        myDestruct.DestroySound = inObj.DestroySound;
        myDestruct.Icon = inObj.Icon;

        // > Damage Flags
        myDestruct.AllowSources = inObj.AllowSources;
        myDestruct.DamageSources = inObj.DamageSources;
        myDestruct.AllowTypes = inObj.AllowTypes;
        myDestruct.DamageTypes = inObj.DamageTypes;

        // > Restriction Flags
        myDestruct.AllowFactions = inObj.AllowFactions;
        myDestruct.FactionsList = inObj.FactionsList;
        myDestruct.WeaponSerialNumber = inObj.WeaponSerialNumber;

        // > Health & Resistence
        myDestruct.Health = inObj.Health;
        myDestruct.ArmorValue = inObj.ArmorValue;
        myDestruct.RangedDamageMult = inObj.RangedDamageMult;
        myDestruct.DamageIrrelevant = inObj.DamageIrrelevant;

        // > Indicators
        myDestruct.ShowDamageBar = inObj.ShowDamageBar;
        myDestruct.BarAlwaysOnScreen = inObj.BarAlwaysOnScreen;
        myDestruct.FlashColorOnHit = inObj.FlashColorOnHit;

        // > Through Conditions
        myDestruct.failedShotsPassThrough = inObj.failedShotsPassThrough;
        myDestruct.AllBulletsPassThrough = inObj.AllBulletsPassThrough;

        // > Toggle States
        myDestruct.ResetOnNewPurpose = inObj.ResetOnNewTask;

        // > Special Instructions
        myDestruct.FailSayLine = inObj.FailSayLine;
        myDestruct.HitEffect = inObj.HitEffect;
        myDestruct.CompletionEffect = inObj.CompletionEffect;
        // The explosion is resolved from the proxy's value through Converter_SC as an explosion
        // stat card.
        myDestruct.Explosion = Converter_SC.ConvertToStatCard<StatCard_Explosion>(inObj.Explosion);
        myDestruct.ExplodePoint = inObj.ExplodePoint;

        // > Completion Event
        myDestruct.CompletionEvent = Converter_Event.ReturnEvent(inObj.TaskEvent);

        // > Tasks
        foreach (CustomObj_Destructible.DestroyTask dT in inObj.Tasks)
        {
            // Destroy tasks are always appended; unlike interactives, there is no option to clear
            // existing purposes first.
            myDestruct.allPurposes.Add(Converter_Event.Convert(dT));
        }

        // Determine Addons:
        CustomAddon_Locker modLocker = myDestruct.GetComponent<CustomAddon_Locker>();
        // Only a locker addon is handled for destructibles; a vendor addon on the object is not
        // converted here.
        if (modLocker) { AddonCheck_Locker(modLocker, myDestruct.gameObject.AddComponent<Addon_LockerStorage>(), true); }

        return myDestruct;
    }

    /// <summary>
    /// Copies a CustomAddon_Locker's settings onto a locker storage and then removes the addon
    /// component. Unity's bool check returns early when either side is null or destroyed, for
    /// example when a prefab locker's proxy has no addon.
    /// </summary>
    static void AddonCheck_Locker(CustomAddon_Locker inModLocker, Addon_LockerStorage newLocker, bool amCustomObj)
    {
        if (!inModLocker || !newLocker) { return; }

        //Carry-over stuff...
        SetCoreValues(inModLocker, newLocker);
        newLocker.StartOpen = inModLocker.StartOpen;
        newLocker.StartSpawned = inModLocker.StartSpawned;
        newLocker.ExtraMags = inModLocker.ExtraMags;
        newLocker.CloseOnEmpty = inModLocker.CloseOnEmpty;
        newLocker.RespawnOnClose = inModLocker.RespawnOnClose;
        newLocker.DespawnPreviousOnRespawn = inModLocker.DespawnPreviousOnRespawn;
        newLocker.WeapsonsAreQuest = inModLocker.WeaponsAreQuest;
        newLocker.ExpelForce = inModLocker.ExpelForce;
        newLocker.PowerupValue = inModLocker.PowerupValue;
        // Stick and drop points come from the addon only for custom objects; prefab lockers keep
        // their own.
        if (amCustomObj)
        {
            newLocker.ItemStickPoints = inModLocker.ItemStickPoints;
            newLocker.DropPoint = inModLocker.DropPoint;
        }
        // On the prefab locker path, GiveItemsToLocker has already been called with the proxy's
        // contents, and this is a second call with the addon's contents.
        newLocker.GiveItemsToLocker(ConvertContents_Locker(inModLocker.Contents).ToArray());
        newLocker.AssignedSerialNumbers = inModLocker.AssignedSerialNumbers;


        //Clear mod
        UnityEngine.Object.Destroy(inModLocker);
    }

    /// <summary>
    /// Copies a CustomAddon_Vendor onto a vending machine, removes any Addon_LockerStorage on the
    /// same object, and destroys the addon. Only the enabled and active state is matched here; no
    /// serial number is carried over.
    /// </summary>
    static void AddonCheck_Vendor(CustomAddon_Vendor inModVendor, Addon_VendingMachine newVend, bool amCustomObj)
    {
        if (!inModVendor || !newVend) { return; }

        //Carry-over stuff...
        MatchEnabledAndActive(inModVendor, newVend);
        newVend.Name = inModVendor.Name;
        newVend.Type = inModVendor.Type;
        newVend.Currency = inModVendor.UseCurrency;
        newVend.PlayerMenu_TabPriority = inModVendor.TabPriority;
        newVend.PlayerMenu_StartFilter = inModVendor.StartFilter;
        newVend.AmShoppingList = inModVendor.AmShoppingList;
        newVend.EnforceTierAvailability = inModVendor.EnforceTier;

        // Stock names that resolve to no weapon, armor or swatch card are dropped by
        // ConvertContents_Vendor.
        newVend.Stock = ConvertContents_Vendor(inModVendor.Stock);
        Addon_LockerStorage newLocker = newVend.GetComponent<Addon_LockerStorage>();
        if (newLocker) { UnityEngine.Object.Destroy(newLocker); }


        //Clear mod
        UnityEngine.Object.Destroy(inModVendor);
    }



    /// <summary>
    /// Produces one entry per name, in input order, with no filtering, unlike
    /// ConvertContents_Vendor. A null input list throws when enumerated.
    /// </summary>
    static List<StatCard_Item> ConvertContents_Locker(List<string> inContents)
    {
        List<StatCard_Item> outList = new List<StatCard_Item>();
        foreach (string s in inContents)
        {
            StatCard_Item miscCard = StatCard_Item.ReturnItemByName_Weapon_Collect(s);

            //Add to list
            outList.Add(miscCard);
        }
        return outList;
    }

    /// <summary>
    /// For each name, tries weapon, then armor, then swatch cards, and keeps the first one found.
    /// </summary>
    static List<StatCard_Base> ConvertContents_Vendor(List<string> inContents)
    {
        List<StatCard_Base> outList = new List<StatCard_Base>();
        foreach (string s in inContents)
        {
            // The cast to StatCard_Base gives the ?? chain a common type, so all three card kinds
            // fit one expression. Example: a name found only as armor gets null from the weapon
            // lookup and returns the armor card.
            StatCard_Base baseCard =
                Converter_SC.ConvertToStatCard<StatCard_Weapon>(s) ??
                (StatCard_Base)Converter_SC.ConvertToStatCard<StatCard_Armor>(s) ??
                Converter_SC.ConvertToStatCard<StatCard_Swatch>(s);

            //Add to list
            if (baseCard) { outList.Add(baseCard); }
        }
        return outList;
    }



    // # # #       Toggleable Proxies       # # #
    static Toggleable_Main ReplaceProxy(ProxyObj_Togglable inObj)
    {
        //Create Object
        Toggleable_Main newTogg;
        // Custom toggles add Toggleable_Main in place; other toggles use the prefab for their
        // ProxyType, falling back to the invisible toggle.
        if (inObj.IsCustomObject())
        {
            newTogg = ConvertCustomObj(inObj as CustomObj_Togglable);
        }
        else
        {
            Toggleable_Main proxy = null;
            switch (inObj.Type)
            {
                case ProxyObj_Togglable.ProxyType.INVIS: proxy = LibraryStorageList.Library.Proxy_Togg_INVIS; break;
                case ProxyObj_Togglable.ProxyType.Spikes: proxy = LibraryStorageList.Library.Proxy_Togg_Spikes; break;
                case ProxyObj_Togglable.ProxyType.Slab: proxy = LibraryStorageList.Library.Proxy_Togg_Slab; break;
                case ProxyObj_Togglable.ProxyType.Cage: proxy = LibraryStorageList.Library.Proxy_Togg_Cage; break;
                case ProxyObj_Togglable.ProxyType.Glass: proxy = LibraryStorageList.Library.Proxy_Togg_Glass; break;
                case ProxyObj_Togglable.ProxyType.Bridge: proxy = LibraryStorageList.Library.Proxy_Togg_Bridge; break;
                case ProxyObj_Togglable.ProxyType.Fanblade: proxy = LibraryStorageList.Library.Proxy_Togg_Fanblade; break;

                default: proxy = LibraryStorageList.Library.Proxy_Togg_INVIS; break;
            }
            newTogg = UnityEngine.Object.Instantiate(proxy, inObj.transform.position, inObj.transform.rotation, inObj.transform.parent);
        }

        //Carry-over stuff...
        SetCoreValues(inObj, newTogg);
        newTogg.StartUp = inObj.StartUp;
        newTogg.PlayFirstAnim = inObj.PlayFirstAnim;
        newTogg.ResetPathNodesAfterChange = inObj.ResetPathNodes;
        newTogg.WorldChange_InvertStartUp = inObj.WorldChangeInvert;
        // UpObjs and DownObjs are appended to the prefab's lists and can still point at proxy
        // objects. FinalizeProxy swaps those entries for their created objects once every proxy
        // has been converted.
        newTogg.UpObjects.AddRange(inObj.UpObjs);
        newTogg.DownObjects.AddRange(inObj.DownObjs);

        return newTogg;
    }

    // # # #       Custom Toggleable       # # #
    static Toggleable_Main ConvertCustomObj(CustomObj_Togglable inObj)
    {
        //Create Object
        Toggleable_Main newTogg = inObj.gameObject.AddComponent<Toggleable_Main>();
        // Custom toggles only get their animator and two sounds here; ReplaceProxy applies the
        // shared settings afterwards.
        newTogg.myAnimator = inObj.LinkedAnimator;

        // > Sounds
        newTogg.OnSound = inObj.UpSound;
        newTogg.OffSound = inObj.DownSound;
        return newTogg;
    }



    //All lists copied may contain one or more proxies, which need to be replaced with converted GameObjects if they exist
    static List<GameObject> ReplaceCreatedObjects(List<GameObject> inList)
    {
        // Edits the given list in place and returns that same list; an empty list is returned at
        // once.
        if (inList.Count == 0) { return inList; }
        for (int i = 0; i < inList.Count; i++)
        {
            // A Marker on an entry takes precedence, and only entries without one are checked for
            // a ProxyObj. Entries whose created object is unset are left as they are.
            Marker m = inList[i].GetComponent<Marker>();
            if (m)
            {
                if (m.CreatedObject) { inList[i] = m.CreatedObject.gameObject; }
            }
            else
            {
                ProxyObj p = inList[i].GetComponent<ProxyObj>();
                if (p && p.CreatedObject) { inList[i] = p.CreatedObject.gameObject; }
            }
        }
        return inList;
    }

    static void SwapWithCreatedObjects(List<GameObject> inObjs)
    {
        for (int i = 0; i < inObjs.Count; i++)
        {
            if (inObjs[i] != null)
            {
                // Null entries are skipped. Each entry passes through a local variable because C#
                // does not allow a list indexer to be passed by ref.
                GameObject newGame = inObjs[i];
                SwapWithCreatedObject(ref newGame);
                inObjs[i] = newGame;
            }
        }
    }

    static void SwapWithCreatedObject(ref GameObject inObj)
    {
        // Works on any SceneObj, not only proxies. The reference is swapped only when a created
        // object exists; otherwise it stays unchanged.
        SceneObj findCreated = inObj.GetComponent<SceneObj>();
        if (findCreated && findCreated.CreatedObject) { inObj = findCreated.CreatedObject.gameObject; }
    }



    //Finalize lingering conversions
    static void FinalizeProxy(ProxyObj inProxy)
    {
        // Every step except the final destroy needs a created object. Proxies that threw, found
        // nothing to proxy, or were playgrounds skip straight to deletion.
        if (inProxy.CreatedObject)
        {
            //Linked Door
            if (typeof(ProxyObj_Door).IsAssignableFrom(inProxy.GetType()) &&
                (inProxy as ProxyObj_Door).LinkedDoor &&
                (inProxy as ProxyObj_Door).LinkedDoor.CreatedObject)
            {
                (inProxy.CreatedObject as Entrance_Base).myLinkedEntrance = (inProxy as ProxyObj_Door).LinkedDoor.CreatedObject as Entrance_Base;
            }

            // The door link above is set only when both this door and its linked door were
            // converted. Mutual exclusion below applies only to custom doors.
            if (typeof(CustomObj_Door).IsAssignableFrom(inProxy.GetType()) &&
                (inProxy as CustomObj_Door).MutuallyExclusiveDoors != null)
            {
                Entrance_Base castedDoor = inProxy.CreatedObject as Entrance_Base;
                foreach (ProxyObj_Door p in (inProxy as CustomObj_Door).MutuallyExclusiveDoors)
                {
                    // Each non-null entry's created object is appended to the entrance's existing
                    // list rather than replacing it.
                    if (p) { castedDoor.MutuallyExclusiveDoors.Add(p.CreatedObject as Entrance_Base); }
                }
            }

            //Toggle Swapping
            if (typeof(Toggleable_Main).IsAssignableFrom(inProxy.CreatedObject.GetType()))
            {
                // These lists can hold proxies that converted after this toggle, which is why the
                // swap waits for finalization.
                SwapWithCreatedObjects((inProxy.CreatedObject as Toggleable_Main).UpObjects);
                SwapWithCreatedObjects((inProxy.CreatedObject as Toggleable_Main).DownObjects);
            }

            //Transform Changes
            if (!inProxy.IsCustomObject())
            {
                //Get all original transforms
                HashSet<Transform> transformSet = new HashSet<Transform>();
                // Children are gathered into a set first so that reparenting does not change the
                // child collection being walked. A child named PlaygroundLegs is left on the proxy
                // and is destroyed with it. Custom proxies skip this step because their converted
                // component already shares the proxy's GameObject and children.
                foreach (Transform t in inProxy.transform)
                {
                    if (t.IsChildOf(inProxy.transform) && t.name != "PlaygroundLegs")
                    {
                        transformSet.Add(t);
                    }
                }

                //Change their new home!
                foreach (Transform t in transformSet)
                {
                    // Moving the children first lets the proxy's GameObject be destroyed
                    // afterwards without them. Custom proxies lose only their proxy component,
                    // since the converted component lives on the same object.
                    t.SetParent(inProxy.CreatedObject.transform);
                }
            }
        }

        //Delete!
        if (inProxy.IsCustomObject()) { UnityEngine.Object.Destroy(inProxy); }
        else { UnityEngine.Object.Destroy(inProxy.gameObject); }
    }

    /// <summary>
    /// Returns the cached room when foundRoom is already set. Otherwise it checks inParent and then
    /// each ancestor in turn. foundRoom is overwritten at every step, so it ends null when no
    /// ancestor has a Room_Main.
    /// </summary>
    static Room_Main FindRoomInParents(Transform inParent, ref Room_Main foundRoom)
    {
        if (foundRoom) { return foundRoom; }
        while(inParent != null)
        {
            foundRoom = inParent.GetComponent<Room_Main>();
            if (foundRoom) { return foundRoom; }
            inParent = inParent.parent;
        }
        return null;
    }





    /// <summary>
    /// An extension method that decides by the text of the type name: the full type name, namespace
    /// included, must contain CustomObj. Example: CustomObj_Door gives true and ProxyObj_Door gives
    /// false, so renaming a type changes which conversion path it takes.
    /// </summary>
    public static bool IsCustomObject(this ProxyObj inObj) { return $"{inObj.GetType()}".Contains("CustomObj"); }
}
