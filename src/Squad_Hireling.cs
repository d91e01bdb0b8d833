/*
 * Builds random hireling characters and runs the menus for hiring and firing them. RandomHireling
 * draws a possibly garbled name from AllNames, then sets skill priorities, buys skills level by
 * level through AttemptBuySkillByLevel and HirelingBuySkill, rolls behaviors and a weapon
 * preference, sets a title and equips starting armor. DefineAllNames must run before any name is
 * drawn, and it empties the source sets, so a second call leaves AllNames empty. The menu methods
 * share the static hirelingsToAffect list: CreateSquadmateMenuList resets it, SelectGuy fills it
 * from list toggles, and HireGuys or FireGuys consume it and then reset it.
 */
using System.Collections.Generic;
using UnityEngine;

public class Squad_Hireling
{
	/// <summary>
	/// Source pool for DefineAllNames. Being a HashSet, repeated entries such as "Jacob", "Walter"
	/// and "Lee" are stored once, so duplicates do not raise a name's odds.
	/// </summary>
	private static HashSet<string> namesList1 =
        new HashSet<string>() {	"Kurt",
								"Stu",
								"Willy", "Willie", "Geeves", "Bateman",
								"James",
								"Axel", "Bruno", "Caleb",
								"Dale",
								"Tucker",
								"Felix",
								"Fabian",
								"Grant",
								"Hal",
								"Ives",
								"Jarvis", "T.J.",
								"Nash", "Gavyn",
								"Don", "Bronson", "Heston", "Charleton", "Clint", "Eastwood",
								"Graves",
								"Stumbles",
								"Liam",
								"Hangar", "Jordan",
								"Duane", "Jacob", "Stamper", "Fulp", "Bandelin", "Tanner",
								"Brick", "Scooter", "Roland",
								"Blade", "Logan", "Xavier",
								"Po", "Thor", "Odin", "Loki", "Zeus", "Gil", "Hermes", "Hercules", "Mars", "Ares", "Hades", "Apollo",
								"Frenchie", "Aurelius", "Zeke", "Yale", "Wade", "Vincent", "Vincenzo", "Vance", "Uistean", "Urien",
								"Chuckles", "Thorpe", "Shawn", "Biddle", "Johanson", "Francis", "Drake", "Raleigh",
								"Walter", "Walt", "Quade",
								"Pedro", "Oliver", "Neal", "Manuel", "Landon", "Keegan", "Butch", "Buck",
								"Kane", "Caine", "Jasper", "Smalls", "Ponyboy", "Godzilla", "Sailor",
								"Charles", "Mabutu", "Chumbo", "Ching", "Mr.Beautiful", "Johnny", "Sticky", "Duncan", "Malcom", "Malone",
								"Professor", "Coach", "Ellis",
								"Leonardo", "Michelangelo", "Donatello", "Raphael",
								"Oney", "O’Neal", "Leon",
								"Norton", "Jacob", "Archer", "Fletcher", "Grisham", "Graham", "Marcus", "Watson", "Holmes", "Blake", "Cartiff", "Ulysses",
								"Marty", "Rick", "Sanchez", "Morty", "Mharti", "Lloyd",
								"Emmet", "Tiernan", "Tiberius", "Thadeus", "Max", "Holden", "Hayden", "Hadrian", "Claus", "Claudius", "Caesar",
								"Fernando", "Hernando", "Gooseman", "Wheeler",
								"Ma-Ti", "Kwame", "Lee", "Lucky", "King", "Spades", "Diamonds", "Clubs", "Swords", "Hearts", "Wildboy", "Cadet", "Niko",
								"Roman", "Brutus", "Spartacus",
								"Clayton", "Kleeton", "Cleetus",
								"Aden", "Abram", "Lee", "Colby", "Maynard",
								"Jonesy", "Chauncey", "Jack", "Harvey", "Hugh", "Tobias",
								"Phoenix", "Simon", "Alucard", "Drachen", "Dracul", "Alistar", "Cromley", "Cromwell", "Edgar", "Edwin",
								"Reuben", "Jonas", "Dylan", "Kai", "Nigel", "Percy", "Bruce", "Alfie", "Gordon", "Lebowski",
								"Walter", "Donnie", "Frank", "Leo", "Deadeye", "Skittles", "Mr.E", "Arnold", "Chuck", "Chucky", "Sly", "Statham",
								"Jet", "Dirk", "Matches", "Sandman",
								"Quintus", "Ryu",
								"Moe", "Curly", "Shemp", "Shep", "Shepherd", "Shepard", "Larry", "Ricky",
								"Addison", "Adonis", "Ajay", "Ari", "Cale", "Carlo", "Castle", "Dalvin", "Ethan", "Eli", "Elias", "Ezekiel",
								"Fox", "Snake", "Mordecai", "Wolf",
								"Garett", "Gideon",
								"Rocco", "Judah", "Judas",
								"Mick", "Sylas", "Jan", "Lionel", "Sabin", "Setzer", "Spencer", "Waylon", "Wyatt", "Victor", "Malakai",
								"Fingers", "Tiny", "8-Ball", "Dingus",
								"Rocky", "Slade", "Wilson",
							};

	/// <summary>
	/// Second name pool, merged into AllNames with the others. A name that also appears in another
	/// pool, such as "Claudius", ends up in AllNames only once.
	/// </summary>
	private static HashSet<string> namesList2 =
        new HashSet<string>() {	"Zach", "Zachariah",
								"Grupert", "Rupert",
								"Hulius", "Julius", "Kaiser", "Pauly", "Gaylord",
								"Crumbs", "Crumbles",
								"Sammy", "Shipwreck",
								"Duck", "Ducky", "Ape", "Hungry", "Reek",
								"Damian",
								"Dorito",
								"Pops",
								"Sam", "Dean", "Bobby", "Crowley", "Abaddon",
								"Stooley", "Gopher", "Squirrel",
								"Stanley",
								"Ghost", "Mr.Spooks", "Ghastly",
								"Lothar", "Spaniard",
								"Winston", "Squanch",
								"Churchill",
								"Priest", "Bishop",
								"Danks",
								"Bilbo", "Godfried", "Jeffe",
								"Biggy", "Lewis", "Louie", "Drumpf",
								"Booger", "Cluck", "Bernie",
								"Metatron",
								"Soupy",
								"Pyotr", "Marius", "Grendel", "Demarcus", "Urgurth", "Telwik", "Hills", "Percival", "Drogan", "Aloysius",
								"Armstrong",
								"Goku", "Krillin", "Vegeta", "Picollo", "Yamcha",
								"Garlic", "Onion", "Taters",
								"Celery Man",
								"Rudd", "Tayne",
								"Oyster", "Tate",
								"Heat", "Rabbit", "Squid", "Porker", "Halibut",
								"Nerves", "Nelson", "Rowan", "Bob",
								"Mikey", "Chill", "Lounge", "Specs", "Speedy", "Rubbers",
								"Bonkers", "Party", "Scurvy", "Chunky", "Fruity", "Salty", "Pepper",
								"Reginald", "Reggie", "Clumps", "Sparkles",
								"Ryan", "Steven", "Chester", "Kristof",
								"Vlad", "Godmur", "Citsymon",
								"Freekill",
								"Bonk", "Honk", "Birdy", "Grobin", "Corbin",
								"Dallas", "Zorg",
								"Agnot", "Vito",
								"Cornelius", "Spartan", "Claudius", "Cicero", "Joachim", "McClain", "Hans", "Gruber", "Murphy",
								"Hands", "Grouper",
								"Pennywise", "Pennies", "Nickles", "Dimes", "Quarters",
								"Dollars", "Benjamin", "Benji", "Kenji", "Lopez",
								"Rudolph", "Fido", "Kujo", "Jojo", "Rex",
								"Ronald",
								"Bones", "Pumpkin", "Scalps", "Trumpet", "Tuba", "Sitar",
								"Muck", "Pipes",
								"Haverford", "Negan", "Teegan", "Norm", "Norman", "Maximus", "William", "Hughes", "Bates",
								"Charlie", "Grover", "Franz", "Fritz", "Zilla",
								"Sergio", "Sergi", "Franco",
								"Gumby", "Gumball",
								"Luther", "Lex",
								"Toby", "Schultz", "Jorgen",
								"Biggs",
								"Spraynard", "Spray",
								"Freddy", "Krueger",
								"Arthur", "Thomas", "Jason", "Dovahkiin",
								"Clams", "Jeeves", "Pointdexter", "Dexter", "Mortimer",
								"Screech", "Slater", "Morris", "Ferguson", "Craig",
								"Madrigal", "Gustavo", "Fring", "Gamgam", "Gamma", "Nova", "Booster", "Horatio", "Horace", "Necro", "Retro",
								"Fabio", "Vigo", "Carpathian",
								"Gozer", "Vinnie",
								"Josuke", "Jotaro", "Giorno", "Dio", "Snowman"
							};

