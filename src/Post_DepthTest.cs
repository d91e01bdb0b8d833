/*
 * Passes each frame of this camera, including in edit mode, through depthMat with depth-normals
 * generated.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Post_DepthTest : MonoBehaviour {
	public Material depthMat;
	
	void Update(){
		if (Input.GetKeyDown(KeyCode.E)){
			// The E key switches _showNormalColors between 0 and 1.
			if (depthMat.GetFloat("_showNormalColors") == 0){
				depthMat.SetFloat("_showNormalColors", 1);
			}
			else{
				depthMat.SetFloat("_showNormalColors", 0);
			}
		}
	}
	
	void OnEnable(){
		GetComponent<Camera>().depthTextureMode = DepthTextureMode.DepthNormals;
	}
	
	void OnRenderImage(RenderTexture source, RenderTexture destination){
		Graphics.Blit(source, destination, depthMat);
	}
}
