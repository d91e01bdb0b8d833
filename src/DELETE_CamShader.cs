/*
 * Passes every rendered camera frame through thisTestMaterial into the output and logs a message
 * on each frame.
 */
using UnityEngine;

public class DELETE_CamShader : MonoBehaviour
{
    public Material thisTestMaterial;
    private void OnRenderImage(RenderTexture inTex, RenderTexture outTex)
    {
        Debug.Log("HELLO");
        Graphics.Blit(inTex, outTex, thisTestMaterial);
    }

    void Start()
    {
       
    }
    void Update()
    {
        
    }
}
