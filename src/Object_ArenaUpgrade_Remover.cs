/*
 * Deletes its own GameObject when a headquarters upgrade stat falls outside a configured level
 * range. The check runs on Awake, and again on Start only if no career existed at Awake.
 */
using UnityEngine;
public class Object_ArenaUpgrade_Remover : Object_Remover {
    private bool alreadyFired;
    public Headquarters_Upgradeable.UpgradeValues myUpgrade = Headquarters_Upgradeable.UpgradeValues.NONE;
    public int MinLevel = -1;
    public int MaxLevel = -1;

    private void Awake () {
        if(ReturnDestroy() == false) return;
        Destroy(this);
        DestroyImmediate(this.gameObject);
    }
    private void Start () {
        if(ReturnDestroy() == false) return;
        Destroy(this);
        DestroyImmediate(this.gameObject);
    }

    public bool ReturnDestroy () {
        if(alreadyFired) return false;
        if(Game_Manager.currentCareer == null) return false;
        alreadyFired = true;
        int Current = Headquarters_Upgradeable.GetStat(myUpgrade);
        // A negative bound is ignored; e.g. MinLevel 2 and MaxLevel -1 with a stat of 1 destroys,
        // while a stat of 5 keeps.
        if(MinLevel >= 0 && Current < MinLevel) return true;
        if(MaxLevel >= 0 && Current > MaxLevel) return true;
        return false;
    }
}
