/*
 * ScriptableObject that wraps one Mission_Instance, deriving directly from ScriptableObject rather
 * than StatCard_Base.
 */
using UnityEngine;


public class StatCard_Mission2 : ScriptableObject
{
    public Mission_Instance myMission = new Mission_Instance("New Mission");
}
