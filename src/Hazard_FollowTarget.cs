/*
 * Moves an object along a direction that turns gradually toward a target's last standing position.
 * It picks a new target when the current one is missing or dead, preferring player one while alive
 * and otherwise the creator's closest foe. If a Toggleable_Main is on the object, it only moves
 * while that is up. AttachFollower requires the object to already carry this component.
 */
using UnityEngine;

public class Hazard_FollowTarget : MonoBehaviour
{
    public float mySpeed = 0.15f;
    public float myTurn = 0.15f;
    [HideInInspector]
    public Transform myTransform;
    Vector3 currentDir = Vector3.back * 0.25f;
    Target_Object myCreator;
    Toggleable_Main linkedTogg;
    UpdateMethod moveUpdate;
    Target_Object currentTarget;

    delegate void UpdateMethod();

    public static Hazard_FollowTarget AttachFollower(GameObject inObj, Target_Object creator, Vector3 inDir)
    {
        Hazard_FollowTarget newFollow = inObj.GetComponent<Hazard_FollowTarget>();
        newFollow.myCreator = creator;
        newFollow.currentDir = inDir;
        return newFollow;
    }

    void Start()
    {
        myTransform = transform;
        linkedTogg = GetComponent<Toggleable_Main>();

        if (linkedTogg)
        {
            moveUpdate = Update_DecideStop;
        }
        else
        {
            moveUpdate = Update_Default;
        }
    }

    void Update_Default()
    {
        // The distance per scaled frame is halved, so a speed of 0.15 moves 0.075 times the length
        // of currentDir.
        myTransform.position += currentDir * mySpeed * Game_Manager.timeScaled / 2;
    }

    void Update_DecideStop()
    {
        if (linkedTogg.amUp)
            myTransform.position += currentDir * mySpeed * Game_Manager.timeScaled / 2;
    }

    void Update()
    {
        if (Game_Manager.ReturnPaused())
            return;

        moveUpdate();

        if (!currentTarget || currentTarget.AmDead())
        {
            currentTarget = Controller_Base.PlayerOne && !Controller_Base.PlayerOne.AmDead() ? Controller_Base.PlayerOne : Combat_Manager.ReturnClosestTarget(myCreator, myTransform.position, Combat_Manager.TargetType.Foe, null);
        }
        else
        {
            Vector3 turn2Dir = (currentTarget.lastStandPos - myTransform.position).normalized;
            // Targets more than 4 units below get a downward bias so the follower descends toward
            // them.
            if (currentTarget.lastStandPos.y < myTransform.position.y - 4)
                turn2Dir += Vector3.down * 0.5f;

            // The 999 magnitude step lets the length snap to turn2Dir's length. After steering,
            // currentDir therefore has unit length, or more when the downward bias is added.
            currentDir = Vector3.RotateTowards(currentDir, turn2Dir, Game_Manager.timeScaled * myTurn * 0.1f, 999);
        }
    }
}