	/// <summary>
	/// Title-like words used as plain names. Entries containing "'" or "-", such as "Cap'n" and
	/// "G-Man", are never garbled by ReturnRandomName.
	/// </summary>
	private static HashSet<string> namesList_Titles =
        new HashSet<string>() {	"Hitman",
								"Champ", "Sport",
								"Doc", "Doctor", "Nihilist", "Senator",
								"G-Man", "C-Man", "Grillmaster", "Cityboy", "Lazyboy", "Lazyman",
								"Roadster", "Romper",
								"Quiet", "Silence",
								"Ripper", "Mauler", "Cutter", "Sureshot",
								"Mistake", "Waste", "Chump", "Fool",
								"Dandy", "Nomad", "Revelator", "Savior", "Impaler",
								"Poker", "Brutalizer", "Flasher", "Alias", "Weapon",
								"Angler", "Runner", "Friend", "Enemy",
								"Partyboy", "Clown", "Jester", "Pledge", "Pirate",
								"Savage", "Sloppy", "Brother", "Sister", "Booboo",
								"Tyrant", "Robot", "Machine",
								"Loser", "Twerp",
								"Jazzman", "Scatman",
								"Punk", "Rocker", "Anarchist",
								"Captain", "Cap'n", "Chief", "Boss", "Bagman",
								"Gunner",
								"Bosun",
								"Chopper",
								"Grabby", "Handsy",
								"Junior",
								"Stink",
								"Showman", "Realtor", "Salesman",
								"Iceman",
								"Doom", "Leader",
							};

	/// <summary>
	/// Animal words, merged into AllNames by DefineAllNames like every other pool.
	/// </summary>
	private static HashSet<string> namesList_Animals =
        new HashSet<string>() {	"Puppy", "Doge", "Donkey", "Doggo", "Doggy",
								"Kitty", "Gator", "Dinosaur", "Bronto", "Raptor", "Croc", "Bunny", "Cheetah", "Pooch",
								"Birdie", "Mule", "Horsey", "Chicken",
								"Frog", "Serpent", "Viper", "Toad", "Badger", "Toady",
								"Rat", "Mouse",
								"Eagle", "Hawk"
							};

	/// <summary>
	/// Monster words, merged into AllNames by DefineAllNames.
	/// </summary>
	private static HashSet<string> namesList_Monsters =
        new HashSet<string>() { "Dragon", "Troll", "Orc", "Goblin", "Zombie", "Yeti", "Bigfoot", "Creature", "Fiend", "Beast", "Gremlin"
							};
	
	/// <summary>
	/// Female names, merged into AllNames by DefineAllNames.
	/// </summary>
	private static HashSet<string> namesList_Ladies =
        new HashSet<string>() { "Hillary", "Ladybird", "Molly", "Goldie", "Winnie",
								"Wanda", "Gilda", "Cruella", "Jolyne"
							};

	/// <summary>
	/// Place words, merged into AllNames by DefineAllNames.
	/// </summary>
	private static HashSet<string> namesList_Places =
        new HashSet<string>() { "Bahama", "Kentucky", "Houston", "Warsaw", "Irish"
							};

	/// <summary>
	/// Flat, deduplicated list of every pool. It is null until DefineAllNames runs, and
	/// ReturnRandomName draws from it.
	/// </summary>
	private static List<string> AllNames;

	/// <summary>
	/// The repeats weight random picks without changing Contains checks. Each of a, e, i, o, u
	/// appears 3 times and y once, so a random vowel is y only 1 time in 16.
	/// </summary>
	private static List<string> vowels = 
		new List<string>() { "a", "e", "i", "o", "u",
									"a", "e", "i", "o", "u",
									"a", "e", "i", "o", "u",
									"y"
								};

	/// <summary>
	/// Weighted by repetition across 45 entries. For example, "b" appears three times (3 in 45),
	/// while q, v, x and z appear once each (1 in 45).
	/// </summary>
	private static List<string> consonants =
		new List<string>() { "b", "b", "b", "c", "c", "d", "d", "d", "f", "f", "g", "g", "g", "h", "h", "h", "j", "j", "k", "k", "l", "l", "l", "m", "m", "m", "n", "n", "n", "p", "p",
								"q", "r", "r", "r", "s", "s", "s", "t", "t", "v", "w", "w", "x", "z"
							};

	/// <summary>
	/// Characters currently ticked in the open squadmate list. Every list opening starts it empty,
	/// and HireGuys and FireGuys reset it after acting.
	/// </summary>
	public static List<Char_Data> hirelingsToAffect = new List<Char_Data>();

	public enum HirelingPersonalities
	{
		Unasigned, Fun, Angry, Serious
	}

	/// <summary>
	/// Component that marks a combatant's GameObject as a hireable recruit. SetAsHireling attaches
	/// it and links it back to the combatant.
	/// </summary>
	public class Hireling : MonoBehaviour
	{
		public Combatant_Base myChar;
		public int hireCost = 450;
		public bool amHireable = true;

		/// <summary>
		/// Deselects the character and clears the flag before destroying only this component. The
		/// GameObject and its combatant stay alive.
		/// </summary>
		public void EndHire()
		{
			myChar.DeselectObject();
			this.amHireable = false;
			MonoBehaviour.Destroy(this);
		}
	}

	/// <summary>
	/// HireGuys picks one of these and replaces %NAME with player one's name.
	/// </summary>
	public static string[] phrases_Hired =
	{
		"Ahoy, captain.",
		"I'm with you, %NAME.",
		"Let's do this, %NAME.",
		"Time to jam.",
		"Ready to rock.",
		"I've been waiting for this.",
		"Itching to shoot something, sir.",
		"Ready.",
		"Lead the way.",
		"It's about time.",
		"Let's make it happen.",
		"Well, what are we waiting for?",
		"I'm on board.",
		"I'm down.",
		"Locked and loaded.",
		"Finally!",
		"Lead on.",
		"Waiting on you, boss.",
		"Awaiting your orders.",
		"So what's the plan?",
		"I'm lookin' for a tussle.",
		"Let's fight something already.",
		"Oh boy, oh boy!",
		"It's time.",
		"Let's get to work!"
	};

	/// <summary>
	/// The %NAME token is filled by whichever Replace the caller uses. CleanLineForNames puts in
	/// the given combatant's name there, and %PLAYER becomes player one's name.
	/// </summary>
	public static string[] phrases_Fired =
	{
		"That's why you're the boss.",
		"Fine.",
		"Your loss.",
		"Go on without me.",
		"I won't take it personally.",
		"Good luck out there.",
		"I'll stay here.",
		"Aww shucks.",
		"Hey, whatever.",
		"Yeah, okay.",
		"Okay I guess.",
		"What did I do?",
		"Seriously?!",
		"What the hell!",
		"Go on, then.",
		"I feel safer here, anyways.",
		"Time to start my own business.",
		"You won't last long without me",
		"Alright, I can handle rejection",
		"It's fine, I'm not crying about it",
		"Sure, sure... I been meaning to go solo.",
		"Fine, go on then, get.",
		"Was it something I said?",
		"Finally. Was getting tired of running with candyasses.",
		"Look man, I get it.",
		"Goodbye forever, then.",
		"You never were in control, anyways.",
		"I knew what this was."
	};

