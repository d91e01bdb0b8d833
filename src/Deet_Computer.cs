/*
 * Cycles a screen's material through a list of textures, each paired by index with a color sent to
 * an optional projector. A texture stays up for cycleLength plus a random extra before the next
 * one is chosen, in order or at random. Start appends each linked Deet_Camera's render texture as
 * an extra entry. Start must run before Update, SetScreenTexture or UpdateScale, because it
 * fetches the renderer they all use.
 */
using System.Collections.Generic;
using UnityEngine;

public class Deet_Computer : MonoBehaviour
    {
    public List<Texture> myScreenTextures;
    public bool NullTexturesClearScreen;
    public List<Color> myScreenColors;
    public Effects_LightMods myProjector;

    [Range(1, 60 * 15)] public float cycleLength = 60;

    [Space(10)]
    public List<Deet_Camera> myCameras = new List<Deet_Camera>();
    [Space(10)]
    public bool RandomizeScreenOrder;
    [Range(0, 60 * 15)] public float cycleVariation;
    private Renderer myRenderer;
    private float screenTimer;
    private float thisVariation;
    private int textureIndex;
    public bool DisableCamWhenOutOfView;


    private void Start()
        {
        myRenderer = GetComponent<Renderer>();
        if (!myRenderer) { Destroy(this); return; }

        // Cloning the shared material keeps this screen's texture, scale and offset changes off
        // every other renderer that uses the same material asset.
        myRenderer.sharedMaterial = Instantiate(myRenderer.sharedMaterial);
        myRenderer.sharedMaterial.name = "ScreenMaterial";

        if (!NullTexturesClearScreen)
            {
            // Null entries are kept only when NullTexturesClearScreen is set, since
            // SetScreenTexture treats a null as a blank screen.
            myScreenTextures.RemoveAll(o => o == null);
            }

        // Colors are padded to the texture count by repeating the last color, or black when the
        // list is empty, so each index is valid in both lists.
        while (myScreenColors.Count < myScreenTextures.Count)
            {
            myScreenColors.Add(myScreenColors.Count > 0 ? myScreenColors[myScreenColors.Count - 1] : Color.black);
            }

        foreach (Deet_Camera C in myCameras)
            {
            // Camera feeds are added after the padding, so each camera's texture and its fixed
            // tint share the same index.
            myScreenTextures.Add(C.ReturnMyRenderTexture());
            myScreenColors.Add((Color.red + Color.grey) * 2);
            }

        // A projector on an inactive object is treated as absent, so no colors are sent to it.
        if (myProjector && !myProjector.gameObject.activeSelf)
            {
            myProjector = null;
            }

        SetScreenTexture(0);

        if (DisableCamWhenOutOfView)
            {
            for (int i = 0; i < myCameras.Count; i++)
                {
                myCameras[i].linkedSurface = transform;
                }
            }
        }

    private void Update()
        {
        if (screenTimer > cycleLength + thisVariation)
            {
            textureIndex = RandomizeScreenOrder ? PriteVan.randNum(myScreenTextures.Count - 1) : textureIndex + 1;
            // In sequential mode the index wraps to 0 once it steps past the last texture.
            if (textureIndex >= myScreenTextures.Count) { textureIndex = 0; }
            SetScreenTexture(textureIndex);
            screenTimer -= screenTimer + thisVariation;
            thisVariation = PriteVan.randNum(0, cycleVariation);
            }

        screenTimer += Game_Manager.timeScaled;
        }

    public void SetScreenTexture(int i)
        {
        // An empty list leaves the material unchanged instead of indexing out of range.
        if (myScreenTextures.Count == 0) { return; }
        myRenderer.sharedMaterial.SetTexture("_MainTex", myScreenTextures[i]);
        // A null texture hides the renderer rather than drawing the material without a texture.
        myRenderer.enabled = myScreenTextures[i] != null;
        if (myProjector)
            {
            myProjector.SetOriginalColorForAll(myScreenColors[i]);
            }
        }
    public void AddScreenTexture(Texture2D inTexture, Color inColor)
        {
        myScreenTextures.Add(inTexture);
        myScreenColors.Add(inColor);
        }

    public void UpdateScale(float inScale)
        {
        UpdateScale(Vector2.one* inScale);
        }
    public void UpdateScale(Vector2 inScale)
        {
        myRenderer.sharedMaterial.SetTextureScale("_MainTex", inScale);
        // The offset is (1 - scale) squared over 2 on each axis; a scale of 0.5 gives (0.5 × 0.5)
        // / 2 = 0.125.
        myRenderer.sharedMaterial.SetTextureOffset("_MainTex", new Vector2((Mathf.Pow(1 - inScale.x, 2)) / 2, (Mathf.Pow(1 - inScale.y, 2)) / 2));
        }
    }
