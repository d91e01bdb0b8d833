/*
 * Stationary World_Object whose initialisation only runs the base World_Object setup.
 */
using UnityEngine;

public class Static_Object : World_Object
{
	protected void Init_StaticObject ()
	{
		Init_WorldObject ();
	}
}
