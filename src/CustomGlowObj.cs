/*
 * Keeps this component registered in the shared glow set while it is enabled, in edit mode as well
 * as play mode: it adds itself on enable and start, and removes itself on disable. Adding twice is
 * harmless, because the set holds each object at most once.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CustomGlowObj : UnityEngine.MonoBehaviour
{
    public Material glowMaterial;

    public void OnEnable()
    {
        AddObject();
    }

    public void Start()
    {
        AddObject();
    }

    public void OnDisable()
    {
        RemoveObject();
    }

    [ContextMenu("Add Object to Glow Buffer")]
    public void AddObject()
    {
        // The log line is written only when the object was not already in the set, so repeat calls
        // from OnEnable and Start log once.
        if (!CustomGlowSystem.instance.m_GlowObjs.Contains(this))
        {
            Debug.Log("Added " + name + " to glow bffer");
        }
        CustomGlowSystem.instance.Add(this);
    }
    [ContextMenu("Remove Object from Glow Buffer")]
    public void RemoveObject()
    {
        // The log line is written only if the object was actually present; removal itself runs
        // either way.
        if (CustomGlowSystem.instance.m_GlowObjs.Contains(this))
        {
            Debug.Log("Removed " + name + " from glow bffer");
        }
        CustomGlowSystem.instance.Remove(this);
    }
}
