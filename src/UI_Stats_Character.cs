using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_Stats_Character : UI_Window
{
	/// <summary>
	/// Reapplies the armor encumbrance stats on the character's combatant when one exists, then
	/// rebuilds the panel. Any exception in that first step is swallowed, so a missing combatant or
	/// character still reaches InitNewChar.
	/// </summary>
	public void Refresh()
	{
		try
		{
			if (myChar.ReturnMyCombatant())
			{
				myChar.ReturnMyCombatant().myType_Character.ApplyArmorEncumbranceStats();
			}
		}
		catch { }

		InitNewChar(myChar);
	}
	/// <summary>
	/// The character on display. It is set only by InitNewChar, and every update method reads from
	/// it.
	/// </summary>
	Char_Data myChar;
	/// <summary>
	/// The order of slots must match the SetAttribText calls in UpdateText: the four main
	/// attributes first, then six sub-attributes in valuesSub.
	/// </summary>
	public Text[] valuesAttribute = new Text[4];
	public Text[] valuesSub = new Text[6];
	public Text valueTac, valueEncumb, valueArmor, encumberOverCap;
	public Image overCapIcon, overCapIcon2, levelLockIcon;
	/// <summary>
	/// Clones of corpusPrefab owned by this panel. UpdateCorpus destroys and replaces all of them
	/// on each call.
	/// </summary>
	private List<UI_Ref_Storage> corpusBlocks = new List<UI_Ref_Storage>();
	public UI_Ref_Storage corpusPrefab;
	public Text valueLevel, valueImprints;
	public Button AddAttribute;
	public GridLayoutGroup myCorpusGrid;

	public void InitNewChar(Char_Data inChar)
	{
		gameObject.SetActive(true);
		// If storing the character or building its text or corpus throws, the panel is hidden
		// again instead of showing partial data.
		try
		{
			myChar = inChar;

			UpdateText();
			UpdateCorpus();
		}
		catch
        {
			gameObject.SetActive(false);
        }
    }
	/// <summary>
	/// Reopening refreshes only the text. The corpus blocks are left as the last UpdateCorpus built
	/// them.
	/// </summary>
	public void OpenMe()
    {
		gameObject.SetActive(true);
		if (myChar != null)
        {
			UpdateText();
        }
    }
	public void CloseMe()
    {
		gameObject.SetActive(false);
    }

	public void UpdateText()
	{
		// Shows 0 without the TacticalNovice skill. Otherwise the maximum is floored to one
		// decimal, so 7.96 becomes 79 / 10 = 7.9, and a trailing ".0" is stripped.
		valueTac.text = !Stats_Manager.HaveSkill(myChar, SkillsList.TacticalNovice) ? "0" :
			(Mathf.Floor(myChar.myTacbarMax * 10) / 10).ToString().Replace(".0", "");
		float inEnc = myChar.myEncumbranceMax_CalculatedOnCombatant;
		// Both figures are truncated to one decimal, for example a load of 12.37 shows as 12.3.
		valueEncumb.text = (Mathf.FloorToInt(myChar.myEncumbrance * 10) / 10f).ToString() + "<size=25><color=grey> of </color></size>" + (Mathf.FloorToInt(inEnc * 10) / 10f).ToString();
		

        if (myChar.myEncumbrance_DowngradeLevels > 0)
		{
			// The blend factor is the fraction of load above capacity. A load of 15 against a
			// capacity of 10 gives 0.5, halfway between the two tints; Lerp clamps anything beyond
			// 1.
			valueEncumb.color = Color.Lerp((Color.white + Color.yellow) / 2, (Color.white * 2f + Color.red + Color.yellow)/4f, (myChar.myEncumbrance - inEnc) / inEnc);
			encumberOverCap.gameObject.SetActive(true);
			// One downgrade level shows the first icon, and two or more show the second. The
			// over-cap label copies the color of whichever icon is shown.
			overCapIcon.gameObject.SetActive(myChar.myEncumbrance_DowngradeLevels == 1);
			overCapIcon2.gameObject.SetActive(myChar.myEncumbrance_DowngradeLevels > 1);
			encumberOverCap.color = myChar.myEncumbrance_DowngradeLevels > 1 ? overCapIcon2.color : overCapIcon.color;
        }
		else
        {
			valueEncumb.color = Color.white;
			encumberOverCap.gameObject.SetActive(false);
			overCapIcon.gameObject.SetActive(false);
			overCapIcon2.gameObject.SetActive(false);
        }

		valueArmor.text = myChar.myProtection_Head.ToString() + " / " + myChar.myProtection_Body.ToString();
		valueLevel.text = myChar.myLevel.ToString();
		// The lock shows only for a character hired in the current career, while a headquarters
		// manager exists, at or above the NPC XP cap.
		levelLockIcon.enabled = Game_Manager.currentCareer != null && Game_Manager.currentCareer.chars_Hired.Contains(myChar)
			&& Headquarters_Manager.currentManager && myChar.myLevel >= Stage_Manager.ReturnNPC_XP_Cap();
		if (myChar.myCareer != null)
			valueImprints.text = myChar.myCareer.Imprints.ToString();
		// The imprints row is visible only for core characters of an Arena-mode career.
		valueImprints.transform.parent.gameObject.SetActive(myChar.myCareer != null && myChar.myCareer.chars_Core.Contains(myChar) && myChar.myCareer.careerGameMode == GameModes.Arena);

		SetAttribText(AttributeList.Strength, valuesAttribute[0]);
		SetAttribText(AttributeList.Endurance, valuesAttribute[1]);
		SetAttribText(AttributeList.Dexterity, valuesAttribute[2]);
		SetAttribText(AttributeList.Tactics, valuesAttribute[3]);
		SetAttribText(AttributeList.Force, valuesSub[0]);
		SetAttribText(AttributeList.Lethality, valuesSub[1]);
		SetAttribText(AttributeList.Critical, valuesSub[2]);
		SetAttribText(AttributeList.Athletics, valuesSub[3]);
		SetAttribText(AttributeList.Strive, valuesSub[4]);
		SetAttribText(AttributeList.Senses, valuesSub[5]);
	}
	/// <summary>
	/// Compares the attribute read without and with the second flag set. The second value is shown
	/// green when higher, red when lower, and uncolored when equal.
	/// </summary>
	void SetAttribText(AttributeList inAttrib, Text inText)
	{
		int baseValue = myChar.ReturnAttribute(inAttrib, false);
		int newValue = myChar.ReturnAttribute(inAttrib, true);
		inText.text = newValue.ToString();
		if (newValue > baseValue)
			inText.text = "<color=#00FF00>" + inText.text + "</color>";
		else if(newValue < baseValue)
			inText.text = "<color=#FF0000>" + inText.text + "</color>";
	}

	public void UpdateCorpus()
	{
		// The template itself stays hidden, so only the clones appear in the grid.
		corpusPrefab.gameObject.SetActive(false);
		while (corpusBlocks.Count > 0)
		{
			Destroy(corpusBlocks[0].gameObject);
			corpusBlocks.RemoveAt(0);
		}
		for (int i = 0; i < myChar.myCorpusTrack.Length; i++)
		{
			UI_Ref_Storage thisNewBlock = Instantiate(corpusPrefab);
			UI_Ref_Storage.MatchNewToOriginal(thisNewBlock.transform, corpusPrefab.transform);
			corpusBlocks.Add(thisNewBlock);
			// The icon depends on both the card and its slot index in the track.
			thisNewBlock.Images[0].sprite = myChar.myCorpusTrack[i].myCard.ReturnCorpusIcon(i);
			thisNewBlock.Images[1].color = myChar.myCorpusTrack[i].myCard.BorderColor;
        }

		// Shrinks the grid as the track grows: up to three blocks use 50 with spacing 10, four use
		// 40 with spacing 5, and five or more use 30 with spacing 5.
		myCorpusGrid.cellSize = Vector2.one * 
			(corpusBlocks.Count == 4 ? 40 : corpusBlocks.Count > 4 ? 30 : 50);
		myCorpusGrid.spacing = Vector2.one *
			(corpusBlocks.Count > 3 ? 5 : 10);
	}

    }
