/*
 * Holds only a nested enum of seven stat categories, from Weapon to Skill.
 */
using UnityEngine;

public class Stats_Creator
{
    public enum StatTypes
    {
        Weapon,
        Armor,
        Character,
        Squad,
        Wave,
        Mission,
        Skill
    }
}
