/*
 * Floating hit counter above a target during a tantrum. SetTantrumHits reuses the counter stored
 * on the target's personal interface, or spawns one at the target's chat point scaled to the
 * target. SetAnimator shows the sprite for the hit count and restarts or finishes the animation.
 * Update matches animator speed to game pause and speeds the animation up after recent hits. It
 * fades out when the target leaves its valid tantrum state and destroys the counter if the target
 * is gone.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_TantrumCounter : MonoBehaviour
{
    public Image CounterImage;
    public Animator myAnimator;

    public List<Sprite> CounterSprites = new List<Sprite>();


    private Target_Object myDude;
    private int myHits;
    private bool amPlaying = true;


    /// <summary>
    /// Frame window used in the speed formula in Update.
    /// </summary>
    public static int AngryFrames = 150;
    private enum EndStatus { None, Failed, Complete}
    private EndStatus myEnding;

    public static void SetTantrumHits(Target_Object inTarget, int inHits)
    {
        UI_TantrumCounter TC = inTarget.myPersonalInterface.myTantrumCounter;
        if (!TC)
        {
            TC = (Instantiate(Resources.Load("UI/UI_TantrumCounter")) as GameObject).GetComponent<UI_TantrumCounter>();
            TC.transform.localScale *= inTarget.MyScale;
            TC.transform.SetParent(inTarget.transform);
            TC.transform.position = inTarget.myAnimator.myChatPoint.position;
        }

        TC.myDude = inTarget;
        inTarget.myPersonalInterface.myTantrumCounter = TC;

        TC.SetAnimator(inHits);
    }

    private void SetAnimator(int inHits)
    {
        // Once complete, a hit count below 2 is ignored; a count of 2 or more restarts the
        // counter.
        if (myEnding == EndStatus.Complete && inHits < 2)
            return;

        // Clamped to the sprite count; inHits must be at least 1, because sprite index inHits − 1
        // is read.
        myHits = Mathf.Min(CounterSprites.Count, inHits);
        CounterImage.sprite = CounterSprites[myHits - 1];

        enabled = true;
        myEnding = EndStatus.None;

        // One or two hits start from the beginning and three or four from 25% in. Five plays the
        // completion with a bottle-break sound, and above five only the sprite changes.
        if (inHits < 5)
            myAnimator.Play("Start", 0, inHits <= 2 ? 0 : .25f);
        else if (inHits == 5)
        {
            FadeOut(EndStatus.Complete);
            Audio_Manager.PlaySound("event:/Foley/Glass Bottles/Wine Bottle Break", 2);
        }
    }

    private void Update()
    {
        // amPlaying equal to paused means they are out of sync, so it is flipped and the animator
        // is frozen or resumed.
        if (amPlaying == Game_Manager.ReturnPaused())
        {
            amPlaying = !Game_Manager.ReturnPaused();
            myAnimator.speed = amPlaying ? 1 : 0;
        }



        // After a fade has started, only the pause handling above runs.
        if (myEnding != EndStatus.None)
            return;


        if (!myDude)
        {
            Done();
            return;
        }

        if (!myDude.TantrumHit_ValidState())
        {
            FadeOut(EndStatus.Failed);
            return;
        }


        // Speed is highest right after a melee hit and drops to 1 once AngryFrames have passed
        // since that hit.
        myAnimator.SetFloat("speed", 1 + (AngryFrames - PriteVan.ScaledTimeSinceFrame(myDude.myFrame_LastHit_H2H)) / AngryFrames * 2);
    }

    private void FadeOut(EndStatus inEnd)
    {
        myAnimator.Play(inEnd == EndStatus.Complete ? "Done" : "End");
        myEnding = inEnd;
    }

    private void Done()
    {
        // Clears the target's link only if it still points at this counter, so a newer counter is
        // not unlinked.
        if (myDude && myDude.myPersonalInterface != null && myDude.myPersonalInterface.myTantrumCounter == this)
            myDude.myPersonalInterface.myTantrumCounter = null;

        enabled = false;
        Destroy(gameObject);
    }
}
