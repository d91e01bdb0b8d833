/*
 * Moves this object under the room's debris container while copying its former parent's position
 * each frame; once that parent is destroyed, it stops the given particle system. Following starts
 * only after Init records the parent.
 */
using UnityEngine;

public class Effects_DeParent : MonoBehaviour {

	[Header("This Particle Emitter or Object will de-parent itself on Awake, and follow its parent around.")]
	private Transform myParent;
	private Transform myTransform;
	public ParticleSystem myParticleToDisable;

	public void Init(Room_Main inRoom){
		myTransform = transform;
		myParent = myTransform.parent;
		myTransform.SetParent(inRoom.allDebris);
	}
	void LateUpdate () {
		if (myParent) {
			myTransform.position = myParent.position;
		} else {
			if (myParticleToDisable) {
				myParticleToDisable.Stop ();	
			}
		}
	}
}
