/*
 * Runs one buff on a combatant: its per-frame action, its timer and its icon. Init stores the
 * callbacks, shrinks the icon to zero and treats a lifespan of zero or less as permanent. Update
 * counts down by scaled time, grows the icon in, flashes it near expiry and calls the action. When
 * time runs out, the character dies or no action is set, each Update calls BuffOver instead.
 * BuffOver fades the icon until it is nearly transparent, then DespawnBuff removes bonuses, the
 * buff entry and the icon, and runs the end callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class Buff_Effect : MonoBehaviour
{
    public Combatant_Base myChar;

    public float lifeSpan;

    private float flashColor;

    private Color defaultColor;

    public Buffs_Manager.BuffEffects myBuff;

    public Image myImage;

    public BuffAction myBuffAction;

    public BuffAction myBuffEnd;

    public string myID;

    public List<Bonus_Manager.Bonus> myBonuses = new List<Bonus_Manager.Bonus>();

    public float frame_LastDoT = -1f;

    private bool onForever;

    public Buff_Effect Init(Combatant_Base inChar, Buffs_Manager.BuffEffects inBuff, float inLifespan, Image inImage, BuffAction inAction, BuffAction inEnd)
    {
        myChar = inChar;
        myBuff = inBuff;
        lifeSpan = inLifespan;
        myImage = inImage;
        myBuffAction = inAction;
        myBuffEnd = inEnd;
        if (myImage)
        {
            myImage.rectTransform.localScale = Vector3.zero;
            myImage.color = new Color(myImage.color.r, myImage.color.g, myImage.color.b, 1f);
            defaultColor = myImage.color;
        }
        onForever = lifeSpan <= 0f;
        return this;
    }

    private void Update()
    {
        lifeSpan -= Game_Manager.timeScaled;
        // The timer is still decremented for permanent buffs but ignored; they end only on death
        // or a missing action.
        if (!onForever && lifeSpan <= 0f || myChar.myState == StateList.Dead || myBuffAction == null)
        {
            if (myBuffAction == null)
            {
                Debug.LogWarning("WARNING! A buff for " + myBuff.ToString() + " attached to " + myChar + " has NO ACTION! This is bad. [Frame " + Game_Manager.timeInSceneReal + "]", myChar);
            }
            BuffOver();
            return;
        }
        if ((bool)myImage)
        {
            if (myImage.transform.localScale != Vector3.one)
            {
                // Each step covers a quarter of the remaining gap at a time scale of 1, so the
                // scale goes 0, 0.25, 0.4375 and on toward one.
                myImage.transform.localScale = Vector3.Lerp(myImage.transform.localScale, Vector3.one, 0.25f * Game_Manager.timeScaled);
            }
            if (!onForever && lifeSpan < 60f)
            {
                // flashColor runs from 1 down to 0 at 0.1 per scaled frame, then restarts. Each
                // cycle starts at half-transparent black and eases back to the default color.
                if (flashColor <= 0f)
                {
                    flashColor = 1f;
                }
                myImage.color = Color.Lerp(defaultColor, Color.black / 2f, flashColor);
                flashColor -= Game_Manager.timeScaled * 0.1f;
            }
        }
        myBuffAction(this);
    }

    public void BuffOver()
    {
        // Each call cuts alpha by 0.1 and scale by 4%, so a fully opaque icon reaches near zero
        // after about ten frames and despawns on the next.
        if (!myImage || myImage.color.a < 0.01f || myBuffAction == null)
        {
            DespawnBuff();
            return;
        }
        myImage.transform.localScale *= 0.96f;
        myImage.color = new Color(myImage.color.r, myImage.color.g, myImage.color.b, myImage.color.a - 0.1f);
    }

    public void EndMe()
    {
        lifeSpan = 0f;
    }

    public void DespawnBuff()
    {
        while (myBonuses.Count > 0)
        {
            myBonuses.RemoveAt(0);
        }
        Bonus_Manager.RemoveBonuses(myChar.myData, this);
        myChar.myBuffs.Remove(myBuff);
        if (myBuffEnd != null)
        {
            myBuffEnd(this);
            // Clearing the delegate after the call keeps the end callback from running a second
            // time.
            myBuffEnd = null;
        }
        if ((bool)myImage)
        {
            myChar.myPersonalInterface.myBuffCanvas.RemoveBuffIcon(myImage);
            UnityEngine.Object.Destroy(myImage.gameObject);
        }
        // Destroy waits until the end of the frame, so disabling the component stops any further
        // Update until then.
        UnityEngine.Object.Destroy(this);
        base.enabled = false;
    }
    public delegate void BuffAction(Buff_Effect inBuff);
}