	/// <summary>
	/// The %NAME token is filled by the caller, for example through CleanLineForNames.
	/// </summary>
	public static string[] phrases_Hello =
	{
		"Hello %NAME.",
		"Sup?",
		"Great weather we're having.",
		"Ready when you are.",
		"We ready?",
		"Nice place you got here.",
		"The food here's...<i>\"great\"</i>.",
		"Glad to be aboard.",
		"Gettin' kinda tired.",
		"When's the next mission?",
		"Idle hands here, boss.",
		"Morale's okay.",
		"Where can I get a drink around this joint?",
		"Oh. Hey.",
		"Could use some decorating around here.",
		"Safer up here than out there.",
		"Hey.",
		"Hi there.",
		"What's up boss?"
	};

	/// <summary>
	/// The %NAME token is filled by the caller, as with the other phrase arrays.
	/// </summary>
	public static string[] phrases_Bye = new string[]
	{
		"Bye %NAME.",
		"Stay frosty.",
		"Catch you later.",
		"I'll be waiting.",
		"Bye, I guess.",
		"Later.",
		"Be seein' you.",
		"Later, boss.",
		"See you."
	};

	public static string[] phrases_Neglect = new string[]
	{
		"I thought we had a thing, %NAME."
	};

	/// <summary>
	/// The %NAME token is filled by the caller, as with the other phrase arrays.
	/// </summary>
	public static string[] phrases_HireMe = new string[]
	{
		"Please, %NAME. I need this.",
		"I could get used to working in a place like this.",
		"Can you have someone bring me some water?",
		"Nice place.",
		"Do you need my resume?",
		"Pick me?"
	};

	/// <summary>
	/// Creates a fresh hireling for the given level. The order matters: the name is set first, then
	/// skills (which need the priorities set there), then gear, whose tier limit reads the myLevel
	/// the skill step left behind.
	/// </summary>
	public static Char_Data RandomHireling(int inLevel)
	{
		Char_Data hirelingDude = Char_Data.CreateCharacter(StatCard_Base.ReturnCardByName<StatCard_Character>("Hireling"));

		// Clamp01 turns a non-positive first draw into 0, which switches garbling off. With a
		// positive draw, the factor is randNum(0,30) scaled by 0.1; a first draw of 1 and a second
		// of 17 give 1.7.
		float garbleFactor = Mathf.Clamp01((float)PriteVan.randNum(-1, 1)) * PriteVan.randNum(0,30) * 0.1f;
		// The same generated string serves as both the full name and the short name.
		hirelingDude.myName = hirelingDude.myNameShort = ReturnRandomName(garbleFactor, false);

		EstablishHirelingSkillsAndAttributes(hirelingDude, inLevel);

		EstablishStartingGear(hirelingDude);

		hirelingDude.lockedIntoSquad = true;
		hirelingDude.countWornArmor = true;

		return hirelingDude;
	}

	/// <summary>
	/// Records a non-survivor in the stage's casualty list by unique ID. It adds the character to
	/// chars_Condemned only when that character is one of the career's hired characters.
	/// </summary>
	public static void CheckRoundSurvivor(UI_StageEnd.StageEndData inStageData, Char_Data inDude)
	{
		if (!SurvivedRound(inStageData, inDude))
		{
			inStageData.StageCasualties.Add(inDude.myUniqueID);

			if (Game_Manager.currentCareer.chars_Hired.Contains(inDude))
			{
				Game_Manager.currentCareer.chars_Condemned.Add(inDude);
			}
		}
	}

	public static bool SurvivedRound(UI_StageEnd.StageEndData inStageData, Char_Data inDude)
	{
		// A dead hireling still counts as surviving if the stage was won (Victory) and his
		// combatant is only incapacitated.
		return (!inDude.AmDead() || (inStageData.completion == StageCompletion.Victory && inDude.ReturnMyCombatant() && inDude.ReturnMyCombatant().amIncapacitated));
	}

	/// <summary>
	/// Shuffles all skill groups into a random priority order. Index 0 becomes the focus and the
	/// last index the weakness. Priorities must exist before LevelUpHireling_NewOnly, because
	/// AttemptBuySkillByLevel indexes mySkillPriorities[0] and [1].
	/// </summary>
	private static void EstablishHirelingSkillsAndAttributes(Char_Data inChar, int inLevels)
	{
		inChar.mySkillPriorities = Catalog_Skills.ReturnAllSkillGroups();
		PriteVan.ShuffleList<Catalog_Skills.SkillGroups>(inChar.mySkillPriorities);

		inChar.Skill_Focus = inChar.mySkillPriorities[0];
		inChar.Skill_Weakness = inChar.mySkillPriorities[inChar.mySkillPriorities.Count - 1];

		// Buys every level's skills from level 1 up, so this runs before behaviors, weapon
		// preference and title, which all read the resulting priorities or skills.
		LevelUpHireling_NewOnly(inChar, inLevels);

		inChar.ApplyImprint(Game_Manager.currentCareer.Imprints);

		// UnionWith keeps any behaviors the stat card already gave and adds the rolled ones, with
		// no duplicates.
		inChar.myBehaviors.UnionWith(ReturnHirelingBehaviors(inChar.mySkillPriorities));

		inChar.myWeaponPreference = ReturnWeaponPreference(inChar.mySkillPriorities);

		Squad_Hireling.UpdateTitle(inChar);
	}

	/// <summary>
	/// Replays every level from 1 for a newly made character, setting myLevel before each purchase
	/// step. The three lists start empty and grow only as HirelingBuySkill unlocks follow-up
	/// skills, so they carry state from one level to the next. With inLevels of 0 or less the loop
	/// never runs and myLevel stays untouched.
	/// </summary>
	public static void LevelUpHireling_NewOnly(Char_Data inChar, int inLevels)
	{
		List<StatCard_Skill> skillsForPrimary = new List<StatCard_Skill>();
		List<StatCard_Skill> skillsForSecondary = new List<StatCard_Skill>();
		List<StatCard_Skill> skillsForTertiary = new List<StatCard_Skill>();

		for (int i = 1; i <= inLevels; i++)
		{
			inChar.myLevel = i;

			Squad_Hireling.AttemptBuySkillByLevel(inChar, ref skillsForPrimary, ref skillsForSecondary, ref skillsForTertiary);

			// The check runs after the purchase, so level 30 still buys its skills. An inLevels of
			// 40 stops at level 30, and milestones 31, 50 and 55 are reached only through
			// LevelUpHireling.
			if (!Squad_Hireling.HirelingCanLevelUp(inChar)) break;
		}
		// The corpus is reset once after all levels, not once per level.
		inChar.ResetCorpus_CampaignCharacter(true);
	}

	/// <summary>
	/// This cap applies only to the new-hireling replay loop. LevelUpHireling increments myLevel
	/// without consulting it.
	/// </summary>
	private static bool HirelingCanLevelUp(Char_Data inChar)
	{
		if (inChar.myLevel >= 30) return false;

		return true;
	}

	/// <summary>
	/// Raises the level by exactly one for an existing hireling. The purchase lists are not kept
	/// between calls, so FormatListsOfSkillsICanBuy rebuilds them from the skills already owned
	/// before buying.
	/// </summary>
	public static void LevelUpHireling(Char_Data inChar)
	{
		inChar.myLevel++;

		List<StatCard_Skill> skillsForPrimary = new List<StatCard_Skill>();
		List<StatCard_Skill> skillsForSecondary = new List<StatCard_Skill>();
		List<StatCard_Skill> skillsForTertiary = new List<StatCard_Skill>();

		FormatListsOfSkillsICanBuy(inChar, ref skillsForPrimary, ref skillsForSecondary, ref skillsForTertiary);

		Squad_Hireling.AttemptBuySkillByLevel(inChar, ref skillsForPrimary, ref skillsForSecondary, ref skillsForTertiary);

		inChar.ResetCorpus_CampaignCharacter(true);

		// The title is refreshed because a new core skill may have raised the focus tree's highest
		// owned index.
		UpdateTitle(inChar);
	}

