/*
 * Describes one execution option: the source that triggers it, its priority, its conditions, a
 * victim-to-attacker scale window, an optional required item and the animation to play, with a
 * no-kill alternative. The four constructors take animations as card names or as cards. Each sets
 * the same defaults, then passes its arguments to Init, which overwrites the source, conditions,
 * priority, scale bounds and both animations.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ExecutionOverride
{
    public string myName;
    public Execution_Manager.Source mySource;
    public int Priority;
    public List<Execution_Manager.Conditions> myConditions;
    public Controller_Player.SelectionColors SelectColor;
    [Range(0f, 3f), Tooltip("Size difference (in percent) in which this execution is valid. Attacker scale, divided by Defender scale, times SizeConstraint, should be close to 1. \n" +
        "NOTE: For Executions versus SELF, the defender is ME.")]
    public float EnemySizeConstraint;
    /// <summary>
    /// Two entries, the lower and upper scale bound, written by Init at indices 0 and 1.
    /// </summary>
    public float[] ScaleDiffMinMax;
    public StatCard_Item RequiredItem;
    public StatCard_Animation Override;
    [Tooltip("If the character isn't hurt enough for an execution to kill him (or isn't staggered), use this instead (if assigned)")]
    public StatCard_Animation Override_NoKill;

    /// <summary>
    /// Uses the no-kill animation only when it is asked for and assigned; otherwise returns
    /// Override, even when noKill is true.
    /// </summary>
    public StatCard_Animation ReturnExecuteAnim(bool noKill)
    {
        if(noKill && Override_NoKill)
        { return Override_NoKill; }
        else { return Override; }
    }
    /// <summary>
    /// Writes into ScaleDiffMinMax in place, so the array must already hold at least two entries;
    /// each constructor allocates it first.
    /// </summary>
    private void Init(Execution_Manager.Source inSource, List<Execution_Manager.Conditions> inConditions, int inPriority,
        float minScale, float maxScale, StatCard_Animation inAnim, StatCard_Animation inAnim_NoKillAlt)
    {
        mySource = inSource;
        myConditions = inConditions;
        Priority = inPriority;
        ScaleDiffMinMax[0] = minScale;
        ScaleDiffMinMax[1] = maxScale;
        Override = inAnim;
        Override_NoKill = inAnim_NoKillAlt;
    }

    public ExecutionOverride(Execution_Manager.Source inSource, List<Execution_Manager.Conditions> inConditions, int inPriority,
        float minScale, float maxScale, string inAnim)
    {
        SelectColor = Controller_Player.SelectionColors.Highlight;
        // Init replaces this default list with inConditions, while SelectColor and
        // EnemySizeConstraint keep the values set here.
        myConditions = new List<Execution_Manager.Conditions>() { Execution_Manager.Conditions.Front,
            Execution_Manager.Conditions.Unarmed, Execution_Manager.Conditions.Melee};
        EnemySizeConstraint = 0.666f;
        ScaleDiffMinMax = new float[] { 0.8f, 1.2f };
        // The animation is looked up by name and the no-kill alternative is left null, so
        // ReturnExecuteAnim falls back to Override for this option.
        Init(inSource, inConditions, inPriority, minScale, maxScale, StatCard_Animation.ReturnCardByName(inAnim), null);
    }
        public ExecutionOverride(Execution_Manager.Source inSource, List<Execution_Manager.Conditions> inConditions, int inPriority,
        float minScale, float maxScale, string inAnim, string inAnim_NoKillAlt)
    {
        SelectColor = Controller_Player.SelectionColors.Highlight;
        myConditions = new List<Execution_Manager.Conditions>() { Execution_Manager.Conditions.Front,
            Execution_Manager.Conditions.Unarmed, Execution_Manager.Conditions.Melee};
        EnemySizeConstraint = 0.666f;
        ScaleDiffMinMax = new float[] { 0.8f, 1.2f };
        // Both names are resolved to animation cards before Init stores them.
        Init(inSource, inConditions, inPriority, minScale, maxScale, StatCard_Animation.ReturnCardByName(inAnim), StatCard_Animation.ReturnCardByName(inAnim_NoKillAlt));
    }

    public ExecutionOverride(Execution_Manager.Source inSource, List<Execution_Manager.Conditions> inConditions, int inPriority,
        float minScale, float maxScale, StatCard_Animation inAnim)
    {
        SelectColor = Controller_Player.SelectionColors.Highlight;
        myConditions = new List<Execution_Manager.Conditions>() { Execution_Manager.Conditions.Front,
            Execution_Manager.Conditions.Unarmed, Execution_Manager.Conditions.Melee};
        EnemySizeConstraint = 0.666f;
        ScaleDiffMinMax = new float[] { 0.8f, 1.2f };
        // Takes the animation card as given, with no no-kill alternative.
        Init(inSource, inConditions, inPriority, minScale, maxScale, inAnim, null);
    }
    public ExecutionOverride(Execution_Manager.Source inSource, List<Execution_Manager.Conditions> inConditions, int inPriority,
        float minScale, float maxScale, StatCard_Animation inAnim, StatCard_Animation inAnim_NoKillAlt)
    {
        SelectColor = Controller_Player.SelectionColors.Highlight;
        myConditions = new List<Execution_Manager.Conditions>() { Execution_Manager.Conditions.Front,
            Execution_Manager.Conditions.Unarmed, Execution_Manager.Conditions.Melee};
        EnemySizeConstraint = 0.666f;
        ScaleDiffMinMax = new float[] { 0.8f, 1.2f };
        Init(inSource, inConditions, inPriority, minScale, maxScale, inAnim, inAnim_NoKillAlt);
    }
}
