/*
 * When the particle system reports it has stopped, it restarts the particles and the FMOD emitter,
 * so each particle cycle retriggers the sound. An optional light is reset to its starting
 * intensity at that moment and dims by lightFade per scaled frame in between. Without a light, the
 * component disables itself, since Update only serves the light.
 */
using UnityEngine;

/// <summary>
/// Used to sync Particles and FMOD Event exiting from a looping sound
/// </summary>
public class Effect_ParticleCompleteCallback : MonoBehaviour
{
    public FMODUnity.StudioEventEmitter_Belvelia myEventEmitter;
    public ParticleSystem myParticle;

    public Light myLight;
    public float lightFade = 0.1f;
    float lightStartIntensity;

    void Start()
    {
        if (myLight != null)
        {
            lightStartIntensity = myLight.intensity;
            myLight.intensity = 0;
            myLight.gameObject.SetActive(true);
        }
        enabled = myLight != null;
    }

    private void OnDisable() {
    }

    void Update()
    {
        if (myLight != null)
        {
            myLight.intensity -= lightFade * Game_Manager.timeScaled;
        }
    }

    /// <summary>
    /// Unity calls this only when the particle system's stop action is set to Callback.
    /// </summary>
    public void OnParticleSystemStopped()
    {
        myParticle.Play();
        myEventEmitter.Stop();
        myEventEmitter.enabled = true;
        myEventEmitter.Play();
        if (myLight != null)
        {
            myEventEmitter.enabled = true;
            myLight.intensity = lightStartIntensity;
        }
    }
}
