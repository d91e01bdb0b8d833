/*
 * Shows an aim marker that tracks a target combatant while a source combatant aims at it.
 * createAimTarget loads the GUI/EnemyAim resource at the player's body, rotated along the
 * camera-to-player direction, and initAimEnemy stores source, target and duration, ends any
 * earlier aim held in the static currentAimTarget, and takes its place. Update keeps the marker on
 * the target's body and calls endAim once the pairing breaks; FixedUpdate counts physics steps and
 * also ends the aim once enough of them have passed. After endAim, Update grows the marker and
 * fades every part until the reticle is nearly transparent, then destroys it. Static helpers
 * report whether an aim exists and how long ago the last one ended.
 */
using UnityEngine;

public class Interface_AimEnemy_OLD : MonoBehaviour
{
	public GameObject bracketLeft;
	public GameObject bracketRight;
	public GameObject reticleCenter;
	public GameObject cornerUL;
	public GameObject cornerUR;
	public GameObject cornerDL;
	public GameObject cornerDR;
	
	/// <summary>
	/// The single live aim; initAimEnemy ends the previous holder before replacing it, and
	/// returnNoAim reads it.
	/// </summary>
	public static Interface_AimEnemy_OLD currentAimTarget;
	/// <summary>
	/// Scene time stamped by endAim and read by returnTimeSinceLastAim.
	/// </summary>
	public static float lastAimTime;
	
	[HideInInspector]
	public float myAimSpeed;
	[HideInInspector]
	public Combatant_Base myTarget;
	[HideInInspector]
	public Combatant_Base mySource;
	[HideInInspector]
	private bool amFinished = false;
	private int myLifespan;
	private int myTime;
	// Use this for initialization
	void Start ()
	{		
		// Start runs after createAimTarget has already called initAimEnemy, so myAimSpeed is set
		// by now; inTime 120 gives speed 1.
		bracketLeft.GetComponent<Animator>().speed = myAimSpeed;
		bracketRight.GetComponent<Animator>().speed = myAimSpeed;
		reticleCenter.GetComponent<Animator>().speed = myAimSpeed;
		cornerUL.GetComponent<Animator>().speed = myAimSpeed;
		cornerUR.GetComponent<Animator>().speed = myAimSpeed;
		cornerDL.GetComponent<Animator>().speed = myAimSpeed;
		cornerDR.GetComponent<Animator>().speed = myAimSpeed;
	}
	
	void FixedUpdate()
	{
		// myLifespan counts FixedUpdate steps. With myTime 120, returnHit runs at step 60 (integer
		// division) and endAim runs at every step from 75 onward; an odd myTime 121 behaves the
		// same, since 121/2 is 60.
		if (myLifespan == myTime/2)
    	{
        	returnHit();
    	}
		
		if (myLifespan >= myTime/2+15)
		{
			endAim();
		}
    	myLifespan ++;
    
	}
	
	// Update is called once per frame
	void Update ()
	{
		// The aim ends as soon as either side dies, they are in different rooms, or the source
		// leaves Melee or Cover.
		if (myTarget != null && myTarget.HaveRunKillMe == false && myTarget.myRoom == mySource.myRoom && mySource != null && mySource.HaveRunKillMe == false && (mySource.myState == StateList.Melee || mySource.myState == StateList.Cover))
		{
			
		}
		else
		{
			endAim();
		}
		
		// Each finished frame multiplies every part's _MainColor by 0.6 in alpha only, so from
		// alpha 1 six frames bring the reticle to about 0.047, under the 0.05 cutoff that destroys
		// the marker.
		if (amFinished)
		{
			transform.localScale = Vector3.Lerp(transform.localScale, Vector3.one*2.6f, 10f * Time.deltaTime);
			reticleCenter.GetComponent<Renderer>().material.SetColor("_MainColor", reticleCenter.GetComponent<Renderer>().material.GetColor("_MainColor") * new Vector4(1f,1f,1f,.6f));
			bracketLeft.GetComponent<Renderer>().material.SetColor("_MainColor", bracketLeft.GetComponent<Renderer>().material.GetColor("_MainColor") * new Vector4(1f,1f,1f,.6f));
			bracketRight.GetComponent<Renderer>().material.SetColor("_MainColor", bracketRight.GetComponent<Renderer>().material.GetColor("_MainColor") * new Vector4(1f,1f,1f,.6f));
			
			cornerUL.GetComponent<Renderer>().material.SetColor("_MainColor", cornerUL.GetComponent<Renderer>().material.GetColor("_MainColor") * new Vector4(1f,1f,1f,.6f));
			cornerUR.GetComponent<Renderer>().material.SetColor("_MainColor", cornerUR.GetComponent<Renderer>().material.GetColor("_MainColor") * new Vector4(1f,1f,1f,.6f));
			cornerDL.GetComponent<Renderer>().material.SetColor("_MainColor", cornerDL.GetComponent<Renderer>().material.GetColor("_MainColor") * new Vector4(1f,1f,1f,.6f));
			cornerDR.GetComponent<Renderer>().material.SetColor("_MainColor", cornerDR.GetComponent<Renderer>().material.GetColor("_MainColor") * new Vector4(1f,1f,1f,.6f));
			
			if (reticleCenter.GetComponent<Renderer>().material.GetColor("_MainColor").a <= .05f)
			{
				Destroy(this.gameObject);
			}
		}
		// Tracking stops at endAim, so the fading marker stays where the target was last seen.
		if (!amFinished)
    	{
        	transform.position = myTarget.myBodyPartsBySlot[ModelParts.Body].transform.position;
    	}
	}
	
