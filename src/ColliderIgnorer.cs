/*
 * Switches off collision between a "Character"-tagged collider and every collider in
 * IgnoreCollision while it is inside this trigger, and switches it back on when it leaves.
 * Characters missing any listed vocation, or whose card is in UnqualifiedCharacters, are left
 * untouched.
 */
using System.Collections.Generic;
using UnityEngine;

public class ColliderIgnorer : MonoBehaviour {

    public VocationList[] VocationRequirements = new VocationList[0];

    public Collider[] IgnoreCollision = new Collider[0];
    public List<StatCard_Character> UnqualifiedCharacters = new List<StatCard_Character>();
    
    void OnTriggerEnter(Collider other)
    {
        RunEvent(other, true);
    }
    void OnTriggerExit(Collider other)
    {
        RunEvent(other, false);
    }
    void RunEvent(Collider other, bool inEnter)
    {
        if (other.tag != "Character")
        {
            return;
        }
        Target_Object _t = other.GetComponent<Target_Object>();
        for (int i = 0; i < VocationRequirements.Length; i++)
        {
            if (!_t.HaveVocation(VocationRequirements[i]))
            {
                return;
            }
        }
        if (_t.myType_Character && UnqualifiedCharacters.Contains(_t.myType_Character.MyCard))
        {
            return;
        }
        for (int i = 0; i < IgnoreCollision.Length; i++)
        {
            // inEnter doubles as the ignore flag, so exit passes false and restores collision.
            Physics.IgnoreCollision(other, IgnoreCollision[i], inEnter);
        }
    }
}
