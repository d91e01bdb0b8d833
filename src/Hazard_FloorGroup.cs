/*
 * A floor hazard that registers with its group's manager, which picks and starts it. While active,
 * it runs its animator, sounds its sirens and enables the listed objects. Ending it clears the
 * manager's active slot and sets the manager's selection delay from FinishDelay for the current
 * difficulty. Each Vector4 holds one value per difficulty index, 0 to 3.
 */
using UnityEngine;
using System.Collections.Generic;

public class Hazard_FloorGroup : MonoBehaviour
{
    public enum Effects { SprintWhenActive, OnlyRunDuringWaves };

    public int GroupNumber;
    [HideInInspector]
    public Hazard_GroupManager myManager;
    public Vector4 ActivationChance = new Vector4(0.05f, 0.20f, 0.40f, 1);
    /// <summary>
    /// Measured in frames: 6000 at difficulty 0, 2000 at 1, 60 at 2 and 0 at 3.
    /// </summary>
    public Vector4 FinishDelay = new Vector4(100 * 60, 100 * 20, 1 * 60, 0);
    public List<GameObject> EnableWhileActive = new List<GameObject>();
    public List<Deet_Siren> mySirens = new List<Deet_Siren>();
    public List<Effects> myEffects = new List<Effects>();

    Animator myAnim;

    void Start()
    {
        myAnim = GetComponent<Animator>();
        // Playback mode serves as the idle state. BeginAction leaves it and EndAction enters it
        // again.
        myAnim.StartPlayback();
        Hazard_GroupManager.RegisterHazard(this);
        CheckEnableList(false);
    }

    public void BeginAction()
    {
        myManager.activeHazard = this;
        myAnim.StopPlayback();
        for (int i = 0; i < mySirens.Count; i++)
            mySirens[i].SoundAlarm();
        CheckEnableList(true);
    }

    public void EndAction()
    {
        if (myManager.activeHazard == this)
            myManager.activeHazard = null;
        myAnim.StartPlayback();
        myManager.DelaySelection = ReturnVector4Value(FinishDelay, Stage_Manager.CurrentDifficultyInt);
        CheckEnableList(false);

    }

    void CheckEnableList(bool inEnable)
    {
        foreach (GameObject newGo in EnableWhileActive)
            newGo.SetActive(inEnable);
    }

    void OnCollisionStay(Collision inCol)
    {
        // Only the group that is currently active, and only colliders tagged Character, trigger
        // this. A combatant already sprinting is skipped.
        if (myManager.activeHazard && myManager.activeHazard.GetInstanceID() == GetInstanceID() && myEffects.Contains(Effects.SprintWhenActive) && inCol.collider.tag == "Character")
        {
            Combatant_Base newMembo = inCol.collider.GetComponent<Combatant_Base>();
            if (newMembo && !newMembo.amSprinting)
                Controller_NPC.AssignSprintModules(newMembo.myController);
        }
    }

    public float ReturnVector4Value(Vector4 inV4, int i)
    {
        // The index must be 0 to 3, because any other value throws an IndexOutOfRangeException.
        return (new float[4] { inV4.x, inV4.y, inV4.z, inV4.w })[i];
    }
}
