/*
 * Turns fog off while this camera renders, then restores the previous setting.
 */
using UnityEngine;

public class FogDisabler : MonoBehaviour {
	
	bool revertFogState;
	
	void OnPreRender() {
		revertFogState = RenderSettings.fog;
		RenderSettings.fog = false;
	}
	void OnPostRender() {
		RenderSettings.fog = revertFogState;
	}
}
