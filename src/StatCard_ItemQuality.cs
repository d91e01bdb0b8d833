/*
 * Holds a list of item qualities and a parallel list of float strengths, with no logic of its own.
 */
using System.Collections.Generic;

[System.Serializable]
public class StatCard_ItemQuality : StatCard_Base
{
    public List<ItemQualities> Qualities = new List<ItemQualities>();
    public List<float> QualityStrength = new List<float>();
}
