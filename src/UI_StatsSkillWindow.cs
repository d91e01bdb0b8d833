/*
 * Fills a skill detail panel from a Skill_Data and the character viewing it. OpenMe shows the
 * window, destroys the prerequisite rows built by the previous call, then sets texts, cost colour,
 * warnings and icon colours, and clones PrereqPrefab once per non-null prerequisite. Attributes,
 * prerequisites and warnings are hidden when the character already owns the skill. Awake hides the
 * template's icons and closes the window, so it starts hidden.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_StatsSkillWindow : MonoBehaviour {
	public Text skillName;
	public Text skillDescription;
	public Text skillInstructions;
	public Text skillAttribs;
	public Text skillType;
	public Text skillTier;
	public Text skillCost;
	public Image iconSmall;
	public Image iconBG;
	public Image[] colorAreas;
	public Text warn_Focus;
	public Text warn_Weak;
	public Text warn_NoAttrib;
	public Text warn_Recommend;
	[Space(10)]
	public UI_Ref_Storage PrereqPrefab;
	[HideInInspector]
	public Skill_Data mySkill;
	/// <summary>
	/// Rows cloned from PrereqPrefab by the last OpenMe, destroyed at the start of the next one.
	/// </summary>
	List<UI_Ref_Storage> Prereqs = new List<UI_Ref_Storage>();
	List<Text> Pereqs = new List<Text>();
	
	void Awake () {
		// The template row is shown on its own when a skill has no prerequisites, so its icons are
		// hidden here once.
		PrereqPrefab.Images[0].gameObject.SetActive(false);
		PrereqPrefab.Images[1].gameObject.SetActive(false);
		CloseMe();
	}
	
	public void OpenMe(Skill_Data inSkill, Char_Data inOwner, bool canBuySkills) {
		gameObject.SetActive(true);
		// A skill counts as owned if it appears in either the skill list or the special traits.
		bool SkillOwned = inOwner.mySkills.Contains(inSkill.myCard.Skill) || inOwner.mySpecialTraits.Contains(inSkill.myCard.Skill);
		
		while (Prereqs.Count > 0) {
			Destroy(Prereqs[0].gameObject);
			Prereqs.RemoveAt(0);
		}
		
		mySkill = inSkill;
		skillName.text = inSkill.myName;
		skillDescription.text = inSkill.myCard.Description;
		skillInstructions.text = inSkill.myCard.Instructions;
		skillInstructions.transform.parent.gameObject.SetActive(inSkill.myCard.Instructions != "");
		skillAttribs.text = TextFormatter.ConvertArrayToCommaList(mySkill.myCard.SkillTree.Attributes, "or");
		skillType.text = "["+inSkill.myCard.SkillTree.Categories[inSkill.myCard.Category]+"]";
		// Tier is zero-based in the data: Tier 0 shows "[Tier 1]", and any negative tier shows
		// nothing.
		skillTier.text = inSkill.myCard.Tier >= 0? "[Tier "+(inSkill.myCard.Tier+1)+"]" : "";
		skillCost.text = TextFormatter.ConvertToCommas(inSkill.myCard.XP_Cost);
		// Owned skills show a grey cost; otherwise white, or 75% of the way to red when
		// unaffordable.
		skillCost.color = SkillOwned ? Color.grey : Color.Lerp(Color.white, Color.red, inSkill.CanAfford(inOwner) ? 0f : 0.75f);
		skillCost.gameObject.SetActive(canBuySkills && inSkill.myCard.XP_Cost > 0);
		skillAttribs.gameObject.SetActive(!SkillOwned);
		PrereqPrefab.transform.parent.gameObject.SetActive(!SkillOwned);
		
		if (!SkillOwned) {
			for (int i=0; i<inSkill.myCard.PreReqSkills.Length; i++) {
				// Null entries are skipped, so there can be fewer rows than array entries.
				if (inSkill.myCard.PreReqSkills[i]) {
					UI_Ref_Storage P = Instantiate(PrereqPrefab);
					Prereqs.Add(P);
					UI_Ref_Storage.MatchNewToOriginal(P.transform, PrereqPrefab.transform);
					P.Text[0].text = inSkill.myCard.PreReqSkills[i].FullName;
					P.Text[0].color = XP.ReturnTypeColor(inSkill.myCard.PreReqSkills[i].SkillTree.XP_Type[0]);
					// The ownership step is looked up for the prerequisite at index i, so each row
					// shows its own icons.
					UI_Skills.SkillIcon.StepsOfOwnership H = Catalog_Skills.ReturnHaveSkillPrereq(inSkill.myCard.PreReqSkills[i], inOwner);
					// Icon 0 means fully had; icon 1 shows for any step other than Invalid.
					P.Images[0].gameObject.SetActive(H == UI_Skills.SkillIcon.StepsOfOwnership.Have);
					P.Images[1].gameObject.SetActive(H != UI_Skills.SkillIcon.StepsOfOwnership.Invalid);
				}
			}
		}
		
		// The template shows only for an empty prerequisite array; an array holding only nulls
		// shows neither the template nor any rows.
		PrereqPrefab.gameObject.SetActive(inSkill.myCard.PreReqSkills.Length == 0);

		// The first three warnings exclude each other in order: Focus, then Weak, then NoAttrib.
		// Recommend is set independently.
		warn_Focus.enabled = !SkillOwned && !inSkill.myCard.ReturnQualified_Focus(inOwner);
		warn_Weak.enabled = !SkillOwned && !warn_Focus.enabled && !inSkill.myCard.ReturnQualified_Weakness(inOwner);
		warn_NoAttrib.enabled = !SkillOwned && !warn_Weak.enabled && !warn_Focus.enabled && (inSkill.myCard.SkillTree.Group == inOwner.Skill_Weakness);
		warn_Recommend.enabled = !SkillOwned && inSkill.myCard.PrioritySkill;
		
		iconSmall.sprite = inSkill.myCard.SkillTree.IconSimple;
		iconBG.sprite = inSkill.myCard.SkillTree.IconPlain;
		Color iconColor = inSkill.myCard.SkillTree.GroupColor;
		iconSmall.color = SkillOwned ? Color.grey : iconColor;
		// One colour serves several uses: alpha 0.2 for the background, then alpha 1 for the type
		// text and the lightened first colour area.
		iconColor.a = 0.2f;
		iconBG.color = iconColor;
		iconColor.a = 1f;
		skillType.color = iconColor;

		colorAreas[0].color = Color.Lerp(iconColor, Color.white, 0.25f);
	}
	
	public void CloseMe() {
		gameObject.SetActive(false);
	}
	
}
