/*
 * Animates textures on a renderer or a RawImage. Awake replaces the renderer's shared materials
 * with the array from Effects_ObjectVisuals.ReturnMaterialCloned_Array, applies TilingOverride to
 * the chosen slots and keeps those in finalMats. Update then swaps random sprites, flips the
 * image, and scrolls the texture offset of finalMats. Update skips work while paused or while a
 * room exists that is not the camera's current one.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class Effect_TextureEffects : Static_Object
{
    public enum Effects
    {
        Rotate90,
        InvertX,
        InvertY,
        Rotate180
    }
    public Effects[] myEffects;
    public Sprite[] mySprites;
    public bool randomSprite;

    public RawImage myImage2;

    public Vector2 OffsetShift;
    public Vector2 TilingOverride;

    List<Material> finalMats = new List<Material>();
    public List<int> OnlyUseTheseMaterials = new List<int>();

    void Awake()
    {
        FindRoom();

        Renderer myR = GetComponent<Renderer>();
        if (myR)
        {
            Material[] mats = Effects_ObjectVisuals.ReturnMaterialCloned_Array(myR.sharedMaterials);
            // finalMats is filled only inside this branch. With TilingOverride at zero,
            // OffsetShift never scrolls anything.
            if (mats.Length != 0 && TilingOverride != Vector2.zero)
            {
                for (int i = 0; i < mats.Length ; i++)
                {
                    // An empty or null OnlyUseTheseMaterials selects every material slot.
                    // Otherwise only the listed indices are changed.
                    if (OnlyUseTheseMaterials == null || OnlyUseTheseMaterials.Count <= 0 || OnlyUseTheseMaterials.Contains(i))
                    {
                        // The multiplication is per component, so a scale of (1,1) times (2,3)
                        // gives (2,3).
                        mats[i].SetTextureScale("_MainTex", mats[i].GetTextureScale("_MainTex") * TilingOverride);
                        if (mats[i].HasProperty("_BumpMap"))
                            mats[i].SetTextureScale("_BumpMap", mats[i].GetTextureScale("_BumpMap") * TilingOverride);
                        if (mats[i].HasProperty("_CubeMap"))
                            mats[i].SetTextureScale("_CubeMap", mats[i].GetTextureScale("_CubeMap") * TilingOverride);

                        finalMats.Add(mats[i]);
                    }
                }
            }
            // The array is assigned back even when no tiling was changed.
            myR.sharedMaterials = mats;
        }

        if (!myImage2)
            myImage2 = GetComponent<RawImage>();
    }

    Vector2 newOffset = Vector2.zero;

    void Update()
    {
        if (Game_Manager.ReturnPaused() || (myRoom && myRoom != Cam_Main.currentRoom))
            return;

        // With more than one sprite, a new random texture is picked every frame.
        if (mySprites.Length > 1)
        {
            myImage2.texture = PriteVan.RandomElement<Sprite>(mySprites).texture;
        }

        for (int i=0;i<myEffects.Length;i++)
        {
            if (myEffects[i] == Effects.InvertX)
            {
                // The sign is negated on every frame, so the image flips back and forth each
                // Update.
                myImage2.rectTransform.localScale = new Vector3(-myImage2.rectTransform.localScale.x, myImage2.rectTransform.localScale.y, myImage2.rectTransform.localScale.z);
            }
            else if (myEffects[i] == Effects.InvertY)
            {
                myImage2.rectTransform.localScale = new Vector3(myImage2.rectTransform.localScale.x, -myImage2.rectTransform.localScale.y, myImage2.rectTransform.localScale.z);
            }
        }

        if (finalMats.Count > 0 && OffsetShift != Vector2.zero)
        {
            newOffset += OffsetShift*Game_Manager.timeScaled;
            // The offset wraps once per frame per axis. For example, 1.05 becomes 0.05 and -0.1
            // becomes 0.9.
            if (newOffset.x > 1)
                newOffset.x--;
            else if (newOffset.x < 0)
                newOffset.x++;
            if (newOffset.y > 1)
                newOffset.y--;
            else if (newOffset.y < 0)
                newOffset.y++;

            for (int i = 0; i < finalMats.Count; i++)
            {
                // All kept materials share a single offset, applied to the main texture and also
                // to the bump and cube maps when the shader has them.
                finalMats[i].SetTextureOffset("_MainTex", newOffset);
                if (finalMats[i].HasProperty("_BumpMap"))
                    finalMats[i].SetTextureOffset("_BumpMap", newOffset);
                if (finalMats[i].HasProperty("_CubeMap"))
                    finalMats[i].SetTextureOffset("_CubeMap", newOffset);
            }
        }
    }
}
