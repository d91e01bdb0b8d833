/*
 * Runs a multi-stage world event in which a boss enemy hunts the player across overworld scenes,
 * driven by a SlasherProgress value that is stored in a QuestData and mirrored into career
 * world-change records. One persistent manager instance, held in a static, owns the coroutines,
 * while most entry points are static and are reached through Toggleable_SlasherListener
 * components, or through completion and entrance callbacks attached to the quest objects it
 * spawns. Each stage change goes through SetProgress. ApplyProgressToScene then restarts the spawn
 * timer, places the shrine door, graffiti or cave doors that belong to the current scene, and
 * rebuilds the mission. EnterScene and LeaveScene must be called on scene transitions to
 * re-register listeners and to restart or cancel timers, and QUESTLOAD_LoadFromSave rebuilds the
 * manager from saved progress.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SpecialEvents
{
    /// <summary>
    /// Only one instance survives. Awake destroys any later copy, so the statics below always
    /// describe the manager that Init registered.
    /// </summary>
    public class Slasher_Manager : MonoBehaviour
    {
        /// <summary>
        /// Global switch. When false, Awake destroys every new manager, and EnterScene and
        /// LeaveScene return at once.
        /// </summary>
        public static bool SlasherEventEnabled = true;
        /// <summary>
        /// The live manager. Static handlers reach instance data (listeners, prefabs, scene lists,
        /// coroutines) through it and return early while it is null.
        /// </summary>
        private static Slasher_Manager currentManager;
        /// <summary>
        /// Character data reused across every spawn of the boss. GenerateOrRefreshSlasherData
        /// creates it only when null and otherwise restores its health and corpus from the card.
        /// </summary>
        private static Char_Data slasherData;
        /// <summary>
        /// The spawned boss in the current scene, or null. The spawn checker loops until this is
        /// set, and the live checker and saw blade coroutine run only while it stays set.
        /// </summary>
        private static Combatant_Base activeSlasher;
        /// <summary>
        /// Set when the shrine entrance is created in its scene; QuestVictory closes and locks it
        /// at the end of the event.
        /// </summary>
        private static Entrance_Base activeShrineDoor;

        /// <summary>
        /// Granted by name in QuestVictory; a name already owned by the career is skipped, so
        /// rewards never duplicate.
        /// </summary>
        public StatCard_Loadout[] Rewards_Loadouts = new StatCard_Loadout[0];
        public StatCard_Loadout_Wardrobe[] Rewards_Outfits = new StatCard_Loadout_Wardrobe[0];

        /// <summary>
        /// Current stage. SLSHR_NONE (-100) means the event has not started. Stages are compared
        /// with &lt; and &gt;, so the numeric order of the enum drives most branching.
        /// </summary>
        public static SlasherProgress activeProgress = SlasherProgress.SLSHR_NONE;
        /// <summary>
        /// Persistent quest record holding progress, chosen scenes, spawn-point numbers and
        /// completion flags. It is null until Begin or a save load supplies it, and SetProgress
        /// writes into it.
        /// </summary>
        public static QuestData linkedQuestData;
        /// <summary>
        /// The five listener components added in Init, one per toggle type; EnterScene re-registers
        /// their serials in each new scene.
        /// </summary>
        private List<Toggleable_SlasherListener> currentListeners = new List<Toggleable_SlasherListener>();
        /// <summary>
        /// Scenes where the boss may spawn and where quest objects are distributed. DropClue looks
        /// each chosen scene up in SectorNameByScene, so a scene without a key there yields the
        /// inert clue text.
        /// </summary>
        public List<string> Scenes_OverworldNames = new List<string>();
        /// <summary>
        /// Counted as an event scene by IsEventScene, so listeners register there, but it is not a
        /// spawn scene because it is not in Scenes_OverworldNames.
        /// </summary>
        public string Scene_Shrine = "Story_Shrine_Slasher";

        [HeaderAttribute("\tCARD REFS"), Space(20)]
        public StatCard_Character mySlasher;
        public StatCard_Weapon FinalWeapon;

        [HeaderAttribute("\tPREFAB REFS")]
        [Space(10)]
        public Sprite ClueIcon;
        public Interactive_Base ref_Clue;
        public Entrance_Base ref_ShrineDoor;
        public Interactive_Base ref_Graffiti;
        public Entrance_Base ref_CaveDoor;

        /// <summary>
        /// Prefab instantiated by SpawnSawblade around the boss during the second corpus stage.
        /// </summary>
        public Hazard_Area SawHazard;

        [HeaderAttribute("\tDEV")]
        [Space(20)]
        public bool UseDevValues = false;
        public SlasherProgress Dev_StartProgress = SlasherProgress.SLSHR_NONE;
        public int Dev_SpawnWait = 1;
        public bool Dev_ScienceSectorOnly = true;

        /// <summary>
        /// Destination scene for both shrine and cave doors. ApplyWeaponShrineDetails matches this
        /// prefix followed by "2".
        /// </summary>
        private static string ShrineScenePrefix = "Story_Shrine_Slasher";
        /// <summary>
        /// Quest object serials have the form prefix + type + "_" + index. ReturnQuestObjNameByType
        /// builds them and ReturnQuestObjIndexBySerial parses them back.
        /// </summary>
        private static string QuestObjectPrefix = "SlasherQuest_";
        /// <summary>
        /// At most one clue exists at a time; DropClue returns early while this is set.
        /// </summary>
        private static Interactive_Main activeClue;
        /// <summary>
        /// Base delay in seconds before a spawn attempt. BeginSpawnChecker doubles it once progress
        /// is above zero, so it is 15 in Phase1_KILL and 30 in later stages.
        /// </summary>
        private static float SlasherSpawnWait = 15;
        /// <summary>
        /// Raised by Begin and by SetProgress on entry to each hunt phase. The spawn checker rings
        /// the bell and narrates once, then clears it, so later spawns in the same phase are
        /// silent.
        /// </summary>
        private static bool RingBell = false;
        private IEnumerator coroutine_SpawnChecker;
        /// <summary>
        /// Set after a successful spawn and cleared by BeginSpawnChecker. ApplyProgressToScene uses
        /// it to respawn quickly and silently when the player re-enters a scene during a chase.
        /// </summary>
        private static bool SlasherWasActive = false;

        /// <summary>
        /// Scaled scene time of the last spawn, -1 after leaving a scene. The live checker compares
        /// against it to decide between repositioning and vanishing.
        /// </summary>
        private float frame_SpawnedSlasher = -1;
        /// <summary>
        /// Saw blades spawn 3 to 18 units from the boss. Blades beyond 22.5 units (1.25x) are
        /// recycled, and the cycle runs only while the player is within 27 units (1.5x).
        /// </summary>
        private readonly static int SawDistanceSpawn = 18;
        /// <summary>
        /// Upper bound on live saw blades; the fill loop in Coroutine_SawBlades stops at this
        /// count.
        /// </summary>
        private readonly static int SawMaxSpawn = 10;
        /// <summary>
        /// Blades currently placed. Destroyed entries are pruned each cycle, and the list is
        /// emptied when the boss dies.
        /// </summary>
        private List<Hazard_Area> allSawBlades = new List<Hazard_Area>();
        /// <summary>
        /// Objects created by CreateQuestObjectInScene, grouped by type. ReturnSwordEvent despawns
        /// the shrine group.
        /// </summary>
        private Dictionary<QuestType, HashSet<World_Object>> QuestObjectsInScene = new Dictionary<QuestType, HashSet<World_Object>>();

        /// <summary>
        /// Tracked event counted by the graffiti mission act. Each graffiti purpose reports it, and
        /// the act needs InteractDescriptions_Graffiti.Length reports.
        /// </summary>
        private static string TrackedEvent_Graffiti = "SlasherGraffiti";
        /// <summary>
        /// Tracked event counted by the clockwork parts mission act, which needs
        /// InteractDescriptions_Parts.Length reports.
        /// </summary>
        private static string TrackedEvent_Parts = "SlasherParts";

        /// <summary>
        /// DropClue replaces [SECTOR] with a coloured sector name from SectorNameByScene for one
        /// scene picked at random.
        /// </summary>
        private static string InteractDescriptions_Clue = "A scattered pile of machine remnants.\n\n" + "On closer inspection, the magnetized filings and dust that rise from the wreckage seem to be drawing you...somewhere...?\n\n" + "It might be wise to search [SECTOR] to find out where it wants you to go.";
        /// <summary>
        /// Maps scene names to display names for clue text. A missing key throws inside DropClue's
        /// try block and yields the fallback text.
        /// </summary>
        private static Dictionary<string, string> SectorNameByScene = new Dictionary<string, string>()
        {
            { "Story_Overworld_Commercial", "<color=yellow>the Commercial District</color>" },
            { "Story_Overworld_IndustrialSector", "<color=yellow>the Industrial Sector</color>" },
            { "Story_Overworld_Mining", "<color=yellow>the Mining Sector</color>" },
            { "Story_Overworld_Outskirts", "<color=yellow>the Outskirts</color>" },
            { "Story_Overworld_Residential", "<color=yellow>the Residential Sector</color>" },
            { "Story_Overworld_Tower", "<color=yellow>the Science Tower</color>" }
        };
        /// <summary>
        /// Its length (5) sets how many graffiti objectives are rolled and the mission's target
        /// count. ApplyValues_Graffiti indexes it by objective index, so every objective index must
        /// stay below this length.
        /// </summary>
        private static string[] InteractDescriptions_Graffiti = new string[]
        {
            "Your eyes burn gazing upon this insanity...",
            "The back of your mind screams in silence...",
            "You have witnessed that which none ever have, or should...",
            "A crack forms in the deepest pit of your mind...",
            "You understand the beginning and end of infinity, and it hurts..."
        };
        /// <summary>
        /// Its length (4) sets how many cave door objectives are rolled and the parts act's target
        /// count; these strings are not indexed anywhere else here.
        /// </summary>
        public static string[] InteractDescriptions_Parts = new string[]
        {
            "A clockwork hilt and pommel.",
            "A mechanized cross-guard.",
            "A piston-driven blade housing.",
            "A gear-toothed blade edge."
        };

        #region NoAccess
        /// <summary>
        /// Pending no-access line. SetNoAccessNote stops it before starting a new one, so at most
        /// one delayed line is queued.
        /// </summary>
        private IEnumerator coroutine_NoAccess;
        /// <summary>
        /// Keyed by character card name, with "DEFAULT" as fallback via ReturnLineByCharacter.
        /// Every line table needs a "DEFAULT" entry or lookups for other characters throw.
        /// </summary>
        public static Dictionary<string, string> NotAvailableLine = new Dictionary<string, string>()
        {
            { "Hank", "No time. The mission comes first." },
            { "Hank_P", "I'm not ready to do this yet!" },
            { "Hank_W", "It wouldn't be sporting to deviate from the mission quite yet!" },
            { "Sanford", "Let's check back in after we tear <color=red>Project Nexus</color> a new one." },
            { "Deimos", "You <i>know</i> I distract easily. Let's wipe out <color=red>Project Nexus</color> first." },
            { "Jeb", "This merits investigation...<i>after</i> we finish what we have started." },
            { "Tricky", "NO TIME TO WORK, MUST FINISH PLAYING" },
            { "Sheriff", "I don't reckon now's the time for this." },
            { "Doc", "All in due time. But not yet." },
            { "Victor", "I'm not falling for it!!!" },
            { "DEFAULT", "We should check on this again later." }
        };
        #endregion
        #region CutsceneLines

        /// <summary>
        /// Index 1 is used when the SLSHR_Completed world record is already set, that is, when a
        /// previous run of the event was finished; otherwise index 0.
        /// </summary>
        public static string[] CutsceneLine_BanditIntro =
        {
            "Hey, chump! What'd you do <i>that</i> for?!",
            "Aww hell, not again! What'd you do <i>that</i> for?!"
        };
        /// <summary>
        /// CustomizeCutscene_Start writes the four Start tables into fixed cutscene steps 2, 4, 6
        /// and 9, for the activator and the chosen squadmates.
        /// </summary>
        public static Dictionary<string, string> CutsceneLine_Start_1 = new Dictionary<string, string>()
        {
            { "Hank", "Felt like it." },
            { "Hank_P", "Tee hee!" },
            { "Hank_W", "Come again old sport?" },
            { "Sanford", "Who are you supposed to be, bozo?" },
            { "Deimos", "Woah there, where'd you come from lil fella?" },
            { "Jeb", "This technology is beyond the scope of even the <color=red>Nexus Core.</color>" },
            { "Tricky", "GET OUT OF HERE, YOU!! THIS IS MY ROOM NOW!!!" },
            { "Sheriff", "Welp, reckon I wanted t'see what'd happen." },
            { "Doc", "The only course is to <i>do</i>, not to <i>ask to do</i>." },
            { "Victor", "<b>Who sent you?!</b>" },
            { "DEFAULT", "Seemed like a good idea at the time." }
        };
        public static Dictionary<string, string> CutsceneLine_Start_2 = new Dictionary<string, string>()
        {
            { "Hank", "So?" },
            { "Hank_P", "But what if I dooooooo??? But what if not that thing you said????" },
            { "Hank_W", "Exquisite! Extraordinary!" },
            { "Sanford", "Got a feeling you're about to tell us, chucklehead..." },
            { "Deimos", "Fast and loose is kinda <i>my</i> thing. Why?" },
            { "Jeb", "And coming from the <i>vermin</i> of the <color=yellow>Science Tower</color>, that means what, exactly?" },
            { "Tricky", "I DON'T KNOW A LOT OF THINGS, OKAY??!!" },
            { "Sheriff", "Why don't you spill the beans then, small fry. Talk." },
            { "Doc", "Be careful...we know far more than you think." },
            { "Victor", "What? WHAT? <b>WHAT DID WE DO?!</b>" },
            { "DEFAULT", "Don't you think you're overreacting?" }
        };
        public static Dictionary<string, string> CutsceneLine_Start_3 = new Dictionary<string, string>()
        {
            { "Hank", "Good. I'm going to kill it." },
            { "Hank_P", "Heheheh! Hehe!" },
            { "Hank_W", "Oh goody! A new challenge!" },
            { "Sanford", "Great. Can't wait to meet 'em." },
            { "Deimos", "I mean, I have my regrets." },
            { "Jeb", "A triviality at best. We shall await this new horror and end it rightly." },
            { "Tricky", "DON'T THREATEN ME WITH A GOOD TIME!!!" },
            { "Sheriff", "Welp. This stranger comes a-knockin', he's gonna get the horns." },
            { "Doc", "Let 'em come. I haven't got all day." },
            { "Victor", "Join the club! Tell 'em to take a number and get in line, already!" },
            { "DEFAULT", "I was looking for a fight." }
        };
        public static Dictionary<string, string> CutsceneLine_Start_4 = new Dictionary<string, string>()
        {
            { "Hank", "So...kill it. Got it." },
            { "Hank_P", "Whoopsie daisies!" },
            { "Hank_W", "Goodness gracious! My word!" },
            { "Sanford", "You just got a bunch of your \"instructions\" all over my shoes, bud." },
            { "Deimos", "Aww man...<i>I</i> wanted to kill that guy." },
            { "Jeb", "Ominous. We'll be waiting." },
            { "Tricky", "K BYE!!!" },
            { "Sheriff", "Let's hit the road before we get bushwhacked." },
            { "Doc", "Poor wretch." },
            { "Victor", "I <b>knew</b> that was gonna happen! WHY DOES THAT ALWAYS HAPPEN?!" },
            { "DEFAULT", "We'd better be on our toes." }
        };
        #endregion
        #region RingLines
        /// <summary>
        /// Spoken when the bell rings in Phase1_KILL; Narration_SpawnSlasher2 is used in every
        /// later hunt phase.
        /// </summary>
        public static Dictionary<string, string> Narration_SpawnSlasher1 = new Dictionary<string, string>()
        {
            { "Hank", "Fine. Let's do it." },
            { "Hank_P", "Hahaha woooow!!!" },
            { "Hank_W", "Goodness!" },
            { "Sanford", "You hear that?" },
            { "Deimos", "Woah, what was that noise?" },
            { "Jeb", "An ominous portent indeed..." },
            { "Tricky", "I HAVE BEEN WAITING FOR THIS A LONG LONG LONG LONG TIME!!!" },
            { "Sheriff", "Churchbell? Must be high noon." },
            { "Doc", "So it begins." },
            { "Victor", "I <b>knew</b> this wasn't over!!!" },
            { "DEFAULT", "<i>Now</i> we should start worrying." }
        };
        public static Dictionary<string, string> Narration_SpawnSlasher2 = new Dictionary<string, string>()
        {
            { "Hank", "Rematch." },
            { "Hank_P", "Yeahh! Yeaaaaaahhh!!" },
            { "Hank_W", "Hup hup hurrah!" },
            { "Sanford", "Uh oh. <i>It's back.</i>" },
            { "Deimos", "Gulp. Too late to chicken out?" },
            { "Jeb", "The beast is upon us once more." },
            { "Tricky", "LET'S HURRY THIS UP OKAY I HAVE THINGS TO DO!!!" },
            { "Sheriff", "Reckon the bell tolls for <i>us</i>, pardner." },
            { "Doc", "So it continues." },
            { "Victor", "Oh man I'm never gonna be safe again am I?!?!" },
            { "DEFAULT", "Uh oh. It's back." }
        };
        /// <summary>
        /// Looked up by ForgedSword_CompletionAction for the user's character.
        /// </summary>
        public static Dictionary<string, string> Narration_ForgeSword = new Dictionary<string, string>()
        {
            { "Hank", "New toy." },
            { "Hank_P", "That sword is bonkers!" },
            { "Hank_W", "Too right! Procure the blade!" },
            { "Sanford", "That's one heckuva' blade. Let's use it." },
            { "Deimos", "So now we can take out that monster <i>for good?</i>" },
            { "Jeb", "The Eater stands not a chance against a wepaon forged of the essence of Nevada itself." },
            { "Tricky", "TIME TO PLAY TIME TO PLAY TIME TO PLAY TIME TO PLAY!!!" },
            { "Sheriff", "Reckon this'll handle that marauder better'n any six shooter." },
            { "Doc", "A weapon of The Machine, to defeat the servants of The Machine." },
            { "Victor", "I'm <b>NOT</b> touching that thing!!!!" },
            { "DEFAULT", "Let's be done with this business once and for all." }
        };
        /// <summary>
        /// SlasherDies uses this table in Phase1_KILL, Narration_Defeated_3 in Phase4_BOSS, and
        /// Narration_Defeated_2 in every other stage.
        /// </summary>
        public static Dictionary<string, string> Narration_Defeated_1 = new Dictionary<string, string>()
        {
            { "Hank", "Too easy." },
            { "Hank_P", "Heeheehee!" },
            { "Hank_W", "Toodles!" },
            { "Sanford", "Sayonara jackass!" },
            { "Deimos", "That was only the practice badguy, right?" },
            { "Jeb", "Utterly vanquished. So much for \"indestructible\"." },
            { "Tricky", "DON'T LEAVE!! NOT DONE PLAYING YET!!!" },
            { "Sheriff", "See ya 'round, pardner." },
            { "Doc", "Not even worth the hype." },
            { "Victor", "Ohhh this isn't over is it?? This is never going to be over IS IT???" },
            { "DEFAULT", "That's it?" }
        };
        public static Dictionary<string, string> Narration_Defeated_2 = new Dictionary<string, string>()
        {
            { "Hank", "He'll be back." },
            { "Hank_P", "Alllllright!!" },
            { "Hank_W", "Thank you SO much!" },
            { "Sanford", "Why do <i>our</i> badguys keep coming back to life?" },
            { "Deimos", "Is this guy invincible, or are we really bad at this?" },
            { "Jeb", "Defeated...until next time." },
            { "Tricky", "NO!!! YOU DIE WHEN I SAY YOU DIE!" },
            { "Sheriff", "This ain't done, is it?" },
            { "Doc", "This encounter is far from over." },
            { "Victor", "Why does this keep happening to me??!" },
            { "DEFAULT", "I think we're not done yet..." }
        };
        public static Dictionary<string, string> Narration_Defeated_3 = new Dictionary<string, string>()
        {
            { "Hank", "Another god, killed." },
            { "Hank_P", "That's it! That's really it!" },
            { "Hank_W", "I bow to you for your efforts, good sir!" },
            { "Sanford", "And STAY down, chump!" },
            { "Deimos", "Hey, look what I did! I killed the badguy!" },
            { "Jeb", "The Eater has been banished...for good, I pray." },
            { "Tricky", "OH WELL GOODBYE!!!" },
            { "Sheriff", "Vaya con dios, big fella." },
            { "Doc", "Return to The Machine, for good!" },
            { "Victor", "Gone for good?? I'll believe it when I see it!!" },
            { "DEFAULT", "Finally. The Eater is banished." }
        };
        /// <summary>
        /// Narrated by QuestVictory after the rewards are granted and the shrine door is sealed.
        /// </summary>
        public static Dictionary<string, string> Narration_Victory = new Dictionary<string, string>()
        {
            { "Hank", "Easy." },
            { "Hank_P", "Haha! Hahaha!" },
            { "Hank_W", "Good show!" },
            { "Sanford", "I think we've buried that bozo once and for all." },
            { "Deimos", "Piece of cake!\n\nKinda feels like a special occasion, doesn't it? Like a let's-go-eat-at-Gil's kind of occasion?" },
            { "Jeb", "Until we meet again, Doctor Gonne." },
            { "Tricky", "DOCTOR GONNE?? TELL ME ABOUT IT!!!" },
            { "Sheriff", "That about wraps it up." },
            { "Doc", "Locked away in peace. Not even I dare bring him back." },
            { "Victor", "Nobody touch that sword!! I bet you ANYTHING we'll have to do the whole stupid thing over again!!" },
            { "DEFAULT", "We're finished here." }
        };
        #endregion

        /// <summary>
        /// Shrine uses the quest's fixed-location lists, while Graffiti and Weapon share the
        /// objective lists. The enum name becomes part of serial numbers, so renaming a value
        /// changes the serials.
        /// </summary>
        public enum QuestType { Shrine, Graffiti, Weapon }

        /// <summary>
        /// QuestVictory clears the world-change record of each value so the event can run again.
        /// </summary>
        private enum SlasherCutscenes { SLASHER_ShrineCut1 }

        /// <summary>
        /// Each phase has an action stage at a multiple of 25 and a shrine visit one above it. The
        /// value is stored in quest data as an int and cast back on load, so changing the numbers
        /// changes what saved values mean.
        /// </summary>
        public enum SlasherProgress 
        { 
            SLSHR_NONE = -100, 
            SLSHR_Phase1_KILL = 0, SLSHR_Shrine_1 = 1,
            SLSHR_Phase2_GRAF = 25, SLSHR_Shrine_2 = 26,
            SLSHR_Phase3_PART = 50, SLSHR_Shrine_3 = 51, 
            SLSHR_Phase4_BOSS = 75, SLSHR_Reward = 76,
            SLSHR_Completed = 500
        }
        /// <summary>
        /// Component placed on the manager for each toggle type. When event actions activate its
        /// serial, it forwards the activating combatant to the matching static handler.
        /// </summary>
        public class Toggleable_SlasherListener : Toggleable_Main
        {
            public SlasherToggles myType;

            public enum SlasherToggles { Start, Shrine, Clue, Graffiti, Part }
            /// <summary>
            /// Serial strings that event actions target. DropClue and ApplyValues_Graffiti build
            /// SetTogglable actions with these to call back into the manager.
            /// </summary>
            public readonly static Dictionary<SlasherToggles, string> SerialsByType = new Dictionary<SlasherToggles, string>()
            {
                { SlasherToggles.Start, "slasherstart" },
                { SlasherToggles.Shrine, "slashershrine" },
                { SlasherToggles.Clue, "slasherclue" },
                { SlasherToggles.Graffiti, "slashergraffiti" },
                { SlasherToggles.Part, "slasherpart" }
            };

            /// <summary>
            /// Must run before the listener is useful: it assigns the serial for the type and
            /// registers it, and returns this so Init can chain it into the list.
            /// </summary>
            public Toggleable_SlasherListener SetValues(SlasherToggles inType)
            {
                myType = inType;
                SerialNumber = SerialsByType[inType];
                RegisterMySerialNumber();
                return this;
            }

            /// <summary>
            /// Starts lowered and not active at startup, so only an explicit activation later
            /// reaches SetState with true.
            /// </summary>
            protected override void Init()
            {
                amUp = false;
                StartUp = false;
                base.Init();
            }
            /// <summary>
            /// Ignores deactivation and any activator that is not a Combatant_Base. The graffiti
            /// and part handlers also receive myLastInteractive, whose serial they need.
            /// </summary>
            public override void SetState(bool inActive)
            {
                if (!inActive || !typeof(Combatant_Base).IsAssignableFrom(myLastActivator.GetType()))
                    return;

                switch (myType)
                {
                    default: return;
                    case SlasherToggles.Start: ActivateToggle_Start(myLastActivator as Combatant_Base); return;
                    case SlasherToggles.Shrine: ActivateToggle_Shrine(myLastActivator as Combatant_Base); return;
                    case SlasherToggles.Clue: ActivateToggle_Clue(myLastActivator as Combatant_Base); return;
                    case SlasherToggles.Graffiti: ActivateToggle_Graffiti(myLastActivator as Combatant_Base, myLastInteractive); return;
                    case SlasherToggles.Part: ActivateToggle_Part(myLastActivator as Combatant_Base, myLastInteractive); return;
                }
            }
        }

        /// <summary>
        /// Example: (Graffiti, 3) gives "SlasherQuest_Graffiti_3", the serial
        /// CreateQuestObjectInScene assigns to the fourth graffiti object.
        /// </summary>
        public static string ReturnQuestObjNameByType(QuestType inType, int inIndex) { return QuestObjectPrefix + inType + "_" + inIndex; }
        /// <summary>
        /// Inverse of the above: with Weapon, "SlasherQuest_Weapon_2" becomes "2" and parses to 2.
        /// A serial of another type keeps its text and int.Parse throws FormatException.
        /// </summary>
        private static int ReturnQuestObjIndexBySerial(QuestType inType, string inSN) { return int.Parse(inSN.Replace(QuestObjectPrefix + inType + "_", "")); }

        /// <summary>
        /// Awake runs inside Instantiate and registers the instance through Init before the
        /// assignment here sets the same reference.
        /// </summary>
        private static void NewSlasherManager() { currentManager = Instantiate(Resources.Load("GameManagers/Slasher_Manager") as GameObject).GetComponent<Slasher_Manager>(); }

        /// <summary>
        /// Returns early for the registered manager. A second copy, or any copy while the event is
        /// disabled, is destroyed; Destroy is deferred to the end of the frame, so enabled is also
        /// cleared to stop it from running meanwhile.
        /// </summary>
        private void Awake()
        {
            if (this == currentManager)
                return;

            UseDevValues = false;
            if (!SlasherEventEnabled || currentManager)
            {
                Destroy(gameObject);
                enabled = false;
                return;
            }

            Init();
        }
        /// <summary>
        /// Detached to the scene root because DontDestroyOnLoad only keeps root objects. This lets
        /// the manager and its five listener components survive scene loads.
        /// </summary>
        private void Init()
        {
            currentManager = this;
            transform.SetParent(null);
            DontDestroyOnLoad(this);

            currentListeners.Add(gameObject.AddComponent<Toggleable_SlasherListener>().SetValues(Toggleable_SlasherListener.SlasherToggles.Start));
            currentListeners.Add(gameObject.AddComponent<Toggleable_SlasherListener>().SetValues(Toggleable_SlasherListener.SlasherToggles.Shrine));
            currentListeners.Add(gameObject.AddComponent<Toggleable_SlasherListener>().SetValues(Toggleable_SlasherListener.SlasherToggles.Clue));
            currentListeners.Add(gameObject.AddComponent<Toggleable_SlasherListener>().SetValues(Toggleable_SlasherListener.SlasherToggles.Graffiti));
            currentListeners.Add(gameObject.AddComponent<Toggleable_SlasherListener>().SetValues(Toggleable_SlasherListener.SlasherToggles.Part));
        }

        void Start()
        {

        }

        /// <summary>
        /// Called after a save load to fill in random choices the save lacks. The shrine scene is
        /// needed from Shrine_1 onward (Phase1_KILL at 0 is excluded), while graffiti and parts are
        /// rolled only in their own phase and only when no objectives exist.
        /// </summary>
        private static void VerifyQuestObjects(QuestData inData, SlasherProgress inProgress)
        {
            if (inProgress >= SlasherProgress.SLSHR_Shrine_1 && inData.FixedLocation_Scene.Count == 0)
                DecideRandom_ShrineEntrance();
            if (inProgress == SlasherProgress.SLSHR_Phase2_GRAF && inData.QuestObj_Scene.Count == 0)
                DecideRandom_Graffiti();
            if (inProgress == SlasherProgress.SLSHR_Phase3_PART && inData.QuestObj_Scene.Count == 0)
                DecideRandom_Parts();
        }
        /// <summary>
        /// Default overload saves the career; only the load path passes false.
        /// </summary>
        private static void SetProgress(SlasherProgress inProgress) { SetProgress(inProgress, true); }
        /// <summary>
        /// Writes the stage to the static field, the quest record and the career's world-change
        /// record, in that order. The three hunt phases re-arm the bell. Saving is skipped for
        /// stages at or below zero, so entering Phase1_KILL (0) does not save by itself.
        /// </summary>
        private static void SetProgress(SlasherProgress inProgress, bool saveGame)
        {
            activeProgress = inProgress;
            linkedQuestData.SetProgress((int)inProgress);
            Career_Data.UpdateWorldChangeRecord(activeProgress, PriteVan.BoolOps.True);
            switch (inProgress)
            {
                case SlasherProgress.SLSHR_Phase1_KILL:
                case SlasherProgress.SLSHR_Phase2_GRAF:
                case SlasherProgress.SLSHR_Phase3_PART:
                    RingBell = true;
                    break;
            }

            if (saveGame && activeProgress > 0)
                Game_Manager.SaveCareer();
        }
        /// <summary>
        /// Coroutines are cancelled first so a stage change never leaves two spawn checkers
        /// running.
        /// </summary>
        private void ApplyProgressToScene()
        {
            CancelAllCheckers();
            // The boss hunts in Phase1_KILL and in every stage from Phase2_GRAF (25) through
            // Phase4_BOSS (75), which includes Shrine_2 (26) and Shrine_3 (51). It does not hunt
            // at Shrine_1 (1) or Reward (76).
            if (activeProgress == SlasherProgress.SLSHR_Phase1_KILL || (activeProgress >= SlasherProgress.SLSHR_Phase2_GRAF && activeProgress <= SlasherProgress.SLSHR_Phase4_BOSS))
            {
                // Re-entering a scene during a chase respawns after 0.1 s, 0.2 s once progress is
                // above zero, with no bell. Otherwise the normal delay applies, with a bell only
                // if one is pending.
                if (SlasherWasActive)
                    BeginSpawnChecker(false, 0.1f);
                else
                    BeginSpawnChecker(RingBell);
            }

            ApplyQuestObjectsInScene();
            CreateMissionFromProgress();
        }

        /// <summary>
        /// Only starts from SLSHR_NONE. Begin must run before SetProgress because it creates
        /// linkedQuestData, which SetProgress writes into.
        /// </summary>
        public static void ActivateToggle_Start(Combatant_Base inActivator)
        {
            if (currentManager == null || activeProgress != SlasherProgress.SLSHR_NONE)
                return;

            Debug.LogWarning("<color=#888811>[SLASHER]</color> <color=#2222FF>Activated Startup!</color>: " + activeProgress, activeSlasher);
            currentManager.Begin();
            currentManager.CustomizeCutscene_Start(inActivator);
            SetProgress(SlasherProgress.SLSHR_Phase1_KILL);
            currentManager.ApplyProgressToScene();
        }
        /// <summary>
        /// Picks the next set of random objects before SetProgress, so the save triggered there
        /// already contains them. Shrine_3 rolls nothing new because the cave door objectives stay
        /// in the quest.
        /// </summary>
        public static void ActivateToggle_Shrine(Combatant_Base inActivator)
        {
            if (currentManager == null)
                return;

            Debug.LogWarning("<color=#888811>[SLASHER]</color> <color=#2222FF>Activated Startup!</color>: " + activeProgress, activeSlasher);
            switch (activeProgress)
            {
                case SlasherProgress.SLSHR_Shrine_1:
                    DecideRandom_Graffiti();
                    SetProgress(SlasherProgress.SLSHR_Phase2_GRAF);
                    break;
                case SlasherProgress.SLSHR_Shrine_2:
                    DecideRandom_Parts();
                    SetProgress(SlasherProgress.SLSHR_Phase3_PART);
                    break;
                case SlasherProgress.SLSHR_Shrine_3:
                    SetProgress(SlasherProgress.SLSHR_Phase4_BOSS);
                    break;
                default: return;
            }
            currentManager.ApplyProgressToScene();
        }
        /// <summary>
        /// Fired by the plot clue's SetTogglable action. It only advances from Phase1_KILL, so hint
        /// clues dropped in later phases cannot trigger it.
        /// </summary>
        public static void ActivateToggle_Clue(Combatant_Base inActivator)
        {
            if (currentManager == null || activeProgress != SlasherProgress.SLSHR_Phase1_KILL)
                return;

            Debug.LogWarning("<color=#888811>[SLASHER]</color> <color=#7777FF>Activated Clue!</color>\n" + activeProgress, activeClue);
            SetProgress(SlasherProgress.SLSHR_Shrine_1);
            currentManager.ApplyProgressToScene();
        }
        /// <summary>
        /// The objective index comes from the graffiti object's own serial. OnlyIfNotComplete keeps
        /// repeat uses from counting twice. Once every objective is done, the objects are cleared
        /// and the stage moves to Shrine_2.
        /// </summary>
        public static void ActivateToggle_Graffiti(Combatant_Base inActivator, Event_Object inGraffiti)
        {
            if (currentManager == null || activeProgress != SlasherProgress.SLSHR_Phase2_GRAF)
                return;

            Debug.LogWarning("<color=#888811>[SLASHER]</color> <color=#7777FF>Activated Graffiti: </color>" + inGraffiti.SerialNumber + " <color=white>(" + inActivator.name + ")</color>\n" + activeProgress, activeClue);
            linkedQuestData.CompleteObjective(ReturnQuestObjIndexBySerial(QuestType.Graffiti, inGraffiti.SerialNumber), QuestData.SaveConditions.OnlyIfNotComplete);
            if (!linkedQuestData.AmComplete())
                return;

            linkedQuestData.ClearQuestObjects();
            SetProgress(SlasherProgress.SLSHR_Shrine_2);
            currentManager.ApplyProgressToScene();
        }
        /// <summary>
        /// The completed objective is taken from Slasher_Shrine.ReturnToEntrance, the cave door
        /// serial stored by CharacterUseEntrance, not from the part's own serial. Objects are not
        /// cleared here, so the doors are still built in Shrine_3.
        /// </summary>
        public static void ActivateToggle_Part(Combatant_Base inActivator, Event_Object inPart)
        {
            if (currentManager == null || activeProgress != SlasherProgress.SLSHR_Phase3_PART)
                return;

            Debug.LogWarning("<color=#888811>[SLASHER]</color> <color=#7777FF>Activated Weapon Part: </color>" + inPart.SerialNumber + " <color=white>(" + inActivator.name + ") via Entrance: </color>" + Slasher_Shrine.ReturnToEntrance + "\n" + activeProgress, activeClue);
            linkedQuestData.CompleteObjective(ReturnQuestObjIndexBySerial(QuestType.Weapon, Slasher_Shrine.ReturnToEntrance), QuestData.SaveConditions.OnlyIfNotComplete);
            if (!linkedQuestData.AmComplete())
                return;

            SetProgress(SlasherProgress.SLSHR_Shrine_3);
            currentManager.ApplyProgressToScene();
        }

        /// <summary>
        /// Stops all timers and resets the spawn time so nothing from the old scene carries over;
        /// it does nothing before the event starts.
        /// </summary>
        public static void LeaveScene()
        {
            if (!SlasherEventEnabled || currentManager == null || activeProgress <= SlasherProgress.SLSHR_NONE)
                return;

            Debug.LogWarning("<color=cyan> ========= SLASHER LEAVE SCENE ======= </color>");
            currentManager.CancelAllCheckers();
            currentManager.frame_SpawnedSlasher = -1;
        }
        /// <summary>
        /// Listeners are registered before the SLSHR_NONE check so the Start toggle can fire in an
        /// event scene before the event begins.
        /// </summary>
        public static void EnterScene()
        {
            if (Game_Manager.currentCareer == null || Game_Manager.currentManager.sceneIsMenu || !SlasherEventEnabled)
                return;

            if (currentManager == null || !currentManager.IsEventScene())
                return;

            for (int i = 0; i < currentManager.currentListeners.Count; i++)
                currentManager.currentListeners[i].RegisterMySerialNumber();
            
            // Before the event starts, only registration happens; no spawn timer, objects or
            // mission are set up.
            if (activeProgress <= SlasherProgress.SLSHR_NONE)
                return;

            currentManager.CancelAllCheckers();
            Debug.LogWarning("<color=cyan> ========= SLASHER!!! ======= </color>");
            currentManager.ApplyProgressToScene();

            for (int i = 0; i < currentManager.currentListeners.Count; i++)
                currentManager.currentListeners[i].RegisterMySerialNumber();

            // Returns at once outside shrine scenes whose name contains the shrine prefix followed
            // by "2".
            ApplyWeaponShrineDetails();
        }

        /// <summary>
        /// Uses the default SlasherSpawnWait, which the overload below doubles once progress is
        /// above zero.
        /// </summary>
        private void BeginSpawnChecker(bool ringBell) { BeginSpawnChecker(ringBell, SlasherSpawnWait); }
        /// <summary>
        /// Does nothing while a boss exists or outside spawn scenes. Any previous spawn checker is
        /// stopped so only one runs. Example: inWait 15 in Phase2_GRAF (25 &gt; 0) becomes a 30 s
        /// delay, while Phase1_KILL keeps 15 s.
        /// </summary>
        private void BeginSpawnChecker(bool ringBell, float inWait)
        {
            if (activeSlasher || !IsValidSpawn_Scene())
                return;

            SlasherWasActive = false;
            if (coroutine_SpawnChecker != null)
                StopCoroutine(coroutine_SpawnChecker);

            coroutine_SpawnChecker = Checker_SpawnSlasher(inWait * (activeProgress > 0 ? 2: 1), ringBell);
            StartCoroutine(coroutine_SpawnChecker);
        }
        /// <summary>
        /// Stops every coroutine on the manager, including the live checker, the saw blades and any
        /// pending no-access line, not just the spawn checker.
        /// </summary>
        private void CancelAllCheckers()
        {
            StopAllCoroutines();
        }
        /// <summary>
        /// Needs a current stage and an active scene that is listed in Scenes_OverworldNames.
        /// </summary>
        private bool IsValidSpawn_Scene()
        {
            return Stage_Manager.currentStage && Scenes_OverworldNames.Contains(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        }
        private bool IsEventScene()
        {
            return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == Scene_Shrine || Scenes_OverworldNames.Contains(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        }
        /// <summary>
        /// Bell phase: polls every 0.5 s until spawning is allowed, rings, waits 2 s, narrates for
        /// player one, then clears both the local and static bell flags. Afterwards it waits inWait
        /// once and retries at half that interval, never below 1 s. Example: 30 gives a 30 s wait
        /// and then retries every 15 s.
        /// </summary>
        private IEnumerator Checker_SpawnSlasher(float inWait, bool inRingBell)
        {
            Debug.Log("Spawn Checker Beginning...");
            while (inRingBell)
            {
                yield return new WaitForSeconds(0.5f);
                if (CanSpawnSlasher())
                {
                    Audio_Manager.PlaySound("event:/MechanicalFoley/BiggestBen/BiggestBen", 2.0f);
                    yield return new WaitForSeconds(2.0f);
                    
                    Combatant_Base target = Controller_Base.PlayerOne;
                    UI_Narration.NarrateLine(target, ReturnLineByCharacter((activeProgress == SlasherProgress.SLSHR_Phase1_KILL) ? Narration_SpawnSlasher1 : Narration_SpawnSlasher2, target), VoiceTypes.Pain);
                    inRingBell = RingBell = false;
                }
            }
            yield return new WaitForSeconds(inWait);
            inWait = Mathf.Max(1, inWait / 2.0f);

            // A successful SpawnSlasher sets activeSlasher, which ends the loop without a further
            // wait. Blocked or failed attempts wait the retry interval.
            while (activeSlasher == null)
            {
                if (!CanSpawnSlasher() || !SpawnSlasher())
                    yield return new WaitForSeconds(inWait);
            }
        }
        /// <summary>
        /// Requires a loaded map with finished cutscenes, a large outdoor room in view, no running
        /// cutscene and an empty announcement queue.
        /// </summary>
        private bool CanSpawnSlasher()
        {
            return Game_Manager.MapLoadedReadyAndCutscenesComplete && Cam_Main.currentRoom.AmBigOutdoors && !Cutscene.Cutscene_Instance.currentCutscene && !UI_Announcement.HaveAnnouncements();
        }

        private void BeginLiveChecker()
        {
            StartCoroutine(Checker_SlasherIsLive());
        }
        /// <summary>
        /// Polls every 3 s while the boss exists. The counter rises while the player views another
        /// room, or when the boss was seen earlier but is now off screen; being seen, or never
        /// having been seen in the same room, resets it.
        /// </summary>
        private IEnumerator Checker_SlasherIsLive()
        {
            bool slasherWasWitnessed = false, cameraSeesSlasher;
            int offCameraCount = 0;
            while (activeSlasher != null)
            {
                cameraSeesSlasher = CameraSeesSlasher();
                slasherWasWitnessed |= cameraSeesSlasher;

                if (Cam_Main.currentRoom != activeSlasher.myRoom)
                    offCameraCount++;
                else if (slasherWasWitnessed && !cameraSeesSlasher)
                { activeSlasher.actNormalWhileOffCamera = false; offCameraCount++; }
                else
                    offCameraCount = 0;

                // Acts after three off-screen polls (about 9 s), or after a single one if the boss
                // has no closest node or cannot reach the player's node without passing a door.
                if (offCameraCount >= 3 || (offCameraCount > 0 && (!activeSlasher.myClosestNode || (Controller_Base.PlayerOne.myClosestNode && !Pathfind_Main.ConfirmNodeReachableWithoutDoor(activeSlasher.myClosestNode, Controller_Base.PlayerOne.myClosestNode)))))
                {
                    // A living boss is moved back near the player while the scaled timer since the
                    // spawn has not passed its limit, or otherwise on a 75% roll. A dead boss, or
                    // one that fails the roll, vanishes and starts a new spawn timer.
                    if (!activeSlasher.AmDead() && (PriteVan.ScaledTimerFrameNotReached(frame_SpawnedSlasher, 3600 * 3) || PriteVan.RandomChance(0.75f)))
                        ResetSlasherPlacement();
                    else
                        VanishSlasher();
                    offCameraCount = 0;
                }
                yield return new WaitForSeconds(3);
            }
        }
        /// <summary>
        /// Tests a point 4 units from the boss toward the player rather than its exact position. It
        /// returns false when there is no player one.
        /// </summary>
        private static bool CameraSeesSlasher()
        {
            return Controller_Base.PlayerOne ? Cam_Main.ReturnCameraSees(activeSlasher.Position + (Controller_Base.PlayerOne.Position - activeSlasher.Position).normalized * 4) : false;
        }
        /// <summary>
        /// On an existing record, re-adds it to a fresh squad if it has none, and restores card
        /// health and corpus track, undoing the changes made by earlier spawns.
        /// </summary>
        private void GenerateOrRefreshSlasherData()
        {
            if (slasherData != null)
            {
                if (slasherData.mySquad == null)
                    GenerateSquad().AddMember(slasherData);

                slasherData.myHealth = mySlasher.Health;
                slasherData.ReplaceCorpusTrack(mySlasher);
                return;
            }

            // A new record is created inside its own Machine squad and locked there.
            slasherData = Char_Data.CreateCharacter(mySlasher, GenerateSquad());
            slasherData.lockedIntoSquad = true;
        }
        private Squad_Main GenerateSquad()
        {
            return Squad_Main.CreateSquad(Factions.Machine, "SlasherSquad");
        }
        /// <summary>
        /// Fails without spawning when a boss already exists or player one has no closest node, so
        /// the spawn checker simply tries again later.
        /// </summary>
        private bool SpawnSlasher()
        {
            if (activeSlasher != null || Controller_Base.PlayerOne.myClosestNode == null)
                return false;

            GenerateOrRefreshSlasherData();
            // The final fight strips hat and body armour, adds stagger on low health, and keeps
            // the full card health and corpus track.
            if (activeProgress >= SlasherProgress.SLSHR_Phase4_BOSS)
            {
                slasherData.RemoveArmor(Catalog_Armor.ArmorSlots.Hat);
                slasherData.RemoveArmor(Catalog_Armor.ArmorSlots.Armor);
                slasherData.myTraits.Add(TraitList.StaggerOnLowHealth);
            }
            else
            {
                // Earlier hunts strip body armour after Phase1_KILL, set health to 2.25x the card
                // value and keep only the first corpus block. Example: card health 100 gives 225
                // health in a single block.
                if (activeProgress > SlasherProgress.SLSHR_Phase1_KILL)
                    slasherData.RemoveArmor(Catalog_Armor.ArmorSlots.Armor);
                slasherData.myHealth = mySlasher.Health * 2.25f;
                slasherData.ReplaceCorpusTrack(new Health_Manager.CorpusBlock[]{ slasherData.myCorpusTrack[0] });
            }

            slasherData.RemoveAllItems();
            Wave_Generator.AssignAllDefaultWeapons(slasherData, 0);
            Health_Manager.RegenerateAllCorpus(slasherData);

            // The offset is 25 units long and is added to the player's position. The boss faces
            // back along its negation, which points toward the player.
            Vector3 spawnPos = ReturnSpawnPosition();
            activeSlasher = Spawn_Manager.SpawnCharacterInRoom(slasherData, Cam_Main.currentRoom, Controller_Base.ControllerType.Boss, true, Controller_Base.PlayerOne.Position + spawnPos, -spawnPos, Controller_Base.PlayerOne.myClosestNode);
            if (!activeSlasher)
            {
                Debug.LogError("<color=red>ERROR: Failed to spawn Slasher</color>", activeSlasher);
                return false;
            }

            SlasherWasActive = true;
            Debug.LogWarning("<color=#888811>[SLASHER]</color> <color=#22FF22>Spawned Slasher!</color>", activeSlasher);

            // Records the spawn time the live checker measures from, points the AI at the player,
            // and hooks death and corpus-loss callbacks.
            frame_SpawnedSlasher = Game_Manager.timeInSceneScaled;
            ResetSlasherTargetToPlayer();
            activeSlasher.amEssential = true;
            activeSlasher.myAction_Deactivate = SlasherDies;
            activeSlasher.myAction_CorpusLoss = SlasherLoseCorpus;
            // The display name stays hidden before Phase2_GRAF.
            if (activeProgress < SlasherProgress.SLSHR_Phase2_GRAF)
                activeSlasher.myPersonalInterface.SetDisplayName("???");
            // Only the final fight hands the boss FinalWeapon.
            if (activeProgress == SlasherProgress.SLSHR_Phase4_BOSS)
                activeSlasher.CollectHeld(Item_Held.CreateHeld(Catalog_Weapons.GenerateWeapon(FinalWeapon), activeSlasher.transform.position, new Quaternion(), activeSlasher.myRoom));
            (activeSlasher.myHealthUI as SubClass.BossfightUI).HideMe();

            SlasherSpawnAnimate();
            BeginLiveChecker();
            return true;
        }
        /// <summary>
        /// Moves the existing boss into the current camera room at a fresh offset. The retarget
        /// runs even when placement fails.
        /// </summary>
        private void ResetSlasherPlacement()
        {
            Vector3 spawnPos = ReturnSpawnPosition();
            if (Spawn_Manager.PlaceCharacterIntoRoom(activeSlasher, Cam_Main.currentRoom, true, Controller_Base.PlayerOne.Position + spawnPos, -spawnPos, Controller_Base.PlayerOne.myClosestNode))
            {
                Debug.LogWarning("<color=#888811>[SLASHER]</color> <color=#DDDDDD>Reset Position!</color>", activeSlasher);
                SlasherSpawnAnimate();
                activeSlasher.actNormalWhileOffCamera = false;
            }
            else
                Debug.LogWarning("<color=#888811>[SLASHER]</color> <color=#FFAAAA>ERROR! Couldn't reset Slasher position!</color>", activeSlasher);

            ResetSlasherTargetToPlayer();
        }
        /// <summary>
        /// Plays the spawn-in animation under the stun state, then steps the animator by zero time
        /// so the stunned pose applies right away.
        /// </summary>
        private void SlasherSpawnAnimate()
        {
            Catalog_Animations.ApplyAnimationFromCard(activeSlasher, activeSlasher.myAnimSet.SpawnIn, Catalog_Animations.OverrideStates.Stun, true, true);
            activeSlasher.actNormalWhileOffCamera = false;
            activeSlasher.SetState(StateList.Stun);
            activeSlasher.myAnimator.SetLayerAnimation("Stun", 0f, 0);
            activeSlasher.myAnimator.myAnim.Update(0);
        }
        /// <summary>
        /// The base direction runs from the boss to the player when a boss exists, and is random
        /// otherwise. It is turned toward its reverse by a random angle from the -110 to 110 degree
        /// range and scaled to 25 units. The magenta rays only draw in the scene view.
        /// </summary>
        private Vector3 ReturnSpawnPosition()
        {
            Vector3 spawnVector = activeSlasher ? (Controller_Base.PlayerOne.Position - activeSlasher.Position).normalized : PriteVan.randFacingVect();
            spawnVector = Vector3.RotateTowards(spawnVector, -spawnVector, Mathf.Deg2Rad * PriteVan.randNum(-110, 110), 999) * 25;
            Debug.DrawRay(Controller_Base.PlayerOne.Position, Vector3.up * 5, Color.magenta, 5);
            Debug.DrawRay(Controller_Base.PlayerOne.Position + Vector3.up * 5, spawnVector, Color.magenta, 5);
            return spawnVector;
        }
        /// <summary>
        /// Clears off-screen behaviour and speed boost, then forces combat alert with player one as
        /// kill target.
        /// </summary>
        private void ResetSlasherTargetToPlayer()
        {
            activeSlasher.actNormalWhileOffCamera = false;
            activeSlasher.speedBoost_OffCam = 1;
            Controller_Base.SetAlertStatus(activeSlasher.myController, AI_Wakeup.AlertStatus.Combat);
            AI_Manager.SetKillTarget(activeSlasher.myController, Controller_Base.PlayerOne);
        }
        /// <summary>
        /// Runs on each corpus block loss and switches on the block index that is now active: index
        /// 0 adds the rocket module and index 1 starts the saw blade cycle. Earlier phases keep a
        /// single block (see SpawnSlasher).
        /// </summary>
        private void SlasherLoseCorpus()
        {
            if (activeSlasher == null || activeSlasher.AmDead() || activeSlasher.AmDespawning)
                return;

            switch (Health_Manager.ReturnActiveCorpusIndex(activeSlasher))
            {
                case 0: Controller_NPC.AttemptAddModule(activeSlasher.myController, new AI_Modules.Modules(Boss_Modules.B_SlasherRocket)); break;
                case 1: StartCoroutine(Coroutine_SawBlades()); break;
            }
        }
        /// <summary>
        /// The kill is credited to the killer only if it is alive and in the player squad;
        /// otherwise lines go to player one.
        /// </summary>
        private void SlasherDies(Target_Object inVictim)
        {
            Combatant_Base lastTarget = (activeSlasher != null && activeSlasher.myKiller && !activeSlasher.myKiller.AmDead() && Squad_Main.AmPlayerSquad(activeSlasher.myKiller.MySquad) ? activeSlasher.myKiller : Controller_Base.PlayerOne) as Combatant_Base;
            // In the graffiti and parts phases, a hint clue points to a scene that still holds an
            // unfinished objective.
            if (activeProgress == SlasherProgress.SLSHR_Phase2_GRAF || activeProgress == SlasherProgress.SLSHR_Phase3_PART)
                DropClue(inVictim.lastStandPos, inVictim.myRoom, false);
            switch (activeProgress)
            {
                // A first-phase death drops the plot clue whose search advances the stage to
                // Shrine_1.
                case SlasherProgress.SLSHR_Phase1_KILL:
                    DropClue(inVictim.lastStandPos, inVictim.myRoom, true);
                    UI_Narration.NarrateLine(lastTarget, ReturnLineByCharacter(Narration_Defeated_1, lastTarget), VoiceTypes.Laugh);
                    break;
                // Killing the final boss moves the stage to Reward and unlocks the end
                // interactable that returns the sword.
                case SlasherProgress.SLSHR_Phase4_BOSS:
                    SetProgress(SlasherProgress.SLSHR_Reward);
                    UI_Narration.NarrateLine(lastTarget, ReturnLineByCharacter(Narration_Defeated_3, lastTarget), VoiceTypes.Laugh);
                    if (Slasher_Activator.currentActivator && Slasher_Activator.currentActivator.Shrine_Interact_End != null)
                        Slasher_Activator.currentActivator.Shrine_Interact_End.LockPurpose(false);
                    break;
                default: UI_Narration.NarrateLine(lastTarget, ReturnLineByCharacter(Narration_Defeated_2, lastTarget), VoiceTypes.Laugh); break;
            }
        }
        /// <summary>
        /// Removes the boss through the decay system and clears the reference, so BeginSpawnChecker
        /// can start a new timer with no bell.
        /// </summary>
        private void VanishSlasher()
        {
            if (!activeSlasher)
                return;

            Decay_Manager.DestroyMe_Character(activeSlasher);
            activeSlasher = null;
            Debug.LogWarning("<color=#888811>[SLASHER]</color> <color=#DDDDDD>Vanished...timer started</color>", activeSlasher);
            BeginSpawnChecker(false);
        }
        /// <summary>
        /// An off-screen boss is moved near the player. A visible boss changes nothing, because
        /// BeginSpawnChecker returns while activeSlasher is set. With no boss, a spawn is tried
        /// after 0.2 s, or 0.4 s once progress is above zero.
        /// </summary>
        private static void SummonOrCreateSlasher()
        {
            if (activeSlasher && !CameraSeesSlasher())
            {
                currentManager.ResetSlasherPlacement();
                return;
            }
            currentManager.BeginSpawnChecker(false, 0.2f);
        }
        /// <summary>
        /// Each 2 s cycle runs only while the boss acts normally off screen, is not synched, and is
        /// within 27 units of the player (or there is no player). Lowered blades beyond 22.5 units
        /// are despawned, then the set is refilled toward 10.
        /// </summary>
        private IEnumerator Coroutine_SawBlades()
        {
            while (activeSlasher && !activeSlasher.AmDead())
            {
                if (activeSlasher.actNormalWhileOffCamera && !activeSlasher.amSynched && (!Controller_Base.PlayerOne || PriteVan.CheckInRange(Controller_Base.PlayerOne, activeSlasher, SawDistanceSpawn * 1.5f)))
                {
                    List<Hazard_Area> tamperList = allSawBlades.FindAll((Hazard_Area o) => { return o && !o.amUp && !PriteVan.CheckInRange(o.Position, activeSlasher.Position, SawDistanceSpawn * 1.25f); });
                    for (int i = 0; i < tamperList.Count; i++)
                        tamperList[i].DeSpawn();
                    allSawBlades.RemoveAll((Hazard_Area o) => { return o == null; });

                    bool abortSafety = false;
                    // The fill stops early once SpawnSawblade cannot find a free point, so a
                    // crowded area never loops forever.
                    while (!abortSafety && allSawBlades.Count < SawMaxSpawn)
                        SpawnSawblade(ref abortSafety);
                    yield return new WaitForSeconds(2);
                }
                else
                    yield return new WaitForSeconds(1);
            }

            // After death, lowered blades are despawned and every reference is dropped, while
            // raised blades are left in place.
            while (allSawBlades.Count > 0)
            {
                if (!allSawBlades[0].amUp)
                    allSawBlades[0].DeSpawn();
                allSawBlades.RemoveAt(0);
            }
            yield return true;
        }
        /// <summary>
        /// Makes up to three attempts at a random point 3 to 18 units from the boss, rejecting any
        /// point within 5 units of an existing blade. Vector3.zero marks failure, and after three
        /// rejections the caller's abortSafety flag is set.
        /// </summary>
        private void SpawnSawblade(ref bool abortSafety)
        {
            Vector3 spawnPoint = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                spawnPoint = activeSlasher.Position + PriteVan.randFacingVect() * PriteVan.randNum(3, SawDistanceSpawn);
                if (allSawBlades.Find((Hazard_Area o) => { return o && PriteVan.CheckInRange(o.Position, spawnPoint, 5); }))
                    spawnPoint = Vector3.zero;
                else
                {
                    Debug.DrawRay(spawnPoint, Vector3.up * 6, Color.yellow, 5);
                    break;
                }
            }
            
            if (spawnPoint == Vector3.zero)
            {
                abortSafety = true;
                return;
            }

            // The blade faces away from the boss and is parented under the room's interactables.
            allSawBlades.Add(Instantiate(currentManager.SawHazard, spawnPoint, Quaternion.LookRotation(spawnPoint - activeSlasher.Position), activeSlasher.myRoom.allInteract.transform).GetComponent<Hazard_Area>());
        }

        /// <summary>
        /// Configures the start shrine from career records. The door is locked while a startup note
        /// exists, the start interactable ends once Phase1_KILL was reached, and the end
        /// interactable stays locked until Reward.
        /// </summary>
        public static void SetStartShrineObjects()
        {
            if (!Slasher_Activator.currentActivator)
                return;

            if (Slasher_Activator.currentActivator.StartupNote != null)
                Slasher_Activator.currentActivator.StartupNote.CompletionAction = SetNoAccessNote;

            if (Slasher_Activator.currentActivator.StartupDoor != null)
                Slasher_Activator.currentActivator.StartupDoor.LockMe(Slasher_Activator.currentActivator.StartupNote != null);

            if (Slasher_Activator.currentActivator.Shrine_Interact_Start != null && Career_Data.CheckWorldChangeRecord(SlasherProgress.SLSHR_Phase1_KILL))
                Slasher_Activator.currentActivator.Shrine_Interact_Start.EndPurpose();

            if (Slasher_Activator.currentActivator.Shrine_Interact_End != null)
            {
                Slasher_Activator.currentActivator.Shrine_Interact_End.LockPurpose(!Career_Data.CheckWorldChangeRecord(SlasherProgress.SLSHR_Reward));
                Slasher_Activator.currentActivator.Shrine_Interact_End.CompletionAction = ReturnSwordEvent;
            }

            if (Slasher_Activator.currentActivator.Shrine_Toggle != null)
                Slasher_Activator.currentActivator.Shrine_Toggle.SetState(Career_Data.CheckWorldChangeRecord(SlasherProgress.SLSHR_Phase1_KILL));
        }
        /// <summary>
        /// Only one clue may exist at a time. The plot clue points to the shrine scene; a hint clue
        /// points to a random scene of an incomplete objective. If no candidate exists, or the
        /// lookup throws, the clue says it is inert.
        /// </summary>
        private void DropClue(Vector3 inPos, Room_Main inRoom, bool amPlotClue)
        {
            if (activeClue)
                return;

            activeClue = Instantiate(ref_Clue, inPos, new Quaternion(), inRoom.allInteract.transform).GetComponent<Interactive_Main>();
            string description;
            try
            {
                List<string> possibleScenes = new List<string>();
                if (amPlotClue)
                    possibleScenes.AddRange(linkedQuestData.FixedLocation_Scene);
                else
                {
                    for (int i = 0; i < linkedQuestData.QuestObj_Complete.Count; i++)
                    {
                        if (!linkedQuestData.QuestObj_Complete[i])
                            possibleScenes.Add(linkedQuestData.QuestObj_Scene[i]);
                    }
                }
                // Example: if the only unfinished objective sits in "Story_Overworld_Mining",
                // [SECTOR] becomes the yellow "the Mining Sector" text.
                description = InteractDescriptions_Clue.Replace("[SECTOR]", SectorNameByScene[PriteVan.RandomElement(possibleScenes)]);
            }
            catch
            {
                description = "A scattered pile of machine remnants.\n\nThey appear inert.";
            }

            InteractivePurpose getClueMouth = new InteractivePurpose("Search Remains", "Searching", ColorCategories.Objective);
            getClueMouth.RunOwnerInteractiveCompletionEvent = true;
            getClueMouth.Get_UseColor = ColorCategories.Objective;
            getClueMouth.Get_PopupComplete.Add(description);
            // Searching takes 3 s, or 0.5 s with dev values on. The purpose repeats, so the clue
            // can be searched again.
            getClueMouth.Get_TimeGoal = UseDevValues ? 0.5f : 3;
            getClueMouth.Repeating = true;
            // Only the plot clue fires the Clue listener on completion, which routes to
            // ActivateToggle_Clue, and only it gets a quest marker and icon.
            if (amPlotClue)
            {
                Event_System.Action dingSlasher = new Event_System.Action();
                dingSlasher.myType = ActionTypes.SetTogglable;
                dingSlasher.myParameters.SerialNumber = Toggleable_SlasherListener.SerialsByType[Toggleable_SlasherListener.SlasherToggles.Clue];
                dingSlasher.myParameters.myBoolOp = PriteVan.BoolOps.True;
                activeClue.CompletionEvent.Actions.Add(dingSlasher);
            }
            activeClue.EndPurpose();
            activeClue.AddPurpose(getClueMouth);
            if (amPlotClue)
            {
                Interface_QuestMarker.CreateIndicator(activeClue, true);
                activeClue.AssignQuestIcon(activeClue.myTransform, ClueIcon);
            }
            Debug.LogWarning("<color=#888811>[SLASHER]</color> <color=#22FF22>Spawned Clue!</color> Type: " + (amPlotClue ? "<color=#55FF55>PLOT" : "<color=white>HINT") + " </color>", activeClue);
        }

        /// <summary>
        /// Completion callback of the startup note. It is skipped while narration plays, and
        /// otherwise replaces any pending line so repeated reads queue one line.
        /// </summary>
        private static void SetNoAccessNote(Target_Object inUser, Interactive_Base inObject)
        {
            if (!currentManager || UI_Narration.NarrationIsPlaying())
                return;

            if (currentManager.coroutine_NoAccess != null)
                currentManager.StopCoroutine(currentManager.coroutine_NoAccess);
            currentManager.coroutine_NoAccess = NoAccessNoteSpeak(inUser as Combatant_Base);
            currentManager.StartCoroutine(currentManager.coroutine_NoAccess);
        }
        /// <summary>
        /// Waits 2 s, then narrates the not-yet line that matches the speaker's card.
        /// </summary>
        private static IEnumerator NoAccessNoteSpeak(Combatant_Base inSpeaker)
        {
            yield return new WaitForSeconds(2);
            UI_Narration.NarrateLine(inSpeaker, ReturnLineByCharacter(NotAvailableLine, inSpeaker), VoiceTypes.Pain);
            yield return true;
        }

        /// <summary>
        /// The returned value plus one is taken as the number of entries added so far; -1 is passed
        /// as the spawn-point number, so AssignQuestObjectIndex later picks a real point.
        /// </summary>
        private delegate int AddQuestAction(string inScene, int inNumber);
        private static void DecideRandom_ShrineEntrance()
        {
            linkedQuestData.ClearFixedObjects();
            DecideRandom_ScenesAndObjects(QuestType.Shrine, 1, linkedQuestData.AddFixed);
        }
        private static void DecideRandom_Graffiti()
        {
            linkedQuestData.ClearQuestObjects();
            DecideRandom_ScenesAndObjects(QuestType.Graffiti, InteractDescriptions_Graffiti.Length, linkedQuestData.AddObjective);
        }
        private static void DecideRandom_Parts()
        {
            linkedQuestData.ClearQuestObjects();
            DecideRandom_ScenesAndObjects(QuestType.Weapon, InteractDescriptions_Parts.Length, linkedQuestData.AddObjective);
        }
        /// <summary>
        /// Runs two shuffled passes over the overworld scenes and adds one object per scene. The
        /// first pass stops once n reaches totalPicks/2 and the second continues to totalPicks, so
        /// no scene receives more than two. Example: 5 picks over 6 scenes adds 3 in pass one (3
        /// &gt;= 2.5) and 2 in pass two.
        /// </summary>
        private static void DecideRandom_ScenesAndObjects(QuestType inType, int totalPicks, AddQuestAction inAction)
        {
            List<string> shuffledScenes;
            int n = 0;
            string loopScene = "";
            for (int i = 2; i > 0; i--)
            {
                shuffledScenes = PriteVan.ShuffleList(new List<string>(currentManager.Scenes_OverworldNames)) as List<string>;
                while (shuffledScenes.Count > 0 && n < totalPicks / (float)i)
                {
                    loopScene = shuffledScenes[0];
                    n = 1 + inAction(loopScene, -1);
                    shuffledScenes.RemoveAt(0);
                }
                if (n >= totalPicks)
                    return;
            }
        }
        /// <summary>
        /// The shrine door is built from Shrine_1 onward when the active scene is the fixed shrine
        /// scene.
        /// </summary>
        private static void ApplyQuestObjectsInScene()
        {
            if (activeProgress >= SlasherProgress.SLSHR_Shrine_1)
            {
                if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == linkedQuestData.FixedLocation_Scene[0])
                {
                    AssignQuestObjectIndex(QuestType.Shrine, 0, linkedQuestData.FixedLocation_Scene, ref linkedQuestData.FixedLocation_Number);
                    activeShrineDoor = CreateQuestObjectInScene(QuestType.Shrine, 0, ref linkedQuestData.FixedLocation_SceneRef, linkedQuestData.FixedLocation_Number, null) as Entrance_Base;
                }
            }

            // Graffiti appears in Phase2_GRAF only while unfinished. Cave doors appear in
            // Phase3_PART and Shrine_3 even when finished, because ApplyValues_WeaponPartDoor
            // locks finished ones.
            if (activeProgress == SlasherProgress.SLSHR_Phase2_GRAF || activeProgress == SlasherProgress.SLSHR_Phase3_PART || activeProgress == SlasherProgress.SLSHR_Shrine_3)
            {
                QuestType questType = (activeProgress == SlasherProgress.SLSHR_Phase2_GRAF) ? QuestType.Graffiti : QuestType.Weapon;
                for (int i = 0; i < linkedQuestData.QuestObj_Scene.Count; i++)
                {
                    if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == linkedQuestData.QuestObj_Scene[i] && (questType == QuestType.Weapon || !linkedQuestData.QuestObj_Complete[i]))
                    {
                        AssignQuestObjectIndex(questType, i, linkedQuestData.QuestObj_Scene, ref linkedQuestData.QuestObj_Number);
                        CreateQuestObjectInScene(questType, i, ref linkedQuestData.QuestObj_SceneRef, linkedQuestData.QuestObj_Number, linkedQuestData.QuestObj_Complete);
                    }
                }
            }
        }

        /// <summary>
        /// Picks a spawn point for an object once, where -1 means unassigned. Points used by other
        /// objects in the same scene are excluded. If every point is taken, the entry stays -1;
        /// otherwise random draws repeat until a free point appears.
        /// </summary>
        private static void AssignQuestObjectIndex(QuestType inType, int inIndex, List<string> refScenes, ref List<int> refInt)
        {
            if (refInt[inIndex] != -1)
                return;

            HashSet<int> isTaken = new HashSet<int>();
            for (int i = 0; i < refScenes.Count; i++)
            {
                if (i != inIndex && refInt[i] != -1 && refScenes[i] == refScenes[inIndex])
                    isTaken.Add(refInt[i]);
            }

            List<Slasher_Point> refList = Slasher_Activator.ReturnListByType(inType);
            if (isTaken.Count == refList.Count)
                return;

            do
                refInt[inIndex] = PriteVan.RandomIndex(refList);
            while (refInt[inIndex] == -1 || isTaken.Contains(refInt[inIndex]));
        }
        /// <summary>
        /// Returns null without building when the stored reference is still alive. Unity treats
        /// destroyed objects as null, so an object lost to a scene change is rebuilt on re-entry.
        /// </summary>
        private static World_Object CreateQuestObjectInScene(QuestType inType, int inIndex, ref List<GameObject> refObject, List<int> refInt, List<bool> refComplete)
        {
            if (refObject[inIndex] != null)
                return null;

            Slasher_Point startPoint = Slasher_Activator.ReturnQuestObjectStartPoint(inType, refInt[inIndex]);
            World_Object createdInObject = null;
            World_Object loopObj = null;
            switch (inType)
            {
                case QuestType.Shrine: loopObj = currentManager.ref_ShrineDoor; break;
                case QuestType.Graffiti: loopObj = currentManager.ref_Graffiti; break;
                case QuestType.Weapon: loopObj = currentManager.ref_CaveDoor; break;
            }
            // Placed at the chosen point, facing its forward, under the point's parent, so the
            // object belongs to that scene.
            createdInObject = Instantiate(loopObj, startPoint.transform.position, Quaternion.LookRotation(startPoint.ReturnForward()), startPoint.transform.parent);
            createdInObject.SetSerialNumber(ReturnQuestObjNameByType(inType, inIndex));
            currentManager.AddQuestObjectToList(inType, createdInObject);
            Debug.Log("<color=grey>Creating [" + inType + "] Quest Object [SN# " + createdInObject.SerialNumber + "]: " + (inIndex + 1) + " out of " + refObject.Count + "</color>", createdInObject);
            refObject[inIndex] = createdInObject.gameObject;
            switch (inType)
            {
                case QuestType.Shrine: ApplyValues_Shrine(createdInObject as Entrance_Base); break;
                case QuestType.Graffiti: ApplyValues_Graffiti(createdInObject as Interactive_Main, inIndex); break;
                case QuestType.Weapon: ApplyValues_WeaponPartDoor(createdInObject as Entrance_Base, inIndex); break;
            }

            // Only unfinished objects get the clue icon, and the shrine door gets a screen marker
            // only while the stage is Shrine_1.
            if (refComplete == null || !refComplete[inIndex])
            {
                createdInObject.AssignQuestIcon(currentManager.ClueIcon);
                if (inType == QuestType.Shrine && activeProgress == SlasherProgress.SLSHR_Shrine_1)
                    Interface_QuestMarker.CreateIndicator(createdInObject, true);
            }

            return createdInObject;
        }
        /// <summary>
        /// Creates the set for a type on first use; the HashSet keeps the same object from being
        /// listed twice.
        /// </summary>
        private void AddQuestObjectToList(QuestType inType, World_Object inObj)
        {
            if (!QuestObjectsInScene.ContainsKey(inType))
                QuestObjectsInScene.Add(inType, new HashSet<World_Object>());
            QuestObjectsInScene[inType].Add(inObj);
        }
        /// <summary>
        /// The shrine door leads into the shrine scene at the entry serial "LeaveShrine".
        /// </summary>
        private static void ApplyValues_Shrine(Entrance_Base inObj)
        {
            ApplyValues_DEFAULT_ENTRANCE(inObj, ShrineScenePrefix, "LeaveShrine");
        }
        /// <summary>
        /// Existing purposes are cleared, so finished graffiti is left with no interaction.
        /// Unfinished graffiti deciphers instantly, counts toward the mission, fires the Graffiti
        /// listener and summons the boss.
        /// </summary>
        private static void ApplyValues_Graffiti(Interactive_Main inObj, int inIndex)
        {
            inObj.allPurposes.Clear();
            if (linkedQuestData.QuestObj_Complete[inIndex])
                return;

            InteractivePurpose investigateGraffiti = new InteractivePurpose("Decipher Scrawls", "Deciphering", ColorCategories.Objective);
            investigateGraffiti.RunOwnerInteractiveCompletionEvent = true;
            investigateGraffiti.Get_UseColor = ColorCategories.Objective;
            investigateGraffiti.Get_PopupComplete.Add(InteractDescriptions_Graffiti[inIndex]);
            investigateGraffiti.Get_TimeGoal = 0;
            investigateGraffiti.TrackedEvent = TrackedEvent_Graffiti;

            Event_System.Action dingSlasher = new Event_System.Action();
            dingSlasher.myType = ActionTypes.SetTogglable;
            dingSlasher.myParameters.SerialNumber = Toggleable_SlasherListener.SerialsByType[Toggleable_SlasherListener.SlasherToggles.Graffiti];
            dingSlasher.myParameters.myBoolOp = PriteVan.BoolOps.True;
            inObj.CompletionEvent.Actions.Add(dingSlasher);
            inObj.CompletionAction += CharacterUseGraffiti;
            inObj.AddPurpose(investigateGraffiti);
        }
        /// <summary>
        /// Cave doors lead into the shrine scene at "LeaveCave1". A finished part, or a quest
        /// record ahead of the current stage, relocks the door after the default setup unlocked it.
        /// </summary>
        private static void ApplyValues_WeaponPartDoor(Entrance_Base inObj, int inIndex)
        {
            ApplyValues_DEFAULT_ENTRANCE(inObj, ShrineScenePrefix, "LeaveCave1");
            if (linkedQuestData.myProgress > (int)activeProgress || linkedQuestData.QuestObj_Complete[inIndex])
            {
                inObj.LockMe(true);
                inObj.doorOpenTime = 5;
            }
            else
            {
                inObj.BeginDoorOpenAnimation(null);
                inObj.doorOpenTime = -1;
            }
        }
        /// <summary>
        /// Links the target scene and entry, hooks enter and leave callbacks, registers the door
        /// with its room and unlocks it. Callers may relock afterward.
        /// </summary>
        private static void ApplyValues_DEFAULT_ENTRANCE(Entrance_Base inObj, string toScene, string toDoorSN)
        {
            inObj.LinkedScene = toScene;
            inObj.LinkedScene_Entry = toDoorSN;
            inObj.myEnterAction += CharacterUseEntrance;
            inObj.myLeaveAction += CharacterLeaveEntrance;
            inObj.myRoom.AddDoor(inObj);
            inObj.LockMe(false);
        }
        private static void ApplyWeaponShrineDetails()
        {
            if (!UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.Contains(ShrineScenePrefix + "2"))
                return;

            Event_Manager.ReturnObjectBySerialAndType<Interactive_Base>(Toggleable_SlasherListener.SerialsByType[Toggleable_SlasherListener.SlasherToggles.Part]);
        }

        /// <summary>
        /// Only player-squad entries are recorded. The stored door serial later tells
        /// ActivateToggle_Part which cave was cleared.
        /// </summary>
        private static void CharacterUseEntrance(Person_Repository inDoor, Combatant_Base inChar)
        {
            if (!Squad_Main.AmPlayerSquad(inChar.MySquad))
                return;

            Slasher_Shrine.ReturnToScene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
            Slasher_Shrine.ReturnToEntrance = inDoor.ReturnSerialNumber();
        }
        /// <summary>
        /// Only locked doors, such as finished cave doors, summon the boss when the player steps
        /// out.
        /// </summary>
        private static void CharacterLeaveEntrance(Person_Repository inDoor, Combatant_Base inChar)
        {
            if (!inDoor.amLocked || !currentManager)
                return;

            SummonOrCreateSlasher();
        }
        /// <summary>
        /// Completing graffiti summons the boss, as set up in ApplyValues_Graffiti.
        /// </summary>
        private static void CharacterUseGraffiti(Target_Object inUser, Interactive_Base inObject)
        {
            if (!currentManager)
                return;

            SummonOrCreateSlasher();
        }
        /// <summary>
        /// A solo squad fills all three roles with the activator. Otherwise squadmate1 is another
        /// member, and squadmate2 is anyone except squadmate1, so it may be the activator. Example:
        /// with A activating alongside B and C, squadmate1 is B or C, and squadmate2 is drawn from
        /// the other two.
        /// </summary>
        public void CustomizeCutscene_Start(Combatant_Base inActivator)
        {
            if (!inActivator)
                return;
            
            Slasher_Activator.currentActivator.StartupBandit.SpawnCharacter("Slasher");
            Combatant_Base squadmate1 = (inActivator.MySquad.myRoster.Count == 1) ? inActivator : PriteVan.RandomElement(new List<Char_Data>(inActivator.MySquad.myRoster).FindAll((Char_Data o) => { return o != inActivator.myData; })).ReturnMyCombatant();
            Combatant_Base squadmate2 = (inActivator.MySquad.myRoster.Count == 1) ? inActivator : PriteVan.RandomElement(new List<Char_Data>(inActivator.MySquad.myRoster).FindAll((Char_Data o) => { return o != squadmate1.myData; })).ReturnMyCombatant();

            Cutscene.Cutscene_Instance cutscene = Slasher_Activator.currentActivator.StartupCutscene;
            // Replaces the placeholder actor serials PSQUAD0 to PSQUAD2 with the chosen members'
            // serials.
            for (int i = 0; i < cutscene.Steps.Count; i++)
            {
                switch (cutscene.Steps[i].ActorSerial)
                {
                    case "PSQUAD0": cutscene.Steps[i].ActorSerial = inActivator.ReturnSerialNumber(); break;
                    case "PSQUAD1": cutscene.Steps[i].ActorSerial = squadmate1.ReturnSerialNumber(); break;
                    case "PSQUAD2": cutscene.Steps[i].ActorSerial = squadmate2.ReturnSerialNumber(); break;
                }
            }
            Debug.Log("<color=yellow>" + inActivator.name + ", " + squadmate1.name + ", and " + squadmate2.name + "</color>");
            // Writes lines into fixed steps 1, 2, 4, 6 and 9, so the cutscene must hold at least
            // ten steps.
            cutscene.Steps[1].Blurb = CutsceneLine_BanditIntro[Career_Data.CheckWorldChangeRecord(SlasherProgress.SLSHR_Completed) ? 1 : 0];
            cutscene.Steps[2].Blurb = ReturnLineByCharacter(CutsceneLine_Start_1, inActivator);
            cutscene.Steps[4].Blurb = ReturnLineByCharacter(CutsceneLine_Start_2, squadmate1);
            cutscene.Steps[6].Blurb = ReturnLineByCharacter(CutsceneLine_Start_3, inActivator);
            cutscene.Steps[9].Blurb = ReturnLineByCharacter(CutsceneLine_Start_4, squadmate2);
            cutscene.BeginDelayedCutscene();
        }

        /// <summary>
        /// Chooses the forge line for the user's character, or for player one when the user is not
        /// a Combatant_Base.
        /// </summary>
        public static void ForgedSword_CompletionAction(Target_Object inUser, Interactive_Base inObject)
        {
            ReturnLineByCharacter(Narration_ForgeSword, inUser as Combatant_Base ?? Controller_Base.PlayerOne);
        }
        /// <summary>
        /// Despawns the shrine objects built by this manager, then runs the victory sequence on the
        /// manager, because a static method cannot start coroutines itself.
        /// </summary>
        private static void ReturnSwordEvent(Target_Object inUser, Interactive_Base inObject)
        {
            if (currentManager.QuestObjectsInScene.ContainsKey(QuestType.Shrine))
            {
                foreach (World_Object world in currentManager.QuestObjectsInScene[QuestType.Shrine])
                {
                    if (world != null)
                        world.DeSpawn();
                }
            }
            currentManager.StartCoroutine(QuestVictory(inUser));
        }
        /// <summary>
        /// After 1 s, clears all stage and cutscene records so the event can run again and marks it
        /// Completed. That record later selects the second bandit intro line.
        /// </summary>
        private static IEnumerator QuestVictory(Target_Object inUser)
        {
            yield return new WaitForSeconds(1.0f);
            
            foreach (SlasherProgress s in PriteVan.ReturnEnumArray<SlasherProgress>())
                Career_Data.UpdateWorldChangeRecord(s, PriteVan.BoolOps.False);
            foreach (SlasherCutscenes c in PriteVan.ReturnEnumArray<SlasherCutscenes>())
                Career_Data.UpdateWorldChangeRecord(c, PriteVan.BoolOps.False);
            Career_Data.UpdateWorldChangeRecord(SlasherProgress.SLSHR_Completed, PriteVan.BoolOps.True);
            foreach (StatCard_Loadout s in currentManager.Rewards_Loadouts)
            {
                if (!Game_Manager.currentCareer.myLoadouts.Contains(s.name))
                    Game_Manager.currentCareer.myLoadouts.Add(s.name);
            }
            foreach (StatCard_Loadout_Wardrobe o in currentManager.Rewards_Outfits)
            {
                if (!Game_Manager.currentCareer.myWardrobes.Contains(o.name))
                    Game_Manager.currentCareer.myWardrobes.Add(o.name);
            }
            // Grants the rewards, ends the quest, seals the shrine door and saves before any
            // narration, so the win is kept even if the sequence is interrupted.
            if (linkedQuestData != null)
                Game_Manager.currentCareer.EndQuest(linkedQuestData, true);
            if (activeShrineDoor != null)
            {
                activeShrineDoor.CloseMe();
                activeShrineDoor.LockMe(true);
            }
            Game_Manager.SaveCareer();

            yield return new WaitForSeconds(4.5f);

            UI_Narration.NarrateLine(inUser, ReturnLineByCharacter(Narration_Victory, inUser.myType_Combatant), VoiceTypes.Cheer);
            // Polls each second until narration ends, so the announcement does not overlap the
            // line.
            while (UI_Narration.NarrationIsPlaying())
                yield return new WaitForSeconds(1);
            UI_Announcement.NewAnnouncement(UI_Announcement.AnnouncementTypes.Notice, new List<string>() { "S-3LF EATER CONTAINED", "New Loadouts Unlocked!" });
            
            // EndEvent destroys the manager this coroutine runs on. Destroy is deferred to the end
            // of the frame, so the final save still runs.
            ClearEventObjects();
            EndEvent();
            Game_Manager.SaveCareer();
        }

        /// <summary>
        /// Example: a speaker whose card name is missing from the table gets the "DEFAULT" entry. A
        /// null speaker throws.
        /// </summary>
        public static string ReturnLineByCharacter(Dictionary<string, string> inLibrary, Combatant_Base inSpeaker)
        {
            return inLibrary[inLibrary.ContainsKey(inSpeaker.myData.myCardName) ? inSpeaker.myData.myCardName : "DEFAULT"];
        }

        /// <summary>
        /// Order matters: the quest data must exist before DecideRandom_ShrineEntrance writes the
        /// fixed shrine scene into it.
        /// </summary>
        private void Begin()
        {
            Debug.Log("<color=#44FF44>SLASHER BEGINS</color>");
            GenerateOrRefreshSlasherData();
            RingBell = true;
            CreateQuestData();
            DecideRandom_ShrineEntrance();
            enabled = true;
        }
        /// <summary>
        /// Reuses the career's existing quest when there is one; otherwise creates one with
        /// QUESTLOAD_LoadFromSave as its load callback.
        /// </summary>
        private static void CreateQuestData()
        {
            if (linkedQuestData == null)
                SetQuestData(Game_Manager.currentCareer.GetQuest(QuestData.QuestIDs.S3LF_Eater) ?? new QuestData(QuestData.QuestIDs.S3LF_Eater, QUESTLOAD_LoadFromSave, Game_Manager.currentCareer, true));
        }
        private static void SetQuestData(QuestData inData)
        {
            linkedQuestData = inData;
        }
        private static void ClearQuestData()
        {
            linkedQuestData = null;
        }

        /// <summary>
        /// Destroys the manager and resets the main statics, so the next start or load creates
        /// everything fresh.
        /// </summary>
        public static void EndEvent()
        {
            if (currentManager)
            {
                currentManager.enabled = false;
                Destroy(currentManager.gameObject);
            }
            
            currentManager = null;
            activeSlasher = null;
            activeClue = null;
            slasherData = null;
            currentMission = null;
            ClearQuestData();
            activeProgress = SlasherProgress.SLSHR_NONE;
            Debug.LogWarning("<color=#888811>[SLASHER]</color> <color=#8888FF> * Event Ended * </color>");
        }
        /// <summary>
        /// Skips objects that are already despawning, so cleanup is never requested twice.
        /// </summary>
        public static void ClearEventObjects()
        {
            if (activeSlasher && !activeSlasher.AmDespawning)
                Decay_Manager.DestroyMe_Character(activeSlasher);

            if (activeClue && !activeClue.AmDespawning)
                activeClue.DeSpawn();
        }
        /// <summary>
        /// Always stores the data. The event resumes only when it had started and no manager
        /// exists. The manager is created before VerifyQuestObjects because random picks read its
        /// scene list.
        /// </summary>
        public static void QUESTLOAD_LoadFromSave(QuestData inData)
        {
            SetQuestData(inData);
            SlasherProgress progress = (SlasherProgress)inData.myProgress;
            if (progress <= SlasherProgress.SLSHR_NONE || currentManager != null)
                return;

            SetProgress(progress, false);
            NewSlasherManager();
            VerifyQuestObjects(inData, progress);
        }

        /// <summary>
        /// Kept across scenes, so later calls reuse the same mission instead of building a new one;
        /// EndEvent clears it.
        /// </summary>
        private static Mission_Instance currentMission;
        /// <summary>
        /// Builds no mission before Shrine_1. A new mission gets acts only for stages not yet
        /// passed. Example: at Phase3_PART it holds four acts (parts, forge, defeat, return), and
        /// at Shrine_1 all seven.
        /// </summary>
        private static void CreateMissionFromProgress()
        {
            if (activeProgress < SlasherProgress.SLSHR_Shrine_1)
                return;

            Mission_Instance newMission = currentMission;
            if (newMission == null)
            {
                newMission = new Mission_Instance("Legacy of the S-3LF Eater");
                newMission.myDescription = "An unimaginable horror is unleashed on Nexus City! Find a way to defeat it and put an end to its relentless pursuit.";
                newMission.myCompletionText = "The S-3LF Eater is contained once more. With luck, it will remain that way...until the next treasure-seeker makes the same mistake.";
                newMission.retainConditionProgress = true;
                Mission_Objective thisObjective;
                // Each stage act completes when the world-change record of the following stage is
                // set, here Phase2_GRAF, which is written when the shrine is activated.
                if (activeProgress <= SlasherProgress.SLSHR_Shrine_1)
                {
                    thisObjective = newMission.NewAct("Part 1: What Was That Thing?!", "Find the Shrine").NewObjective("Find the Bandit Shrine");
                    Event_System.Condition findTheBossShrine = Event_System.CreateCondition(ConditionTypes.CheckWorldChange, thisObjective.Conditions_Completion);
                    findTheBossShrine.myParameters.String1 = SlasherProgress.SLSHR_Phase2_GRAF.ToString();
                    findTheBossShrine.myParameters.Bool1 = true;
                }
                if (activeProgress <= SlasherProgress.SLSHR_Phase2_GRAF)
                {
                    thisObjective = newMission.NewAct("Part 2: Who is Dr. Gonne?", "Record Cyber-Markings").NewObjective("Record Cyber-Markings", true);
                    Event_System.Condition findTheBossShrine = Event_System.CreateCondition(ConditionTypes.TrackedEvent, thisObjective.Conditions_Completion);
                    findTheBossShrine.myParameters.String1 = TrackedEvent_Graffiti;
                    findTheBossShrine.myParameters.Amount = InteractDescriptions_Graffiti.Length;
                    // Preloads the recorded graffiti count, so markings found before a reload
                    // still count toward the goal of five.
                    findTheBossShrine.Amount_Progress = activeProgress == SlasherProgress.SLSHR_Phase2_GRAF ? linkedQuestData.ReturnCompletedAmount() : 0;
                    findTheBossShrine.myParameters.myOperator = PriteVan.RelationalOps.GEqual;
                }
                if (activeProgress <= SlasherProgress.SLSHR_Shrine_2)
                {
                    thisObjective = newMission.NewAct("Part 3: Return to the Shrine", "Return to Bandit Shrine").NewObjective("Return to Bandit Shrine");
                    Event_System.Condition findTheBossShrine = Event_System.CreateCondition(ConditionTypes.CheckWorldChange, thisObjective.Conditions_Completion);
                    findTheBossShrine.myParameters.String1 = SlasherProgress.SLSHR_Phase3_PART.ToString();
                    findTheBossShrine.myParameters.Bool1 = true;
                }
                if (activeProgress <= SlasherProgress.SLSHR_Phase3_PART)
                {
                    thisObjective = newMission.NewAct("Part 4: Gonne's Legacy", "Find Clockwork Parts").NewObjective("Find Clockwork Parts", true);
                    Event_System.Condition findTheBossShrine = Event_System.CreateCondition(ConditionTypes.TrackedEvent, thisObjective.Conditions_Completion);
                    findTheBossShrine.myParameters.String1 = TrackedEvent_Parts;
                    findTheBossShrine.myParameters.Amount = InteractDescriptions_Parts.Length;
                    // Preloads the completed part count in Phase3_PART, so reloading keeps the
                    // progress toward four.
                    findTheBossShrine.Amount_Progress = activeProgress == SlasherProgress.SLSHR_Phase3_PART ? linkedQuestData.ReturnCompletedAmount() : 0;
                    findTheBossShrine.myParameters.myOperator = PriteVan.RelationalOps.GEqual;
                }
                if (activeProgress <= SlasherProgress.SLSHR_Shrine_3)
                {
                    thisObjective = newMission.NewAct("Part 5: The Prime Blade", "Forge the Sword").NewObjective("Forge the Sword");
                    Event_System.Condition findTheBossShrine = Event_System.CreateCondition(ConditionTypes.CheckWorldChange, thisObjective.Conditions_Completion);
                    findTheBossShrine.myParameters.String1 = SlasherProgress.SLSHR_Phase4_BOSS.ToString();
                    findTheBossShrine.myParameters.Bool1 = true;
                }
                if (activeProgress <= SlasherProgress.SLSHR_Phase4_BOSS)
                {
                    thisObjective = newMission.NewAct("Part 6: The S-3LF Eater", "Defeat the S-3LF Eater").NewObjective("Defeat the S-3LF Eater");
                    Event_System.Condition findTheBossShrine = Event_System.CreateCondition(ConditionTypes.CheckWorldChange, thisObjective.Conditions_Completion);
                    findTheBossShrine.myParameters.String1 = SlasherProgress.SLSHR_Reward.ToString();
                    findTheBossShrine.myParameters.Bool1 = true;
                }
                if (activeProgress <= SlasherProgress.SLSHR_Reward)
                {
                    thisObjective = newMission.NewAct("Part 7: Gonne But Not Forgotten", "Return to Robotronics").NewObjective("Return the Blade to\nthe Robotronics Lab");
                    Event_System.Condition findTheBossShrine = Event_System.CreateCondition(ConditionTypes.CheckWorldChange, thisObjective.Conditions_Completion);
                    findTheBossShrine.myParameters.String1 = SlasherProgress.SLSHR_Completed.ToString();
                    findTheBossShrine.myParameters.Bool1 = true;
                }
                
            }

            // No acts remain at Completed (500), so no mission starts.
            if (newMission.Acts.Count == 0)
                return;

            // Begins the mission on every call, whether it is new or reused; the log reports
            // whether it begins or continues.
            Mission_Manager.BeginMission(newMission);
            Debug.LogWarning("<color=#888811>[SLASHER]</color> <color=#8888FF>Mission " + ((currentMission == null) ? "Begins" : "Continues") + "!</color> || Total Acts: " + newMission.Acts.Count + ", currently on " + newMission.myTracker.currentAct + "\n" + activeProgress, activeSlasher);
            currentMission = newMission;
        }
    }
}