	/// <summary>
	/// Milestone levels buy a specific core skill (tree index 0, 1 or 2) from a priority group.
	/// Each milestone also adds "free gifts" that reduce the regular purchases. For example, level
	/// 1 buys the primary group's first core skill with 2 gifts, so its 2 regular buys drop to 0.
	/// Level 2 has no milestone and makes 2 regular buys. Level 50 has 1 gift against 1 regular
	/// buy, so it buys nothing else.
	/// </summary>
	public static void AttemptBuySkillByLevel(Char_Data inChar, ref List<StatCard_Skill> inSkills_Primary, ref List<StatCard_Skill> inSkills_Secondary, ref List<StatCard_Skill> inSkills_Tertiary)
	{
		int numFreeGifts = 0;

		switch (inChar.myLevel)
		{
			// The purchase list passed in receives the skills this core skill unlocks. Primary
			// milestones therefore fill the primary list, secondary milestones the secondary list,
			// and group-wide ones the tertiary list.
			case 1: HirelingBuySkill(inChar, ref inSkills_Primary, Catalog_Skills.coreSkillsByGroup[inChar.mySkillPriorities[0]][0].myCard); numFreeGifts += 2; break;
			case 3: HirelingBuySkill(inChar, ref inSkills_Secondary, Catalog_Skills.coreSkillsByGroup[inChar.mySkillPriorities[1]][0].myCard); numFreeGifts++; break;
			case 5: HirelingBuySkill(inChar, ref inSkills_Primary, Catalog_Skills.coreSkillsByGroup[inChar.mySkillPriorities[0]][1].myCard); numFreeGifts++; break;
			case 6:
				// Buys the first core skill of every group after the top two, whatever their
				// count, and counts as 2 gifts.
				for (int g = 2; g < inChar.mySkillPriorities.Count; g++)
				{
					HirelingBuySkill(inChar, ref inSkills_Tertiary, Catalog_Skills.coreSkillsByGroup[inChar.mySkillPriorities[g]][0].myCard);
				}
				numFreeGifts += 2;
				break;
			case 13: HirelingBuySkill(inChar, ref inSkills_Secondary, Catalog_Skills.coreSkillsByGroup[inChar.mySkillPriorities[1]][1].myCard); numFreeGifts++; break;
			case 18: HirelingBuySkill(inChar, ref inSkills_Primary, Catalog_Skills.coreSkillsByGroup[inChar.mySkillPriorities[0]][2].myCard); numFreeGifts++; break;
			// Unlike the other milestones, these tier-1 core skills are only queued on the
			// tertiary list. They then compete with the other queued skills in this and later
			// regular purchases.
			case 31:
				for (int g = 2; g < inChar.mySkillPriorities.Count; g++)
				{
					inSkills_Tertiary.Add(Catalog_Skills.coreSkillsByGroup[inChar.mySkillPriorities[g]][1].myCard);
				}
				break;
			case 50: HirelingBuySkill(inChar, ref inSkills_Secondary, Catalog_Skills.coreSkillsByGroup[inChar.mySkillPriorities[1]][2].myCard); numFreeGifts++; break;
			case 55:
				for (int g = 2; g < inChar.mySkillPriorities.Count; g++)
				{
					inSkills_Tertiary.Add(Catalog_Skills.coreSkillsByGroup[inChar.mySkillPriorities[g]][2].myCard);
				}
				break;
		}

		// Error check/notification
		if (inSkills_Primary.Count + inSkills_Secondary.Count + inSkills_Tertiary.Count == 0)
		{
			// Returns before any regular purchase. Any milestone purchase above has already
			// happened by this point.
			Debug.LogWarning("<color=red>WARNING</color> Hireling " + inChar.myName + " ran out of skills at <color=white>Level " + inChar.myLevel + "!</color>");
			return;
		}

		// Buy regular skills
		int numNewSkillsForLevel = inChar.myLevel <= 30 ? 2 : 1;

		// Levels up to 30 get 2 regular buys and later levels get 1, minus that level's gifts. The
		// first buy always targets the primary list. Later buys target the secondary list on odd
		// levels and the tertiary list on even ones, because myLevel/2f differs from the integer
		// myLevel/2 only for odd levels: level 7 gives 3.5 against 3 (secondary), while level 8
		// gives 4 against 4 (tertiary).
		for (int i = 0; i < numNewSkillsForLevel - numFreeGifts; i++)
		{
			// (Always try to buy skills on primary list by level up)
			List<StatCard_Skill> listToUse = i == 0 ? inSkills_Primary : inChar.myLevel/2f != inChar.myLevel/2 ? inSkills_Secondary : inSkills_Tertiary;

			// Substitute empty lists
			if (listToUse.Count == 0)
			{
				// Falls back in priority order. If every list has emptied during this loop, the
				// tertiary list is passed anyway, and HirelingBuySkill returns false on it.
				listToUse = (inSkills_Primary.Count > 0) ? inSkills_Primary : inSkills_Secondary.Count > 0 ? inSkills_Secondary : inSkills_Tertiary;
			}

			// listToUse refers to the same list object as one of the caller's lists, so
			// HirelingBuySkill's Remove and Add calls change that shared list.
			HirelingBuySkill(inChar, ref listToUse);
		}
	}

	/// <summary>
	/// Collects every follow-up of an owned skill that is not yet owned, is not core, and has its
	/// prerequisites Ready. Each candidate is filed by the group of the owned skill that leads to
	/// it. A skill reachable from several owned skills is added once per such skill.
	/// </summary>
	private static void FormatListsOfSkillsICanBuy(Char_Data inChar, ref List<StatCard_Skill> inSkills_Primary, ref List<StatCard_Skill> inSkills_Secondary, ref List<StatCard_Skill> inSkills_Tertiary)
	{
		foreach (StatCard_Skill boughtSkill in inChar.mySkills_Cards)
		{
			// Logs the missing prerequisite key and skips the skill, since indexing the
			// dictionary would throw for a missing key.
			if (!Catalog_Skills.skillsByPrereq_Core.ContainsKey(boughtSkill))
			{
				Debug.Log("Error! " + boughtSkill, boughtSkill);
				continue;
			}

			foreach (StatCard_Skill potentialSkill in Catalog_Skills.skillsByPrereq_Core[boughtSkill])
			{
				if (inChar.mySkills_Cards.Contains(potentialSkill)) continue;

				if (!CanAddSkillToPurchaseList(inChar, potentialSkill)) continue;

				// Derives the group from the owned skill's tree name with "C_" stripped; a tree
				// named "C_Ranged" maps to Ranged. Enum.Parse throws if the stripped name matches
				// no SkillGroups value.
				Catalog_Skills.SkillGroups group = (Catalog_Skills.SkillGroups)System.Enum.Parse(typeof(Catalog_Skills.SkillGroups), boughtSkill.SkillTree.name.Replace("C_", ""));
				
				// Groups other than the top two priorities all go to the tertiary list.
				List<StatCard_Skill> listToUpdate = (group == inChar.mySkillPriorities[0]) ? inSkills_Primary : group == inChar.mySkillPriorities[1] ? inSkills_Secondary : inSkills_Tertiary;
				listToUpdate.Add(potentialSkill);
			}
		}
	}

    /// <summary>
    /// Core skills are excluded because only the milestone cases in AttemptBuySkillByLevel buy
    /// them. A skill qualifies only when the prerequisite check reports exactly Ready.
    /// </summary>
    private static bool CanAddSkillToPurchaseList(Char_Data inChar, StatCard_Skill inSkill)
	{
		return (!inSkill.ReturnAmCore() && Catalog_Skills.ReturnHaveSkillPrereq(inSkill, inChar) == UI_Skills.SkillIcon.StepsOfOwnership.Ready);
	}

    /// <summary>
    /// Picks at random among skills flagged PrioritySkill, and uses the whole list only when none
    /// are flagged. An empty list returns false without buying.
    /// </summary>
    private static bool HirelingBuySkill(Char_Data inChar, ref List<StatCard_Skill> inPossibleSkills)
	{
		if (inPossibleSkills.Count == 0) return false;

		List<StatCard_Skill> priorityLots = inPossibleSkills.FindAll(delegate (StatCard_Skill o) {
			return o.PrioritySkill;
		});

		return HirelingBuySkill(inChar, ref inPossibleSkills, PriteVan.RandomElement<StatCard_Skill>(priorityLots.Count > 0 ? priorityLots : inPossibleSkills));
	}

