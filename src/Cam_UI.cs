/*
 * Applies screen effects for one character's UI. Awake stores the instance in currentCamUI, and
 * the static methods act on that instance. LateUpdate eases the contrast and noise effects back to
 * rest, sets the corpus music volume and the depth-of-field aperture from corpusPercent, and blurs
 * and desaturates the view while paused. The static hooks spike these effects, and the next frames
 * fade them out.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

//--------CAM_UI--------
public class Cam_UI : MonoBehaviour {
	public static bool UseDamageEffects = true;
	
	public Camera myCam;
	public static Cam_UI currentCamUI;
	public UI_Game linkedUI;
	
	//--------REFERENCES--------
	public NoiseAndGrain myNoise;
	public ContrastEnhance myContrast;
	public BlurOptimized myBlur;
	public ColorCorrectionCurves myColorCorrect;
	/// <summary>
	/// Scales how fast the contrast effect fades: 1 normally, 0.15 after a kill or drug spike so
	/// those fade slower.
	/// </summary>
	private float contrastRestore = 1;
	
	[HideInInspector]
	public float corpusPercent;
	public bool singlePlayerEffects;
	
	public Animator QuadrantAnimator;
	
	void Awake(){
		currentCamUI = this;
	}
	// Use this for initialization
	void Start () {
		ResetEffectsDefault();
		InitPauseEffects();
	}
	
	void LateUpdate(){
		
		//UI Items
		if (linkedUI.LinkedCharacter){
			
			UpdateCorpusPercent();
			
			myContrast.intensity = Mathf.MoveTowards(myContrast.intensity, 0, 0.6f * Game_Manager.timeReal * contrastRestore);
			myContrast.blurSpread = Mathf.MoveTowards(myContrast.blurSpread, -60, 0.4f * Game_Manager.timeReal * contrastRestore);
			myContrast.enabled = (UseDamageEffects && myContrast.intensity > 0.001f);
			
			myNoise.intensityMultiplier = Mathf.MoveTowards(myNoise.intensityMultiplier, 0, 0.5f * Game_Manager.timeReal);
			myNoise.enabled = (UseDamageEffects && myNoise.intensityMultiplier >= 0.01f);
			
			// The volume is three quarters of corpusPercent, capped at 1. For example, 0.8 gives
			// 0.6.
			float corpusPercentCalc = Mathf.Clamp01(corpusPercent*0.75f);
			
			// The track is adjusted only when the volume differs, so a steady value makes no call
			// each frame.
			if (Music_Manager.track_Corpus.currentVol != corpusPercentCalc){
				Music_Manager.AdjustTrackVolume(Music_Manager.TrackTypes.Corpus, corpusPercentCalc);
			}
		}
		else{
			// With no character, the aperture target below falls back to the skybox baseline
			// alone.
			corpusPercent = 0;
		}
		
		//camera effects
		//Custom aperture overwritten by skybox
		Cam_Main.gameCam.myDepthofFieldEffect.aperture = Mathf.MoveTowards(Cam_Main.gameCam.myDepthofFieldEffect.aperture, (Cam_Main.currentRoom ? Cam_Main.currentRoom.DepthOfFieldMult : 1) * Mathf.Clamp((RenderSettings.skybox ? 0.25f : 0) + Mathf.Clamp01(corpusPercent * 1.2f), 0, 0.9f), 0.5f * Game_Manager.timeReal);
		// A skybox keeps depth of field on even when UseDamageEffects is off.
		Cam_Main.gameCam.myDepthofFieldEffect.enabled = ((RenderSettings.skybox != null) || (UseDamageEffects && Cam_Main.gameCam.myDepthofFieldEffect.aperture >= 0.01f));
		
		//Cancel in weird situations
		Cam_Main.gameCam.myDepthofFieldEffect.enabled = Cam_Main.gameCam.myDepthofFieldEffect.enabled && (!Cam_Main.gameCam.myDepthofFieldEffect.focalTransform || Cam_Main.ReturnCameraSees(Cam_Main.gameCam.myDepthofFieldEffect.focalTransform.position, Vector3.zero, 1));
		
		// These steps are per frame and not scaled by time, so blur and desaturation keep changing
		// while the game is paused.
		if (Game_Manager.ReturnPaused()){
			myBlur.blurSize = Mathf.MoveTowards(myBlur.blurSize, 4, 0.6f);
			myColorCorrect.saturation = Mathf.MoveTowards(myColorCorrect.saturation, 0, 0.1f);
			myBlur.enabled = true;
			myColorCorrect.enabled = true;
		}
		else{
			myBlur.blurSize = Mathf.MoveTowards(myBlur.blurSize, 0, 0.8f);
			if (myBlur.blurSize <= 0){
				myBlur.enabled = false;
			}
			
			myColorCorrect.saturation = Mathf.MoveTowards(myColorCorrect.saturation, 1, 0.2f);
			if (myColorCorrect.saturation <= 0){
				myColorCorrect.enabled = false;
			}
		}
	}
	
	//used by other systems to figure our other stuff, used by the hud quadrant, too
	public void UpdateCorpusPercent(){
		
		// This is 0 without single-player effects, when currentCorpus is negative, or when the
		// character is dead. Otherwise it is max(0, trauma/health − 0.4), scaled by 1.25 when
		// currentCorpus is 0 and by 0.2 otherwise. For example, trauma 80 and health 100 give 0.5
		// or 0.08.
		corpusPercent = !singlePlayerEffects || linkedUI.currentCorpus < 0 || Health_Manager.ReturnCharacterDead(linkedUI.LinkedCharacter) ? 0 : Mathf.Max(0, (linkedUI.LinkedCharacter.myTrauma / linkedUI.LinkedCharacter.MyHealth) - 0.4f) * (linkedUI.currentCorpus == 0 ? 1.25f : 0.2f);
	}
	
	//--------STATIC FUNCTIONS--------
	public static void ResetEffectsDefault(){
		currentCamUI.myContrast.intensity = 0;
		currentCamUI.myContrast.blurSpread = -60;
		currentCamUI.myContrast.enabled = false;
		currentCamUI.contrastRestore = 1;
		
		currentCamUI.myNoise.intensityMultiplier = 0;
		currentCamUI.myNoise.enabled = false;
		
		// LateUpdate recomputes this on the next frame, or zeroes it if no character is linked.
		currentCamUI.corpusPercent = 1;
		
		Cam_Main.gameCam.myDepthofFieldEffect.enabled = (RenderSettings.skybox != null);
		// 0.25 matches the skybox baseline in LateUpdate's aperture target.
		Cam_Main.gameCam.myDepthofFieldEffect.aperture = (Cam_Main.gameCam.myDepthofFieldEffect.enabled ? 0.25f : 0);
		
		Music_Manager.AdjustTrackVolume(Music_Manager.TrackTypes.Corpus, 0);
	}
	
	public static void LostCorpus(){
		
		if (!currentCamUI.singlePlayerEffects){
			return;
		}
		
		currentCamUI.myContrast.enabled = true;
		// LateUpdate fades this back to 0 at 0.6 × timeReal per frame.
		currentCamUI.myContrast.intensity = 15;
		currentCamUI.myContrast.blurSpread = 0;
		currentCamUI.contrastRestore = 1;
		
		Audio_Manager.PlaySound("/Menu Sounds/CorpusBreak");
		
		PlayCorpusAudio();
	}
	
	public static void PlayerKilledEnemy(){
		
		if (!currentCamUI.singlePlayerEffects){
			return;
		}
		
		currentCamUI.myContrast.enabled = true;
		currentCamUI.myContrast.intensity = 2;
		currentCamUI.myContrast.blurSpread = 0;
		currentCamUI.contrastRestore = 0.15f;
		
		// A full-aperture jump that LateUpdate eases back to its target.
		Cam_Main.gameCam.myDepthofFieldEffect.aperture = 1f;
	}
	
	public static void PlayerDrugged(){
		if (!currentCamUI.singlePlayerEffects){
			return;
		}
		
		currentCamUI.myContrast.enabled = true;
		currentCamUI.myContrast.intensity = 3;
		currentCamUI.myContrast.blurSpread = 5;
		currentCamUI.contrastRestore = 0.15f;
		
		//other effects
		currentCamUI.myBlur.blurSize = Mathf.MoveTowards(currentCamUI.myBlur.blurSize, 2, 0.5f);
		currentCamUI.myBlur.enabled = true;
		
		currentCamUI.myColorCorrect.saturation = Mathf.MoveTowards(currentCamUI.myColorCorrect.saturation, 5, 0.5f);
		currentCamUI.myColorCorrect.enabled = true;
	}
	
	//audio
	public static void PlayCorpusAudio(){
		// When currentCorpus is 0, the "Final" variant of the damage track plays.
		Music_Manager.PlayTrack("/Menu Sounds/CorpusDamage" + (currentCamUI.linkedUI.currentCorpus == 0 ? "Final":""), Music_Manager.TrackTypes.Corpus, 1f);
	}
	//pause effects (used if coming out of save and exit)
	public static void InitPauseEffects(){
		
		if (!currentCamUI){
			return;
		}
		
		// A blur that was off starts at size 0, so enabling it shows no jump before LateUpdate
		// eases it.
		if (!currentCamUI.myBlur.enabled){
			currentCamUI.myBlur.blurSize = 0;
		}
		
		currentCamUI.myBlur.enabled = true;
		
		if (!currentCamUI.myColorCorrect.enabled){
			currentCamUI.myColorCorrect.saturation = 1;
		}
		
		currentCamUI.myColorCorrect.enabled = true;
	}
}
