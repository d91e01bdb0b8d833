/*
 * Fades a renderer's material by stepping its "_Transparent" float each frame once a delay has
 * passed, then runs the optional myAction and, by default, destroys its object. Only one fade is
 * kept: each new instance's Start destroys the previous currentFade's object. BeginFade restarts
 * the delay and sets the starting value, and it relies on Start having already fetched the
 * renderer.
 */
using UnityEngine;

public class Effect_FadeInOut : MonoBehaviour
{
    public FadeType myFade = FadeType.FadeOut;

    public int fadeStart = 10;

    public float fadeSpeed = 1;

    public bool destroyOnComplete = true;

    public static Effect_FadeInOut currentFade;

    float myAlpha, myLifespan;

    public System.Action myAction;

    Renderer myRenderer;

    void Start()
    {
        if (currentFade != null)
        {
            Destroy(currentFade.gameObject);
        }

        currentFade = this;

        // Scaled once here, so the default 1 becomes a step of 0.001 per frame, and a full 0-to-1
        // fade takes 1000 frames.
        fadeSpeed *= 0.001f;

        myRenderer = GetComponent<Renderer>();

        myRenderer.sharedMaterial = Effects_ObjectVisuals.ReturnMaterialCloned(myRenderer.sharedMaterial);
    }

    void Update()
    {
        #region Fading
        // The delay counts timeReal units; SecondsPassed treats 60 of them as one second.
        myLifespan += Game_Manager.timeReal;

        if (myLifespan > fadeStart)
        {
            // The value is read back from the material each frame, so changes made elsewhere carry
            // into the fade.
            myAlpha = myRenderer.sharedMaterial.GetFloat("_Transparent");

            if (myFade == FadeType.FadeOut)
            {
                myAlpha -= fadeSpeed;
            }
            else if (myFade == FadeType.FadeIn)
            {
                myAlpha += fadeSpeed;
            }

            myRenderer.sharedMaterial.SetFloat("_Transparent", myAlpha);

            // Leaving the 0..1 range is what ends the fade and calls completeMe.
            if (myAlpha > 1 || myAlpha < 0)
            {
                myAlpha = Mathf.Clamp01(myAlpha);
                myFade = FadeType.Finished;
                completeMe();
            }
        }
        #endregion
    }

    void completeMe()
    {
        if (myAction != null)
        {
            myAction();
        }

        if (destroyOnComplete)
        {
            Destroy(gameObject);
        }
    }

    #region Helper
    public void BeginFade(FadeType inFade, int inStartTimer)
    {
        fadeStart = inStartTimer;
        myLifespan = 0;
        myFade = inFade;

        // Sets the starting value: 0 for FadeIn, and 1 for any other type.
        myRenderer.sharedMaterial.SetFloat("_Transparent", inFade == FadeType.FadeIn ? 0 : 1);
    }

    public float SecondsPassed()
    {
        return (myLifespan) / 60;
    }

    public enum FadeType
    {
        FadeIn,
        FadeOut,
        Finished
    }
    #endregion
}
