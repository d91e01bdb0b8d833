/*
 * Implements a moving platform that carries what touches it. Characters that collide in the same
 * room are asked to ride myRiderContainer. With CharactersOnly off, other bodies are parented to
 * the container directly. OnCollisionStay counts each touching rigidbody once per frame and shifts
 * "CharacterPart" bodies by the container's movement since the last LateUpdate. When the platform
 * is disabled outside of quitting, a temporary PlatformPurger on the game manager ejects riders
 * and items in its Start.
 */
using System.Collections.Generic;
using UnityEngine;


public class Platform_CharacterSticker : Mobile_Object
{
    [HideInInspector] public List<Rigidbody> myRiders = new List<Rigidbody>();
    public Transform myRiderContainer;
    public bool CharactersOnly = true;

    private Vector3 containerPos;
    Rigidbody thisRB;
    Combatant_Base testDude;

    void Awake()
    {
        Init();
    }
    protected virtual void Init()
    {
        Init_MobileObject();
        FindRoom();

        // Riders need a container with unit scale so they are not scaled when parented; a missing
        // or scaled container is replaced by a new object under the platform's parent, at its
        // local origin.
        if (!myRiderContainer || myRiderContainer.localScale != Vector3.one)
        {
            myRiderContainer = new GameObject("Seat (1,1,1) Scale").transform;
            myRiderContainer.parent = myTransform.parent;
            myRiderContainer.localPosition = Vector3.zero;
            myRiderContainer.localRotation = new Quaternion();
        }

        // Baseline position for measuring how far the container moves between frames.
        containerPos = myRiderContainer.position;
    }

    void FixedUpdate()
    {
        FixedUpdate_Default();
    }
    void Update()
    {
        Update_Default();
    }
    void LateUpdate()
    {
        LateUpdate_Default();
    }

    void OnDisable()
    {
        // Skipped while quitting; otherwise the purge runs later from a component on the game
        // manager.
        if (Game_Manager.GameQuitting) { return; }

        PlatformPurger.NewPurger(this);
    }

    protected virtual void FixedUpdate_Default()
    {

    }
    protected virtual void Update_Default()
    {

    }
    protected virtual void LateUpdate_Default()
    {
        // Records the container position for the next frame's movement and clears the rider list
        // so each body can be counted again.
        containerPos = myRiderContainer.position;

        myRiders.Clear();
    }

    void OnCollisionEnter(Collision inCollision)
    {
        thisRB = inCollision.rigidbody;

        if (!thisRB || !enabled || !myRiderContainer) { return; }

        if (thisRB.tag == "Character")
        {
            testDude = inCollision.transform.GetComponent<Combatant_Base>();
            // A character only boards when it is in the same room as the platform.
            if (testDude.myRoom == myRoom)
            {
                testDude.RidePlatform(myRiderContainer);
            }
        }
        else if (!CharactersOnly)
        {
            // Character parts are never parented; Collision_Stay moves them instead.
            if (thisRB.tag == "CharacterPart") { return; }

            if (!CharactersOnly)
            {
                inCollision.transform.SetParent(myRiderContainer);
            }

        }
    }
    void OnCollisionExit(Collision inCollision)
    {
        Collision_Exit(inCollision);
    }
    public virtual void Collision_Exit(Collision inCollision)
    {
        CheckCharacterLeaves(inCollision.transform);
    }

    public void CheckCharacterLeaves(Transform inTransform)
    {
        // Characters always leave the platform, whatever CharactersOnly is; other objects go to
        // room debris only if they are still under the container.
        if (inTransform.tag == "Character")
        {
            inTransform.GetComponent<Combatant_Base>().LeavePlatform(myRiderContainer);
        }
        else if (!CharactersOnly)
        {
            if (inTransform.tag == "CharacterPart") { return; }

            if (!CharactersOnly && inTransform.parent == myRiderContainer)
            {
                inTransform.SetParent(myRoom.allDebris);
            }
        }
    }

    void OnCollisionStay(Collision inCollision)
    {
        Collision_Stay(inCollision);
    }
    public virtual bool Collision_Stay(Collision inCollision)
    {
        thisRB = inCollision.rigidbody;

        // Returns false for a body already counted this frame, so several contact points do not
        // move it twice.
        if (!thisRB || !enabled || myRiders.Contains(thisRB)) { return false; }

        myRiders.Add(thisRB);

        if (!CharactersOnly && thisRB.tag == "CharacterPart")
        {
            // Moves the part by the container's movement since the last LateUpdate, scaled by
            // timeScaled.
            thisRB.position += (myRiderContainer.position - containerPos) * Game_Manager.timeScaled;
        }

        return true;
    }


    /// <summary>
    /// Lives on the game manager so it still runs after the platform is disabled; it acts once in
    /// Start and then removes itself.
    /// </summary>
    private class PlatformPurger : MonoBehaviour
    {
        Platform_CharacterSticker myPlatform;

        public static void NewPurger(Platform_CharacterSticker inPlatform)
        {
            if (!Game_Manager.currentManager)
            {
                return;
            }

            Game_Manager.currentManager.gameObject.AddComponent<PlatformPurger>().myPlatform = inPlatform;
        }

        void Start()
        {
            Combatant_Base[] riders = myPlatform.myRiderContainer.GetComponentsInChildren<Combatant_Base>();
            for (int i = 0; i < riders.Length; i++)
            {
                riders[i].LeavePlatform(myPlatform.myRiderContainer);
                // Released riders get an upward velocity kick; loose items are moved under the
                // room's item container.
                riders[i].ApplySuddenVelocityToCharacter(Vector3.up);
            }

            if (!myPlatform.CharactersOnly)
            {
                Item_Main[] items = myPlatform.myRiderContainer.GetComponentsInChildren<Item_Main>();
                for (int i = 0; i < items.Length; i++)
                {
                    items[i].myTransform.SetParent(myPlatform.myRoom.allItems.transform);
                }
            }

            Destroy(this);
        }
    }
}
