/*
 * Pulses a light's intensity between min and max by rate per frame, starting from zero; if no
 * light is assigned, it uses this object's Light.
 */
using UnityEngine;

public class Effect_LightPulse : MonoBehaviour {

    public Light thisLight;
    public float rate = 0.01f;
    public float max = 0.8f;
    public float min;
    int lightChange = 1;
	void Awake ()
	{
	    if(!thisLight)
            thisLight = GetComponent<Light>();
        thisLight.intensity = 0;
	}
	
	void Update () {

        thisLight.intensity += (rate * lightChange);
        // Reversing at either bound and then clamping keeps the intensity inside the range.
        if (thisLight.intensity >= max || thisLight.intensity <= min)
            { lightChange *= -1; }
        thisLight.intensity = Mathf.Clamp(thisLight.intensity, min, max);
    }
}