	/// <summary>
	/// On a failed BuySkill, the list is left untouched. On success, the bought skill leaves the
	/// list and each qualifying skill it unlocks joins that same list, whatever group the unlocked
	/// skill belongs to.
	/// </summary>
	private static bool HirelingBuySkill(Char_Data inChar, ref List<StatCard_Skill> inSkillStockpile, StatCard_Skill pickedSkill)
	{
		bool success = Catalog_Skills.BuySkill(inChar, pickedSkill, true, false, false, false);
		if (!success) return false;

		// Move purchases from skillsToBuy to skillsBought
		inSkillStockpile.Remove(pickedSkill);

		if (Catalog_Skills.skillsByPrereq_Core.ContainsKey(pickedSkill))
		{
			foreach (StatCard_Skill unlockedSkill in Catalog_Skills.skillsByPrereq_Core[pickedSkill])
			{
				if (CanAddSkillToPurchaseList(inChar, unlockedSkill)) inSkillStockpile.Add(unlockedSkill);
			}

		}
		// Spends every pending attribute increase on a random attribute from that increase's
		// options. The loop ends only when the pending list is empty, so each BuyAttribute call
		// must consume entry [0].
		while (inChar.pendingAttributeIncrease.Count > 0)
		{
			AttributeIncrease.BuyAttribute(inChar, inChar.pendingAttributeIncrease[0], PriteVan.RandomElement<AttributeList>(inChar.pendingAttributeIncrease[0].Attributes));
		}

		return true;
	}

	/// <summary>
	/// Returns None for empty priorities, and for a 10% roll before the group is even checked.
	/// After that only the first priority decides. Unarmed and Melee map directly, Ranged picks one
	/// of six gun categories, and Acrobatic picks from four options that include None. Every other
	/// group yields None.
	/// </summary>
	public static WeaponCategories ReturnWeaponPreference(List<Catalog_Skills.SkillGroups> inPriorities)
	{
		if (inPriorities.Count == 0) return WeaponCategories.None;

		// Very rarely, prefer nothing (will be brute no matter what)
		if (PriteVan.RandomChance(0.1f)) return WeaponCategories.None;

		// Unarmed User
		if (inPriorities[0]== Catalog_Skills.SkillGroups.Unarmed) return WeaponCategories.Unarmed;

		// Melee User
		if (inPriorities[0] == Catalog_Skills.SkillGroups.Melee) return WeaponCategories.Melee;

		// Ranged User
		if (inPriorities[0] == Catalog_Skills.SkillGroups.Ranged)
		{
			var valids = new List<WeaponCategories>()
			{
				WeaponCategories.Heavy,
				WeaponCategories.Pistol,
				WeaponCategories.Revolver,
				WeaponCategories.Rifle,
				WeaponCategories.Shotgun,
				WeaponCategories.SMG
			};
			return PriteVan.RandomElement<WeaponCategories>(valids);
		}

		if (inPriorities[0] == Catalog_Skills.SkillGroups.Acrobatic)
		{
			var valids = new List<WeaponCategories>()
			{
				WeaponCategories.None,
				WeaponCategories.Melee,
				WeaponCategories.Pistol,
				WeaponCategories.SMG
			};
			return PriteVan.RandomElement<WeaponCategories>(valids);
		}

		return WeaponCategories.None;
	}

	/// <summary>
	/// Needs at least two priorities because SkillCheck reads index 1. General traits are rolled
	/// first, then per-group traits weighted by whether that group is first or second priority.
	/// Since the result is a set, a trait rolled twice counts once, but each roll is another
	/// chance: a Melee-primary hireling gets HotFoot with probability 1 − 0.8 × 0.7 = 0.44.
	/// </summary>
	public static HashSet<BehaviorList> ReturnHirelingBehaviors(List<Catalog_Skills.SkillGroups> inPriorities)
	{
		var behaviors = new HashSet<BehaviorList>();
		if (inPriorities.Count < 2) return behaviors;

		if (PriteVan.RandomChance(0.02f)) behaviors.Add(BehaviorList.Coward);

		if (PriteVan.RandomChance(0.2f)) behaviors.Add(BehaviorList.HotFoot);
		if (PriteVan.RandomChance(0.2f)) behaviors.Add(BehaviorList.Bubble);
		if (PriteVan.RandomChance(0.2f)) behaviors.Add(BehaviorList.SprintOnlyInPursuit);

		if (PriteVan.RandomChance(0.1f)) behaviors.Add(BehaviorList.ItchyFinger);			// Can result in low accuracy

		// Focus Types
		if (SkillCheck(Catalog_Skills.SkillGroups.Unarmed, inPriorities, 0.6f, 0.3f))
		{
			behaviors.Add(BehaviorList.Personal);
		}
		if (SkillCheck(Catalog_Skills.SkillGroups.Unarmed, inPriorities, 0.6f, 0.3f))
		{
			behaviors.Add(BehaviorList.ButtonMasher);
		}
		if (SkillCheck(Catalog_Skills.SkillGroups.Unarmed, inPriorities, 0.2f, 0.1f))
		{
			behaviors.Add(BehaviorList.Camper);
		}
		if (SkillCheck(Catalog_Skills.SkillGroups.Unarmed, inPriorities, 0.6f, 0.3f))
		{
			behaviors.Add(BehaviorList.SlowWitted);
		}
		if (SkillCheck(Catalog_Skills.SkillGroups.Unarmed, inPriorities, 0.3f, 0.1f))
		{
			behaviors.Add(BehaviorList.ChargeUpLover);
		}
		if (SkillCheck(Catalog_Skills.SkillGroups.Unarmed, inPriorities, 0.6f, 0.3f))
		{
			behaviors.Add(BehaviorList.Enraged);
		}

		if (SkillCheck(Catalog_Skills.SkillGroups.Ranged, inPriorities, 0.6f, 0.3f))
		{
			behaviors.Add(BehaviorList.Accurate);
		}
		if (SkillCheck(Catalog_Skills.SkillGroups.Ranged, inPriorities, 0.6f, 0.3f))
		{
			behaviors.Add(BehaviorList.Tactical);
		}
		if (SkillCheck(Catalog_Skills.SkillGroups.Ranged, inPriorities, 0.6f, 0.3f))
		{
			behaviors.Add(BehaviorList.Turtle);
		}
		if (SkillCheck(Catalog_Skills.SkillGroups.Ranged, inPriorities, 0.6f, 0.3f))
		{
			behaviors.Add(BehaviorList.HoldCover);
		}
		if (SkillCheck(Catalog_Skills.SkillGroups.Ranged, inPriorities, 0.6f, 0.3f))
		{
			behaviors.Add(BehaviorList.Sharky);
		}
		if (SkillCheck(Catalog_Skills.SkillGroups.Ranged, inPriorities, 0.6f, 0.3f))
		{
			behaviors.Add(BehaviorList.Focused);
		}

		if (SkillCheck(Catalog_Skills.SkillGroups.Acrobatic, inPriorities, 0.6f, 0.3f))
		{
			behaviors.Add(BehaviorList.Evasive);
		}
		if (SkillCheck(Catalog_Skills.SkillGroups.Acrobatic, inPriorities, 0.6f, 0.3f))
		{
			behaviors.Add(BehaviorList.GrenadeLover);
		}
		if (SkillCheck(Catalog_Skills.SkillGroups.Acrobatic, inPriorities, 0.6f, 0.3f))
		{
			behaviors.Add(BehaviorList.Runner);
		}
		if (SkillCheck(Catalog_Skills.SkillGroups.Acrobatic, inPriorities, 0.6f, 0f))
		{
			behaviors.Add(BehaviorList.ThrowsOften);				// Can result in low accuracy w/ pistol
		}
		if (SkillCheck(Catalog_Skills.SkillGroups.Acrobatic, inPriorities, 0.6f, 0.3f))
		{
			behaviors.Add(BehaviorList.ADD);
		}
		if (SkillCheck(Catalog_Skills.SkillGroups.Acrobatic, inPriorities, 0.6f, 0.3f))
		{
			behaviors.Add(BehaviorList.Indirect);
		}
		if (SkillCheck(Catalog_Skills.SkillGroups.Acrobatic, inPriorities, 0.6f, 0.3f))
		{
			behaviors.Add(BehaviorList.TargetShy);
		}

		if (SkillCheck(Catalog_Skills.SkillGroups.Melee, inPriorities, 0.3f, 0.1f))
		{
			behaviors.Add(BehaviorList.HotFoot);					// Can result in low accuracy
		}
		if (SkillCheck(Catalog_Skills.SkillGroups.Melee, inPriorities, 0.3f, 0.1f))
		{
			behaviors.Add(BehaviorList.ItchyFinger);
		}
		if (SkillCheck(Catalog_Skills.SkillGroups.Melee, inPriorities, 0.3f, 0.1f))
		{
			behaviors.Add(BehaviorList.FavorDual);					// Can result in low accuracy
		}
		if (SkillCheck(Catalog_Skills.SkillGroups.Melee, inPriorities, 0.6f, 0.3f))
		{
			behaviors.Add(BehaviorList.Tactical);
		}
		if (SkillCheck(Catalog_Skills.SkillGroups.Melee, inPriorities, 0.6f, 0.3f))
		{
			behaviors.Add(BehaviorList.Defensive);
		}
		if (SkillCheck(Catalog_Skills.SkillGroups.Melee, inPriorities, 0.6f, 0.3f))
		{
			behaviors.Add(BehaviorList.GetAwayFromMe);
		}

		return behaviors;
	}

