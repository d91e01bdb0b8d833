using System.Collections.Generic;
using UnityEngine;

// This is just a 'wrapper' type to make working with List<List<> easier in the Unity Editor
public class LibraryStorage : ScriptableObject
{
    // Mostly unnecessary; Mod Tools handle searching the library for the requested asset
    public T ReturnObjectByName<T>(string inName) where T : class
    {
        // Null entries are skipped and the first name match wins.
        foreach (Object o in Storage)
            if (o)
                if (o.name == inName)
                    return (o.GetType() == typeof (GameObject) && typeof (T) != typeof (GameObject))
                             ? (o as GameObject).GetComponent<T>()
                             : o as T;
        return null;
    }

    [ContextMenu(" > Sort")]
    public void DEV_Sport()
    {
        Storage.Sort(delegate(Object a, Object b) { return a.name.CompareTo(b.name); });
    }

    [ContextMenu(" > REMOVE NON-PARTICLES")]
    public void DEV_Filter_Particles()
    {
        // Keeps only GameObject entries that carry a ParticleSystem.
        Storage.RemoveAll(
            delegate(Object o)
                { return !o.GetType().IsAssignableFrom(typeof (GameObject))
                         || !(o as GameObject).GetComponent<ParticleSystem>(); });
    }
    //--------------------------------------------------------------------------------------------

    public List<Object> Storage = new List<Object>();
}
