/*
 * Registers itself as the simple-type controller after base setup; its per-frame run does nothing.
 */
using System;
using UnityEngine;

[System.Serializable]
public class Controller_Simple : Controller_Base
{
	public override void Init()
	{
		base.Init();
		myType_Simple = this;
	}

	public override void RunController()
	{
	}
}
