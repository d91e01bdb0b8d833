/*
 * Names a squad's leader card, member cards and faction.
 */
using UnityEngine;

public class StatCard_Squad : StatCard_Base
{
    public StatCard_Character Leader;
    public StatCard_Character[] Members = new StatCard_Character[4];
    public Factions Faction = Factions.AAHW;
}
