/*
 * Base asset type for settings; Launch does nothing unless a subclass overrides it.
 */
using UnityEngine;

public class Settings_SO : ScriptableObject
{
    public virtual void Launch()
    {
    }
}
