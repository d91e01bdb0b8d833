/*
 * Attaches one particle "stars" effect to a combatant's head and later winds it down.
 * ApplyRagdollStars is the entry point: it spawns a copy of Wounds_System.Default_LostCorpusStars,
 * calls Init to link it both ways with the combatant, and sets the combatant's knockdownShield.
 * EndMe clears that link and then either destroys the object or shortens the life of its live
 * particles.
 */
using UnityEngine;
using System.Linq;

[RequireComponent(typeof(ParticleSystem))]
public class Effect_RagdollStars : MonoBehaviour 
{
    public static void ApplyRagdollStars(Combatant_Base inDude, bool modifyKnockdown)
    {
        // A combatant holds at most one stars effect, so a second call returns early while
        // myRagdollStars is set.
        if (inDude.myRagdollStars)
            return;

        inDude.myRagdollStars = Instantiate(Wounds_System.Default_LostCorpusStars);
        inDude.myRagdollStars.Init(inDude);
        inDude.knockdownShield = true;
    }

    // Use this for initialization
    protected void Init(Combatant_Base inDude) 
    {
        inDude.giveStarsOnRagdoll = false;
        inDude.myRagdollStars = this;
        myDude = inDude;
        myTransform = transform;
        myTransform.parent = inDude.ReturnAimPoint_Head();
        // The size follows the combatant halfway, as 0.5 + MyScale/2. A MyScale of 1 gives 1, and
        // a MyScale of 2 gives 1.5.
        myTransform.localScale = Vector3.one * (0.5f + inDude.MyScale / 2);
        myTransform.localPosition = Vector3.zero;
    }

    public void EndMe()
    {
        // The back-reference is cleared first, so ApplyRagdollStars can give this combatant a new
        // effect while this one fades.
        myDude.myRagdollStars = null;
        myParticle.Stop(true,ParticleSystemStopBehavior.StopEmitting);
        // When the system does not report itself stopped, or the combatant is off camera, the
        // object is destroyed at once. Otherwise the particles it returns are kept and cut short.
        if (!myParticle.isStopped || !myDude.seenByCamera)
            Destroy(this.gameObject);
        else
        {
            // The buffer is sized to main.maxParticles so GetParticles can copy every live
            // particle. SetParticles writes back only the count that was returned.
            stars = new ParticleSystem.Particle[myParticle.main.maxParticles];
            int particles = myParticle.GetParticles(stars);
            for (int i=0;i<particles;i++)
                stars[i].remainingLifetime = Mathf.Min(stars[i].remainingLifetime,0.65f);
            myParticle.SetParticles(stars,particles);
        }
    }

    public ParticleSystem myParticle;
    private Combatant_Base myDude;
    private Transform myTransform;

    #region OPTIMIZED
    delegate void EffectDelegate();
    EffectDelegate myEffectActions;
    #endregion OPTIMIZED

    private ParticleSystem.Particle[] stars;
}
