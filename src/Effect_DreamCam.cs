/*
 * Drives a dream-style camera filter through Animator layer 1, whose weight eases each frame
 * toward EffectWeight, or toward 1 while that layer's current state is tagged "max". The last
 * instance to wake becomes the static currentDream, and every static method acts on it, so those
 * calls need an instance to have woken first; only ResetEnabled checks for one. A graphics option
 * masks every toggle, so the filter stays off whatever is requested.
 */
using UnityEngine;
using UnityEngine.UI;

public class Effect_DreamCam : MonoBehaviour
{
    public bool AmEnabled, UseStartupAnim = true;
    public float EffectWeight = 0.3f;
    [Space(20)]
    public Animator myAnimator;

    public static Effect_DreamCam currentDream;
    float currentWeight;
    void Awake()
    {
        currentDream = this;
        currentWeight = EffectWeight;
        if (AmEnabled && !Game_Manager.gameOptions.Graphics_DisableDreamFilter)
        {
            myAnimator.Play(UseStartupAnim ? "Start" : "On", 1, 0);
        }

        currentDream.myAnimator.SetBool("UseStartAnim", UseStartupAnim);

        EnableMe(AmEnabled);
    }

    public static void EnableMe(bool inEnabled)
    {
        EnableMe(inEnabled, currentDream.EffectWeight);
    }

    public static void EnableMe(bool inEnabled, float inWeight)
    {
        // SetAmActive(true) still stores AmEnabled as true even when this mask turns the toggle
        // off.
        inEnabled &= !Game_Manager.gameOptions.Graphics_DisableDreamFilter;
        currentDream.myAnimator.SetBool("ToggleMe", inEnabled);

        currentDream.EffectWeight = inWeight;
        // Re-enables Update, which turns itself off again once the weight settles.
        currentDream.enabled = true;
    }

    public static void ResetEnabled()
    {
        if (currentDream)
        {
            EnableMe(currentDream.AmEnabled);
        }
    }

    public static void SetAmActive(bool inActive)
    {
        currentDream.AmEnabled = inActive;
        EnableMe(inActive);
    }

    void Update()
    {
        bool isOff = myAnimator.GetCurrentAnimatorStateInfo(1).IsTag("max");

        // Steps 0.01 per scaled time unit, so going from 0.3 to 1 takes 70 steps at a timeScaled
        // of 1.
        currentWeight = Mathf.MoveTowards(currentWeight, isOff ? 1 : EffectWeight, 0.01f * Game_Manager.timeScaled);
        myAnimator.SetLayerWeight(1, currentWeight);

        // Exact equality is reliable because MoveTowards lands exactly on its target.
        if (currentWeight == EffectWeight && !isOff)
        {
            this.enabled = false;
        }
    }
}
