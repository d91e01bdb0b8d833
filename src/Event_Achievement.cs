/*
 * Unlocks its configured achievement when the object starts, then removes this component.
 */
using UnityEngine;

public class Event_Achievement : MonoBehaviour
{
    public Steam_Achievements.MPN_Achievements myAchievement;

    private void Start()
    {
        Steam_Achievements.SetAchievement(myAchievement);

        Destroy(this);
    }
}
