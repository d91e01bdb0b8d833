/*
 * Flickers child lights, projectors, and materials having _Transparent or _Illumination by
 * multiplying their recorded originals by one shared factor. The factor fades down to a random
 * target and back up to 1, with optional off pauses, and the object can jitter around its start
 * position. Start records the originals and clones the materials, so the shared assets stay
 * unchanged. Update advances everything and, once RepeatTimes reaches zero, restores the position
 * and disables the component.
 */
using System.Collections.Generic;
using UnityEngine;

public class Effects_LightMods : MonoBehaviour {

	public List<LightRecord> myLights = new List<LightRecord>();
	public class LightRecord{
		public Light myLight;
		public float originalIntensity;
	}
	public List<ProjectorRecord> myProjectors = new List<ProjectorRecord>();
	public class ProjectorRecord{
		public Projector myProjector;
		public Color originalColor;
	}
	public List<MaterialRecord> myMaterials = new List<MaterialRecord>();
	public class MaterialRecord{
		public Material myMaterial;
		public Color originalColor;
		public float originalProperty;
		public string affectedProperty;
	}

	[Range(0,1)]
	[Tooltip("How much can the light's intensity change? One is no change, zero is pure darkness.")]
	public float change;
	[Range(0,1)]
	[Tooltip("Degree of randomness to the variation. Zero is no random.")]
	public float changeVariation;
	[Range(0,10)]
	[Tooltip("How delayed are the changes, in seconds? Or at what speed? ")]
	public float frequency = 2;
	[Range(0,1)]
	[Tooltip("Degree of randomness to the frequency. Zero is no random.")]
	public float frequencyVariation;

	[Range(0,1)]
	[Tooltip("How quickly will we fade down to the desired intensity? One is instantly.")]
	public float fadeDown;
	[Range(0,1)]
	[Tooltip("How quickly will we fade up to the original intensity? One is instantly.")]
	public float fadeUp = .1f;

	[Range(0,10)]
	[Tooltip("How long do I stay at my lowest 'change' power before considering fading back in? Zero is instant.")]
	public float offTime;
	[Range(0,1)]
	[Tooltip("Variation to 'off time'. Zero is no change.")]
	public float offTimeVariation;
	public bool StartOff;


	private Room_Main myRoom;
	/// <summary>
	/// Fade direction: -1 fading down, +1 fading up, 0 holding at full while waiting for the next
	/// dip.
	/// </summary>
	private int myTimeMod;
	/// <summary>
	/// Decremented at both the bottom and top turnarounds, so each dip costs 2 (4 gives two dips).
	/// Only exactly 0 stops it, so a negative start such as -1 never ends.
	/// </summary>
	public int RepeatTimes = -1;

	private Vector3 startPosition;

	[Space(10)]
	[Range(0,5)]
	[Tooltip("Distance we shake or move around. Simulates a Campire effect.")]
	public float jitterRange;
	[Range(0,1)]
	[Tooltip("How quickly we jitter around. Zero is not at all. One is instantly.")]
	public float jitterSpeed;
	public Vector3 jitterAxisMult = Vector3.one;
	//How smooth the direction changes around are.
	[Range(0,1)]
	public float jitterSmooth;
	private Vector3 jitterTo;
	//The direction we're moving towards.
	private Vector3 jitterDir;
	private bool amOff;

	private float variationCurrent = 1;
	private float variationGoal = 1;
	private float variationOffTime = 1;
	private float frame_LastChange;
	private float currentFade;

