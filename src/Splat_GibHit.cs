/*
 * Spawns physics-driven gib pieces that leave blood on the terrain while they fly and when they
 * land. CreateGib instantiates a random prefab, initializes it through InitGibs and gives it an
 * impulse and spin. FixedUpdate drops small splats below a moving gib, and OnCollisionEnter stamps
 * a larger splat and may play a sound on hard terrain hits. Rigidbody, room and collision handling
 * come from the Debris_Main base, and a static timestamp shared by all gibs throttles impact
 * splats.
 */
using UnityEngine;
using System.Collections.Generic;

public class Splat_GibHit : Debris_Main
{
	public bool			NoImpactSplat;
	public Color		myBlood = Color.green;
	private float		impactSize = 1;
	private Audio_Manager.HitSounds		impactSound;
	
    public bool			ColorMe = true;
    public	Renderer	myRenderer;

    private static float lastSplatFrame = -1;

	public static Splat_GibHit	CreateGib(Room_Main inRoom, Vector3 inStart, Vector3 inDir, Color inBlood, List<GameObject> inGibList){
		GameObject	tmpGibPref = PriteVan.RandomElement(inGibList);
		
		Splat_GibHit		tmpGib = GameObject.Instantiate(tmpGibPref, inStart, Quaternion.LookRotation(inDir)).GetComponent<Splat_GibHit>();
		
		tmpGib.InitGibs(inRoom, inBlood, 1f, Audio_Manager.HitSounds.Squirt);
		tmpGib.transform.localScale = tmpGibPref.transform.localScale;
		
		tmpGib.myRigidbody.AddForce(inDir, ForceMode.Impulse);
		// Torque components come from PriteVan.randVect with bounds of plus or minus floor(10 ×
		// impulse length), divided by 100. An impulse of length 2 gives bounds of −20 and 20, so
		// about ±0.2.
		tmpGib.myRigidbody.AddTorque(PriteVan.randVect(Mathf.FloorToInt(-inDir.magnitude*10), Mathf.FloorToInt(inDir.magnitude*10))/100, ForceMode.Impulse);
		
		return tmpGib;
	}

    [ContextMenu("Test GPU Instancing")]
    public void EditorInitGib()
    {
        MaterialPropertyBlock block = new MaterialPropertyBlock();

        block.SetColor("_BloodColor", new Color(PriteVan.randNum(0f, 100f) / 100f, PriteVan.randNum(0f, 100f) / 100.0f, PriteVan.randNum(0f, 100f) / 100f));
        myRenderer.SetPropertyBlock(block);
    }
	
    /// <summary>
    /// Returns this so the call can be chained onto instantiation.
    /// </summary>
    public Splat_GibHit InitGibs(Room_Main inRoom, Color inBlood, float inSplatSize, Audio_Manager.HitSounds inImpactSound){
        InitDebris(inRoom, Debris_Main.DebrisType.Gib);
		myBlood=inBlood;		
		
		if( ColorMe && myRenderer )
        {
			Wounds_System.ApplyBloodColor_GPU_Instancing(myRenderer, inBlood);
        }

        impactSize = inSplatSize;
		impactSound = inImpactSound;

        return this;
    }
	
	void FixedUpdate()
	{
		if( !NoImpactSplat && myRigidbody != null )
		{
			// Splats are considered only while the squared speed exceeds 0.4 (about 0.63 units per
			// second) and a 0.15 chance passes.
			if(myRigidbody.velocity.sqrMagnitude > 0.4f && PriteVan.RandomChance(0.15f))
			{
				RaycastHit	tmpHit;
				if(Physics.Raycast(transform.position + PriteVan.randVect(-1,1)*0.3f, Vector3.down, out tmpHit, 3, 1<<LayerMask.NameToLayer("Terrain")))
				{
					// The 0.0001 to 0.1 offset along the normal lifts the decal off the ground.
					// The end scale of 80–120 / 1500, about 0.053–0.08, is under 0.1, so
					// Splat_Blood keeps it only at a chance of about 0.11–0.16.
					float		tmpOffset = PriteVan.randNum(1,1000)/10000f;
					Splat_Blood.CreateSplat(myRoom, tmpHit.point + tmpHit.normal*tmpOffset, 
						tmpHit.normal, myBlood, tmpHit.transform, 0.01f, PriteVan.randNum(80, 120)/1500f);
				}
			}
		}
	}

	void OnCollisionEnter(Collision inCollision)
	{
		if(!NoImpactSplat)
		{
			if(inCollision.gameObject.layer == LayerMask.NameToLayer("Terrain") ||
				inCollision.gameObject.layer == LayerMask.NameToLayer("TerrainObstacle"))
			{
                // Skips hits with an upward relative velocity of 4 or less, and hits throttled
                // through the shared lastSplatFrame. This return also skips RunCollision.
                if (inCollision.relativeVelocity.y <= 4f || (lastSplatFrame <= Game_Manager.timeInSceneReal && PriteVan.RealTimerFrameNotReached( lastSplatFrame, 8)))
                    return;

                // With impactSize 1, the end scale is 0.175 to 0.375, which falls in Splat_Blood's
                // 0.15–0.4 band.
                float tmpOffset = PriteVan.randNum(1, 1000) / 10000f;
                Splat_Blood.CreateSplat(myRoom, inCollision.contacts[0].point + inCollision.contacts[0].normal * tmpOffset,
                    inCollision.contacts[0].normal, myBlood, inCollision.collider.transform, 0.05f * impactSize, PriteVan.randNum(70, 150) / 400f * impactSize);

                // Only hits above 6 play a sound and restart the shared throttle. Volume is y / 50
                // capped at 0.2, so a y of 8 gives 0.16.
                if (inCollision.relativeVelocity.y > 6f)
                {
                    Audio_Manager.PlaySound(impactSound, inCollision.contacts[0].point, Mathf.Min(0.2f, inCollision.relativeVelocity.y / 50));
                    lastSplatFrame = Game_Manager.timeInSceneReal;
                }
			}
		}
        // Runs for non-terrain collisions and when NoImpactSplat is set, but not after the early
        // return above.
        RunCollision();
	}
}
