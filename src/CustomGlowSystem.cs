/*
 * Lazily created single instance, a plain class rather than a component, that holds the set of
 * registered glow objects. Because the storage is a HashSet, each object appears at most once.
 */
using System.Collections.Generic;

using UnityEngine;

public class CustomGlowSystem
{
    static CustomGlowSystem m_Instance;
    public static CustomGlowSystem instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new CustomGlowSystem();
            }
            return m_Instance;
        }
    }
    internal HashSet<CustomGlowObj> m_GlowObjs = new HashSet<CustomGlowObj>();


    public void Add(CustomGlowObj o)
    {
        // Removing before adding leaves exactly one entry whether or not the object was already
        // present.
        Remove(o);
        m_GlowObjs.Add(o);
    }

    public void Remove(CustomGlowObj o)
    {
        m_GlowObjs.Remove(o);
    }
}
