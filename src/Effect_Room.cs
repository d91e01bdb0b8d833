/*
 * Base for effects tied to a room. In Start it caches its transform, finds the nearest Room_Main
 * above it and adds itself to that room's myEffects list, unless DoNotRegisterToRoom is set.
 * OnDestroy removes it again. Subclasses hook in through Init, MyLateUpdate, EnableMe, RoomEnter
 * and RoomLeave.
 */
using UnityEngine;
using System.Collections.Generic;

// Room Bound Effects

public class Effect_Room : MonoBehaviour 
{
    protected Room_Main myRoom;
    protected bool amInRoom;

    protected Transform myTransform;
	void Start () 
    {
        myTransform = transform;
        myRoom = GetComponentInParent<Room_Main>();
        if (!DoNotRegisterToRoom)
            myRoom?.myEffects.Add(this);
        Init();
    }

    protected virtual void Init()
    {
    }

    void LateUpdate()
    {
        MyLateUpdate();
    }

    protected virtual void MyLateUpdate()
    {
    }

    // Over-Riding Default
    public virtual void RoomEnter()
    {
        amInRoom = true;
    }

    // Over-Riding Default
    public virtual void RoomLeave()
    {
        amInRoom = false;
    }

    void OnDestroy()
    {
        if (!DoNotRegisterToRoom)
            myRoom?.myEffects.Remove(this);
    }

    /// <summary>
    /// Unity calls OnEnable before Start, so on the first enable myTransform is still unset when
    /// EnableMe runs.
    /// </summary>
    void OnEnable()
    {
        EnableMe();
    }

    protected virtual void EnableMe()
    {

    }

    public bool DoNotRegisterToRoom = false;
}
