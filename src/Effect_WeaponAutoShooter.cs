/*
 * Fires a weapon's bullets from this object's position along its forward direction, once on Start
 * or OnEnable, or again each time the rate-of-fire interval passes when AutomaticFire is set. Init
 * runs its body once: it converts the attached stat card into myStats and picks the routine Update
 * calls each frame. FireMe also calls Init, so it has stats even when called before Awake. The
 * static FireShot and ShootFlare take everything as parameters, and the instance passes in its own
 * stats, faction, room, sound handle and impact callback.
 */
using UnityEngine;


public class Effect_WeaponAutoShooter : World_Object{

	public StatCard_WeaponStats_Additional attachedWeapon;
	public Weapon_Stats myStats;
	public Factions myFaction = Factions.None;

	public bool PlayFireSound;
	public bool FireOnStart = true;
	public bool FireOnEnable;
	public bool MuzzleFlare;
	public bool AutomaticFire;
	public bool CosmeticOnly;
	private UpdateFunction myUpdate;
	private bool haveInit;
	[HideInInspector]
	public Target_Object OutsideHeatseekTargetAssign;

	private void Awake(){
		Init ("AWAKE");
	}
	/// <summary>
	/// After the first run every call returns at once, so AutomaticFire is read only here and
	/// changing it later does not switch the update routine.
	/// </summary>
	protected virtual void Init(string inDebug){
		if (haveInit) {
			return;
		}
		FindRoom ();
		haveInit = true;
		if (AutomaticFire) {
			myUpdate = Update_Automatic;
		} else {
			myUpdate = Update_Empty;
		}
		Init_WorldObject ();
		myStats = Weapon_Stats.ConvertStatCardToWeaponStats (attachedWeapon);
	}

	void Start () {
		if (FireOnStart) {
			FireMe ();
		}
	}

	void OnEnable(){
		if (FireOnEnable) {
			FireMe ();
		}
	}

	void Update(){
		myUpdate ();
	}
	private delegate void UpdateFunction();
	private void Update_Empty(){
	}
	private void Update_Automatic(){
		// The interval comes from the card's RateOfFire, counted from frame_Shot, and FireMe
		// stamps frame_Shot on every shot. Shots from Start or OnEnable therefore also restart the
		// wait.
		if (!PriteVan.ScaledTimerFrameReached (frame_Shot, Catalog_Weapons.ROFtoFrames (attachedWeapon.RateOfFire))) {
			return;
		}
		FireMe ();
	}

	private float frame_Shot = -999;
	public void FireMe(){
		Init ("FIREME");
		this.gameObject.SetActive (true);
		// The source is null, and the sound path is null when PlayFireSound is false, which
		// FireShot takes as no firing sound.
		FireShot (myStats, null, myFaction, OutsideHeatseekTargetAssign, myTransform.position, myTransform.forward, myRoom, PlayFireSound ? attachedWeapon.mySoundPath : null, CosmeticOnly, ref sfx_Shot, PlaySound_Impact);
		if (MuzzleFlare) {
			ShootFlare (myStats, myTransform.position, myTransform.forward, myRoom);
		}
		frame_Shot = Game_Manager.timeInSceneScaled;
	}
	FMOD.Studio.EventInstance sfx_Shot;
	FMOD.Studio.EventInstance sfx_Impact;
	public static void FireShot(Weapon_Stats inStats, Target_Object inSource, Factions inFaction, Target_Object inHeatseek, Vector3 inPos, Vector3 inDir, Room_Main inRoom, string inPlaySound,  bool inCosmeticOnly, ref FMOD.Studio.EventInstance sfx_Shot, Item_Ranged.FirearmSFX inImpactAction){
		if (inPlaySound != null) {
			Audio_Manager.PlaySound_ReplacePrevious (ref sfx_Shot, inPlaySound, inPos, 1f);
		}
		// A single shot gets zero accuracy mod. Multi-shot weapons compute one mod shared by every
		// pellet, and pass the index i so each pellet gets its own offset.
		float accuracyMod = inStats.Shots == 1 ? 0f : inStats.ReturnAccuracyMod ();
		for (int i = 0; i < inStats.Shots; i++) {
			Vector3 Angle = inStats.ReturnAccuracyOffset (inDir, accuracyMod, i);
			// A zero offset keeps inDir exactly; otherwise the offset is added and the result
			// normalized back to unit length.
			Bullet_Main myBullet = Bullet_Main.CreateBullet (inStats, inSource, DamageSource.Ranged, inStats.AmmoData.myBullet, inPos, inPos, Angle == Vector3.zero ? inDir : (inDir + Angle).normalized, 0, inRoom, false, inHeatseek, inStats.Heatseek, inStats.Range, true, true, inImpactAction);
			// With Factions.None the bullet keeps whatever faction CreateBullet gave it.
			if (inFaction != Factions.None) {
				myBullet.SetBulletFaction (inFaction);
			}
			if (inCosmeticOnly) {
				// Cosmetic bullets have the three character layers cleared from their layer mask,
				// while all other layers stay set.
				myBullet.myBulletLayer &= ~(1 << LayerMask.NameToLayer ("Character"));
				myBullet.myBulletLayer &= ~(1 << LayerMask.NameToLayer ("CharacterHits"));
				myBullet.myBulletLayer &= ~(1 << LayerMask.NameToLayer ("CharacterIntangible"));
			}
		}
	}


	/// <summary>
	/// Handed to FireShot as the impact callback; each new impact sound replaces the previous one
	/// on sfx_Impact.
	/// </summary>
	void PlaySound_Impact(float inVol, Vector3 inPos){
		Audio_Manager.PlaySound_ReplacePrevious (ref sfx_Impact, myStats.AmmoData.myImpactSoundPath, inPos, inVol);
	}
	/// <summary>
	/// Returns without spawning when the ammo has no flare. Otherwise the flare faces inDir, is
	/// parented to the room's debris, and gets a random roll about its forward axis.
	/// </summary>
	public static void ShootFlare(Weapon_Stats inStats, Vector3 inPos, Vector3 inDir, Room_Main inRoom){
		if (inStats.AmmoData.myFlare == null) {
			return;
		}
		GameObject myFlare = GameObject.Instantiate (inStats.AmmoData.myFlare, inPos, Quaternion.LookRotation (inDir));
		myFlare.transform.parent = inRoom.allDebris;
		myFlare.transform.Rotate (Vector3.forward, PriteVan.randNum(1, 360));
	}
}
