/*
 * Raises particle emission with movement speed: each frame adds the base rate times
 * SpeedEmissionMod times three times the distance moved, capped at 100 extra.
 */
using UnityEngine;

public class Effect_ParticleMods : MonoBehaviour
{
    private ParticleSystem myParticles;
    private ParticleSystem.EmissionModule myParticleEmission;

    public float SpeedEmissionMod = 1;
    float defaultEmission;
    Vector3 lastPos;
	void Start ()
    {
        myParticles = GetComponent<ParticleSystem>();
        if (!myParticles)
            enabled = false;

        myParticleEmission = myParticles.emission;
        // Reads only the constant of the rate curve, taken as the base rate.
        defaultEmission = myParticles.emission.rateOverTime.constant;
        lastPos = transform.position;
	}
	
	void Update ()
    {
        // With a base rate of 10, a SpeedEmissionMod of 1 and a move of 0.5, the extra is 15,
        // giving 25.
        myParticleEmission.rateOverTime = defaultEmission + (Mathf.Min(100.0f, (defaultEmission * SpeedEmissionMod) * (transform.position - lastPos).magnitude * 3.0f));
        lastPos = transform.position;
    }
}