	/// <summary>
	/// Rolls chance_Primary when the group is at priority 0 and chance_Secondary when it is at
	/// priority 1. A group at any other position always fails.
	/// </summary>
	private static bool SkillCheck(Catalog_Skills.SkillGroups inSkill, List<Catalog_Skills.SkillGroups> inPriorities, float chance_Primary, float chance_Secondary)
	{
		return (inPriorities[0] == inSkill && PriteVan.RandomChance(chance_Primary)) || (inPriorities[1] == inSkill && PriteVan.RandomChance(chance_Secondary));
	}

	/// <summary>
	/// Characters with no focus group get "Goon". Otherwise the method finds the highest owned core
	/// skill in the focus tree and steps one title back, flooring at 0 and clamping to the title
	/// count. Owning tree index 2 gives title 1. Owning only index 0, or none, gives title 0.
	/// Owning index 3 with just 2 titles gives 2, clamped to 1.
	/// </summary>
	private static void UpdateTitle(Char_Data inChar)
	{
		if (inChar.Skill_Focus == Catalog_Skills.SkillGroups.NONE)
		{
			inChar.myTitle = "Goon";
			return;
		}

		List<Skill_Data> tree = Catalog_Skills.coreSkillsByGroup[inChar.Skill_Focus];

		// Which title is warranted?
		int highestIndex = 0;
		for (int i = tree.Count - 1; i >= 0; i--)
		{
			if (inChar.mySkills_Cards.Contains(tree[i].myCard))
			{
				highestIndex = i;
				break;
			}
		}

		// Use last title unless player has Ult
		highestIndex = Mathf.Max(0, highestIndex - 1);
		highestIndex = Mathf.Min(highestIndex, tree[0].myCard.SkillTree.HirelingTitles.Length - 1);
		
		inChar.myTitle = tree[0].myCard.SkillTree.HirelingTitles[highestIndex];
	}

	/// <summary>
	/// Offers only worn-item tiers no higher than half the level; level 7 allows tiers up to 3.5,
	/// so tiers 0 through 3. Items whose slot already holds armor with NeverUnequip are dropped
	/// from the pool. Every potential is cast to StatCard_Armor, so the worn tier lists are
	/// expected to hold armor cards.
	/// </summary>
	public static void EstablishStartingGear(Char_Data inChar)
	{
		List<StatCard_Item> potentials = new List<StatCard_Item>();

		// Define tools by tier
		Market_Main.DefineItemListsByTier();

		// Grab appropriate tiered items
		foreach (int tier in Market_Main.TierList_Worn.Keys)
		{
			if (tier > inChar.myLevel * 0.5f) continue;

			potentials.AddRange(Market_Main.TierList_Worn[tier]);
		}

		// Avoid piercing helmets due to lack of headgear
		potentials.RemoveAll(delegate (StatCard_Item o) {
			return inChar.armorSlots.ContainsKey((o as StatCard_Armor).Slot) && inChar.armorSlots[(o as StatCard_Armor).Slot].myArmorTraits.Contains(ArmorTraits.NeverUnequip);
		});

		// Grab some tools per level!
		for (int i = 0; i < inChar.myLevel; i += PriteVan.randNum(1,3))
		{
			Item_Data_Armor newArmor = Catalog_Armor.GenerateArmor(PriteVan.RandomElement<StatCard_Item>(potentials) as StatCard_Armor, true);

			inChar.EquipArmor(newArmor);
			// The trait is added after equipping, so these generated pieces are destroyed whenever
			// they are later unequipped.
			newArmor.myArmorTraits.Add(ArmorTraits.DestroyOnUnequip);
			
			// The glass is replaced only when the array exists and its element 3 is non-zero.
			if (newArmor.myGlass != null && newArmor.myGlass[3] != 0)
			{
				newArmor.myGlass = StatCard_Armor.GenerateRandomGlassColor();
			}
		}

		// Armor totals are recalculated once, after all the equips.
		inChar.CleanAndRecalculateArmor();
	}

	/// <summary>
	/// Any existing Hireling component is destroyed first so the character starts freshly hireable.
	/// Unity's Object.Destroy takes effect at the end of the frame, so the old component lingers
	/// alongside the new one until then.
	/// </summary>
	public static void SetAsHireling(Combatant_Base inChar)
	{
		if (inChar.gameObject.GetComponent<Hireling>()) UnityEngine.Object.Destroy(inChar.gameObject.GetComponent<Hireling>());

		Hireling comp = inChar.gameObject.AddComponent<Hireling>();
		comp.myChar = inChar;
		comp.amHireable = true;
	}

	/// <summary>
	/// Merges the seven pools through a HashSet, so names shared between pools appear once. The
	/// sources are then cleared, so this must run before ReturnRandomName and only once; a second
	/// call rebuilds AllNames from empty sets.
	/// </summary>
	public static void DefineAllNames()
	{
		HashSet<string> build_hash = new HashSet<string>();
		build_hash.UnionWith(namesList1);
		build_hash.UnionWith(namesList2);
		build_hash.UnionWith(namesList_Titles);
		build_hash.UnionWith(namesList_Animals);
		build_hash.UnionWith(namesList_Monsters);
		build_hash.UnionWith(namesList_Ladies);
		build_hash.UnionWith(namesList_Places);

		AllNames = new List<string>(build_hash);
		
		build_hash.Clear();
		namesList1.Clear();
		namesList2.Clear();
		namesList_Titles.Clear();
		namesList_Animals.Clear();
		namesList_Monsters.Clear();
		namesList_Ladies.Clear();
		namesList_Places.Clear();
	}

	/// <summary>
	/// Names containing ".", "'" or "-" (such as "T.J.", "Cap'n" and "8-Ball") are returned
	/// untouched; "O’Neal" uses a different apostrophe character and can be garbled. Otherwise each
	/// pass hands the whole remaining budget to GarbleName, then subtracts a random 0.1 to 1.0. A
	/// budget of 1.7 might run passes at 1.7, 1.15 and 0.25 before dropping to zero or below.
	/// </summary>
	public static string ReturnRandomName(float inGarble, bool inDebug)
	{
		string og = PriteVan.RandomElement<string>(AllNames);
		string newName = og;
		if (!newName.Contains(".") && !newName.Contains("'") && !newName.Contains("-"))
		{
			while (inGarble > 0)
			{
				newName = GarbleName(newName, inGarble);

				inGarble -= PriteVan.randNum(10, 100) / 100f;
			}
		}
		else
		{
			return newName;
		}

		// Logs only for names that went through the garbling branch. Names returned early are
		// never logged.
		if (inDebug) Debug.Log("New Name - Started as " + og + ", ended as " + newName);

		return newName;
	}

