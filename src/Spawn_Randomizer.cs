/*
 * A room component that keeps spawning random squads until TotalSquads exist. Update checks room
 * focus, cutscenes, the startup delay, a random skip and the spawn interval, then GenerateNewSquad
 * builds a squad within a level budget, arms it, places it and gives it patrol orders. Members
 * that fail to spawn are queued and retried one at a time from Update. frame_LastSpawn is the one
 * timer shared by new squads, retries and squad removal.
 */
using System.Collections.Generic;
using UnityEngine;

public class Spawn_Randomizer : MonoBehaviour
{
    [Header("\tUNITS")]
    public Factions Faction;
    public AI_Wakeup.AlertStatus StartAlert;
    public bool InvincibleUnits = false;
    /// <summary>
    /// Must hold at least one entry, because index 0 is the fallback when no card fits the budget.
    /// </summary>
    public List<StatCard_Character> ShoppingList = new();
    public int TotalSquads = 2;
    /// <summary>
    /// Budget for the total Level of the cards bought for one squad.
    /// </summary>
    public int SpendingLimit = 20;
    /// <summary>
    /// x is rounded down and y is rounded up to give the range for the member count.
    /// </summary>
    public Vector2 MinMaxUnitsPerSquad = new(2, 5);
    [Tooltip("Leave this blank for 5 empty Unarmed slots to appear in the list.")]
    public List<StatCard_Loadout> PossibleWeapons = new();
    [Range(0f, 1f)]
    public float ChanceUseDefault = 0.25f;
    public bool SpawnDuringCutscene = false;
    public bool SpawnOutsideFocusRoom = true;
    /// <summary>
    /// Multiplied by 60 before it is compared with the scene timer; retries of failed spawns wait
    /// half of it.
    /// </summary>
    public float SecondsBetweenSpawns = 4f;
    /// <summary>
    /// Also multiplied by 60, and the scene timer must reach 10 as well.
    /// </summary>
    public float StartupWaitTime;

    [Space(10), Header("\tSPAWNING")]
    public List<Entrance_Base> SpawnEntrances = new();
    public List<Room_Point> SpawnPoints = new();

    [Space(10), Header("\tPATROL"), Tooltip("If TRUE, Squadmates follow their leader's path and wait for him as he goes. If FALSE, each guy gets his own path.")]
    public PatrolParameters myPatrolParameters = new();

    /// <summary>
    /// Squads spawned by this component; their count limits further spawning.
    /// </summary>
    private List<Squad_Main> mySquads = new();
    /// <summary>
    /// Characters whose spawn failed, retried from the front of the list.
    /// </summary>
    private List<Char_Data> failedSpawnCharacters = new();
    private Room_Main myRoom;
    /// <summary>
    /// Scene time of the latest spawn, retry or squad removal; 0 skips the interval check.
    /// </summary>
    private float frame_LastSpawn;
    private List<Room_Point> foundPoints;

    private void Awake()
    {

    }

    private void Start()
    {
        myRoom = GetComponentInParent<Room_Main>();

        // Destroys every renderer under this object, so its child meshes are not drawn during
        // play.
        foreach (Renderer rend in GetComponentsInChildren<Renderer>())
            Destroy(rend);
    }

    private void Update()
    {
        // Retries run before the squad cap check, so they go on after all squads exist.
        CheckFailedSpawnCharacters();

        if (mySquads.Count >= TotalSquads)
            return;

        if (!SpawnOutsideFocusRoom && myRoom != Cam_Main.currentRoom)
            return;

        if (!SpawnDuringCutscene && Cutscene.Cutscene_Instance.currentCutscene)
            return;

        if (Game_Manager.timeInSceneScaled < 10f || Game_Manager.timeInSceneScaled < StartupWaitTime * 60f)
            return;

        // Returns early whenever RandomChance(0.8f) succeeds, which thins out spawn attempts
        // beyond the interval.
        if (PriteVan.RandomChance(0.8f))
            return;

        if (frame_LastSpawn > 0f && !PriteVan.ScaledTimerFrameReached(frame_LastSpawn, SecondsBetweenSpawns * 60f))
            return;

        GenerateNewSquad();
    }

