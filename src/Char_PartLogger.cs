/*
 * Acts as a character's body-part collider: it forwards hits to the owning combatant and, while
 * that character is ragdolled, turns physics contacts into floor recovery, fall damage, landing
 * effects and knockback on other characters. Init finds the owner and then calls PostInit.
 * OnCollisionEnter uses only vertical relative speed as the impact size for every threshold.
 */
using UnityEngine;

public class Char_PartLogger : PartLogger {

	[HideInInspector]
	public Combatant_Base myChar;
	public AnimController_Base myLinkedAnimController;

	private Char_PartLogger hitPart;
	private float contactMagnitude;

	protected override void Init() {
		base.Init();	

		try {
			// If this access throws, for example on an unassigned controller, the catch looks for
			// the owner in the parents and logs an error.
			myChar = myLinkedAnimController.myCombatant;

		} catch {
			myChar = GetComponentInParent<Combatant_Base>();
			Debug.LogError("<color=red>WARNING! </color> " + myChar.MyCard.name + " has armature parts that need to be linked to its AnimController! GO FINISH THE CHARACTER, DEV!");
		}

		myOwner = myChar;
		myType_Char = this;
		PostInit();


	
	}

	public override bool HitMe(HitData inHit) {
		return Combat_CharacterHit.HitCombatant(myChar, inHit);
	}

	private void OnCollisionEnter(Collision inCollision) { //we are getting inCollision contacts and velocity
		// Only live ragdolls react, and only once the scaled timer since ragdolling reaches 0.25 *
		// 60 = 15.
		if (!myChar || PriteVan.ScaledTimerFrameNotReached(myChar.myFrame_Ragdolled, 0.25f * 60) || !myChar.amRagdoll)
			return;

		
		if (inCollision.collider.gameObject.layer == LayerMask.NameToLayer("Projectile") || inCollision.collider.gameObject.layer == LayerMask.NameToLayer("Item"))
			return;
		
		
		// A velocity of (8, -4, 0) gives 4, so sideways sliding barely counts.
		contactMagnitude = Mathf.Abs(inCollision.relativeVelocity.y);

		if (inCollision.collider.tag == "Floor") {
			myChar.RecoverFromRagdollFall();
		}



		if (inCollision.collider.gameObject.layer == LayerMask.NameToLayer("Obstacle")) {

			Rigidbody myOtherBody = inCollision.collider.GetComponent<Rigidbody>();
			// Light obstacles (mass 1 or less) moving with a squared speed over 5 are ignored.
			if (myOtherBody && myOtherBody.mass <= 1) {
				if (myOtherBody.velocity.sqrMagnitude > 5) {
					return;
				}
			}
		}

		// The cooldown since the last ground hit shrinks as impacts get harder: magnitude 3 needs
		// 20, magnitude 30 needs 2.
		if (Vitality != PartVitality.Intangible && contactMagnitude >= 3 && !PriteVan.ScaledTimerFrameNotReached(myChar.myFrame_HitGround, 60 / contactMagnitude) && inCollision.collider.tag != "CharacterPart" && inCollision.collider.tag != "NoImpactWall") {
			// At scale 1, magnitude 12 passes (12 > 10) and deals 9 damage if the character is
			// falling or was ragdolled long enough.
			if (contactMagnitude * myChar.myData.myScale > 10) {
				if (myChar.AmFalling() || PriteVan.ScaledTimerFrameReached(myChar.myFrame_Ragdolled, 20)) {
					myChar.DealFallingDamage(contactMagnitude * 0.75f, this);
				}
				myChar.myFrame_HitGround = Game_Manager.timeInSceneScaled;
			}
			myChar.LandingPuff(inCollision.contacts[0].point, inCollision.contacts[0].normal);
			// Volume example: magnitude 25 at scale 1 gives min(0.75, 0.5) * 2 = 1.0, capped at
			// 1.5.
			myChar.PlayLandingSound(contactMagnitude >= 30 ? 0 : 1, inCollision.contacts[0].point, Mathf.Min(0.75f, (contactMagnitude / 50.0f) * myOwner.MyScale) * 2.00f);
		}

		if (inCollision.collider.tag == "CharacterPart" && contactMagnitude >= 10 && (Vitality != PartVitality.Intangible)) {
			hitPart = inCollision.collider.gameObject.GetComponent<Char_PartLogger>();
			if (hitPart != null && hitPart.AmVital && hitPart.myChar != myChar && myChar.MyScale >= hitPart.myChar.MyScale && !hitPart.myChar.amRagdoll  && myChar.myFaction == hitPart.myChar.myFaction && myChar != hitPart.myChar.synchFollower
				&& !hitPart.myChar.ReturnAmInvincible()) { //hit character with speed
				hitPart.myChar.ApplyKnockbackHit(contactMagnitude, contactMagnitude, contactMagnitude, -inCollision.contacts[0].normal, hitPart, Vector3.zero);
				// The reduced value feeds the self-hit check below: 18 becomes 13.5, which skips
				// the > 15 branch.
				contactMagnitude *= 0.75f;
				Audio_Manager.PlaySound(Audio_Manager.TerrainSounds.Fall_Light, inCollision.contacts[0].point, 0.5f);
			}
			if (contactMagnitude > 15 && AmVital && !myChar.AmDead()) {
				// && binds tighter than ||, so this passes when no part was found, or when every
				// other condition holds.
				if (hitPart == null || hitPart.myChar != myChar && myChar.synchFollower != hitPart.myChar && hitPart && myChar.amRagdoll) {
					Combat_CharacterHit.HitPart(this, new HitData().SetValues(contactMagnitude * 0.1f, 35f, DamageType.Blunt, DamageSource.Terrain, inCollision.contacts[0].normal, -1, inCollision.contacts[0].point, -inCollision.contacts[0].normal, Factions.None, null, null));
					if (myChar.amPlayer && !myChar.HaveRunKillMe) {
						Cam_Main.CamShake(Mathf.FloorToInt((contactMagnitude * 0.75f) * myChar.myData.myScale), myChar.myPosition);
					}
				}
			}
		}
	}

}
