using UnityEngine;

/// <summary>
/// Magazine, timing and ammo-bonus stats layered over the base ranged stats.
/// </summary>
[System.Serializable]
public class StatCard_WeaponStats_Additional : StatCard_WeaponStats_Base
{
    [Header(" >> VALUES: RANGED WEAPONS")]
    public int Ammo;
    public int BonusRounds;
    public float Recovery; // Affects cooldown time after impact
    public float Reliability; // Chance to jam
    public float Reload; // Max = 2. (Default = 1.0f for all, 0.75f for shotguns)
    public float Stability; // Enemies evade better in response, controls pattern for ranged. Add blossom!
    public float RateOfFire; // Attack rate
    public int BurstFire; // Count of shots per input
    [FMODUnity.EventRef()] public string mySoundPath;
    
    // Ammo!
    public StatCard_Ammo AmmoType;
    /// <summary>
    /// Unity draws stacked headers bottom-up, so this note appears under the bonuses header.
    /// </summary>
    [Header("    (Must have CountAllAmmoValues Trait)")]
    [Header(" >> VALUES: BONUSES TO AMMO")]
    public int Bonus_Shots;
    public float Bonus_ShotSpread;
    public float Bonus_Speed;
    public Vector2 Bonus_SpeedBoost = new Vector2(0, 0);
    public float Bonus_Heatseek;
    public float Bonus_GravityMultiplier;
    public float Bonus_AOERange;
}