	/// <summary>
	/// Each of the seven parts is swapped for a copy under the same parent, the original is
	/// destroyed, the field is pointed at the copy, and the copy's Animator is removed, leaving the
	/// copies without animation for the fade in Update.
	/// </summary>
	public void endAim()
	{
		amFinished = true;
		lastAimTime = Game_Manager.timeInSceneScaled;
		
		GameObject nowPointLeft = Instantiate(bracketLeft, bracketLeft.transform.position, bracketLeft.transform.rotation);
		nowPointLeft.transform.parent = bracketLeft.transform.parent;
		Destroy (bracketLeft);
		bracketLeft = nowPointLeft;
		Destroy (bracketLeft.GetComponent<Animator>());
		
		GameObject nowPointRight= Instantiate(bracketRight, bracketRight.transform.position, bracketRight.transform.rotation);
		nowPointRight.transform.parent = bracketRight.transform.parent;
		Destroy (bracketRight);
		bracketRight = nowPointRight;
		Destroy (bracketRight.GetComponent<Animator>());
		
		GameObject nowPointReticle= Instantiate(reticleCenter, reticleCenter.transform.position, reticleCenter.transform.rotation);
		nowPointReticle.transform.parent = reticleCenter.transform.parent;
		Destroy (reticleCenter);
		reticleCenter = nowPointReticle;
		Destroy (reticleCenter.GetComponent<Animator>());
		
		GameObject nowPointULeft= Instantiate(cornerUL, cornerUL.transform.position, cornerUL.transform.rotation);
		nowPointULeft.transform.parent = cornerUL.transform.parent;
		Destroy (cornerUL);
		cornerUL = nowPointULeft;
		Destroy (cornerUL.GetComponent<Animator>());
		GameObject nowPointURight= Instantiate(cornerUR, cornerUR.transform.position, cornerUR.transform.rotation);
		nowPointURight.transform.parent = cornerUR.transform.parent;
		Destroy (cornerUR);
		cornerUR = nowPointURight;
		Destroy (cornerUR.GetComponent<Animator>());
		GameObject nowPointDLeft= Instantiate(cornerDL, cornerDL.transform.position, cornerDL.transform.rotation);
		nowPointDLeft.transform.parent = cornerDL.transform.parent;
		Destroy (cornerDL);
		cornerDL = nowPointDLeft;
		Destroy (cornerDL.GetComponent<Animator>());
		GameObject nowPointDRight= Instantiate(cornerDR, cornerDR.transform.position, cornerDR.transform.rotation);
		nowPointDRight.transform.parent = cornerDR.transform.parent;
		Destroy (cornerDR);
		cornerDR = nowPointDRight;
		Destroy (cornerDR.GetComponent<Animator>());
		
	}
	
	public void returnHit()
	{
	}
	
	/// <summary>
	/// The loaded resource must carry this component, since the result of GetComponent is used
	/// directly by initAimEnemy.
	/// </summary>
	public static Interface_AimEnemy_OLD createAimTarget(Combatant_Base inTarget, Combatant_Base inSource, int inTime)
	{
		Interface_AimEnemy_OLD newAim = ((GameObject)Instantiate(Resources.Load("GUI/EnemyAim"),Controller_Base.PlayerOne.myBodyPartsBySlot[ModelParts.Body].transform.position, Quaternion.LookRotation(Controller_Base.PlayerOne.transform.position-Cam_Main.gameCam.transform.position))).GetComponent<Interface_AimEnemy_OLD>();
		newAim.initAimEnemy(inTime, inTarget, inSource);
		return newAim;
	}
	
	
	
	public void initAimEnemy(int inTime, Combatant_Base inTarget, Combatant_Base inSource)
	{
		mySource = inSource;
		myTarget = inTarget;
		transform.localScale *= 1.3f;
		myTime = inTime;
		// Animator speed scales inversely with duration: inTime 60 gives 60/30 = 2, inTime 240
		// gives 60/120 = 0.5.
		myAimSpeed = 60f/((float)inTime/2f);
		// Unity's overloaded null check treats a destroyed earlier marker as absent, so endAim is
		// not called on it.
		if (currentAimTarget)
		{
			currentAimTarget.endAim();
		}
		currentAimTarget = this;
		mySource.FlashColor(Color.red, 10, 6);
	}
	
	public static float returnTimeSinceLastAim() {
		return Game_Manager.timeInSceneScaled - lastAimTime;
	}
	
	/// <summary>
	/// True when no aim is registered or the registered marker has been destroyed, by Unity's null
	/// check.
	/// </summary>
	public static bool returnNoAim()
	{
		if (currentAimTarget == null)
		{
			return true;
		}
		return false;
	}
}
