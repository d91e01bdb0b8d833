/*
 * Animates one airborne blood spray sprite that faces the camera, arcs under its own gravity,
 * spins down, stretches, fades, and may leave one splat on terrain. CreateSpray picks a material
 * by damage and instantiates the spray prefab. InitSpray then sets color, size, velocity and
 * parent before Start randomizes the motion and shrinks the scale. FixedUpdate applies custom
 * gravity and drag, and Update handles scale, spin, floor splatter and fading.
 */
using UnityEngine;

public class Splat_Spray: MonoBehaviour
{
	public Renderer	myRenderer;
	
	float				scaleX;
	float				scaleY;
	float				mySize;
	float				rotateSpeed;
	float				rotateSlowdown;
	float				speedSlowdown;
	float				gravity;
	float				scaleChange;
    Color color;
    bool haveBledGround;

    Room_Main	myRoom;
	Rigidbody	myRigidbody;

    MaterialPropertyBlock myPropertyBlock;
	
	/// <summary>
	/// mySize must be set here because Start reads it. A size of 3 gives 1.5, and the cap is 2.
	/// </summary>
	public void InitSpray(Room_Main inRoom, Color inColor, float inSize, Vector3 inDir, Material inMat)
	{
		color = inColor;
		
		myRenderer.sharedMaterial = inMat;

        myPropertyBlock = new MaterialPropertyBlock();
        myPropertyBlock.SetColor("_Color", color);
        myRenderer.SetPropertyBlock(myPropertyBlock);
		
		mySize = Mathf.Min(2,inSize*0.5f);

		myRigidbody = GetComponent<Rigidbody>();
		myRigidbody.velocity = inDir;
		myRoom = inRoom;
		transform.parent = myRoom ? myRoom.allDebris : null;
	}
	
	void Start()
	{
		// Resulting ranges are about 0.97–0.999 for speedSlowdown, 0.2–0.3 per step for gravity,
		// −10 to 10 for rotateSpeed, 0.901–0.95 for rotateSlowdown and 0.0001–0.01 for
		// scaleChange.
		speedSlowdown = 0.9f + PriteVan.randNum(70,99)*0.001f;
		gravity = PriteVan.randNum(20,30)*0.01f;
		rotateSpeed = PriteVan.randNum(-100, 100)*0.1f;
		rotateSlowdown = 0.9f + PriteVan.randNum(1,50)*0.001f;
		scaleChange = PriteVan.randNum(1,100)*0.0001f;
		
		transform.position += (Cam_Main.gameCam.transform.position - transform.position).normalized*0.5f;
		transform.forward = -Cam_Main.gameCam.transform.forward;
		
		// The target scale is the prefab scale times mySize. The spray starts at a tenth of its
		// prefab scale, and Update lerps it toward the target.
		scaleX = transform.localScale.x*mySize;
		scaleY = transform.localScale.y*mySize;
		
		transform.localScale*=0.1f;
		
		// Built-in gravity is off because FixedUpdate subtracts the random gravity from y every
		// step.
		myRigidbody.useGravity = false;
		myRigidbody.velocity+= PriteVan.randVect(-100,100)*0.005f;
		myRigidbody.velocity+= Vector3.up*(float)PriteVan.randNum(30,50)*0.1f;

	}

    void Update()
    {
        transform.localScale = Vector3.Lerp(transform.localScale, new Vector3(scaleX, scaleY, 1), 1 * Time.deltaTime);

        transform.Rotate(Vector3.forward, rotateSpeed*Game_Manager.timeScaled, Space.Self);

        CheckForFloorSplatter();
		
        // Fading starts once the spray falls faster than 1.5. Alpha drops 0.05 per scaled unit,
        // taking about 20 units to reach zero.
        if (myRigidbody.velocity.y < -1.5)
        {
            color.a = Mathf.MoveTowards(color.a, 0, 0.05f * Game_Manager.timeScaled);
            myPropertyBlock.SetColor("_Color", color);
            myRenderer.SetPropertyBlock(myPropertyBlock);
			
			if(color.a<0.01f)
				Destroy(gameObject);
		}
	}
	
	void FixedUpdate()
	{
		try
		{
			Vector3	tmpVelo = myRigidbody.velocity;

			
			tmpVelo.y-= gravity;
			tmpVelo.z*=speedSlowdown;
			tmpVelo.x*=speedSlowdown;
			myRigidbody.velocity = tmpVelo;
			
		}catch{
			Debug.Log("ERROR!!! NO RIGIDBODY! " + transform.parent.name, this);
		}
		// X grows and Y shrinks by the same factor each step, so the target shape gets wider and
		// flatter.
		scaleX*=1+scaleChange;
		scaleY*=1-scaleChange;
		rotateSpeed*=rotateSlowdown;
	}

    public void CheckForFloorSplatter()
    {
        // Makes at most one splat per spray. A 0.1 gate comes first, then a chance of squared
        // speed over 10 (a speed above about 3.16 always passes), then a 1-unit raycast along the
        // velocity.
        if (!haveBledGround && PriteVan.RandomChance(0.1f))
        {
            Vector3 tmpVelo = myRigidbody.velocity;

            if (PriteVan.RandomChance(tmpVelo.sqrMagnitude / 10) && Physics.Raycast(transform.position, myRigidbody.velocity, out RaycastHit tmpHit, 1, 1 << LayerMask.NameToLayer("Terrain")))
            {
                float tmpOffset = 0.001f + (PriteVan.randNum(1, 1000) / 100000f);
                float tmpSplatSize = (PriteVan.randNum(50, 100) / 500f);
                float tmpOffset2 = 0.5f;

                tmpVelo = transform.localScale;
                // A local scale with magnitude 1 keeps tmpSplatSize at 0.1–0.2, which straddles
                // Splat_Blood's 0.15 material threshold.
                float tmpScale = tmpSplatSize * (tmpOffset2 + (tmpVelo.magnitude * tmpOffset2));

                Splat_Blood.CreateSplat(myRoom, tmpHit.point + tmpHit.normal * tmpOffset, tmpHit.normal, color, tmpHit.transform, 0.01f, tmpScale);

                haveBledGround = true;
            }

        }
    }
	
	public static void	CreateSpray(Target_Object inChar, Vector3 inPoint, Room_Main inRoom, Color inColor, float inDmg, Vector3 inDir)
	{
		if(inChar.MyBloodSpray)
			CreateSpray(inPoint, inRoom, inColor, inDmg, inDir, inChar.MyBloodSpray);
	}
	
	/// <summary>
	/// Nothing spawns when the damage yields no material.
	/// </summary>
	public static void	CreateSpray(Vector3 inPoint, Room_Main inRoom, Color inColor, float inDmg, Vector3 inDir, StatCard_Textures inCard)
	{
		Material	tmpMat = Wounds_System.ReturnSprayByDamage_Material(inDmg, inCard);
		
		if(tmpMat == null)
			return;
		
		GameObject		tmpSprayPref = Wounds_System.SprayCard.ContainerGameobject;
		
		GameObject		tmpSpray = GameObject.Instantiate(tmpSprayPref, inPoint, Cam_Main.gameCam.transform.rotation);
		
		tmpSpray.GetComponent<Splat_Spray>().InitSpray(inRoom, inColor, inDmg, inDir, tmpMat);
	}
}
