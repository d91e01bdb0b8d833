/*
 * Emits pulsing bursts of blood spray from a point fixed to the object it is attached to, until
 * its lifespan runs out or the camera leaves its room. Init stores the point and direction in
 * local space so bursts follow the object as it moves. Update converts them back to world space
 * for each Splat_Spray.CreateSpray call.
 */
using UnityEngine;

public class SpraySpurt : MonoBehaviour
{
	static float	spurtResetFrames = 30;
	static float	spurtRate = 2;
	
	float		myLastResetFrame = 0;
	float		myLastSpurtFrame;
	float		spurtLifespan;
	bool		destroyOnDone = false;
	
	Vector3		localPoint;
	Vector3		localSprayDir;
	
	Room_Main	myRoom;
	Color		myColor;
	float		myStrength;
	float		pulseMod;
	StatCard_Textures mySprayCard;
	
	public	SpraySpurt	Init(Vector3 inPoint, Vector3 inDir, float inStrength, Color inColor, float inFrameLength, Room_Main inRoom, bool inDestroyOnDone, StatCard_Textures inSprayCard)
	{
		mySprayCard = inSprayCard;

		localPoint = transform.InverseTransformPoint(inPoint);
		localSprayDir = transform.InverseTransformDirection(inDir);
		myStrength = inStrength;
		myColor = inColor;
		
		spurtLifespan = inFrameLength;
		
		myRoom = inRoom;
		destroyOnDone = inDestroyOnDone;

		if(inDestroyOnDone)
			transform.SetParent(inRoom.allDebris);
		
		return this;
	}

    public void EndMe()
    {
        enabled = false;
        Destroy(this);

        // Also removes the GameObject when it has no parent.
        if (destroyOnDone || !transform.parent)
            Destroy(gameObject);
    }
	
	void Update()
	{
		spurtLifespan-= Game_Manager.timeScaled;
		
		if(spurtLifespan <=0 || myRoom != Cam_Main.currentRoom || !mySprayCard)
        {
            EndMe();
            return;
		}
		
		// Fires at most one burst every 2 scaled units. The timestamp advances even when the pulse
		// check below skips the burst.
		if(myLastSpurtFrame<Game_Manager.timeInSceneScaled - spurtRate)
		{
			myLastSpurtFrame = Game_Manager.timeInSceneScaled;
			
			if(myLastResetFrame<Game_Manager.timeInSceneScaled - spurtResetFrames)
			{
				myLastResetFrame = Game_Manager.timeInSceneScaled;
			}
			
			// In each 30-unit cycle, pulseMod falls from 1 to 0.5 after the lerp, and bursts fire
			// only in the first 15 units. For example, 10 units in gives 1 − 10/30 ≈ 0.667, which
			// lerps to 0.833, so it sprays.
			pulseMod=1-(float)(Game_Manager.timeInSceneScaled-myLastResetFrame)/(spurtResetFrames);
			
			pulseMod = Mathf.Lerp(pulseMod, 1, 0.5f);
			
			if(pulseMod<=0.75f)
				return;
			
			float tmpStrength=Mathf.Min(myStrength, spurtLifespan / 20 ) + (PriteVan.randNum(-80,80)/100f);
			Vector3 tmpDir=PriteVan.randVect(50,100)*(0.001f * tmpStrength);
			
			if(PriteVan.randNum(0,1)==1)
				tmpDir*=-1;
			
			// Random jitter survives only on local x, with a random sign, before the main
			// direction × 4.5 is added.
			tmpDir.y=0;
			tmpDir.z=0;
			
			tmpDir+=localSprayDir*4.5f;
			
			// In the last 20 units of lifespan, the direction tapers, as the strength does above.
			tmpDir*=Mathf.Min(1, spurtLifespan/20);
			
			Splat_Spray.CreateSpray(transform.TransformPoint(localPoint), myRoom, myColor, tmpStrength, transform.TransformDirection(tmpDir), mySprayCard);				
		}
	}
}
