/*
 * Acts as the base for trigger components placed under an entrance. Init uses the entrance passed
 * in, or otherwise the nearest Entrance_Base in the parents. With neither it disables itself.
 * Unity trigger callbacks from colliders tagged "Character" become virtual TriggerEnter/Stay/Exit
 * calls carrying the collider's Combatant_Base, which subclasses override.
 */
using UnityEngine;
using UnityEngine.UI;

public class Entrance_Peripheral : MonoBehaviour
{
    public Entrance_Base myEntrance;
    /// <summary>
    /// Set only after an entrance is found; Awake checks it so a completed Init is not repeated.
    /// </summary>
    private bool initDone;

    private void Awake()
    {
        if (!initDone) Init();
    }

    public void Init(Entrance_Base inEntrance)
    {
        myEntrance = inEntrance;
        Init();
    }

    protected virtual void Init()
    {
        if (!myEntrance)
            myEntrance = GetComponentInParent<Entrance_Base>();

        if (!myEntrance)
        {
            enabled = false;
            return;
        }

        initDone = true;
    }

    public bool ReturnIgnoreCutscenes()
    {
        // False when there is no entrance. Otherwise it takes the entrance's flag for ignoring
        // story-mode lockdown.
        return myEntrance == true && myEntrance.ignoreStoryModeLockdown;
    }

    private void OnTriggerEnter(Collider inCollider)
    {
        if (inCollider.tag != "Character")
            return;

        // The tagged collider may lack a Combatant_Base, so overrides that act on the argument
        // check it for null first.
        TriggerEnter(inCollider.GetComponent<Combatant_Base>());
    }

    private void OnTriggerStay(Collider inCollider)
    {
        if (inCollider.tag != "Character")
            return;

        TriggerStay(inCollider.GetComponent<Combatant_Base>());
    }

    private void OnTriggerExit(Collider inCollider)
    {
        if (inCollider.tag != "Character")
            return;

        TriggerExit(inCollider.GetComponent<Combatant_Base>());
    }

    public virtual void TriggerEnter(Combatant_Base inCombatant) { }
    public virtual void TriggerStay(Combatant_Base inCombatant) { }
    public virtual void TriggerExit(Combatant_Base inCombatant) { }
}
