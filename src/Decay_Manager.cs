using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Static registry with one oldest-first list per kind. The instance only runs the frame-paced
/// destroy batches in Update.
/// </summary>
public class Decay_Manager : MonoBehaviour
{
    #region DECAY LIST MANIPULATORS

    //Maximum number of each kind of object kept before the oldest starts to decay
    static int[] countMax = new int[]
    {
        8,      //Bodies
        30,     //Debris
        30,     //Debris Casings
        50,     //Bullet Holes
        250,    //Splats
    };
    /// <summary>
    /// A cap of 0 or below decays every object as soon as it is condemned, because the new entry is
    /// already over the cap.
    /// </summary>
    public static void SetCount_Bodies(int inCount)
    {
        countMax[0] = inCount;
    }

    public static void SetCount_Debris(int inCount)
    {
        // Debris and casings share one cap here, but GetCount_Casings still reads slot 2 on its
        // own.
        countMax[1] = inCount;
        countMax[2] = inCount;
    }

    public static void SetCount_Holes(int inCount)
    {
        countMax[3] = inCount;
    }

    public static void SetCount_Splats(int inCount)
    {
        countMax[4] = inCount;
    }

    public static int GetCount_Bodies()
    {
        return(countMax[0]);
    }

    public static int GetCount_Debris()
    {
        return(countMax[1]);
    }


    public static int GetCount_Casings()
    {
        return(countMax[2]);
    }

    public static int GetCount_Holes()
    {
        return(countMax[3]);
    }

    public static int GetCount_Splats()
    {
        return(countMax[4]);
    }
    #endregion

    /// <summary>
    /// Indexed like countMax: 0 bodies, 1 debris, 2 casings, 3 bullet holes, 4 splats. Entries stay
    /// null until ClearAllDecay runs, so it must run before any Condemn or DestroyMe call.
    /// </summary>
    private static List<GameObject>[] decayList = new List<GameObject>[5];
    #region LMAO


    private static Decay_Manager currentManager;
    private void Awake()
    {
        currentManager = this;
        // Starts disabled, so Update's batching does nothing until the component is enabled again.
        this.enabled = false;
    }

    public List<GameObject> DestroyList_Next = new List<GameObject>();
    public List<GameObject> DestroyList_Queue = new List<GameObject> ();
    protected float frame_LastDestroyed = -1;
    protected float frame_LastDestroy_Added = -1;
    /// <summary>
    /// Destroys in batches at least 30 frames apart. Each pass destroys the batch picked on the
    /// previous pass, then picks the next one.
    /// </summary>
    private void Update()
    {
        //Is it able to Clear?
        if(Time.frameCount > (this.frame_LastDestroyed + 30))
        {
            //Then we first Destroy what we've already marked to get rid of
            for (int i = 0; i < DestroyList_Next.Count; i++)
            {
                // Unity's null check skips objects destroyed elsewhere since they were picked.
                if(DestroyList_Next[i])Destroy(DestroyList_Next[i]);
            }

            //Then we select what to deliver for the NEXT series
            if (DestroyList_Queue.Count > 0)
            {
                Debug.Log("Clearing...(" + DestroyList_Queue.Count + " remaining)  Last Added On..." + frame_LastDestroy_Added + "(" + (Time.frameCount - frame_LastDestroy_Added) + " ago)");
            }
            else
            {
                Debug.Log("Clearing Complete!");
            }
            //The things will be cleaned up first of next queue, where hopefully nothing exists to garbage collect anymore
            DestroyList_Next.Clear();

            //We wait a minimum of 2 seconds after the last object was QUEUED to decay to make sure we're not interrupting Deploy
            if (Time.frameCount > (this.frame_LastDestroy_Added + 120))
            {
                // The whole queue moves only once 120 frames have passed since the last add. That
                // is 2 seconds only at 60 frames per second.
                DestroyList_Next.AddRange(DestroyList_Queue);
                DestroyList_Queue.Clear();
                currentManager.frame_LastDestroyed = Time.frameCount;
            }
            else
            {//Force it to gather up extra things to Destroy if too many are queued
                if(DestroyList_Queue.Count > 50 )
                {//IF we've got 50+ things to Destroy, just start on the first 49...
                    // With more than 50 queued before that quiet period, 49 leave per pass. For
                    // example, 120 queued go out as 49, then 49, then the last 22 once adds stop.
                    DestroyList_Next.AddRange(DestroyList_Queue.GetRange(0, 49));
                    DestroyList_Queue.RemoveRange(0, 49);
                    currentManager.frame_LastDestroyed = Time.frameCount;
                }
            }
            //Do not do anything if there's absolutely nothing left to deal with
            if (DestroyList_Next.Count == 0)
            {
                // Turns off whenever nothing was picked this pass, even if up to 50 items still
                // wait in the queue.
                this.enabled = false;
            }
        }
        else
        {//Gotta wait 
            return;
        }
    }

