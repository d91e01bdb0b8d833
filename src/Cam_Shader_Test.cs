/*
 * Adds a bloom effect to the camera image. OnRenderImage pulls the bright areas out of the frame
 * with material_Bloom into a half-float buffer. It then blends two shrunken copies of that buffer
 * over the running image with material_Combine, first at half size and then at quarter size, and
 * writes the result to the destination. Each pass renders into a fresh full-size target and
 * releases the one before it, so temp always holds the latest combined image.
 */
using UnityEngine;

public class Cam_Shader_Test : MonoBehaviour
{
    public Material material_IsoColor;
    public Material material_Bloom;
    public Material material_Combine;
    public float bloomIntensity = 1;
    public float bloomThresh = 5.53f;


    // Start is called before the first frame update
    void Start()
    {
    }

    private void OnRenderImage(RenderTexture src, RenderTexture dst)
    {
        //copy the source into temp
        RenderTexture temp = RenderTexture.GetTemporary(src.width / 1, src.height / 1, src.depth);
        // temp keeps an unmodified copy of the frame, and both combine passes layer bloom on top
        // of it.
        Graphics.Blit(src, temp);


        //bloom
        RenderTexture temp1 = RenderTexture.GetTemporary(src.width / 1, src.height / 1, src.depth, RenderTextureFormat.ARGBHalf);
        bloomThresh = Mathf.Clamp(bloomThresh, 0, 10);
        // The clamp writes back into the field, so an out-of-range inspector value is corrected in
        // place. The 0–10 range is then scaled to 0–1 for the shader, so 5.53 is sent as 0.553.
        material_Bloom.SetFloat("_Thresh", bloomThresh / 10);
        Graphics.Blit(src, temp1, material_Bloom);

        bloomIntensity = Mathf.Clamp(bloomIntensity, 0, 3);
        //BLUR!
        //first pass
        material_Combine.SetFloat("_BlendStr", bloomIntensity);
        RenderTexture temp3 = RenderTexture.GetTemporary(src.width / 2, src.height / 2, src.depth);
        // Blitting into a half-size target shrinks the bright pass. It comes out softer when the
        // combine shader stretches it back over the full-size image.
        Graphics.Blit(temp1, temp3);
        material_Combine.SetTexture("_BlendTex", temp3);
        // Combines into a separate texture, which then replaces temp.
        RenderTexture temp2 = RenderTexture.GetTemporary(src.width / 1, src.height / 1, src.depth);
        // The combine reads temp and writes into a new target. temp is released only after this
        // blit and is then replaced by the result.
        Graphics.Blit(temp, temp2, material_Combine);
        RenderTexture.ReleaseTemporary(temp);
        temp = temp2;
        RenderTexture.ReleaseTemporary(temp3);

        //second pass

        RenderTexture temp4 = RenderTexture.GetTemporary(src.width / 4, src.height / 4, src.depth);
        // A quarter-size copy of the same bright pass adds a coarser second layer on top of the
        // first result.
        Graphics.Blit(temp1, temp4);
        material_Combine.SetTexture("_BlendTex", temp4);
        temp2 = RenderTexture.GetTemporary(src.width / 1, src.height / 1, src.depth);
        Graphics.Blit(temp, temp2, material_Combine);
        RenderTexture.ReleaseTemporary(temp);
        temp = temp2;
        RenderTexture.ReleaseTemporary(temp4);

        //removed memory
        RenderTexture.ReleaseTemporary(temp1);

        // temp1 was released above because neither pass needs it any more.
        Graphics.Blit(temp, dst);


        //flush memory
        RenderTexture.ReleaseTemporary(temp);
    }


    // Update is called once per frame
    void Update()
    {
      
    }
}
