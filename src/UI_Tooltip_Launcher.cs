/*
 * Turns a preset enum into tooltip title and body text. It also opens an old-style tooltip once
 * the mouse has stayed still over the element. Event_Tooltip_Enter adds a TooltipTracker to the
 * same GameObject. The tracker's Update counts how long the mouse has been still. When that time
 * reaches UI_Tooltip_OLD.hoverTime, it copies the preset strings into the launcher's fields and
 * creates the popup from them. Event_Tooltip_Exit destroys the tracker, and the tracker's
 * OnDestroy ends the popup. The launcher component removes itself in Awake.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UI_Tooltip_Launcher : MonoBehaviour
{
	public string myTitle;
	[TextArea(3, 20)] public string myText;
	public Vector2 myOffset;

	/// <summary>
	/// Unity stores enum fields as integers. Members before XP_Cash take 0, 1, 2 and so on, so
	/// inserting a member in that block shifts the stored values of the members after it. The
	/// explicit 200 keeps XP_Cash, Challenge, Difficulty and Tier at 200 to 203 while the first
	/// block stays below 200.
	/// </summary>
	public enum PresetTooltips {NONE, 
		Corpus, Tac_Bar,
		Attributes, Strength, Endurance, Dexterity, Tactics,
		SubAttrib, Force, Critical, Strive, Lethality, Athletics, Senses,
		Experience, Origin, Proficiency, Extension, Apotheosis,
		Unarmed, Melee, Ranged, Acrobatic,
		Encumbrance, Armor,
		XP_Cash = 200, Challenge, Difficulty, Tier
	};
	public PresetTooltips Presets;

	/// <summary>
	/// Underscores become hyphens and the result is uppercased, so Tac_Bar yields "TAC-BAR" and
	/// XP_Cash yields "XP-CASH".
	/// </summary>
	public static string ReturnPresetTitle(PresetTooltips inTooltips)
	{
		return inTooltips.ToString().Replace("_", "-").ToUpper();
	}
	/// <summary>
	/// Chooses the body text for a preset through a chain of comparisons. Some entries are wrapped
	/// by TextFormatter at 70 or 80 characters; others carry hand-placed line breaks.
	/// </summary>
	public static string ReturnPresetText(PresetTooltips inTooltips)
	{
		// Presets with no branch below, such as NONE and Origin, return this empty string.
		string toReturn = "";

		if (inTooltips == PresetTooltips.Corpus) toReturn = TextFormatter.AddLineBreaksByMaxLineLength(70,
			"Your health. As you take damage, your topmost Corpus Block will fill with Trauma. When it reaches capacity you will become stunned, leaving you vulnerable to attacks that will destroy that corpus block. \n\nTrauma vanishes slowly over time, but lost Corpus Blocks do not naturally return.\n\nCorpus is currently equal to the highest Core Skill you have, plus one.");
		else if (inTooltips == PresetTooltips.Tac_Bar) toReturn = TextFormatter.AddLineBreaksByMaxLineLength(80,
			"Your ability to instinctively duck out of the way of incoming attacks. You learn to use different tiers of Tac-Bar through the Acrobatics skill tree.\nDepending on your skill level, Tac-Bar converts potential hits into grazes or misses, and is \"downgraded\" from miss-to-graze or graze-to-hit by factors such as being in an opponent's sweet spot, being attacked from behind, melee weapons, being overencumbered, or being dizzy.");
		else if (inTooltips == PresetTooltips.Encumbrance) toReturn =
			"The number of Encumbrance Points worth of equipment you can wear before \nslowing down. Wearing double this amount will cripple your sprinting and dodging \ncapabilities, and anything between gradually reduces your speed to a crawl.";
		else if (inTooltips == PresetTooltips.Armor) toReturn =
			TextFormatter.AddLineBreaksByMaxLineLength(80,
			"The amount of protection your worn equipment offers versus damage dealt to you. The first value is Defense: the amount of damage your armor will attempt to prevent, while the second is Coverage: the maximum amount of damage your armor is able to prevent. \n For example, if your Defense of 10 stops a bullet doing 8 damage, then this would normally nullify all damage...but if your Coverage is 75%, then 25% of the 8 damage will still always get through (a total of 2).");
		else if (inTooltips == PresetTooltips.Attributes) toReturn =
			"The core traits a character can develop. While Skills harness learned powers \nand abilities, Attributes exist to modify the effectiveness of skills as well as \nhow you interact with the world.";
		
		else if (inTooltips == PresetTooltips.Strength) toReturn =
			"Your ability to inflict damage.\n\n  Strength directly affects:\n  * Shove Distance\n  * One-Handed Weapon Size";
		else if (inTooltips == PresetTooltips.Endurance) toReturn =
			"Your ability to withstand punishment.\n\n  Endurance directly affects:\n  * Resist Stun\n  * Resist Knockback\n  * Armor Encumbrance";
		else if (inTooltips == PresetTooltips.Dexterity) toReturn =
			"Your ability to move and dodge.\n\n  Dexterity directly affects:\n  * Move Speed\n  * Tac-Bar Size\n * Knockdown Recovery";
		else if (inTooltips == PresetTooltips.Tactics) toReturn =
			"Your ability to envision strategy.\n\n  Tactics directly affects:\n  * Tac-Bar Regeneration\n * Tac-Bar Damage";
		else if (inTooltips == PresetTooltips.SubAttrib) toReturn =
			"Derivitive stats that are calculated from your core Attributes. Sub-Attributes \ntend to gravitate toward the lower of their Attribute pair, so make sure to grow \nboth if you want the most benefit from any \nSub-Attribute.";

		else if (inTooltips == PresetTooltips.Force) toReturn =
			"Combines Strength and Endurance.\n\n  Force directly affects:\n  * Recoil Reduction\n  * Unarmed Damage\n  * Blunt/Unarmed Stun ";
		else if (inTooltips == PresetTooltips.Lethality) toReturn =
			"Combines Strength and Dexterity.\n\n  Lethality directly affects:\n  * Melee Damage\n  * Pistol Whip and Pommel Stun\n  * Throw Distance  ";
		else if (inTooltips == PresetTooltips.Critical) toReturn =
			"Combines Strength and Tactics.\n\n  Critical directly affects:\n  * Unarmed Stun Chance\n  * Hand-to-Hand Crit Damage\n  * Counter Timing\n  * Intimidate Enemies";
		else if (inTooltips == PresetTooltips.Athletics) toReturn =
			"Combines Endurance and Dexterity.\n\n  Athletics directly affects:\n  * Sprint Speed\n * Block Damage Reduction\n  * Knockback Resistance";
		else if (inTooltips == PresetTooltips.Strive) toReturn =
			"Combines Endurance and Tactics.\n\n  Strive directly affects:\n  * Corpus Trauma Recovery\n  * Knockdown Chance\n  * Recoil Recovery ";
		else if (inTooltips == PresetTooltips.Senses) toReturn =
			"Combines Dexterity and Tactics.\n\n  Senses directly affects:\n  * Ranged Critical Damage\n  * Aiming Walk Speed\n  * Reload Speed\n  * Ranged Accuracy\n  * Ranged/Acrobatic Disarm ";
		
		else if (inTooltips == PresetTooltips.Experience) toReturn =
			"Your combat training, measured in point values assigned to appropriate categories. Each one is earned uniquely, and can only be spent within their own Skill Tree.";
		else if (inTooltips == PresetTooltips.Unarmed) toReturn =
			"Skill with your bare fists and withstanding attacks.\n\n  Unarmed experience is earned by: \n * Attacking or defending without a weapon \n * Taking a hit \n * Participating in a grapple";
		else if (inTooltips == PresetTooltips.Melee) toReturn =
			"Handling of a weapon, whether blunt or bladed.\n\n  Melee experience is earned by: \n * Attacking or defending with a melee weapon";
		else if (inTooltips == PresetTooltips.Ranged) toReturn =
			"Training in the proper use of firearms.\n\n  Ranged experience is earned by: \n * Attacking with a ranged weapon";
		else if (inTooltips == PresetTooltips.Acrobatic) toReturn =
			"Practice in aerobic contortion and reacting to danger.\n\n  Acrobatic experience is earned by: \n * Sprinting \n * Actively dodging attacks \n * Throwing and catching weapons. \n * Tac-Dodging";

		else if (inTooltips == PresetTooltips.XP_Cash) toReturn =
			"The XP and Cash you'll receive for completing\n this Stage.\n\n Also shown is the max bonus you'll receive\n in each category if you somehow complete\n all Missions (if there are any).";
		else if (inTooltips == PresetTooltips.Challenge) toReturn =
			"A ranking of how challenging this map will be at your current skill level.\n Your skills are compared against the Tier and Difficulty of the selected stage.";
		else if (inTooltips == PresetTooltips.Difficulty) toReturn =
			"You can play maps at different Difficulty levels for increased Cash\n and XP. Completing a stage on Normal difficulty opens up the next Tier\n of stages.";
		else if (inTooltips == PresetTooltips.Tier) toReturn =
			"The inherent ranking of a map. Completing a map on Normal Difficulty\n opens up the next Tier of stages for you.";

		else if (inTooltips == PresetTooltips.Proficiency) toReturn =
			"Your specialty career. Proficiencies improve, specialize, and sometimes\n alter the way your standard skills work, allowing you to create a more\n specialized killing machine.";
		else if (inTooltips == PresetTooltips.Extension) toReturn =
			"Your sub-career. These further modify your abilities to increase\n your level of specialization. Extensions tend not to be combat oriented, instead\n letting you boost peripheral abilities such as Leadership or Hacking.";
		else if (inTooltips == PresetTooltips.Apotheosis) toReturn =
			"The apex of character building. Your Apotheosis grants you godlike\n or legendary powers and abilities outside the scope of mere mortals.";

		// Each preset matches at most one branch, so the first match decides the text.
		return toReturn;
	}

	private void Awake()
	{
		Destroy(this);
	}

	/// <summary>
	/// Each call adds a new tracker component, and myTracker keeps a reference only to the latest
	/// one.
	/// </summary>
	public void Event_Tooltip_Enter()
	{
		myTracker = TooltipTracker.CreateTooltipTracker(this);
	}
	public void Event_Tooltip_Exit()
	{
		// This relies on Unity's null check, so a tracker that has already been destroyed is
		// skipped.
		if (myTracker)
		{
			myTracker.End();
		}
	}

	private TooltipTracker myTracker;
	/// <summary>
	/// Lives on the launcher's GameObject for as long as one hover lasts. It owns at most one popup
	/// and closes that popup when it is destroyed.
	/// </summary>
	public class TooltipTracker : MonoBehaviour
	{
		private UI_Tooltip_OLD myTooltip;
		private UI_Tooltip_Launcher myLauncher;
		/// <summary>
		/// Seconds-equivalent time the mouse has been still, measured in timeReal steps.
		/// </summary>
		private float myLifespan;

		public static TooltipTracker CreateTooltipTracker(UI_Tooltip_Launcher inLauncher)
		{
			// The tracker is attached to the launcher's own GameObject, so destroying that object
			// also ends the popup through OnDestroy.
			TooltipTracker myTracker = inLauncher.gameObject.AddComponent<TooltipTracker>();
			myTracker.myLauncher = inLauncher;
			return myTracker;
		}

		private void Update()
		{
			// The mouse counts as still when the two axis movements add up to less than 0.01. Any
			// larger movement resets the count, so the popup waits for the mouse to rest.
			if((Mathf.Abs(Input.GetAxis("Mouse X")) + Mathf.Abs(Input.GetAxis("Mouse Y"))) < 0.01f)
			{
				myLifespan += Game_Manager.timeReal;
			}
			else
			{
				myLifespan = 0f;
			}

			// Once a popup exists, no second one is made, and later mouse movement does not close
			// it. With hoverTime at 15 and a step of 1 per frame, 15 still frames are needed.
			if (myLifespan >= UI_Tooltip_OLD.hoverTime && !myTooltip)
			{
				if(myLauncher.Presets != PresetTooltips.NONE)
				{
					// The preset overwrites the launcher's stored title and text for good, not
					// just for this popup.
					myLauncher.myTitle = UI_Tooltip_Launcher.ReturnPresetTitle(myLauncher.Presets);
					myLauncher.myText = UI_Tooltip_Launcher.ReturnPresetText(myLauncher.Presets);
				}

				// Line breaks are converted before the strings reach the popup, and the launcher's
				// offset is added to the mouse position.
				myTooltip = UI_Tooltip_OLD.CreateTooltip(myLauncher.myOffset, UI_Popup.StringSet(TextFormatter.ConvertLineBreaks(myLauncher.myTitle), TextFormatter.ConvertLineBreaks(myLauncher.myText)));
			}

			
		}

		public void End()
		{
			// Destroy is deferred to the end of the frame; the popup is ended in OnDestroy.
			Destroy(this);
		}

		private void OnDestroy() 
		{
			if(myTooltip)
			{
				myTooltip.End();
			}
		}
	}
}
