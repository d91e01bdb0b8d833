/*
 * Sets off its explosion stat card as an area effect at its own position each time it is enabled,
 * setting up the room lookup on the first enable.
 */
using UnityEngine;

public class Hazard_ExplodeArea : Mobile_Object
{
	public bool ignoreInvincible;
	public StatCard_Explosion myExplosion;

	private bool init = false;
	void OnEnable()
	{
		CheckExplode();
	}

	protected virtual void CheckExplode()
	{
		if (!init)
		{
			Init_MobileObject();
			FindRoom();
			init = true;
		}

		if (myExplosion)
			Bullet_Main.CreateAOE(myTransform.position, Vector3.up, myExplosion, myRoom, null, ignoreInvincible, false);
	}
}