    /// <summary>
    /// Calls Destroy directly, which Unity carries out at the end of the current frame.
    /// </summary>
    protected static void QueueDestroyObject(GameObject inObj)
    {
        Destroy(inObj);
    }
    #endregion

    //Clear Out everything Decay Manager is keeping track of
    public static void ClearAllDecay()
    {
        // Replaces the lists without destroying what they held. Use ClearAll to destroy the
        // objects too.
        for (int i = 0; i < decayList.Length; i++)
        {
            decayList[i] = new List<GameObject>();
        }
    }

    //Delegate Function for Decay Manager Object
    protected delegate void DecayFunction(GameObject inObj, Room_Main inRoom);

    //Base function to Condemn Something
    protected static void Condemn(GameObject inObj, Room_Main inRoom, int i, DecayFunction inDecayFunction)
    {
        //First it must add the object to its list for tracking
        decayList[i].Add(inObj);

        //Then, it removes any objects have already Destroyed (from going out of range)
        while (decayList[i].Count > 0 && decayList[i][0] == null)
        {
            // Pruning stops at the first live entry, so destroyed objects further back keep
            // counting toward the cap until they reach the front.
            decayList[i].RemoveAt(0);
        }

        //Apply whatever result to the object

        if (decayList[i].Count > countMax[i])
        { 
            // Only one object leaves per call, so after a cap is lowered the list shrinks by one
            // per new condemn. Condemning the same object twice takes two slots.
            inDecayFunction(decayList[i][0], inRoom);
            decayList[i].RemoveAt(0);
        }
    }

    //Specialized Condemn for Character
    public static void Condemn_Character(Combatant_Base inChar, Room_Main inRoom)
    {
        Condemn(inChar.gameObject, inRoom, 0, ApplyToken_Character);
    }

    //Specialized Condemn for Debris
    public static void Condemn_Debris(GameObject inDebris, Room_Main inRoom)
    {
        Condemn(inDebris, inRoom, 1, ApplyToken_Debris);
    }

    //Specialized Condemn for Casings
    public static void Condemn_Casings(GameObject inCasing, Room_Main inRoom)
    {
        // Casings use the debris token but keep their own list and cap.
        Condemn(inCasing, inRoom, 2, ApplyToken_Debris);
    }

    //Specialized Condemn for Bullet Holes
    public static void Condemn_BulletHoles(GameObject inHole, Room_Main inRoom)
    {
        Condemn(inHole, inRoom, 3, ApplyToken_BulletHoles);
    }

    //Specialized Condemn for Splattes
    public static void Condemn_Splats(GameObject inSplat, Room_Main inRoom)
    {
        // Splats get the base token, which has no room check and keeps shrinking after the room
        // changes.
        Condemn(inSplat, inRoom, 4, ApplyToken_SIMPLE);
    }

    //Manually Decay a Debris prop
    public static void DecayMe_Debris(GameObject inDebris)
    {
        if (decayList[1].Contains(inDebris))
        {
            decayList[1].Remove(inDebris);
        }
        // The token is applied even if the object was never tracked, and it is tied to the
        // camera's current room.
        ApplyToken_Debris(inDebris, Cam_Main.currentRoom);
    }
    #region Destroy Me
    public static void DestroyMe_Character(Combatant_Base inChar)
    {
        decayList[0].Remove(inChar.gameObject);
        // Skips DeSpawn when the character is already despawning, so it never runs twice.
        if (inChar.AmDespawning == false) inChar.DeSpawn();
    }

    //Instant removal of an object from Decay Manager's Lists
    public static void DestroyMe_Debris(GameObject inDebris)
    {
        // Objects not tracked in this list are left alone and not destroyed.
        if (!decayList[1].Remove(inDebris)) return;
        QueueDestroyObject(inDebris);
    }

    //Instant removal of an object from Decay Manager's Lists
    public static void DestroyMe_Casings(GameObject inCasing)
    {
        if (!decayList[2].Remove(inCasing)) return;
        QueueDestroyObject(inCasing);
    }

