/*
 * Scrolls a chainsaw chain by adding mySpeed to a texture offset each update. The offset is
 * written into the renderer's material as _Offset, negated.
 */
using UnityEngine;

public class Item_SpecialAddon_Chainsaw : Item_SpecialAddon
{
	public Renderer ChainsawSpin;

	public float ChainsawOffset;

	protected override void Init()
	{
		base.Init();
		if ( ChainsawSpin != null && !ChainsawSpin.sharedMaterial.HasProperty( "_Offset" ) )
		{
			// Without an _Offset property the renderer is ignored and nothing scrolls.
			ChainsawSpin = null;
		}
		else if ( ChainsawSpin )
		{
			ChainsawSpin.sharedMaterial = Effects_ObjectVisuals.ReturnMaterialCloned( ChainsawSpin.sharedMaterial );
		}
	}

	protected override void BaseUpdate()
	{
		base.BaseUpdate();
		if ( ChainsawSpin != null )
		{
			ChainsawOffset += mySpeed;
			// Wraps the offset back into the range up to 1. Example: 1.2 becomes 0.2.
			while ( ChainsawOffset > 1 )
			{
				ChainsawOffset--;
			}
			ChainsawSpin.sharedMaterial.SetFloat( "_Offset", -ChainsawOffset );
		}
	}
}