    /// <summary>
    /// Sets the timer first, then builds, registers, places and orders the squad.
    /// </summary>
    public void GenerateNewSquad()
    {
        frame_LastSpawn = Game_Manager.timeInSceneScaled;

        Squad_Main newSquad = CreateRandomSquad();
        mySquads.Add(newSquad);
        newSquad.myRandomizer = this;

        GiveCharactersToWorld(newSquad);
        Orders_Manager.GivePatrolOrdersToSquad(newSquad, myPatrolParameters, Orders_Manager.OrderUrgency.Idle);
    }

    public Squad_Main CreateRandomSquad()
    {
        Squad_Main newSquad = Squad_Main.CreateSquad(Faction);
        newSquad.orders_GroupMove = myPatrolParameters.FollowLeader;
        
        StatCard_Character addCard;

        List<StatCard_Character> availableShoppingList = new();
        List<StatCard_Character> createShoppingList = new();

        float pointsSpent = 0f;

        // A null loadout entry adds five null weapons, the unarmed slots the tooltip describes.
        List<StatCard_Weapon> createWeaponList = new List<StatCard_Weapon>();
        for (int i = 0; i < PossibleWeapons.Count; i++)
        {
            if (PossibleWeapons[i])
                createWeaponList.AddRange(PossibleWeapons[i].ReturnAllWeaponsByRandomSeed(999, PriteVan.randNum(0, 99999)));
            else
                createWeaponList.AddRange(new StatCard_Weapon[5]);
        }

        int totalPeople = PriteVan.randNum(Mathf.FloorToInt(MinMaxUnitsPerSquad.x), Mathf.CeilToInt(MinMaxUnitsPerSquad.y));
        // Buys cards until the member count is met. Only cards whose Level fits the remaining
        // budget are eligible; when none fit, the budget is marked spent and ShoppingList[0] is
        // taken. Example: limit 20, cards of level 8 and 5, four members: if 8 is drawn twice, 4
        // points remain, which fits neither card, so two copies of entry 0 follow.
        while (createShoppingList.Count < totalPeople)
        {
            availableShoppingList.Clear();
            availableShoppingList.AddRange(ShoppingList.FindAll(new System.Predicate<StatCard_Character>(o => o != null && o.Level <= SpendingLimit - pointsSpent)));
            if (availableShoppingList.Count == 0)
                pointsSpent = SpendingLimit;

            addCard = availableShoppingList.Count > 0 ? availableShoppingList.RandomElement() : ShoppingList[0];
            pointsSpent += addCard.Level;
            createShoppingList.Add(addCard);
        }

        // Members are added to the squad in order of level, highest first.
        createShoppingList.Sort((a, b) => b.Level.CompareTo(a.Level));

        for (int i = 0; i < createShoppingList.Count; i++)
        {
            Char_Data newDude = Char_Data.CreateCharacter(createShoppingList[i]);
            newSquad.AddMember(newDude);
            EquipRandom(newDude, createWeaponList);
        }
        return newSquad;
    }

    public void EquipRandom(Char_Data inDude, List<StatCard_Weapon> weaponList)
    {
        // 1 when StartAlert is Calm, otherwise 0; both weapon paths receive this value.
        int alertSetting = StartAlert == AI_Wakeup.AlertStatus.Calm ? 1 : 0;
        if (PriteVan.RandomChance(ChanceUseDefault))
        {
            Wave_Generator.AssignAllDefaultWeapons(inDude, alertSetting);
            return;
        }
        Wave_Generator.AssignWeaponToCharacter(inDude, weaponList, WeaponDraft.DraftTypes.None, alertSetting, true);
    }