	/// <summary>
	/// Each pass edits one spot and spends exactly 1 of the budget, so 1.7 gives two edits (at 1.7
	/// and 0.7). Editing stops once the name is 3 characters or shorter. A vowel is swapped for a
	/// different vowel, and two adjacent vowels are swapped together 25% of the time. A consonant
	/// is either dropped (when budget exceeds 0.1, at length × 0.04 odds, 24% for six letters) or
	/// swapped for another consonant. Short names may gain an extra letter.
	/// </summary>
	private static string GarbleName(string inName, float inGarble)
	{
		while (inGarble > 0f && inName.Length > 3)
		{
			int cutPoint = PriteVan.randNum(0, inName.Length - 1);
			string removed = inName.Substring(cutPoint, 1);
			// The cutPoint < Length − 1 test runs before the Substring at cutPoint + 1, which
			// keeps that read inside the string.
			if (PriteVan.RandomChance(0.25f) && cutPoint < inName.Length - 1 && vowels.Contains(removed.ToLower()) && vowels.Contains(inName.Substring(cutPoint + 1, 1).ToLower()))
			{
				removed += inName.Substring(cutPoint + 1, 1);
			}

			string added = removed;
			if (vowels.Contains(removed.Substring(0, 1).ToLower()))
			{
				// Retries until the vowel differs from what was removed. It also avoids adding a y
				// to a name that already contains one.
				while (added == removed || (added.Contains("y") && inName.Contains("y")))
				{
					added = PriteVan.RandomElement<string>(vowels);
				}
				// Short names (under 7 characters) edited at their last character, or before
				// another vowel, usually gain a trailing consonant too.
				if (PriteVan.RandomChance(0.75f) && inName.Length < 7 && (cutPoint == inName.Length-1 || vowels.Contains(inName.Substring(cutPoint + 1, 1))))
				{
					added += PriteVan.RandomElement<string>(consonants);
				}
			}
			else if (inGarble > 0.1f && PriteVan.RandomChance((float)inName.Length * 0.04f))
			{
				added = "";
			}
			else
			{
				// Retries until the consonant differs from what was removed. It also avoids adding
				// a second x or z to a name that already has one.
				while (added == removed || (added.Contains("x") && inName.Contains("x")) || (added.Contains("z") && inName.Contains("z")))
				{
					added = PriteVan.RandomElement<string>(consonants);
				}
				if (PriteVan.RandomChance(0.75f) && inName.Length < 7)
				{
					// A consonant edit at the end of a short name, or before another consonant,
					// may gain a vowel.
					if (cutPoint == inName.Length-1 || consonants.Contains(inName.Substring(cutPoint + 1, 1)))
					{
						added += PriteVan.RandomElement<string>(vowels);
					}
				}
			}

			// If Anything was added, AND the first letter of removed string was capitalized, then the start of added string should be capitalized
			if (added.Length > 0 && removed.Substring(0,1) == removed.Substring(0,1).ToUpper())
			{
				// Characters unchanged by ToUpper, such as a space, also count as "capitalized"
				// here.
				added = added.Substring(0, 1).ToUpper() + added.Substring(1, added.Length - 1);
			}

			// Remove or add accordingly & capitalize first letter
			inName = inName.Remove(cutPoint, removed.Length);
			inName = inName.Insert(cutPoint, added);
			// Normalizes to one leading capital after every edit, so "kUrt" becomes "Kurt" and
			// "Celery Man" loses its inner capital.
			inName = inName.Substring(0, 1).ToUpper() + inName.Substring(1).ToLower();
			inGarble--;
		}

		return inName;
	}

    /// <summary>
    /// Opens the top menu. Hire is enabled only while chars_ForSale has recruits, and Fire only
    /// while chars_Hired has characters. Each button opens its own list menu.
    /// </summary>
    public static void HireFireMenu()
	{
        var topButtons = new List<UI_MenuButtons.ButtonInfo>();

        topButtons.Add(new UI_MenuButtons.ButtonInfo("Hire",
            CreateSquadmateList_Hire,
            null,
            Game_Manager.currentCareer.chars_ForSale.Count > 0));
        topButtons.Add(new UI_MenuButtons.ButtonInfo("Fire",
            CreateSquadmateList_Fire,
            null,
            Game_Manager.currentCareer.chars_Hired.Count > 0));

        // MENU
        var lines = new List<string>();
        lines.Add("Hirelings Menu");
        lines.Add("Hello! Welcome to the Rostermatic Logistics system!\nWould you like to view Squadmates available for hiring,\nor firing?");


        var newMenu = UI_MenuButtons.NewMenu(lines, null, topButtons);
        newMenu.AddFeature_CloseButton(true);
    }

    /// <summary>
    /// Lists a snapshot copy of the recruits for sale. Hire stays disabled until Return_OneSelected
    /// sees a selection, and CheckAffordGuy gates each row on the running total cost.
    /// </summary>
    public static bool CreateSquadmateList_Hire()
	{
		var newButtons = new List<UI_MenuButtons.ButtonInfo>();
		newButtons.Add(new UI_MenuButtons.ButtonInfo("Hire",
			HireGuys,
			Return_OneSelected,
			true));
		newButtons.Add(new UI_MenuButtons.ButtonInfo("Dismiss All",
			FireGuys_All,
			null,
			true));

		// The third "Have:" line matters beyond display: CreateSquadmateMenuList shows a price
		// column only when the text has more than two lines.
		var newText = new List<string>()
		{
			"Hire Follower",
			"These gentlemen are ready to die for you. Will you\ngive them the opportunity to prove it?",
			"Have: " + TextFormatter.ConvertToDollars(Game_Manager.currentCareer.mySquad.squadLeader.myCash)
		};

		var allInactives = new List<Char_Data>(Game_Manager.currentCareer.chars_ForSale);
		CreateSquadmateMenuList(newButtons, newText, allInactives, SelectGuy, CheckAffordGuy);

		return true;
	}

	/// <summary>
	/// Lists a snapshot copy of the hired characters. With only two text lines no price column
	/// appears, and rows have no enable check.
	/// </summary>
	public static bool CreateSquadmateList_Fire()
	{
		var newButtons = new List<UI_MenuButtons.ButtonInfo>();
		newButtons.Add(new UI_MenuButtons.ButtonInfo("Fire",
			FireGuys,
			Return_OneSelected,
			true));
		
		var newText = new List<string>()
		{
			"Fire Follower",
			"Select any Hirelings you never want to see again.\nThey'll be gone forever, so don't be hasty.\n\nNOTE: Squadmates cannot be fired until dismissed from squad.\nTheir worn belongings will return to Storage."
		};

		var allHired = new List<Char_Data>(Game_Manager.currentCareer.chars_Hired);

		CreateSquadmateMenuList(newButtons, newText, allHired, SelectGuy, null);

		return true;
	}

