/*
 * Deactivates and destroys its GameObject at Awake, based on debug mode and two flags.
 */
using UnityEngine;

public class Dev_ReleaseBuildRemover : MonoBehaviour
{
    [Header("Remove this object in non-Dev build!")]
    public bool RemoveInDebugToo = false;
    public bool RemoveONLYinDev = false;
    private void Awake()
    {
        // Root objects and disabled components are always kept. By default the object is removed
        // only outside debug mode. RemoveInDebugToo removes it in both modes, and RemoveONLYinDev
        // removes it only in debug mode.
        if (transform.parent == null || !enabled || (!RemoveInDebugToo && !RemoveONLYinDev && Game_Manager.IsDebugMode())
            || (RemoveONLYinDev && !Game_Manager.IsDebugMode()))
        { return; }

        gameObject.SetActive(false); Destroy(gameObject);
    }
    private void Update()
    {
    }
}
