/*
 * Shows queued lines of dialogue in a single narration canvas, with a portrait drawn by a private
 * camera placed far from the scene. Callers use the static NarrateLine overloads. These create the
 * canvas from a resource when none exists, append a NarrationEntry, and start it at once when it
 * is the only one. Update drives the head entry: it lets the player skip, ends the entry when its
 * timer runs out, and redraws the portrait. Ending either moves straight to the next entry or
 * plays a closing animation, and an empty queue destroys the canvas, its camera studio and render
 * texture and clears the static reference.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_Narration : MonoBehaviour
{
	/// <summary>
	/// Static noise textures, one picked at random each Update while the portrait camera is off.
	/// </summary>
	public List<Texture> NoIconTextures = new List<Texture>();
	/// <summary>
	/// Backgrounds blitted into the portrait render texture before the camera draws the clone; the
	/// current pick is held in bgIcon.
	/// </summary>
	public List<Texture> HaveIconTextures = new List<Texture>();

	public Animator myAnimator;
	public UI_Ref_Storage myRefs;
	public Camera ProfileCamera;
	public Light ProfileLight;

    /// <summary>
    /// The one live canvas, set when NarrateLine instantiates it and again in Start, and cleared in
    /// EndNarrationSequence; the static checks treat non-null as narration running.
    /// </summary>
    protected static UI_Narration currentNarrationCanvas;
    /// <summary>
    /// Queue of lines; index 0 is the one on screen, and every advance removes from the front.
    /// </summary>
    protected List<NarrationEntry> allEntries = new List<NarrationEntry>();
	/// <summary>
	/// Copy of the speaking combatant posed in front of ProfileCamera, replaced for each new
	/// combatant speaker and removed when the speaker gets no portrait.
	/// </summary>
	protected Combatant_Base currentClone;
	/// <summary>
	/// Scaled scene time at which the head entry times out; -1 between entries.
	/// </summary>
	protected float myFrame_CurrentNarrationUntil = -1;
	/// <summary>
	/// Real scene time the head entry began, used to hold off skipping for SkipTime.
	/// </summary>
	protected float myFrame_CurrentNarrationStarted = -1;
	/// <summary>
	/// Index into HaveIconTextures, -1 until the first pick.
	/// </summary>
	private int bgIcon = -1;
	private LoadStatus myLoadStatus;

	/// <summary>
	/// Root placed away from the play space that holds ProfileCamera and, once aligned, the clone.
	/// </summary>
	private GameObject CameraParent;
	private RectTransform myPanel;
	private Image myBorder;
	private Color myBorder_StartColor;
	private Image myBG;
	private Color myBG_StartColor;
	private Text myName;
	private Text myDialog;
	private Text myPressReturn;
	private RawImage myIconImage;
	private SpeakEffect narrationEffect;
	/// <summary>
	/// Entry whose closing animation is playing; the parameterless EntryIsDoneEnding removes the
	/// head only if it is still this entry.
	/// </summary>
	private NarrationEntry entryClosing;

	/// <summary>
	/// Speaker of the last shown entry, compared with the new head to decide whether to rebuild the
	/// portrait and whether to play Start or On.
	/// </summary>
	private Target_Object prevSpeaker;

	// Statics //
	public static bool ReturnNarrationRunning() { return currentNarrationCanvas != null; }
	/// <summary>
	/// True only when inEntry is at the head of the queue, not merely queued.
	/// </summary>
	public static bool ReturnNarrationRunning(NarrationEntry inEntry) { return currentNarrationCanvas != null && currentNarrationCanvas.allEntries.Count > 0 && currentNarrationCanvas.allEntries[0] == inEntry && inEntry != null; }

	// =-=-= Element Methods =-=-= //
	private void Awake()
	{
		// Slot order in UI_Ref_Storage is fixed: transform 0, images 0-1, texts 0-2 and raw image
		// 0 must match the prefab's assignments.
		myPanel = myRefs.Transforms[0];
		myBorder = myRefs.Images[0];
		myBorder_StartColor = myBorder.color;
		myBG = myRefs.Images[1];
		myBG_StartColor = myBG.color;
		myName = myRefs.Text[0];
		myDialog = myRefs.Text[1];
		myPressReturn = myRefs.Text[2];
		myIconImage = myRefs.RawImages[0];

		//Create a camera that is disconnected from the main spaces
		CameraParent = new GameObject();
		CameraParent.name = "NarrationCameraStudio";
		// Stays off until a speaker needs a portrait; ToggleStaticEffect reads this flag to choose
		// between static noise and the rendered clone.
		ProfileCamera.enabled = false;

		ProfileCamera.transform.parent = CameraParent.transform;
		ProfileCamera.transform.localScale = Vector3.one;
		// A 512x512 HDR target with a 16-bit depth buffer; ReturnCharacterIcon hands it to the
		// RawImage, and EndNarrationSequence releases it.
		ProfileCamera.targetTexture = new RenderTexture(512, 512, 16, RenderTextureFormat.DefaultHDR);
		ProfileCamera.targetTexture.Create();
	}
    private void Start()
    {
        UI_Narration.currentNarrationCanvas = this;
    }

    private void Update()
    {
		// An empty queue, from the last entry finishing or from cancellation, tears the whole
		// canvas down.
		if (allEntries.Count == 0)
		{
			EndNarrationSequence();
			return;
		}

		// While paused there is no skipping, no timeout check and no portrait redraw.
		if (Game_Manager.ReturnPaused()) { return; }
		// Skip input is read only outside cutscenes.
		if (Cutscene.Cutscene_Instance.currentCutscene == false)
		{
			AttemptSkipNarration();
		}
		
		if (currentClone)
		{
			// Keeps the portrait camera aimed at the clone's top point every frame.
			ProfileCamera.transform.forward = currentClone.myAnimator.ReturnTopPoint().position - ProfileCamera.transform.position;
		}
		// Fires every frame once the deadline has passed: the first call only marks the entry
		// Complete, and the next one advances or closes it.
		if (PriteVan.ScaledTimerFrameReached(myFrame_CurrentNarrationUntil))
		{
			EndEntry();
		}
		ToggleStaticEffect();
    }

    // =-=-= Cameos =-=-= //
    public void StartNextLine()
	{
		// Drops leading entries whose speaker is dead unless the entry opted to play anyway;
		// entries with no speaker are never dropped here.
		while (allEntries.Count > 0 && allEntries[0].mySpeaker && allEntries[0].playDespiteDead == false && allEntries[0].mySpeaker.AmDead()) { allEntries.RemoveAt(0); }

		if (allEntries.Count == 0) { return; }

		myName.text = allEntries[0].myInfo.myTitle;
		myDialog.text = allEntries[0].myInfo.myText;
		myDialog.font = allEntries[0].myInfo.myFont;
		// Size is scaled again on top of the 4.5 factor in NarrateLine: a chatter Size of 4 gives
		// 18 there and floor(18 * 1.75) = 31 here.
		myDialog.fontSize = (Mathf.FloorToInt(allEntries[0].myInfo.myFontSize * 1.75f));
		myDialog.fontStyle = allEntries[0].myInfo.myFontStyle;
		myDialog.color = allEntries[0].myInfo.myColor;

		// True only inside a cutscene whose current step is unskippable; the press-return hint is
		// then hidden and the line gets the shorter 120 padding.
		bool UnskippableAllowed = Cutscene.Cutscene_Instance.currentCutscene && Cutscene.Cutscene_Instance.currentCutscene.CurrentStepUnskippable();
		myPressReturn.gameObject.SetActive(UnskippableAllowed == false);

		CheckCreateNewSpeakerIcon(allEntries[0].mySpeaker);

		// Duration grows with text length: 40 characters give floor(40 * 3.25) = 130, plus 240
		// normally or 120 for an unskippable step, so 370 or 250 scaled time units from now.
		myFrame_CurrentNarrationUntil = Game_Manager.timeInSceneScaled + Mathf.FloorToInt(myDialog.text.Length * 3.25f) + (UnskippableAllowed ? 120 : 240);
		myFrame_CurrentNarrationStarted = Game_Manager.timeInSceneReal;

		// A new speaker replays the opening animation; the same speaker continues with On.
		if (prevSpeaker != allEntries[0].mySpeaker)
        {
			myAnimator.Play("Start", 0, 0);
		}
		else
        {
			myAnimator.Play("On", 0, 0);
        }

		if (allEntries[0].mySpeaker)
        {
			// Only one talking effect is kept; the previous one is stopped before the new
			// speaker's is made.
			if (narrationEffect)
            {
				narrationEffect.Stop();
			}
			narrationEffect = SpeakEffect.Create(allEntries[0].mySpeaker);

			// Talk fades in on layer 1 only when that layer sits in a state tagged none, so other
			// layer-1 animations are left alone.
			if (allEntries[0].mySpeaker.myAnimator.myAnim.GetCurrentAnimatorStateInfo(1).IsTag("none"))
			{
				allEntries[0].mySpeaker.myAnimator.SetLayerAnimationFade("Talk", 1, 0.5f);
			}
		}

		UI_ButtonEvents.MenuSound(Audio_Manager.ButtonSounds.NotifyOpen);
		myLoadStatus = LoadStatus.Opening;
	}
	private void EndEntry()
	{
		// Ignored while the closing animation plays, so repeated timeouts don't restart it.
		if (myLoadStatus == LoadStatus.Closing) { return; }
		// Reaching the deadline first only marks the entry Complete; a later call does the actual
		// advance.
		if (allEntries[0].amComplete == false)
        {
			allEntries[0].myCompletion = NarrationEntry.Completion.Complete;
			return;
		}
		// With more lines queued, the closing animation is skipped and the next entry starts
		// straight away.
		if (allEntries.Count > 1)
        {
			prevSpeaker = allEntries[0].mySpeaker;
			EntryIsDoneEnding(true);
			return;
		}

		UI_ButtonEvents.MenuSound(Audio_Manager.ButtonSounds.NotifyClose);

		// Last line: plays Done and records the entry; the queue empties only when
		// EntryIsDoneEnding later finds entryClosing still at the head.
		myAnimator.Play("Done", 0, 0);
		entryClosing = allEntries[0];
		myLoadStatus = LoadStatus.Closing;
	}
	/// <summary>
	/// Minimum real time after a line starts before submit can skip it: 20, or 0 while both left
	/// Shift and left Control are held.
	/// </summary>
	public static int SkipTime
    {
        get
        {
			if (Input.GetKey(KeyCode.LeftShift) && Input.GetKey(KeyCode.LeftControl))
            {
				return 0;
			}

			return 20; 
		}
    }
	public void AttemptSkipNarration()
    {
		// Skipping only moves the deadline to now; Update's timeout check then runs the normal
		// EndEntry path in the same frame.
		if (PriteVan.RealTimerFrameReached(myFrame_CurrentNarrationStarted, SkipTime) && UI_Keystrokes.ReserveButton_MenuSubmit())
		{
			myFrame_CurrentNarrationUntil = Game_Manager.timeInSceneScaled;
		}
	}
	public static void EndAllNarrations()
	{
		if (!currentNarrationCanvas)
        {
			return;
        }

		// Keeps only the head entry, so it closes with its Done animation instead of advancing to
		// queued lines.
		while (currentNarrationCanvas.allEntries.Count > 1)
		{
			currentNarrationCanvas.allEntries.RemoveAt(currentNarrationCanvas.allEntries.Count - 1);
		}

		// Forcing the deadline lets the following Update calls finish the close if EndEntry below
		// only marks the entry Complete.
		currentNarrationCanvas.myFrame_CurrentNarrationUntil = Game_Manager.timeInSceneScaled;
		currentNarrationCanvas.EndEntry();
	}

	// =-=-= Change Events =-=-= //
	private void Event_EntryDoneLoading()
	{
		if (allEntries[0].mySpeaker)
		{
			// Plays the head speaker's narration voice with the entry's voice type; entries with
			// no speaker stay silent.
			allEntries[0].mySpeaker.PlayVoice_Narration(allEntries[0].VoiceType);
		}
	}
	/// <summary>
	/// Overload without forcing: removes the head only if it is the entry EndEntry recorded while
	/// closing.
	/// </summary>
	private void EntryIsDoneEnding() { EntryIsDoneEnding(false); }
	private void EntryIsDoneEnding(bool forceClose)
	{
		// Cleared so a stale deadline can't end the next entry.
		myFrame_CurrentNarrationUntil = -1;
		if (forceClose || entryClosing == allEntries[0])
		{
			prevSpeaker = allEntries[0].mySpeaker;
			// Removing before StartNextLine makes the next entry the head; with none left, the
			// next Update ends the sequence.
			allEntries.RemoveAt(0);
			StartNextLine();
			entryClosing = null;
        }
    }
	private void EndNarrationSequence()
	{
		// Disabled first so Update stops running on an object being destroyed.
		enabled = false;
		// The render texture is detached from the camera before it is released and destroyed.
		RenderTexture portraitTexture = ProfileCamera.targetTexture;
		ProfileCamera.targetTexture = null;
		if (portraitTexture)
		{
			portraitTexture.Release();
			Destroy(portraitTexture);
		}
		// Destroying the studio also removes the clone, which AlignClone parents under it.
		Destroy(CameraParent);
		Destroy(gameObject);
		UI_Narration.currentNarrationCanvas = null;

		UI_Announcement.CreateNextAnnouncement();

		if (narrationEffect)
        {
			narrationEffect.Stop();
        }
	}

	private void ToggleStaticEffect()
	{
		if (allEntries.Count == 0) { return; }

		// Without a portrait camera the icon flickers through random static textures each frame.
		if (!ProfileCamera.enabled)
		{
			myIconImage.texture = PriteVan.RandomElement(NoIconTextures);
			return;
		}

		// The background changes on the first call and then with a 0.3 chance each frame.
		if (bgIcon == -1 || PriteVan.RandomChance(0.3f))
        {
			bgIcon = PriteVan.randNum(0, HaveIconTextures.Count - 1);
		}

		// The background is written into the render texture first, then the camera renders the
		// clone into the same texture.
		Graphics.Blit(HaveIconTextures[bgIcon], ProfileCamera.targetTexture);
		ProfileCamera.Render();
	}

	// =-=-= Entry Setup =-=-= //
	public class NarrationEntry
	{
        public Target_Object mySpeaker;
        public UI_Popup.UI_Strings myInfo;
        /// <summary>
        /// Waiting on creation; EndEntry sets Complete and CancelAllEntries sets Cancelled.
        /// </summary>
        public enum Completion { Waiting, Active, Complete, Cancelled };
        public Completion myCompletion;
        public VoiceTypes VoiceType;
		public bool playDespiteDead;

		/// <summary>
		/// Complete and Cancelled both count as done for EndEntry and IsNarrationEntryPresent.
		/// </summary>
		public bool amComplete { get { return myCompletion == Completion.Complete || myCompletion == Completion.Cancelled; } }

		public NarrationEntry(Target_Object inSpeaker, UI_Popup.UI_Strings inStringSet, VoiceTypes inVoiceType)
        {
			mySpeaker = inSpeaker;
			myInfo = inStringSet;
			VoiceType = inVoiceType;
			myCompletion = Completion.Waiting;
        }
    }
    /// <summary>
    /// Talking particles attached to a speaker's chatter point for the current line.
    /// </summary>
    public class SpeakEffect : MonoBehaviour
    {
		ParticleSystem myPS;
		public void Stop()
        {
			myPS.Stop();
        }

		public static SpeakEffect Create(Target_Object inSpeaker)
        {
			// Parented to the chatter point so the effect follows the speaker, with its rotation
			// looking along world up.
			SpeakEffect newEffect = (GameObject.Instantiate(Resources.Load("Effects/Effect_Talking"), inSpeaker.myAnimator.ReturnChatterPoint().position, Quaternion.LookRotation(Vector3.up), inSpeaker.myAnimator.ReturnChatterPoint()) as GameObject).AddComponent<SpeakEffect>();
			newEffect.myPS = newEffect.GetComponent<ParticleSystem>();
			return newEffect;
        }
		/// <summary>
		/// Destroys its own object whenever it is disabled, so deactivating or destroying the
		/// speaker's hierarchy removes it as well.
		/// </summary>
		private void OnDisable()
		{
			if (gameObject)
			{
				Destroy(gameObject);
			}
		}
	}
	private enum LoadStatus { Opening, Loaded, Closing }

	// =-=-= Unit Voice =-=-= //
	public static NarrationEntry NarrateLine(StatCard_Chatter inChatter, string inName, string inDialog, VoiceTypes inVoiceType, bool closeCurrentLine = false)
    {
        // No speaker here, so dead-speaker filtering doesn't apply; a null chatter falls back to a
        // default card looked up by name.
        return NarrateLine(null, inChatter ? inChatter : StatCard_Base.ReturnCardByName<StatCard_Chatter>("AAHW_Grunt"), inName, inDialog, inVoiceType, closeCurrentLine, false);
    }
    public static NarrationEntry NarrateLine(Target_Object inSpeaker, string inDialog, VoiceTypes inVoiceType, bool closeCurrentLine = false)
    {
        // Uses the speaker's own chatter card and name; with no speaker the name is empty.
        // playDespiteDead is passed as true.
        return NarrateLine(inSpeaker, inSpeaker ? inSpeaker.MyChatter : StatCard_Base.ReturnCardByName<StatCard_Chatter>("AAHW_Grunt"), inSpeaker ? inSpeaker.ReturnName() : "", inDialog, inVoiceType, closeCurrentLine, true);
    }
    public static NarrationEntry NarrateLine(Target_Object inSpeaker, StatCard_Chatter inChatter, string inName, string inDialog, VoiceTypes inVoiceType, bool closeCurrentLine, bool playDespiteDead)
    {
		// No narration without a game camera; callers get null.
		if (!Cam_Main.gameCam) { return null; }
		if (!currentNarrationCanvas)
        {
			// The first line creates the canvas from its resource and points it at the UI camera.
			currentNarrationCanvas = GameObject.Instantiate(Resources.Load("UI/UI_Narration") as GameObject).GetComponent<UI_Narration>();
			currentNarrationCanvas.GetComponent<Canvas>().worldCamera = Cam_UI.currentCamUI.myCam;
        }
		inDialog = TextFormatter.ReplaceSerialNumbersWithName(inSpeaker, inDialog, true);
		// Chatter Size is scaled by 4.5 here (floored) and again by 1.75 in StartNextLine.
		UI_Popup.UI_Strings sentenceSet = UI_Popup.StringSet(inName, inDialog, inChatter.Font, inChatter.Style, Mathf.FloorToInt(inChatter.Size * 4.5f), inChatter.Color, Vector3.zero);
		// closeCurrentLine cancels every queued entry and remembers the old head's speaker, so a
		// line from the same speaker keeps its portrait and plays On rather than Start.
		if (currentNarrationCanvas.allEntries.Count > 0 && closeCurrentLine)
        {
			currentNarrationCanvas.prevSpeaker = currentNarrationCanvas.allEntries[0].mySpeaker;
			currentNarrationCanvas.CancelAllEntries();
        }
        NarrationEntry finalEntry = new NarrationEntry(inSpeaker, sentenceSet, inVoiceType);
		finalEntry.playDespiteDead = playDespiteDead;
		currentNarrationCanvas.allEntries.Add(finalEntry);

		// Only a sole entry starts immediately; later ones wait for EntryIsDoneEnding.
		if (currentNarrationCanvas.allEntries.Count == 1)
		{
			currentNarrationCanvas.StartNextLine();
		}
		
		return finalEntry;
    }
	private void CancelAllEntries()
	{
		// Entries are marked before clearing, so held references report them as done through
		// amComplete.
		for (int i = 0; i < allEntries.Count; i++)
		{
			allEntries[i].myCompletion = NarrationEntry.Completion.Cancelled;
		}
		allEntries.Clear();
	}
	/// <summary>
	/// Present means still queued and neither complete nor cancelled.
	/// </summary>
	public static bool IsNarrationEntryPresent(NarrationEntry inEntry) { return inEntry != null && inEntry.amComplete == false && currentNarrationCanvas != null && currentNarrationCanvas.allEntries.Contains(inEntry); }
	public static bool NarrationIsPlaying() { return currentNarrationCanvas != null; }

	// =-=-= Narration Clones =-=-= //
	private void CheckCreateNewSpeakerIcon(Target_Object newSpeaker)
    {
		// The portrait is rebuilt only when the speaker changes.
		if (prevSpeaker != newSpeaker)
        {
			myIconImage.texture = ReturnNewSpeakerIcon(newSpeaker);
        }
	}

	public Texture ReturnNewSpeakerIcon(Target_Object inTarget)
    {
        // Any failure while building the portrait is logged and yields no icon rather than
        // stopping the line.
        try
        {
			if (!inTarget)
			{
				return ClearIcon();
			}
			// Speakers that are neither combatant nor automaton get a null texture and leave the
			// camera state unchanged.
			if (inTarget.myType_Combatant)
			{
				return ReturnCharacterIcon(inTarget as Combatant_Base);
            }
			else if (inTarget.myType_Auto)
            {
				return ReturnAutomatonIcon(inTarget as Automaton_Base);
            }

		}
        catch (Exception e)
        {
			Debug.LogError("<color=red>SPEAKER/NARRATION ERROR:</color> " + e);
			return null;
        }

		return null;
	}

	public Texture ReturnAutomatonIcon(Automaton_Base inAuto)
	{
		// Automatons use a fixed icon texture; the old clone is removed and the camera is reset.
		if (currentClone) { Destroy(currentClone.gameObject); }

		ResetCamera();
		return inAuto.Icon_Narrate;
	}

	private RenderTexture ClearIcon()
    {
		if (currentClone) { Destroy(currentClone.gameObject); }
		// Turning the camera off switches ToggleStaticEffect to static noise.
		ProfileCamera.enabled = false;
		return null;
    }

	private RenderTexture ReturnCharacterIcon(Combatant_Base inChar)
	{
		//Fail safe
		if (!inChar.myAnimator_Character)
		{
			return ClearIcon();
		}

		//Clear previous
		if (currentClone) { Destroy(currentClone.gameObject); }

		//Temporarily remove the hips so I can clone the character without there being a duplicate hierarchy
		Transform oldParent = inChar.myAnimator_Character.myHips.parent;
		if (inChar.amRagdoll)
		{
			inChar.myAnimator_Character.myHips.parent = inChar.myAnimator_Character.myRoot;
		}

		//Duplicate character using canvas camera
		Char_Data tempMap = inChar.myData;
		// myData is cleared during Instantiate so the clone is created without it, then restored
		// on the original.
		inChar.myData = null;
		currentClone = GameObject.Instantiate(inChar);
		inChar.myData = tempMap;

		//Get old materials
		SkinnedMeshRenderer[] oldRenderers = inChar.GetComponentsInChildren<SkinnedMeshRenderer>(false);

		//SetupClone
		foreach (Item_Held item in currentClone.GetComponentsInChildren<Item_Held>()) { GameObject.Destroy(item.gameObject); } //Destroy all weapons https://forum.unity.com/threads/fastest-way-to-destroy-an-array-of-gameobjects.644592/
		// Weapons are destroyed and the held-item slots are replaced with two empty ones.
		currentClone.myItemsHeld = new Item_Held[2];
		SkinnedMeshRenderer[] renderers = currentClone.GetComponentsInChildren<SkinnedMeshRenderer>(false);

		//Copy material to unshare it, then set lights
		for (int i = 0; i < renderers.Length; i++)
        {
			renderers[i].sharedMaterials = Effects_ObjectVisuals.ReturnMaterialCloned_Array_NoCheck(renderers[i].sharedMaterials);
        }
		UI_Character.SetLightsOnMenuCharacter(ProfileLight, renderers);
		// Renderer o of the clone is paired with oldRenderers[o]; both lists come from active
		// children of matching hierarchies, so their order must line up.
		for (int o = 0; o < renderers.Length; o++)
		{
			renderers[o].updateWhenOffscreen = true;
			//Matching material properties
			Material[] mats = renderers[o].sharedMaterials;
			for (int p = 0; p < mats.Length; p++)
			{
				if (mats[p])
				{
					//Copy property blocks from og character
					if (oldRenderers[o].HasPropertyBlock())
					{
						MaterialPropertyBlock newBlock = new MaterialPropertyBlock();
						oldRenderers[o].GetPropertyBlock(newBlock, p);
						renderers[o].SetPropertyBlock(newBlock, p);
					}

					//Clean material

					if (mats[p].HasProperty("_MenuAmbientColor"))
					{
						// Integer channels divided by 255 give about (0.12, 0.39, 0.63).
						mats[p].SetColor("_MenuAmbientColor", new Color(30, 100, 160) / 255);
					}
					if (mats[p].HasProperty("_Outline"))
					{
						mats[p].SetFloat("_Outline", 0.24f);
					}
					if (mats[p].HasProperty("_TintColor"))
					{
						mats[p].SetColor("_TintColor", Color.clear);
					}
					if (mats[p].HasProperty("_GlowColor"))
					{
						mats[p].SetColor("_GlowColor", Color.clear);
					}
				}
			}
			renderers[o].GetComponent<Effect_AnimateOffsetTexture>()?.ResetMatsAndOffsets();
		}
		UI_Character.SetLayersToUI(currentClone.GetComponentsInChildren<Renderer>());

		//Destroy blood
		PartLogger[] hitables = currentClone.ReturnHitableParts().ToArray();
		for (int i = 0; i < hitables.Length; i++)
		{
			if (hitables[i].myBloodSpurt)
			{
				hitables[i].myBloodSpurt.EndMe();
			}
		}

		//Rename and set parent to canvas
		currentClone.name = inChar.ReturnName() + "_Narration";
		currentClone.SerialNumber = "";
		currentClone.SetAmMenuDummy();
		currentClone.gameObject.SetActive(true);

		//Turn off ragdoll
		currentClone.EndRagdoll();
		// Physics is frozen and the clone detached from any parent before AlignClone places it in
		// the studio.
		currentClone.myRigidbody.constraints = RigidbodyConstraints.FreezeAll;
		currentClone.myTransform.parent = null;
		currentClone.myTransform.localScale = Vector3.one;

		//Correct Clone Statuses
		currentClone.enabled = currentClone.myAnimator.enabled = false; ;
		if (inChar.AmHighlighted())
        {
			currentClone.DeselectObject_NoCheck(null);
		}
		currentClone.CancelFlash();
		DoT_Manager.ClearAllDOTs(currentClone);
		PartLogger[] parts = currentClone.ReturnHitableParts().ToArray();
		for (int i = 0; i < parts.Length; i++)
		{
			if (parts[i].myBloodSpurt)
			{
				Destroy(parts[i].myBloodSpurt);

			}
		}

		//Correct Clone Synch-Grapple
		currentClone.amSynched = false;
		currentClone.synchFollower = currentClone.synchPartner = currentClone.synchLeader = null;
		currentClone.CancelSnap();

		// The hips go back to their original parent on the character; the clone keeps its own
		// copy.
		inChar.myAnimator_Character.myHips.parent = oldParent;

		//Remove unwanted components
		if (currentClone.myHitApplicator) { Destroy(currentClone.myHitApplicator); }
		if (currentClone.myTargetClaimer) { Destroy(currentClone.myTargetClaimer); }
		Buffs_Manager.RemoveBuffsOnGameObject(currentClone);

		//Add back head shake if needed
		if (Stats_Manager.HaveTrait(inChar, TraitList.TrickyHead))
		{
			Char_AnimController.HeadShake.AddHeadShake(inChar.myData, currentClone.gameObject, currentClone.myAnimator.myHead, currentClone.myAnimator.myChest);
		}

		//Remove links
		currentClone.currentRepository = null;
		currentClone.currentEntrance = null;
		currentClone.currentVehicle = null;

		//Rotate camera to face character, always start on front end
		ResetCamera();
		AlignClone();

		//Always start on Base frame
		currentClone.myState = StateList.Base;
		// Base starts at a random normalized time of randNum(100)/100f, and layer 1 plays TalkLoop
		// at half weight.
		currentClone.myAnimator.myAnim.Play("Base", 0, (PriteVan.randNum(100) / 100f));
		currentClone.myAnimator.myAnim.Play("TalkLoop", 1);
		currentClone.myAnimator.myAnim.SetLayerWeight(1, 0.5f);

		return ProfileCamera.targetTexture;
	}
	private void ResetCamera()
    {
		ProfileCamera.enabled = true;
		ProfileCamera.transform.localPosition = Vector3.zero;
		// The studio sits at (-4000, 0, -4000), away from the play space, with the camera at its
		// origin.
		CameraParent.transform.position = new Vector3(-4000, 0, -4000);

	}
	private void AlignClone()
    {
		currentClone.myTransform.parent = CameraParent.transform;
		// The clone stands 4.25 in front of the camera, 1.9 below and 0.035 to the left, turned
		// back toward it with a 0.1 sideways offset.
		currentClone.myTransform.localPosition = Vector3.forward * 4.25f + Vector3.left * 0.035f + Vector3.down * 1.9f;
		currentClone.myTransform.forward= -Vector3.forward + Vector3.right * 0.1f;
	}
}