    //Instant removal of an object from Decay Manager's Lists
    public static void DestroyMe_Splats(GameObject inSplat)
    {
        if (!decayList[4].Remove(inSplat)) return;
        QueueDestroyObject(inSplat);
    }
    #endregion

    #region Clear All of a Type
    //Clear All Chracters
    public static void ClearAll_Character()
    {
        ClearAll(decayList[0]);
    }

    public static void ClearAll_Debris()
    {
        ClearAll(decayList[1]);
    }

    public static void ClearAll_Casing()
    {
        ClearAll(decayList[2]);
    }

    public static void ClearAll_Holes()
    {
        ClearAll(decayList[3]);
    }

    public static void ClearAll_Splats()
    {
        ClearAll(decayList[4]);
    }
    #endregion

    //Clear everything that's set up with Decay Manager
    public static void ClearAll()
    {
        for (int a = 0; a < decayList.Length; a++)
        {
            ClearAll(decayList[a]);
        }
    }

    /// <summary>
    /// Destroys every entry, characters included, without calling DeSpawn, then empties the list.
    /// </summary>
    public static void ClearAll(List<GameObject> inList)
    {
        for (int a = 0; a < inList.Count; a++)
        {
            Destroy(inList[a]);
        }
        inList.Clear();
    }

    #region Overrides and Condemn Decay Object Checkers
    //If a character was condemned, but it shouldn't have been, this removes it from Condemn List.
    public static void UndoCondemn_Character(Combatant_Base inChar)
    {
        // Like DestroyMe_Character, but leaves the character alive.
        decayList[0].Remove(inChar.gameObject);
    }
    public static bool ReturnCanCondemnCharacter(Combatant_Base inChar)
    {
        // Essential characters must never be condemned.
        if (inChar.amEssential) return false;
        return true;
    }
    #endregion

    #region Decay Token Visuals
    //Delegate function: Condemns Debris into falling into the ground
    public static void ApplyToken_Debris(GameObject inObj, Room_Main inRoom)
    {
        // Inactive objects never run a token's Update, so they are destroyed straight away.
        if (!inObj.activeInHierarchy)
        {
            QueueDestroyObject(inObj);
            return;
        }
        Decay_Token_Debris n = inObj.AddComponent<Decay_Token_Debris>();
        // While resting, each frame it sinks 0.004 units and scales by 0.975. Over about 62 frames
        // at timeScaled 1 that leaves roughly 0.21 of the size.
        n.sinkSpeed = 1;
        n.scaleReduce = 0.975f;
        n.myRoom = inRoom;
    }

    //Delegate function: Condemns Bullet Holes to shrink faster
    public static void ApplyToken_BulletHoles(GameObject inObj, Room_Main inRoom)
    {
        if (!inObj.activeInHierarchy)
        {
            QueueDestroyObject(inObj);
            return;
        }
        Decay_Token_Debris n = inObj.AddComponent<Decay_Token_Debris>();
        // Holes keep sinkSpeed 0 and only shrink. At 0.95 per frame, about 0.04 of the size is
        // left after 62 frames.
        n.scaleReduce = 0.950f;
        n.myRoom = inRoom;
    }

    //Delegate function: Condemns Characters into falling into the ground
    public static void ApplyToken_Character(GameObject inChar, Room_Main inRoom)
    {
        if(!inChar.activeInHierarchy)
        {
            inChar.GetComponent<Combatant_Base>().DeSpawn();
            return;
        }
        Combatant_Base c = inChar.GetComponent<Combatant_Base>();
        //Remove Held Objects
        try
        {
            // A failure while dropping held items must not stop the decay setup.
            c.DropAllHeld(true, true, false);
            c.DropItemsStuckInMe();
        }catch { 
            
        }

        //Unusuall, you actually despawn it More if it's off-screen, until it's all been handled
        if(c && !Cam_Main.ReturnCameraSees(c.ReturnAimPoint_Default().position, Vector3.zero, 2 + c.MyScale))
        {
            c.DeSpawn();
            return;
        }
        Decay_Token_Character n = inChar.gameObject.AddComponent<Decay_Token_Character>();
        n.myChar = c;
        // Starts at 0 and only grows once sinking begins.
        n.sinkSpeed = 0;
        n.myRoom = inRoom;
    }



    //Delegate Function: Simple Decay, Basic things that need Dropping, being removed to prevent prop overloading
    public static void ApplyToken_SIMPLE(GameObject inObj, Room_Main inRoom)
    {
        if (!inObj.activeInHierarchy)
        {
            QueueDestroyObject(inObj);
            return;
        }
        Decay_Token n = inObj.AddComponent<Decay_Token>();
        // No myRoom is set, since the base token never checks the room.
        n.scaleReduce = 0.950f;
    }

