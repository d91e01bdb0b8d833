/*
 * Copies a color property from another renderer's material onto a cloned material on this object's
 * renderer or optional projector, blended toward white by LerpToWhite, while keeping this
 * material's own alpha. Start picks the first material holding each property and deactivates the
 * object if either is missing. LateUpdate writes only while the camera is in this object's room,
 * and only when the source color changed.
 */
using UnityEngine;


//Takes the color of an object and copies it to its own material color! 
//Like a glow or energizing effect!

public class Effects_ColorMatcher : World_Object {

	public Renderer matchRenderer;
	public string theirProperty;
	public Projector myOptionalProjector;
	[Range(0,1)]
	public float LerpToWhite;
	public string myProperty;


	Material theirMatchMaterial;
	Material myMatchMaterial;
	float defaultAlpha = 1;

	Color prevColor = Color.black;

	void Start () {
		FindRoom ();
		
		foreach(Material m in matchRenderer.sharedMaterials){
			if (m.HasProperty (theirProperty)) {
				theirMatchMaterial = m;
				break;
			}
		}

		if (!theirMatchMaterial) {
			this.gameObject.SetActive (false);
			return;
		}

		if (myOptionalProjector != null) {
			myMatchMaterial = Effects_ObjectVisuals.ReturnMaterialCloned (myOptionalProjector.material);
		} else {
			Renderer r = GetComponent<Renderer> ();
			Material[] mats = r.sharedMaterials;
			for (int i = 0; i < mats.Length; i++) {
				if (mats [i].HasProperty (myProperty)) {
					// The clone is written back into the array and reassigned, so only this
					// renderer gets the changed material.
					mats [i] = Effects_ObjectVisuals.ReturnMaterialCloned (mats [i]);
					myMatchMaterial = mats [i];
					break;
				}
			}
			r.sharedMaterials = mats;
		}

		if (!myMatchMaterial) {
			this.gameObject.SetActive (false);
			return;
		}

		// Alpha is read once here, and every copied color is forced to it.
		defaultAlpha = myMatchMaterial.GetColor (myProperty).a;
	}
	void LateUpdate(){
		if (myRoom != Cam_Main.currentRoom) {
			return;
		}

		Color newColor = theirMatchMaterial.GetColor (theirProperty);
		// prevColor stores the unblended source color, so an unchanged source is skipped even
		// though the written color is blended.
		if (newColor != prevColor) {
			prevColor = newColor;
			newColor = Color.Lerp (newColor, Color.white, LerpToWhite);
			newColor.a = defaultAlpha;
			myMatchMaterial.SetColor (myProperty, newColor);
		}
	}	
}
