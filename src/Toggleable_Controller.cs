/*
 * Base for components that drive a sibling Toggleable_Main found during Awake. Without one the
 * component disables itself, and SetAutomatorState does nothing unless overridden.
 */
using UnityEngine;

public class Toggleable_Controller : Mobile_Object 
{
	protected Toggleable_Main myToggleable;

	// Use this for initialization
	void Awake () 
	{
		Init ();
	}

	protected virtual void Init()
	{
		Init_MobileObject ();	
        FindRoom();

		if (myToggleable) 
		{ return; }

		myToggleable = GetComponent<Toggleable_Main> ();
		if (!myToggleable) 
		{
			enabled = false;
			return;
		}
	}

	public virtual void SetAutomatorState(PriteVan.BoolOps inBoolOp)
	{}
}
