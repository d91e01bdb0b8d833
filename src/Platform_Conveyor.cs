using UnityEngine;
using System;

/// <summary>
/// Platform that moves everything riding it by a fixed local offset per frame.
/// </summary>
public class Platform_Conveyor : Platform_CharacterSticker
{
	[Header("	CONVEYOR VARS")]
	public Vector3 shiftDir = Vector3.right*0.03f; // The direction that the conveyor shifts our character
    public Effect_AnimateOffsetTexture myLinkedAnimatedMaterial; // Effect related to this platform that animates as we move

    protected override void Update_Default() 
	{
		base.Update_Default();
		
	}

    protected override void LateUpdate_Default()
    {
        // Loop through our riders and shift them for A) Visual consistency and B) Real-Time Collision
        for (int i = 0; i < myRiders.Count; i++)
        {
            if (myRiders[i])
            {
                // Riders move by shiftDir in local space each late update, scaled by game time, so
                // a rotated conveyor carries along its own facing; null entries are skipped.
                myRiders[i].position += myTransform.TransformDirection(shiftDir) * Game_Manager.timeScaled;
            }
        }

        base.LateUpdate_Default();
    }

    public override void Collision_Exit(Collision inCollision)
    { 

		base.Collision_Exit(inCollision);

        // Only riders we were carrying get the exit push, and they are dropped from the list after
        // it so they stop being shifted.
        if (myRiders.Contains(inCollision.rigidbody))
        {
            // Shift our rider later when they leave us (Prevents Floaty Character Controller!!)
            inCollision.rigidbody.AddForce(myTransform.TransformDirection(shiftDir) * 50f, ForceMode.Impulse);
            myRiders.Remove(inCollision.rigidbody);
        }

	}
}
