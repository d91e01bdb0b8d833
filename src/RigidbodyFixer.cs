/*
 * Runs one LateUpdate after being added. It turns a kinematic rigidbody passed to Init off and
 * back on, then disables and destroys itself. It still self-destructs without a body.
 */
using System;
using UnityEngine;

public class RigidbodyFixer : MonoBehaviour
{

	private Rigidbody myRB;

	public void Init( Rigidbody inRB )
	{
		this.myRB = inRB;
	}

	private void LateUpdate()
	{
		if ( this.myRB != null )
		{
			if ( this.myRB.isKinematic )
			{
				this.myRB.isKinematic = false;
				this.myRB.isKinematic = true;
			}
		}
		this.enabled = false;
		UnityEngine.Object.Destroy( this );
	}
}