    //A Component added to things that are now flagged for decay
    public class Decay_Token : MonoBehaviour
    {
        //The room that is being Decayed
        public Room_Main myRoom;
        //Rate at which to sink into the ground
        public float sinkSpeed;
        //Direction to Sink in
        public Vector3 sinkDir = Vector3.down;

        //Rate at which to condese 
        public float scaleReduce = 1.0f;

        //Variable to track scale transition
        float scaleAmount = 0.5f;

        //RigidBody update
        protected Rigidbody myRB;

        protected float decayTimer = -1f;

        //Start is called before the first frame update
        void Start()
        {

            // Overrides the 0.5 field default. The shrink starts at 0.1% of the remaining scale
            // per frame and speeds up by timeScaled/1000 each frame, reaching about 0.1 after 100
            // frames.
            scaleAmount = 0.001f;
            myRB = GetComponent<Rigidbody>();
        }

        // Update is called once per frame
        void Update()
        {
            //Shrink...
            this.transform.localScale = Vector3.Lerp(this.transform.localScale, Vector3.zero, scaleAmount * Game_Manager.timeScaled);

            // Despawns once sqrMagnitude < 0.02, which is about 0.08 per axis for a uniform scale.
            scaleAmount += Game_Manager.timeScaled / 1000f;

            //Destroy me
            if (transform.localScale.sqrMagnitude < 0.02f) Despawn();
        }


        protected bool amDespawned = false;
        protected virtual void Despawn()
        {
            amDespawned = true;
            DecayMe();
        }

        protected virtual void DecayMe()
        {

            //Actually Destroy it
            Decay_Manager.QueueDestroyObject(this.gameObject);
            //Completely vanish into nothing
            Destroy(this);
        }

        private void OnDisable()
        {
            // Disabling, including by Destroy, ends the decay at once. amDespawned keeps Despawn
            // from running twice.
            if (!amDespawned)
            {
                Despawn();
            }
        }
    }
    //Token for debris being removed
    public class Decay_Token_Debris : Decay_Token
    {
        /// <summary>
        /// Hides the base Update. Debris only sinks and shrinks once its Rigidbody is gone or has
        /// gravity off.
        /// </summary>
        void Update()
        {

            // Leaving the room removes the object at once.
            if (myRoom != Cam_Main.currentRoom)
            {
                Destroy(this);
                Decay_Manager.QueueDestroyObject(this.gameObject);
                return;
            }
            if (myRB)
            {
                if (myRB.velocity.sqrMagnitude < 1f)
                {
                    // Slow objects lose their Rigidbody, so the sinking branch takes over.
                    Destroy(myRB);
                }

            }
            if ((myRB == null || myRB.useGravity == false))
            {
                // decayTimer starts at -1, so at timeScaled 1 this despawns after about 62 frames.
                decayTimer += Game_Manager.timeScaled;
                if (decayTimer > 60f)
                {
                    Despawn();
                    return;
                }
                //Sink downwards
                transform.position += (sinkDir * 0.004f) * sinkSpeed;

                //Shrink...
                this.transform.localScale *= scaleReduce;
            }
            else
            {
                // Objects moving faster than 50 units per second (sqr 2500) are removed without
                // sinking.
                if(myRB.velocity.sqrMagnitude > 2500)
                {
                    Despawn();
                    return;
                }
            }

        }
    }
    //Token for Characters being removed
    public class Decay_Token_Character : Decay_Token
    {
        public Combatant_Base myChar;
        public Transform myArmatureParent;
        Vector3 endPos;
        // Start is called before the first frame update

        void Start()
        {
            // Casts from 0.2 above the body's centre down 2 units, so the body sinks against the
            // ground normal.
            if (Physics.Raycast(myChar.myAnimator.ReturnCentralPoint().position + Vector3.up * 0.2f, Vector3.down, out RaycastHit myNewHit, 2.0f, Pathfind_Main.impassibleTerrain))
            {
                sinkDir = -myNewHit.normal;
            }
            // Keeps the sink direction pointing downward.
            if (sinkDir.y > 0) sinkDir.y *= -1;
        }

        Vector3[] pos_HipsHead = new Vector3[2];