    /// <summary>
    /// Chooses one spawn target for the whole squad and spawns every member there.
    /// </summary>
    public void GiveCharactersToWorld(Squad_Main inSquad)
    {
        if (inSquad.myRoster.Count == 0)
            return;

        Entrance_Base point_entrance = null;
        Room_Point point_point = null;

        if (SpawnEntrances.Count > 0)    //  If ENTRANCES in current room...
        {
            // Keeps only the points the camera cannot see, tested a quarter of the way toward the
            // look-at point; with no game camera the list is empty.
            foundPoints = SpawnPoints.FindAll(new System.Predicate<Room_Point>(o => Cam_Main.gameCam && !Cam_Main.ReturnCameraSees(o.myPosition + ((Cam_Main.gameCam.viewLookAt - o.myPosition) * 0.25f))));
            // If the roll picks a point but no point is hidden, both targets stay null and members
            // spawn anywhere in the room.
            if (PriteVan.randNum(SpawnEntrances.Count + foundPoints.Count - 1) <= SpawnEntrances.Count)   //  Val 0 = ODDS TO USE ENTRANCE. 1 == ODDS TO USE POINT.
                point_entrance = SpawnEntrances.RandomElement();    //  Locate starting doorway.
            else if (foundPoints.Count > 0)
                point_point = foundPoints.RandomElement();
        }
        else if (SpawnPoints.Count > 0)
        {
            foundPoints = SpawnPoints.FindAll(new System.Predicate<Room_Point>(o => Cam_Main.gameCam && !Cam_Main.ReturnCameraSees(o.myPosition + ((Cam_Main.gameCam.viewLookAt - o.myPosition) * 0.25f))));

            if (foundPoints.Count > 0)
                point_point = foundPoints.RandomElement();
        }

        Combatant_Base spawnedMember = null;
        // After a successful point spawn, the next member searches starting 2 units out; after a
        // failed one it starts at 0.
        foreach (Char_Data c_Data in inSquad.myRoster)    //  Give members of our squad to dudes.
        {
            if (point_entrance)
                spawnedMember = Spawn_Manager.SpawnCharacterToEntrance(c_Data, point_entrance, Controller_Base.ControllerType.NPC);
            else if (point_point)
                spawnedMember = Spawn_Manager.SpawnCharacterToPoint(c_Data, point_point.myPosition, myRoom, Controller_Base.ControllerType.NPC, spawnedMember == null ? 0f : 2f);
            else
                spawnedMember = Spawn_Manager.SpawnCharacterInRoom(c_Data, myRoom, Controller_Base.ControllerType.NPC);

            // Failed members are queued for CheckFailedSpawnCharacters; successful ones get the
            // start alert, keep acting off camera and may be made invincible.
            if (!spawnedMember)
            {
                Debug.Log("<color=red>Failed to spawn " + c_Data.myName + "!</color>", this);
                failedSpawnCharacters.Add(c_Data);
            }
            else
            {
                Controller_Base.SetAlertStatus(spawnedMember.myController, StartAlert);
                spawnedMember.actNormalWhileOffCamera = true;
                if (InvincibleUnits)
                    spawnedMember.MakeInvincible();
            }
        }
    }

    /// <summary>
    /// Retries the first queued character anywhere in the room at half the squad interval; on
    /// failure it stays at the front and the timer restarts.
    /// </summary>
    public void CheckFailedSpawnCharacters()
    {
        if (failedSpawnCharacters.Count == 0)
            return;

        if (frame_LastSpawn > 0f && !PriteVan.ScaledTimerFrameReached(frame_LastSpawn, SecondsBetweenSpawns * 60f / 2f))
            return;

        // Setting the timer here also delays the next squad spawn.
        frame_LastSpawn = Game_Manager.timeInSceneScaled;

        Combatant_Base spawnedMember = Spawn_Manager.SpawnCharacterInRoom(failedSpawnCharacters[0], myRoom, Controller_Base.ControllerType.NPC);
        if (spawnedMember)
        {
            failedSpawnCharacters.RemoveAt(0);
            Controller_Base.SetAlertStatus(spawnedMember.myController, StartAlert);
            spawnedMember.actNormalWhileOffCamera = true;
            if (InvincibleUnits)
                spawnedMember.MakeInvincible();
        }
    }

    /// <summary>
    /// Resets the timer, so a replacement squad waits a full interval.
    /// </summary>
    public void RemoveSquad(Squad_Main inSquad)
    {
        mySquads.Remove(inSquad);
        frame_LastSpawn = Game_Manager.timeInSceneScaled;
    }
}
