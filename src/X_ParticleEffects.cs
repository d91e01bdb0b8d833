/*
 * On Awake, caches the ParticleSystem on this object and destroys this component if there is none.
 * With EnableRestart, every enable clears existing particles, including those of child systems,
 * and plays again from the start.
 */
using UnityEngine;

public class X_ParticleEffects : MonoBehaviour 
{
	public enum ParticleEffect
	{
		EnableRestart,
	}

	public ParticleEffect myEffect;
    private ParticleSystem mySystem;

    void Awake ()
    {
        mySystem = gameObject.GetComponent<ParticleSystem>();
        if (mySystem == null) Destroy(this);
    }
	
    void OnEnable ()
    {
		if (myEffect == ParticleEffect.EnableRestart)
		{
			mySystem.Clear(true);
			mySystem.Play(true);
		}

        
	}
}
