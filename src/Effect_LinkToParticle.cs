/*
 * ActivateMe plays the linked particle system and its children, hides this object's renderer, and
 * shows EnableObject if one is set.
 */
using UnityEngine;

public class Effect_LinkToParticle : MonoBehaviour {

    public ParticleSystem LinkedParticle;
    public GameObject EnableObject;
    public void ActivateMe()
    {
        LinkedParticle.Play(true);
        GetComponent<Renderer>().enabled = false;
        if (EnableObject)
        {
            EnableObject.SetActive(true);
        }
    }
}
