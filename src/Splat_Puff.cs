/*
 * Shows a short-lived blood puff that faces the camera, grows from almost nothing to a
 * damage-based size, then fades and destroys itself. CreatePuff instantiates the puff card's
 * prefab with a random texture, and Init sets up its material, parent and position. Update drives
 * growth, and it drives fading once FixedUpdate has counted more than three physics steps.
 */
using UnityEngine;

public class Splat_Puff : MonoBehaviour
{
	float			lifeTimer;
	float			decayTimer = 1f;
	Transform		myTransform;
	public Renderer			myRenderer;


	public void Init(Room_Main inRoom, Color inColor, float inDmg, Texture inTex)
	{
		// The texture and color go into the material returned here, and Update later fades that
		// material through _Transparent.
		myRenderer.sharedMaterial = Effects_ObjectVisuals.ReturnMaterialCloned_NoCheck(myRenderer.sharedMaterial);
        myRenderer.sharedMaterial.mainTexture = inTex;
        myRenderer.sharedMaterial.SetColor("_Color", inColor);

        // Damage 2 gives 0.7, and damage 4 or more caps the size at 1.1.
        mySize = 0.3f + Mathf.Min(0.8f, inDmg * 0.2f);
		
		transform.parent = inRoom.allDebris;
		myTransform = transform;
		myTransform.position += (Cam_Main.gameCam.myTransform.position - myTransform.position).normalized*0.5f;
		myTransform.forward = -Cam_Main.gameCam.myTransform.forward;
		
		myTransform.localScale = Vector3.one * 0.001f;
    }
	
	void	FixedUpdate()
	{
		lifeTimer++;
	}
	
	float	mySize = 1;
	
	void	Update()
	{
		myTransform.localScale = Vector3.Lerp(myTransform.localScale, Vector3.one*mySize, 5 * Game_Manager.timeScaled);
		
		// decayTimer falls from 1 at 2 per scaled time unit, so the puff is destroyed about half a
		// unit after fading starts.
		if(lifeTimer>3)
		{
			decayTimer-=2 * Game_Manager.timeScaled;
            myRenderer.sharedMaterial.SetFloat("_Transparent", Mathf.Min(1,decayTimer));
		}
		
		if(decayTimer<=0)
			Destroy(gameObject);
	}

    public static void CreatePuff(Vector3 inPoint, Room_Main inRoom, Color inBlood, float inDmg)
    {
		GameObject	curSpawn = Instantiate(Wounds_System.PuffCard.ContainerGameobject, inPoint, Cam_Main.gameCam.myTransform.rotation);
		
		Splat_Puff	curPuff = curSpawn.GetComponent<Splat_Puff>();
		curPuff.Init(inRoom, inBlood, inDmg, PriteVan.RandomElement(Wounds_System.PuffCard.Textures1));

    }
}