	/// <summary>
	/// Builds one row per character. Dead characters get icon 2 in red, roster members icon 1 in
	/// yellow, and everyone else icon 0 in white. The price is shown only when inText has more than
	/// two lines, and is red when it exceeds the leader's cash. The row's final flag is false for
	/// roster members and core characters.
	/// </summary>
	public static void CreateSquadmateMenuList(List<UI_MenuButtons.ButtonInfo> inButtons, List<string> inText, List<Char_Data> inDudes, UI_MenuButtons.ListButtonAction inAction, UI_MenuButtons.ListButtonInteractiveCheck inEnableCheck)
	{
		var newMenu = UI_MenuButtons.NewMenu(inText, null, inButtons);

		StatCard_Textures cardIcons = StatCard_Base.ReturnCardByName<StatCard_Textures>("UI_SquadIcons");
		var buttons1 = new List<UI_MenuButtons.ListButtonInfo>();
		foreach (Char_Data re in inDudes)
		{
			// Placeholder Icon
			Sprite newIcon = cardIcons.Sprites1[0];
			Color newColor = Color.white;
			if (re.AmDead())
			{
				newIcon = cardIcons.Sprites1[2];
				newColor = Color.red;
			}
			else if (Game_Manager.currentCareer.mySquad.myRoster.Contains(re))
			{
				newIcon = cardIcons.Sprites1[1];
				newColor = Color.yellow;
			}

			int cost = Market_Main.ReturnHireCost(re, true);

			var newList = new List<string>()
			{
				re.ReturnNameShort(),
				"Level " + re.myLevel,
				(inText.Count > 2) ? TextFormatter.ConvertToDollars(cost) : null
			};

			var newColors = new List<Color>()
			{
				Color.magenta,
				Color.magenta,
				(cost <= Game_Manager.currentCareer.mySquad.squadLeader.myCash) ? Color.white : Color.red
			};

			var newListButt = new UI_MenuButtons.ListButtonInfo(newList, newColors, new UI_MenuButtons.SpriteInfo(newIcon, newColor), inAction, inEnableCheck, re, UI_MenuButtons.ButtonStyle.Medium, (!Game_Manager.currentCareer.mySquad.myRoster.Contains(re) && !Game_Manager.currentCareer.chars_Core.Contains(re)));

			buttons1.Add(newListButt);
		}
		// An empty source list still gets one inert row, with no action and no target, so the list
		// is never blank.
		if (buttons1.Count == 0)
		{
			var newList = new List<string>()
			{
				"",
				"No one to select",
				""
			};
			var newListButt = new UI_MenuButtons.ListButtonInfo(newList, null, new UI_MenuButtons.SpriteInfo(), null, null, null, UI_MenuButtons.ButtonStyle.Medium, false);

			buttons1.Add(newListButt);
		}

		newMenu.AddFeature_List(buttons1);

		// Resetting here means selections made in an earlier list never carry over into this one.
		hirelingsToAffect = new List<Char_Data>();
		newMenu.Modify_WidthMin(550);
		newMenu.AddFeature_CloseButton(true);
	}

	/// <summary>
	/// Toggling on appends the target and toggling off removes one occurrence, keeping the list in
	/// step with ticked rows.
	/// </summary>
	public static void SelectGuy(object inTarget, bool inToggle)
	{
		if (inToggle) hirelingsToAffect.Add(inTarget as Char_Data);
		else hirelingsToAffect.Remove(inTarget as Char_Data);
	}

	/// <summary>
	/// Adds this target's cost to the cost of everything already selected and compares the sum with
	/// the leader's cash. With 1000 cash and 400 already selected, a 500 target passes (900), but
	/// another 200 on top of that would fail (1100).
	/// </summary>
	public static bool CheckAffordGuy(object inTarget)
	{
		int newCost = Market_Main.ReturnHireCost(inTarget as Char_Data, true);

		foreach (Char_Data hireling in hirelingsToAffect)
		{
			newCost += Market_Main.ReturnHireCost(hireling, true);
		}

		return newCost <= Game_Manager.currentCareer.mySquad.squadLeader.myCash;
	}

	public static bool Return_OneSelected()
	{
		return hirelingsToAffect.Count > 0;
	}

	/// <summary>
	/// Each purchase is attempted separately, so one unaffordable recruit is skipped while later,
	/// cheaper ones can still be hired. A recruit with no combatant is spawned as a bot at a random
	/// entrance of the leader's room, then recorded as hired, added to the squad, made to speak and
	/// ordered to follow the leader.
	/// </summary>
	public static bool HireGuys()
	{
		Char_Data leader = Game_Manager.currentCareer.mySquad.squadLeader;

		Room_Main leaderRoom = leader.ReturnMyCombatant().myRoom;
		foreach (Char_Data dude in hirelingsToAffect)
		{
			bool success = Market_Main.AttemptPurchase(leader, Market_Main.ReturnHireCost(dude, true));

			if (success)
			{
				if (!dude.ReturnMyCombatant())
				{
					Spawn_Manager.SpawnCharacterToEntrance(dude, PriteVan.RandomElement<Entrance_Base>(leaderRoom.myEntrances), Controller_Base.ControllerType.Bot);
				}

				Career_Data.Hireling_HireRecruit(dude);
				Game_Manager.currentCareer.mySquad.AttemptAddMember(dude);

				string hiredLine = PriteVan.RandomElement<string>(phrases_Hired).Replace("%NAME", Controller_Base.PlayerOne.myData.myName);
				// This runs after any spawn above, so the combatant exists when the line is spoken
				// and the follow order is issued.
				dude.ReturnMyCombatant().SpeakLine(hiredLine);

				Orders_Manager.IssueOrder(dude.ReturnMyCombatant(), true, Orders_Manager.OrderTypes.Target, Orders_Manager.OrderContext.Follow, Orders_Manager.OrderUrgency.Combat, Orders_Manager.OrderSource.Player, leader.ReturnMyCombatant().myTransform.position, Vector3.zero, leader.ReturnMyCombatant(), leaderRoom, true, true);
			}
		}

		hirelingsToAffect = new List<Char_Data>();
		return true;
	}

    /// <summary>
    /// For each selected character, removes any squad membership first, records the firing on the
    /// career, then kills the combatant, if any, with KillSource.God.
    /// </summary>
    public static bool FireGuys()
	{
		foreach (Char_Data dude in hirelingsToAffect)
		{
			// Delete from roster, squad...
			if (Game_Manager.currentCareer.mySquad.myRoster.Contains(dude))
			{
				Game_Manager.currentCareer.mySquad.RemoveMember(dude);
			}

			Career_Data.Hireling_FireHireling(dude);

			Combatant_Base myCombatant = dude.ReturnMyCombatant();
			if (myCombatant) myCombatant.KillMe(KillSource.God);
			
			//NOTE: Possible gear destruction/scattering should be handled within Combatant destroy
			List<Item_Data> stuff = new List<Item_Data>(dude.ReturnAllEquippedAndWornItems());
		}

		hirelingsToAffect = new List<Char_Data>();
		return true;
	}

	/// <summary>
	/// Appends every recruit for sale to the current selection and fires them all, together with
	/// anything already ticked.
	/// </summary>
	public static bool FireGuys_All()
	{
		hirelingsToAffect.AddRange(Game_Manager.currentCareer.chars_ForSale);
		FireGuys();
		return true;
	}

	/// <summary>
	/// Uses a level range from a quarter to a half of the career's hireling max level; a max of 40
	/// gives levels 10 to 20.
	/// </summary>
	public static List<Char_Data> GenerateRecruits(int inCount)
	{
		return GenerateRecruits(inCount, new Vector2(Game_Manager.currentCareer.arenaStats.Value_Hireling_MaxLevel/4, Game_Manager.currentCareer.arenaStats.Value_Hireling_MaxLevel / 2));
	}

	/// <summary>
	/// Each recruit's level is rounded from a random value in the range and added to the career's
	/// recruit pool. The career is saved once at the end, and only when inCount is positive; a
	/// count of zero or less returns an empty list without saving.
	/// </summary>
	public static List<Char_Data> GenerateRecruits(int inCount, Vector2 inLevelRange)
	{
		var newDudes = new List<Char_Data>();

		while (newDudes.Count < inCount)
		{
			Char_Data newOne = RandomHireling(Mathf.RoundToInt(PriteVan.randNum((inLevelRange.x), inLevelRange.y)));
			Career_Data.Hireling_AddRecruitToPool(newOne);
			newDudes.Add(newOne);
		}

		if (inCount > 0)
		{
			Game_Manager.SaveCareer();
		}

		return newDudes;
	}

	/// <summary>
	/// Picks a random line from the array, then fills its tokens.
	/// </summary>
	public static string CleanLineForNames(string[] inLines, Combatant_Base inDude)
	{
		return CleanLineForNames(PriteVan.RandomElement<string>(inLines), inDude);
	}

	/// <summary>
	/// %NAME becomes the given combatant's name and %PLAYER becomes player one's name.
	/// </summary>
	public static string CleanLineForNames(string inLine, Combatant_Base inDude)
	{
		return inLine.Replace("%NAME", inDude.ReturnName()).Replace("%PLAYER", Controller_Base.PlayerOne.ReturnName());
	}
}