        // Update is called once per frame
        void Update()
        {
            // Room change or a missing body ends the decay at once.
            if (myRoom != Cam_Main.currentRoom || myChar == null || myChar.myAnimator_Character.CoreParts[0] == null)
            {
                Despawn();
                return;
            }
            if (Game_Manager.ReturnPaused())
            {
                return;
            }
            //Being deleted
            if (decayTimer > -1f)
            {
                decayTimer += Game_Manager.timeScaled;
                // Sinking accelerates as decayTimer rises.
                sinkSpeed += 0.0001f + (decayTimer * 0.00005f);

                myArmatureParent.position = Vector3.MoveTowards(myArmatureParent.position, endPos, (sinkSpeed* 0.01f) * Game_Manager.timeScaled);

                Vector3 newScale = myArmatureParent.localScale;
                // For the first 120 it only flattens y. After that it shrinks all axes. The factor
                // is never below 0.1 per frame.
                if (decayTimer >= 120)
                {
                    newScale *= Mathf.Max(0.1f, 1f - (sinkSpeed * 0.5f));
                }
                else
                {
                    newScale.y *= Mathf.Max(0.1f, 1f - (sinkSpeed));
                }
                myArmatureParent.localScale = newScale;

                if (decayTimer > 180)
                {
                    Despawn();
                    return;
                }
            }//Start deleting
            else if (myChar.myAnimator_Character.CoreParts[0].IsSleeping() || (pos_HipsHead[0] == myChar.myAnimator_Character.CoreParts[0].position && pos_HipsHead[1] == myChar.myAnimator_Character.CoreParts[1].position))
            {
                //Handle destruction of rigidbody
                for (int i = 0; i < myChar.myAnimator_Character.CoreParts.Length; i++)
                {
                    // Reached once the hips Rigidbody sleeps, or hips and head stayed put since
                    // last frame. Making every part kinematic freezes the ragdoll so the new
                    // parent can carry it.
                    myChar.myAnimator_Character.CoreParts[i].isKinematic = true;
                }
                for (int i = 0; i < myChar.myAnimator_Character.DigitParts.Length; i++)
                {
                    myChar.myAnimator_Character.DigitParts[i].isKinematic = true;
                }
                for (int i = 0; i < myChar.myAnimator_Character.InvisParts.Length; i++)
                {
                    myChar.myAnimator_Character.InvisParts[i].isKinematic = true;
                }

                //Set up
                myArmatureParent = new GameObject("DecayParent_" + (this.myChar.name)).transform;
                // The parent shares the body's old parent, so moving it moves the whole body.
                myArmatureParent.SetParent(myChar.myAnimator.ReturnParentPoint().parent);
                myArmatureParent.position = myChar.myAnimator.ReturnCentralPoint().position;
                //Handle SinkDir

                if (Physics.Raycast(myArmatureParent.position + Vector3.up * 0.2f, Vector3.down, out RaycastHit newHit, 2.0f, Pathfind_Main.impassibleTerrain))
                {
                    myArmatureParent.position = newHit.point;
                    myArmatureParent.up = newHit.normal;
                }

                myChar.myAnimator.ReturnParentPoint().SetParent(myArmatureParent);

                // The end point is 0.2 below the parent, along this token's own down axis.
                endPos = myArmatureParent.position + ((-this.transform.up) * 0.2f);

                Debug.DrawRay(myArmatureParent.position, endPos - myArmatureParent.position, Color.green, 10f);

                Effects_ObjectVisuals.ApplyRenderQueue(this.gameObject, Silhouette_Blocker.queueOrder_SilhouetteDisable, true);
                // Setting 0 switches to the sinking branch from the next frame.
                decayTimer = 0;
            }
            else if(myChar.myAnimator_Character.CoreParts[1].velocity.y < -50f)
            {//Early delete
                // A head falling faster than 50 units per second despawns without sinking.
                Despawn();
            }

            //First Check to See what our transform is like
            if (myChar.myAnimator_Character.CoreParts[0])
            {
                // Recorded after the checks, so the next frame compares against this one.
                pos_HipsHead[0] = myChar.myAnimator_Character.CoreParts[0].position;
                pos_HipsHead[1] = myChar.myAnimator_Character.CoreParts[1].position;
            }
        }


        /// <summary>
        /// Characters despawn through DeSpawn instead of being destroyed here.
        /// </summary>
        protected override void DecayMe()
        {
            //Destroy myself
            myChar.DeSpawn();
            //Completely vanish into nothing
            Destroy(this);
        }

        /// <summary>
        /// The temporary parent goes away together with the token.
        /// </summary>
        private void OnDestroy()
        {
            if (this.myArmatureParent)
            {
                Destroy(this.myArmatureParent.gameObject);
            }
        }
    }


    #endregion
}
