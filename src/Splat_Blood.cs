/*
 * Spawns blood decals on surfaces and grows each one from a start scale to an end scale over time.
 * The facing overload picks a material list from the end scale, the start-to-end ratio and the
 * surface orientation, then calls the rotation overload. That overload filters tiny splats, clamps
 * both scales, instantiates the card's prefab, runs Init and then picks the parent that
 * AdjustScale reattaches to on every resize. Update lerps the scale until it settles and then
 * disables itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class Splat_Blood: MonoBehaviour
{
	private float	mySize;
	private float	growTimer;
	private Vector3	targetScale;
	private Vector3	currentScale;
	[HideInInspector]
	public Transform	myTransform;
	
	public Renderer	myRenderer;
	
	private Transform	recordParent;
	
	
	/// <summary>
	/// Init runs before CreateSplat assigns recordParent, so the AdjustScale call here leaves the
	/// splat unparented until CreateSplat reparents it.
	/// </summary>
	public void Init (float inStartScale, float inEndScale, Color inColor, Material inMat)
	{
		myTransform	= transform;	

		name = "Splat_[" + inStartScale + "]_TO_[" + inEndScale+"]";

		myRenderer.sharedMaterial = inMat;
		
		// A property block carries the color, so inMat itself is not modified.
		MaterialPropertyBlock block = new MaterialPropertyBlock();
		block.SetColor("_Color", inColor );
		myRenderer.SetPropertyBlock( block);

		currentScale = Vector3.one*inStartScale;
		targetScale = Vector3.one*inEndScale;
		
		AdjustScale(currentScale);
		
		Decay_Manager.Condemn_Splats(gameObject, null);
		
		enabled = inStartScale != inEndScale;
	}
	
	/// <summary>
	/// Detaching first makes inScale apply in world space, and SetParent keeps the world transform
	/// when reattaching, so the world size stays at inScale under recordParent.
	/// </summary>
	public void	AdjustScale(Vector3 inScale)
	{
		myTransform.SetParent(null);
		myTransform.localScale = inScale;
		myTransform.SetParent(recordParent);
	}
	
	
	void Update()
	{
        // When CheckInRange passes at 0.01, or the local scale read back no longer equals
        // currentScale, the scale snaps to target and Update stops.
        if (PriteVan.CheckInRange(targetScale, currentScale, 0.01f) || currentScale != myTransform.localScale)
		{
			currentScale = targetScale;
			if (currentScale!=myTransform.localScale)
				AdjustScale(currentScale);
			enabled = false;
		} else {
			// Larger targets grow more slowly. An end scale of 1 gives (5,5,5).sqrMagnitude = 75
			// as the divisor, while any end scale up to about 0.26 uses the floor of 5.
			currentScale = Vector3.Lerp(currentScale, targetScale, Game_Manager.timeScaled / Mathf.Max(5, (targetScale*5).sqrMagnitude) );
			AdjustScale(currentScale);
		}
	}
	
	public static Splat_Blood CreateSplat(Room_Main inRoom, Vector3 inStart, Vector3 inFacing, Color inColor, Transform inParent, float inStartScale, float inEndScale)
	{
        if (!Game_Manager.gameOptions.Game_Blood_On)
        {
			return null;
        }
		bool	faceping;
		
		// Normals whose dot with up is below 0.25, such as walls and ceilings, use Materials4 in
		// the two largest size bands.
		if( Vector3.Dot(inFacing, Vector3.up)<0.25f )
		{
			faceping=true;
		}else{
			faceping=false;
        }
		List<Material>	matList = Wounds_System.PoolCard.Materials;
		
		// The size bands are above 1, above 0.4, above 0.15, and otherwise the default pool list.
		// For example, an end scale of 0.5 with a start of 0.2 on a floor passes 0.2 > 0.125, so
		// it gets SplatCard.Materials2.
		if(inEndScale > 1)
		{
			if(faceping)
				matList = Wounds_System.SplatCard.Materials4;
			else
				if( inStartScale > inEndScale * 0.25f)//if the initial splat is a LARGE proportion of the end scale
					matList = Wounds_System.SplatCard.Materials3;
				else
					matList = Wounds_System.PoolCard.Materials2;
		}else if(inEndScale > 0.4f)
		{
			if(faceping)
				matList = Wounds_System.SplatCard.Materials4;
			else
				if( inStartScale > inEndScale * 0.25f)//if the initial splat is a LARGE proportion of the end scale
					matList = Wounds_System.SplatCard.Materials2;
				else
					matList = Wounds_System.PoolCard.Materials2;
		}else if(inEndScale > 0.15f)
			matList = Wounds_System.SplatCard.Materials;
		
		return CreateSplat(inRoom, inStart, Quaternion.LookRotation(inFacing,PriteVan.randVect()), inColor, inParent, inStartScale, inEndScale, 
        Wounds_System.SplatCard, PriteVan.RandomElement(matList));
	}
	
	public static Splat_Blood CreateSplat(Room_Main inRoom, Vector3 inStart, Quaternion inRotation, Color inColor, Transform inParent, float inStartScale, float inEndScale, StatCard_Textures inSplatCard, Material inMat)
	{
        if (!Game_Manager.gameOptions.Game_Blood_On)
        {
			return null;
        }
		// An end scale under 0.03 is always dropped, and one under 0.1 survives only if
		// PriteVan.RandomChance(inEndScale * 2) passes.
		if(inEndScale<0.03 || (inEndScale<0.1f && !PriteVan.RandomChance(inEndScale*2) ) )
			return null;
		
		inEndScale = Mathf.Min(inEndScale, 4);
		inStartScale = Mathf.Min(inStartScale, 4);
		
		GameObject	tmpSplat = GameObject.Instantiate(inSplatCard.ContainerGameobject,inStart, inRotation);
		
		Splat_Blood script = tmpSplat.GetComponent<Splat_Blood>();
		script.Init(inStartScale, inEndScale, inColor, inMat);
		
		// inParent is dereferenced, so it must not be null. A parent with a local scale other than
		// exactly one is replaced by the room's allDebris container.
		if(inParent.localScale == Vector3.one)
			script.recordParent = inParent;
		else
			script.recordParent = inRoom.allDebris;
		script.myTransform.SetParent(script.recordParent);
		
		return script;
	}
}
