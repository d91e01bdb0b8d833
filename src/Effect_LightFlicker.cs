/*
 * Does nothing except log an error at start that names its object.
 */
using UnityEngine;

public class Effect_LightFlicker : MonoBehaviour
{
    void Start()
    {
        Debug.LogError("ERROR! " + name + " is using Effect_LightFlicker! We don't do this anymore!");
    }
}
