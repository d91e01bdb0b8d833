/*
 * Marks a position in a room that is invisible at runtime and rests on the floor. Awake destroys
 * every renderer on the object and its children, inactive ones included. Init snaps the point to
 * the floor and caches its position. The room overloads then record the room and, unless
 * DontParentToRoom is set, move the point under a given parent (by default the room's waypoint
 * container).
 */
using UnityEngine;
using UnityEngine.UI;

public class Room_Point : Static_Object
{
    void Awake()
    {
        BaseAwake();
    }

    void Start()
    {
	
    }

    public void BaseAwake()
    {
        foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
        {
            Destroy(r);
        }
    }

    public Vector3 FloorContactPos { get; private set; }

    public bool floatingPoint;
    public bool DontParentToRoom;

    public virtual void Init()
    {
        Init_WorldObject();
        SnapToFloor();
    }
    public void Init(Room_Main inRoom)
    {
        Init(inRoom, inRoom.allWaypoints.transform);
    }

    public void Init(Room_Main inRoom, Transform inParent)
    {
        // Runs before myRoom is set, so an override of Init() cannot read the new room.
        Init();
        myRoom = inRoom;
        if (!DontParentToRoom)
        {
            myTransform.SetParent(inParent);
        }

    }

    public virtual void PostInit()
    {

    }

    public void SnapToFloor()
    {
        Vector3 h;
        // Floating points skip the floor probe, and a failed probe also falls back to the point's
        // current position.
        if (!floatingPoint && Char_DataAssigner.SnapToFloor(myTransform, 0.1f, 5, out h))
        {
            FloorContactPos = h;
        }
        else
        {
            FloorContactPos = transform.position;
        }
        // Refreshes the cached myPosition, which is otherwise only updated by an explicit
        // UpdatePosition call.
        UpdatePosition();
    }

    public void UpdatePosition()
    {
        myPosition = myTransform.position;
    }

    public Vector3 ReturnForward()
    {
        // The local right axis serves as forward and the local forward axis as up.
        return myTransform.right;
    }
    public Vector3 ReturnUp()
    {
        return myTransform.forward;
    }
}