	void Start () {
		myLights = new List<LightRecord> ();
		foreach (Light l in this.GetComponentsInChildren<Light> ()) {
			LightRecord LR = new LightRecord ();
			LR.myLight = l;
			LR.originalIntensity = l.intensity;
			myLights.Add (LR);
		}
		if (StartOff) {
			variationGoal = 0;
			// The factor starts below zero, so the object stays dark. When the first timer fires,
			// the value is already under goal 0, so it snaps to 0 and fades up.
			variationCurrent = -1;
		}

		myMaterials = new List<MaterialRecord> ();
		foreach (Renderer r in this.GetComponentsInChildren<Renderer> ()) {
			Material[] m = r.sharedMaterials;
			for (int i = 0; i < m.Length; i++) {
				if (m [i]) {	
					string affectedProperty = "";
					// _Transparent wins over _Illumination. Materials with neither are skipped and
					// left shared.
					if (m [i].HasProperty ("_Transparent")) {
						affectedProperty = "_Transparent";
					} else if (m [i].HasProperty ("_Illumination")) {
						affectedProperty = "_Illumination";
					} else {
						continue;
					}
					m [i] = Effects_ObjectVisuals.ReturnMaterialCloned (m [i]);
					MaterialRecord MR = new MaterialRecord ();
					MR.myMaterial = m [i];
					MR.affectedProperty = affectedProperty;
					MR.originalProperty = m [i].GetFloat (affectedProperty);
					myMaterials.Add (MR);
				}
			}
			r.sharedMaterials = m;	
		}

		myProjectors = new List<ProjectorRecord> ();
		foreach (Projector p in this.GetComponentsInChildren<Projector> ()) {
			ProjectorRecord PR = new ProjectorRecord ();
			PR.myProjector = p;
			// The color is read from the material before cloning, and only when it has _Color.
			if (p.material.HasProperty ("_Color")) {
				PR.originalColor = p.material.color;
			}
			p.material = Effects_ObjectVisuals.ReturnMaterialCloned (p.material);

			myProjectors.Add (PR);
		}

		myRoom = GetComponentInParent<Room_Main> ();

		startPosition = transform.localPosition;
		SetJitterTo ();
		jitterDir = jitterTo - startPosition;
		// Starts at a random point between 0% and 50% of the way toward the first jitter target.
		transform.localPosition += Vector3.Lerp (Vector3.zero, jitterTo, PriteVan.randNum (0f, 50f) / 100f);
	}
	public float smooth;
	public bool devJitterLoop;
	void Update(){
		if (Cam_Main.gameCam != null) {
			// Skips only when a camera exists and this object belongs to another room; with no
			// camera or no room it always runs.
			if (myRoom != Cam_Main.currentRoom && myRoom != null) {
				return;
			}
		}
		//These are OFF! Don't do anything.
		if (amOff) {
			if (PriteVan.ScaledTimerFrameReached (frame_LastChange, variationOffTime)) {
				amOff = false;
				frame_LastChange = Game_Manager.timeInSceneScaled;
			} else {
				return;
			}
		}
		if (myTimeMod == 0) {
			// While holding, a dip begins once frequency × 30 has passed, or by a per-frame chance
			// of frequencyVariation / frequency (0.5 and 2 give 0.25).
			if (PriteVan.ScaledTimerFrameReached (frame_LastChange, frequency * 30) || frequencyVariation > 0 && PriteVan.RandomChance(frequencyVariation/frequency)) {
				myTimeMod = -1;
			}
			// Speeds are cubed: fadeDown 0 gives 1, 0.5 gives 0.125; the default fadeUp 0.1 gives
			// 0.729.
			currentFade = Mathf.Pow (1 - fadeDown, 3);
		}


		variationCurrent += Game_Manager.timeScaled * myTimeMod * currentFade;


		// At the top the factor clamps to 1 and holds, a new dip target is drawn, and the hold
		// timer restarts.
		if (variationCurrent > 1 && myTimeMod > 0) {
			variationCurrent = 1;
			myTimeMod = 0;
			currentFade = Mathf.Pow (1 - fadeUp, 3);
			frame_LastChange = Game_Manager.timeInSceneScaled;
			variationGoal = ReturnVariationTarget ();
			RepeatTimes--;
		} else if (variationCurrent <= variationGoal && myTimeMod < 0) {
			variationCurrent = variationGoal;
			myTimeMod = 1;	
			currentFade = Mathf.Pow (1 - fadeUp, 3);
			RepeatTimes--;
			if (offTime > 0) {
				amOff = true;
				// offTime 2 with variation 0.5 gives 120 × a factor between 0.5 and 1.0, so 60 to
				// 120.
				variationOffTime = offTime*60 * (1-offTimeVariation + ((PriteVan.randNum(0,(offTimeVariation) * 100))/100));
				frame_LastChange = Game_Manager.timeInSceneScaled;
			}
		}

		// Clamping keeps StartOff's -1 from giving negative intensity.
		float v = Mathf.Clamp (variationCurrent, 0, 1);

		for (int i = 0; i < myLights.Count; i++) {
			myLights [i].myLight.intensity = myLights [i].originalIntensity * v;
		}
		for (int i = 0; i < myProjectors.Count; i++) {
			myProjectors [i].myProjector.material.color = Color.Lerp (Color.black, myProjectors [i].originalColor, v);
		}
		for (int i = 0; i < myMaterials.Count; i++) {
			myMaterials [i].myMaterial.SetFloat (myMaterials [i].affectedProperty, myMaterials [i].originalProperty * v);
		}

		if (jitterRange > 0) {
			if (jitterSmooth > 0) {
				// The direction turns toward the target by an angle that grows as smooth ramps
				// from 0 toward 1 after each new target, then the object steps along it.
				jitterDir = Vector3.RotateTowards (jitterDir, startPosition + jitterTo - transform.localPosition, smooth * (1-jitterSmooth) * Game_Manager.timeScaled, 1);
				smooth = Mathf.MoveTowards (smooth, 1, (1-jitterSmooth) * .01f * Game_Manager.timeScaled);
				transform.localPosition = Vector3.MoveTowards (transform.localPosition, transform.localPosition + jitterDir, jitterSpeed * jitterRange * Game_Manager.timeScaled);
			} else {
				transform.localPosition = Vector3.MoveTowards (transform.localPosition, startPosition + jitterTo, jitterSpeed*jitterRange*Game_Manager.timeScaled);	
			}
			// A new target is drawn only on exact arrival at startPosition + jitterTo.
			if (transform.localPosition == startPosition + jitterTo) {
				SetJitterTo ();
			}
		}
		if (RepeatTimes == 0) {
			transform.localPosition = startPosition;
			enabled = false;
		}
	}
	private void SetJitterTo(){
		jitterTo = PriteVan.randVect (jitterRange);
		jitterTo.x *= jitterAxisMult.x;
		jitterTo.y *= jitterAxisMult.y;
		jitterTo.z *= jitterAxisMult.z;
		smooth = 0;
		devJitterLoop = !devJitterLoop;
	}

	private float ReturnVariationTarget(){
		// change 0.6 with changeVariation 0.5 draws 0.6 × a value between 0.5 and 1, so the target
		// lies between 0.4 and 0.7.
		return 1 - change*(PriteVan.randNum(1 - changeVariation,1));
	}


	/// <summary>
	/// Lights take the color directly while their intensity keeps flickering. Projector records get
	/// it as the new base that later fades blend from black toward.
	/// </summary>
	public void SetOriginalColorForAll(Color inColor){
		for (int i = 0; i < myLights.Count; i++) {
			myLights [i].myLight.color = inColor;
		}
		for (int i = 0; i < myProjectors.Count; i++) {
			myProjectors[i].originalColor = inColor;
			myProjectors[i].myProjector.material.color = inColor;
		}
		for (int i = 0; i < myMaterials.Count; i++) {
			myMaterials [i].originalColor = inColor;
		}
	}
}
