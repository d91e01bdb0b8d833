/*
 * Runs a two-phase character creator: phase 0 sets the name and phase 1 picks an origin. Each
 * phase has its own menu panel and camera anchor, and the camera eases toward the anchor every
 * frame. Awake reads the current career to set the imprint count, which locks the name field and
 * back arrow when imprinting, and then builds the origin grid once. Hovering an origin icon shows
 * its stats and dresses the preview character in that origin's uniform. Clicking an icon selects
 * it and reveals Done, and CreateCharacter turns the result into a saved Arena career.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UI_CharCreator : MonoBehaviour
{
	public UI_Character myCharUI;
	public Camera cameraCharacter;
	public GameObject camStart;
	public GameObject[] phaseCamPoints;
	public RectTransform[] phaseMenus;
	/// <summary>
	/// Index into phaseMenus and phaseCamPoints. 0 is the name phase and 1 the origin phase, and
	/// ClickArrow clamps it to the menu range.
	/// </summary>
	int phaseCurrent;
	public Button arrowLeft, arrowRight, buttonDone, buttonQuit;
	[Header("PHASES")]
	[Space(10)]
	public Text staticName;
	public Text staticOrigin;
	[Header("NAME")]
	[Space(10)]
	public InputField fieldName;
	/// <summary>
	/// Element 0 (the random-name control) shows while the name is editable, and element 1 shows
	/// when it is locked in imprint mode.
	/// </summary>
	public GameObject[] RandomNameOrLock = new GameObject[2];
	[Header("ORIGINS")]
	[Space(10)]
	public UI_Ref_Storage prefab_OriginIcon;
	/// <summary>
	/// Null means a fresh start with no imprints. It is cleared once CreateCharacter has saved the
	/// new career.
	/// </summary>
	Career_Data CareerToImprint;
	/// <summary>
	/// Previous career's Imprints plus one, otherwise 0; for example, a career with Imprints 2
	/// gives 3. It gates which origins are clickable and feeds the attribute bonus.
	/// </summary>
	int myImprints;
	/// <summary>
	/// Frame of the last accepted arrow or create click. The value -1 lets the very first click
	/// through ArrowClickSafetyCheck.
	/// </summary>
	float frame_ClickedNext = -1;
	bool AmImprint;
	List<OriginIcon> allOriginIcons = new List<OriginIcon>();
	OriginIcon selectedOrigin;
	List<StatCard_Origin> allValidOrigins;
	/// <summary>
	/// Highlighted tracks the last hovered button so repeat rollovers are skipped. Selected is the
	/// clicked one that RollOut_Origin reverts the display to.
	/// </summary>
	Button highlightedOriginButton, selectedOriginButton;
	public Text originCharName, originNameText, originDecriptText, originSpecial, originFeaturesGood, originUnavailable;
	public GameObject originBadLight;
	public Text originAttributes, originHealth, originSkillsGoodBad;
	public Text[] originImprints;
	public GridLayoutGroup originContainer;

	void Awake()
	{
		CareerToImprint = Game_Manager.currentCareer;
		// Gives the scene a preview body before any origin is chosen.
		ResetCharacter(Catalog_Characters.ReturnCardForType("Arena"));
		prefab_OriginIcon.gameObject.SetActive(false);
		myImprints = (CareerToImprint != null ? CareerToImprint.Imprints + 1 : 0);
		AmImprint = (myImprints > 0);
		// AmImprint is already fixed here, so cheat imprints unlock origins but leave the name
		// editable.
		if(myImprints == 0 && Debug.isDebugBuild && DevSettings_SO.CurrentSettings.CheatGame)
			myImprints = DevSettings_SO.CurrentSettings.Imprints;
		if(AmImprint && CareerToImprint != null)
			staticName.text = CareerToImprint.chars_Core[0].myName;
		phaseCurrent = 0;
		fieldName.interactable = !AmImprint;
		RandomNameOrLock[0].SetActive(!AmImprint);
		RandomNameOrLock[1].SetActive(AmImprint);
		// Snapping to the start anchor makes Update's easing begin from there.
		cameraCharacter.transform.position = camStart.transform.position;
		cameraCharacter.transform.rotation = camStart.transform.rotation;
		originNameText.text = originDecriptText.text = originFeaturesGood.text = originSpecial.text = originUnavailable.text = "";
		// The attribute panel stays hidden until the first rollover fills it.
		originAttributes.transform.parent.gameObject.SetActive(false);
		UpdatePhaseMenus();
		UpdatePhaseObjects();
		UpdateOrigins();
	}
	Char_Data ResetCharacter(StatCard_Character inType)
	{
		myCharUI.CreateCharacter(Char_Data.CreateCharacter(inType));
		return myCharUI.myData;
	}

	void Start()
	{

	}
	void Update()
	{
		// Each frame covers 2×deltaTime of the remaining distance, for example about 3.3% per
		// frame at 60 fps, so the motion slows as it arrives.
		cameraCharacter.transform.position = Vector3.Lerp(cameraCharacter.transform.position, phaseCamPoints[phaseCurrent].transform.position, 2 * Time.deltaTime);
		cameraCharacter.transform.rotation = Quaternion.Slerp(cameraCharacter.transform.rotation, phaseCamPoints[phaseCurrent].transform.rotation, 2 * Time.deltaTime);
		if(phaseCurrent == 0)
		{
			// Strips newlines so the name stays on one line.
			fieldName.text = fieldName.text.Replace("\n", "");
			if(Input.GetKeyDown(KeyCode.Return))
			{
				EventSystem.current.SetSelectedGameObject(fieldName.gameObject);
			}
		}
		// Cancel only acts if the reservation succeeds, so another handler holding the key blocks
		// the return to menu.
		if(Input.GetButtonDown("Menu Cancel") && UI_Keystrokes.ReserveButton_MenuCancel())
		{
			Game_Manager.GameTransitions.ReturnToMenu();
		}
	}
	/// <summary>
	/// Trims leading and trailing spaces and collapses runs of spaces, so "  Ann   Lee " becomes
	/// "Ann Lee". Only the space character is handled.
	/// </summary>
	public static string CleanName(string inName)
	{
		while(inName.Length > 0 && inName.Substring(0, 1) == " ")
			inName = inName.Remove(0, 1);
		while(inName.Length > 0 && inName.Substring(inName.Length - 1, 1) == " ")
			inName = inName.Remove(inName.Length - 1, 1);
		while(inName.Contains("  "))
			inName = inName.Replace("  ", " ");
		return inName;
	}
	public static bool NameValid(string inName)
	{
		// Empty after cleaning is the only invalid case, and it disables the right arrow.
		return inName != "";
	}
	public void RandomizeName()
	{
		// The first factor is zero whenever the first draw is negative, because Clamp01 floors it
		// at 0.
		fieldName.text = Squad_Hireling.ReturnRandomName(Mathf.Clamp01(PriteVan.randNum(-1, 1)) * PriteVan.randNum(0, 30) * 0.1f, false);
		EventSystem.current.SetSelectedGameObject(null);
		UI_ButtonEvents.MenuSound(Audio_Manager.ButtonSounds.NotifyOpen);
	}
	public void UpdateOrigins()
	{
		// The grid is built only once; later calls, made on each entry to phase 1, return here.
		if(allOriginIcons.Count > 0)
			return;
		allValidOrigins = new List<StatCard_Origin>(StatCard_Base.ReturnAllCardsByType<StatCard_Origin>()).FindAll(o => o.amEnabled);
		// Sorts by unlock cost ascending, then by short name, so the cheapest origin is index 0,
		// which phase 1 auto-selects.
		allValidOrigins.Sort((a, b) => { return (a.ImprintsTilUnlock == b.ImprintsTilUnlock ? (a.ShortName.CompareTo(b.ShortName)) : (a.ImprintsTilUnlock.CompareTo(b.ImprintsTilUnlock))); });
		for(int o = 0; o < allValidOrigins.Count; o++)
		{
			UI_Ref_Storage newStorage = GameObject.Instantiate(prefab_OriginIcon);
			UI_Ref_Storage.MatchNewToOriginal(newStorage.Transforms[0], prefab_OriginIcon.transform);
			newStorage.Text[0].text = allValidOrigins[o].ShortName;
			newStorage.Images[0].sprite = allValidOrigins[o].Icon;
			// Origins needing more imprints than myImprints are greyed out and non-interactable,
			// so ClickOrigin rejects them.
			if(allValidOrigins[o].ImprintsTilUnlock > myImprints)
			{
				newStorage.Buttons[0].interactable = false;
				newStorage.Images[0].color = Color.grey;
				newStorage.Text[0].color = Color.grey;
				newStorage.RawImages[0].enabled = false;
			}
			// The completed badge shows if the career played this origin before or its core
			// character already has it.
			bool amCompleted = (CareerToImprint != null && (CareerToImprint.ReturnPlayedOriginBefore(allValidOrigins[o]) || CareerToImprint.chars_Core[0].myOrigins.Contains(allValidOrigins[o])));
			newStorage.Images[2].gameObject.SetActive(amCompleted);
			
			// Images[1] is the selection marker that ClickOrigin toggles.
			newStorage.Images[1].enabled = false;
			OriginIcon newIcon = newStorage.gameObject.AddComponent<OriginIcon>();
			allOriginIcons.Add(newIcon);
			newIcon.myOrigin = allValidOrigins[o];
			newIcon.myRef = newStorage;
		}
		//Rescale Grid
		{
			// 6 columns for up to 12 icons, then one more per 2.5 extra icons, capped at 11. For
			// example, 20 icons gives 6 + ceil(8/2.5) = 10.
			originContainer.constraintCount = 6 + Mathf.Max(0, Mathf.CeilToInt((allOriginIcons.Count - 12)/2.5f));
			originContainer.constraintCount = Mathf.Min(originContainer.constraintCount, 11);
			float spacingAndScaleMult = 0.875f;
			originContainer.cellSize = Vector2.one * 200;
			Vector2 spacing = originContainer.spacing;
			// Each column beyond 7 shrinks cells and horizontal spacing by 0.875. At 10 columns
			// that happens three times, giving cells of about 134.
			for(int i = 0; i < (originContainer.constraintCount - 7); i++)
			{
				spacing.x *= spacingAndScaleMult;
				originContainer.cellSize *= spacingAndScaleMult;
			}
			originContainer.spacing = spacing;
		}
	}
	public void UpdateName()
	{
		// Only the mirrored label is cleaned while typing, so a space typed between words is not
		// stripped from the field; EndName writes the cleaned text back.
		staticName.text = CleanName(fieldName.text);
		arrowRight.interactable = NameValid(staticName.text);
	}
	public void EndName()
	{
		fieldName.text = CleanName(fieldName.text);
		UpdateName();
	}
	public void UpdatePhaseObjects()
	{
		switch(phaseCurrent)
		{
			case 0:
				{
					// staticName holds the cleaned or imprint-locked name, so returning to phase 0
					// restores the field from it.
					fieldName.text = staticName.text;
					arrowRight.interactable = NameValid(staticName.text);
					buttonDone.gameObject.SetActive(false);
				}
				break;
			case 1:
				{
					if(selectedOrigin)
					{
						EventSystem.current.SetSelectedGameObject(selectedOrigin.gameObject);
						
					}
					// The last phase has no next arrow; Done takes its place once an origin is
					// chosen.
					arrowRight.interactable = false;
					buttonDone.gameObject.SetActive(selectedOriginButton != null);
					originCharName.text = "SELECT " + staticName.text.ToUpper() + "'S ORIGIN";
					UpdateOrigins();
					// On first entry the first icon is hovered and clicked; if it is locked,
					// ClickOrigin ignores it and nothing gets selected.
					if(!selectedOrigin)
					{
						RollOver_Origin(allOriginIcons[0].myRef.Buttons[0]);
						ClickOrigin(allOriginIcons[0].myRef.Buttons[0]);
					}
				}
				break;
		}
		arrowLeft.gameObject.SetActive(phaseCurrent > 0 && !AmImprint);
		// The right arrow and Done are never shown together.
		arrowRight.gameObject.SetActive(!buttonDone.gameObject.activeSelf);
		staticName.gameObject.SetActive(phaseCurrent > 0);
		staticOrigin.gameObject.SetActive(phaseCurrent > 0);
	}
	public void UpdatePhaseMenus()
	{
		for(int i = 0; i < phaseMenus.Length; i++)
		{
			phaseMenus[i].gameObject.SetActive(i == phaseCurrent);
		}
		if(EventSystem.current)
		{ EventSystem.current.SetSelectedGameObject(null); }
	}
	/// <summary>
	/// change is the step from the arrow button; the result is clamped to the menus and debounced.
	/// </summary>
	public void ClickArrow(int change)
	{
		if(!ArrowClickSafetyCheck())
			return;
		phaseCurrent = Mathf.Clamp(phaseCurrent + change, 0, phaseMenus.Length - 1);
		UpdatePhaseMenus();
		UpdatePhaseObjects();
		UI_ButtonEvents.MenuSound(Audio_Manager.ButtonSounds.Main);
	}
	public void RollOver_Origin(Button inButton)
	{
		// Skipping repeat hovers avoids rebuilding the text and re-dressing the preview.
		if(highlightedOriginButton == inButton)
			return;
		highlightedOriginButton = inButton;
		StatCard_Origin inOrigin = inButton.GetComponent<OriginIcon>().myOrigin;
		originNameText.text = inOrigin.FullName;
		originDecriptText.text = inOrigin.Description;
		staticOrigin.text = "[" + inOrigin.ShortName + "]";
		originSpecial.text = "";
		if(inOrigin.SpecialSkills.Length == 0)
			originSpecial.text = "<color=grey>No Special Traits</color>";
		else
			for(int s = 0; s < inOrigin.SpecialSkills.Length; s++)
				originSpecial.text += "<color=yellow>[SPECIAL]</color>  " + inOrigin.SpecialSkills[s].Description + (s == inOrigin.SpecialSkills.Length - 1 ? "" : "\n");
		// Focus is shown green and weakness red, and both are grey when the focus is NONE.
		originSkillsGoodBad.text = (inOrigin.SkillFocus != Catalog_Skills.SkillGroups.NONE ? "<color=#66FF66>" : "<color=#666666>") +
			(inOrigin.SkillFocus.ToString()) + "</color>\n" +
			(inOrigin.SkillFocus != Catalog_Skills.SkillGroups.NONE ? "<color=#FF6666>" : "<color=#666666>") +
			(inOrigin.SkillWeakness.ToString()) + "</color>";
		originFeaturesGood.text = inOrigin.ReturnBuffsDescription();
		if(originFeaturesGood.text == "")
			originFeaturesGood.text = "No Bonuses or Drawbacks";
		// The bonus is shown as attribute text and as a green plus on health.
		int attribMod = (AttribBonusByOrigin(myImprints, inOrigin));
		originAttributes.transform.parent.gameObject.SetActive(true);
		originAttributes.text = inOrigin.ReturnAttributeDescription(attribMod);
		originHealth.text = Mathf.RoundToInt(inOrigin.CharacterType.Health) + ((attribMod > 0) ? (" <color=#00CC00>+" + attribMod + "</color>") : "");
		originImprints[0].text = "Imprints: " + myImprints;
		if(myImprints > 0)
			originImprints[0].text = "<color=#DDFFDD>" + originImprints[0].text + "</color>";
		originImprints[1].enabled = myImprints == 0;
		originUnavailable.text = "REQUIRED IMPRINTS: " + inOrigin.ImprintsTilUnlock;
		// Locked origins show their requirement, a warning light and dimmed name and description.
		originUnavailable.enabled = !inButton.IsInteractable();
		originBadLight.SetActive(originUnavailable.enabled);
		if(originUnavailable.enabled)
		{
			originDecriptText.text = "<color=#999999>" + originDecriptText.text + "</color>";
			originNameText.text = "<color=#FF8888>" + originNameText.text + "</color>";
		}
		// The preview body is rebuilt only when the origin uses a different character type.
		if(inOrigin.CharacterType != myCharUI.myData.myCard)
		{
			ResetCharacter(inOrigin.CharacterType);
		}
		//Remove Armor
		{
			// Keys are copied into a list first so slots can be removed while looping.
			foreach(var item in new List<Catalog_Armor.ArmorSlots>(myCharUI.myDummyClone.myArmorSlots.Keys))
			{
				myCharUI.myDummyClone.DespawnArmor(item);
				myCharUI.myData.RemoveArmor(item);
			}
		}
		//Equip Uniform
		foreach(var item in inOrigin.DefaultArmor)
		{
			myCharUI.EquipArmor(Catalog_Armor.GenerateArmor(item), true);
		}
		foreach(var item in inOrigin.DefaultGear)
		{
			myCharUI.EquipArmor(item.GenerateUniform(), true);
		}
	}
	/// <summary>
	/// Counts imprints beyond the origin's unlock cost, floored at 0, and treats a negative cost as
	/// 0. For example, 5 imprints at cost 2 gives 3, and 1 imprint at cost 2 gives 0.
	/// </summary>
	static public int AttribBonusByOrigin(int inImprints, StatCard_Origin inOrigin)
	{
		int imprintsUsed = inImprints;
		imprintsUsed -= Mathf.Max(0, inOrigin.ImprintsTilUnlock);
		return Mathf.Max(0, imprintsUsed);
	}
	public void RollOut_Origin(Button inButton)
	{
		// Leaving the selected icon keeps its display; leaving any other icon redraws the selected
		// origin.
		if(inButton == selectedOriginButton)
			return;
		if(selectedOriginButton)
		{
			RollOver_Origin(selectedOriginButton);
		}
	}
	public void ClickOrigin(Button inButton)
	{
		// Locked buttons and the already-selected button are ignored.
		if(!inButton.IsInteractable()
			|| selectedOriginButton == inButton)
			return;
		selectedOriginButton = inButton;
		if(selectedOrigin)
		{
			// The previous icon gets its stored Colors[0] tint back and loses its marker.
			selectedOrigin.myRef.Images[0].color = selectedOrigin.myRef.Colors[0];
			selectedOrigin.myRef.Images[1].enabled = false;
		}
		selectedOrigin = inButton.GetComponent<OriginIcon>();
		selectedOrigin.myRef.Images[0].color = Color.white;
		selectedOrigin.myRef.Images[1].enabled = true;
		UI_ButtonEvents.MenuSound(Audio_Manager.ButtonSounds.Main2);
		Audio_Manager.PlaySound(selectedOrigin.myOrigin.CharacterType.VoiceSet.OrOverride().Affirmative, 0.5f);
		buttonDone.gameObject.SetActive(true);
		arrowRight.gameObject.SetActive(false);
	}
	bool ArrowClickSafetyCheck()
	{
		// Rejects calls within 20 frames of the last accepted one. ClickArrow and CreateCharacter
		// share this window, so Create right after an arrow click is ignored.
		if(Time.frameCount < frame_ClickedNext + 20)
			return false;
		frame_ClickedNext = Time.frameCount;
		return true;
	}
	/// <summary>
	/// Set at the end so a second call cannot create a second career.
	/// </summary>
	bool charCreated = false;
	public void CreateCharacter()
	{
		if(charCreated || !ArrowClickSafetyCheck())
			return;
		Char_Data[] newChars = {myCharUI.myData};
		myCharUI.myData.ApplyOriginAndResetFromStats(selectedOrigin.myOrigin, myImprints);
		myCharUI.myData.myName = staticName.text;
		myCharUI.myData.myNameShort = staticName.text;
		Career_Data inCareer = Game_Manager.NewCareer(new Game_Manager.CareerInputData(GameModes.Arena, newChars), false);
		// The new career takes the imprint count, then copies data from the imprinted career.
		inCareer.Imprints = myImprints;
		if(CareerToImprint != null)
			inCareer.ImprintCareer(CareerToImprint);
		Steam_Achievements.SetStat(Steam_Achievements.MPN_Stats.Imprints_Highest, myImprints, true);
		inCareer.ResetStartScene_Arena(selectedOrigin.myOrigin);
		Stage_Manager.StageSelectedFromMenu(StatCard_Stage.ReturnCardByName("HQ", GameModes.Arena), Stage_Manager.ReturnDefaultDifficulty(GameModes.Arena));
		Game_Manager.SaveCareer(inCareer);
		CareerToImprint = null;
		DevSettings_SO.ClearAndIgnoreDevSettings();
		Game_Manager.GameTransitions.ReturnToSavedStartScene(inCareer);
		Music_Manager.StopAllTracks();
		UI_ButtonEvents.MenuSound(Audio_Manager.ButtonSounds.Exit);
		// The achievement fires once the origin history count reaches the number of enabled
		// origins.
		if(inCareer.OriginHistory.Count >= allValidOrigins.Count)
			Steam_Achievements.SetAchievement(Steam_Achievements.MPN_Achievements.Free_A_AllOrigins);
		charCreated = true;
	}
	/// <summary>
	/// Added at runtime to each grid icon to link its button to its origin and reference storage.
	/// </summary>
	public class OriginIcon : MonoBehaviour
	{
		public StatCard_Origin myOrigin;
		public UI_Ref_Storage myRef;
	}
}
