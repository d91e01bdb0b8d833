/*
 * Runs one damage-over-time effect as a component on its victim. Init sets the per-tick damage and
 * the first tick time, and attaches visuals, an icon and buffs. Update deals ticks until the
 * duration ends, then tops up to the card's full Damage. EndMe takes the instance out of the
 * victim's myDoTs and destroys the component, and OnDestroy fades the visuals and ends the buffs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DoT_Instance : MonoBehaviour
{
    public StatCard_DoT myCard;
    public Target_Object myVictim;
    public Image myIcon;
    public GameObject myEffect;
    public List<Buff_Effect> myAttachedBuffs = new List<Buff_Effect>();
    public float frameCreated;
    public float frameLastDamaged;
    public float totalDamageDone;
    public float damageToApply;

    /// <summary>
    /// Also called on an existing instance to refresh it. The window restarts, and the null guards
    /// keep the icon and effect. The card's buffs are added once more, and totalDamageDone is not
    /// reset.
    /// </summary>
    public void Init(StatCard_DoT inCard, Target_Object inVictim)
    {
        myCard = inCard;
        myVictim = inVictim;
        frameCreated = Game_Manager.timeInSceneScaled;
        // The random offset is scaled down by 100, so the first tick comes roughly one to two
        // buffers after creation.
        frameLastDamaged = frameCreated + (PriteVan.randNum(0, myCard.DamageFrameBuffer * 100) / 100);
        // Per-tick damage spreads Damage over TimeInFrames / DamageFrameBuffer ticks; e.g. 30
        // damage over 300 with a buffer of 60 gives 5 ticks of 6.
        damageToApply = myCard.Damage / (myCard.TimeInFrames / myCard.DamageFrameBuffer);
        Transform attachPoint = inCard.AttachPart == ModelParts.Head ? inVictim.ReturnAimPoint_Head() : inVictim.ReturnAimPoint_Default().parent;
        if(myCard.ConstantEffect && !myEffect)
        {
            myEffect = Instantiate(myCard.ConstantEffect);
            myEffect.transform.localScale = myVictim.myTransform.localScale;
            myEffect.transform.position = attachPoint.transform.position;
            myEffect.transform.SetParent(attachPoint.transform);
        }
        if(inVictim.myType_Combatant)
        {
            if (myCard.Icon && !myIcon)
            { myIcon = Buffs_Manager.CreateBuffIcon(myVictim.myType_Combatant, myCard.Icon); }
            foreach (Buffs_Manager.BuffEffects inBuff in inCard.Buffs)
            {
                myAttachedBuffs.Add(Buffs_Manager.AddBuff(inVictim.myType_Combatant, inBuff, inCard.TimeInFrames));
            }
        }
    }
    static float secondsRemoved = 60;
    private void Update()
    {
        if (!myVictim)
        {
            EndMe();
            return;
        }
        if(myVictim.myType_Combatant && myVictim.myType_Combatant.currentEntrance)
        {
            // While the combatant is entering, the start moves forward by each frame's scaled
            // time, so the duration does not run down.
            frameCreated += Game_Manager.timeScaled;
            return;
        }
        if (Game_Manager.timeInSceneScaled >= (frameLastDamaged + myCard.DamageFrameBuffer))
        {
            if(damageToApply > 0)
            {
                DoT_Manager.ApplyDamage(myVictim, myCard, damageToApply, this);
                // Advances by one buffer rather than to the current time, so at most one tick
                // lands per Update and late ticks catch up over later frames.
                frameLastDamaged += myCard.DamageFrameBuffer;
            }
        }
        if (Game_Manager.timeInSceneScaled >= frameCreated + myCard.TimeInFrames)
        {
            // Deals whatever the ticks left short of the card's Damage; e.g. 4 ticks of 6 out of
            // 30 leave a final 6.
            if(totalDamageDone < myCard.Damage)
            {
                DoT_Manager.ApplyDamage(myVictim, myCard, myCard.Damage - totalDamageDone, this);
            }
            EndMe();
        }
    }

    public void EndMe()
    {
        myVictim.myDoTs.Remove(this);
        Destroy(this);
    }

    private void OnDestroy()
    {
        if(myIcon)
        { Destroy(myIcon.gameObject); }
        if (myEffect)
        {
            // The effect outlives this component: emission stops, an X_ParticleEnder with
            // maxLifespan 120 is attached, and each sound emitter gets a VolumeReducer.
            X_ParticleEnder ender = myEffect.AddComponent<X_ParticleEnder>();
            ender.maxLifespan = 120;
            foreach (ParticleSystem partSys in myEffect.GetComponentsInChildren<ParticleSystem>())
            {
                partSys.Stop();
            }
            foreach (FMODUnity.StudioEventEmitter_Belvelia emitter in myEffect.GetComponentsInChildren<FMODUnity.StudioEventEmitter_Belvelia>())
            {
                emitter.gameObject.AddComponent<VolumeReducer>().myEmitter = emitter;
            }
        }
        while (myAttachedBuffs.Count > 0)
        {
            if (myAttachedBuffs[0] != null)
            {
                myAttachedBuffs[0].EndMe();
            }
            myAttachedBuffs.RemoveAt(0);
        }
    }

    public void ReduceSeverity()
    {
        // Credits the damage share of 60 time units and moves the start back by 60, so expiry
        // comes 60 sooner; with 30 damage over 300, 6 is credited.
        totalDamageDone += myCard.Damage / (myCard.TimeInFrames / secondsRemoved);
        frameCreated -= secondsRemoved;
    }

    public class VolumeReducer : MonoBehaviour
    {
        public FMODUnity.StudioEventEmitter_Belvelia myEmitter;
        private void Update()
        {
            // Lowers the volume multiplier by 0.02 per unit of scaled time, so from 1 it reaches
            // silence after 50 units.
            myEmitter.volumeMult = Mathf.MoveTowards(myEmitter.volumeMult, 0, Game_Manager.timeScaled * 0.02f);
            myEmitter.ApplyVolume();
        }
    }
}
