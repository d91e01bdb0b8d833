/*
 * On Awake strips child renderers and initialises against the enclosing Room_Main; a mobile point
 * stays under its current parent instead.
 */
using UnityEngine;
using UnityEngine.UI;

public class Spawn_Point : Room_Point
{
    public bool disablePublicUse;

    [Tooltip("Do I parent to my room, or can I go anywhere?")]
    public bool mobilePoint;

    [HideInInspector]
    public bool amGuardPoint;

    // Patrol route/attack specific
    public int objectiveNumber;

    void Awake()
	{
        BaseAwake();
        if (mobilePoint)
        {
		    Init(GetComponentInParent<Room_Main>(), transform.parent);
        }
        else
        {
            Init(GetComponentInParent<Room_Main>());
        }
	}
}
