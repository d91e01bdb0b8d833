/*
 * Serializable data card for a damage-over-time effect. It holds a damage type, visual effect
 * prefabs, an icon, damage amount and frame timings, DoT_Manager effects and the conditions that
 * reduce or end the effect, buffs, an attach part, a flash color, a 0–1 chance and a blood toggle.
 * It has no logic of its own; other code reads the fields.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class StatCard_DoT : StatCard_Base
{
    public DamageType Type;
    [Space(10)]
    public GameObject ConstantEffect;
    public GameObject DamageEffect;
    public Image Icon;
    public float Damage = 10;
    public float TimeInFrames = 300;
    public float DamageFrameBuffer = 30;
    [Space(10)]
    public List<DoT_Manager.Effects> Effects = new List<DoT_Manager.Effects>();
    public List<DoT_Manager.ResolutionConditions> ConditionsToReduce = new List<DoT_Manager.ResolutionConditions>();
    public List<DoT_Manager.ResolutionConditions> ConditionsToEnd = new List<DoT_Manager.ResolutionConditions>();
    public List<Buffs_Manager.BuffEffects> Buffs = new List<Buffs_Manager.BuffEffects>();
    [Space(10)]
    public ModelParts AttachPart = ModelParts.Body;
    public Color FlashColor = Color.white;
    [Space(10), Range(0, 1)]
    public float Chance = 1;
    public bool NoBlood = true;

}
