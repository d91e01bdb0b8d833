/*
 * Full-screen effect, also active in the editor, that copies both slider values into the shader
 * material each frame and then blits the source through it.
 */
using System;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

[ExecuteInEditMode]
public class PostEffect_Greyscale : ImageEffectBase
{
    [Range(0, 1)]
    public float colorBoost = 1f;

    [Range(0, 1)]
    public float desaturate = 0.78f;

    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        material.SetFloat("_ColorBoost", colorBoost);
        material.SetFloat("_Desaturate", desaturate);
        Graphics.Blit(source, destination, material);
    }
    
}
