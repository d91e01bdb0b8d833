/*
 * Shows or hides an object with its room and shrinks it to zero scale while the camera cannot see
 * it, growing it back when it can. Awake picks the default game camera and the raycast mask. Init,
 * run from the base Start, chooses the visibility test and the ray start point and applies the
 * current room state. LinkMenuCamera can later point every check at another camera, using the UI
 * layer as the mask. Each frame MyLateUpdate eases localScale between zero and startScale. The
 * component turns itself off through SetRenderers when it is out of its room or has nothing to
 * animate.
 */
using UnityEngine;

// An 80s Light will turn itself off when the camera can't see it

public class Effect_Room_RendererEnabler : Effect_Room 
{
    protected override void Init()
    {
        // Objects tagged Item or Weapon keep their renderers on whatever room they are in.
        amItem = gameObject.tag == "Item" || gameObject.tag == "Weapon";
        allR = gameObject.GetComponentsInChildren<Renderer>();
        startScale = myTransform.localScale;
        // The larger of x and y sets both the grow and shrink speed and the view margin in
        // ReturnInCamView.
        myLargestDimension = Mathf.Max(startScale.x,startScale.y);

        myCamCheck = !InvertCamViewCheck ? (CheckSeeCamera)CamCheck_CamSeesMe : CamCheck_ISeeCam;
        // The ray starts away from the object's centre only when MustBeCameraVisible is set and
        // startCheckDistance is nonzero.
        myReturnStartPoint = !(MustBeCameraVisible && startCheckDistance != 0) ? (StartPointFind)ReturnStartPoint_Default : ReturnStartPoint_Distance;

        // Interactables and Items are not bound to rooms
        if (!amItem)
        {
            // Effects that are not registered to a room are treated as always in the room.
            if (DoNotRegisterToRoom || Cam_Main.currentRoom==myRoom)
                RoomEnter();
            else
                RoomLeave();
            if (!DoNotRegisterToRoom && !myRoom && myLinkedCamera==Cam_Main.gameCam)
            {
                Debug.LogWarning("WARNING: Room Effect has no Room when it should have!",this);
                gameObject.SetActive(false);
            }
        }

        // Shut Lights Off
        if (AppearsScaledDown)
        {
            // The object starts at zero scale, and MyLateUpdate grows it back once it is seen.
            myTransform.localScale = Vector3.zero;
        }
    }

    Camera ReturnCam_Default()
    {
        return Cam_Main.gameCam.myCamera;
    }
    Transform ReturnCam_Transform_Default()
    {
        return Cam_Main.gameCam.myTransform;
    }

    Camera ReturnCam_Linked()
    {
        return myLinkedCamera;
    }
    Transform ReturnCam_Transform_Linked()
    {
        return myLinkedCamera_Transform;
    }

    public void LinkMenuCamera(Camera inCam)
    {
        try
        {
            // A null inCam throws on this first line, before any delegate changes, so the error is
            // logged and the default game camera stays in use.
            myLinkedCamera_Transform = inCam.transform;
            myLinkedCamera = inCam;
            MyCamera = ReturnCam_Linked;
            MyCamera_Transform = ReturnCam_Transform_Linked;
            // When linked, only the UI layer blocks the view. This replaces the terrain and
            // default mask set in Awake.
            viewBlockLayer = 1 << LayerMask.NameToLayer("UI");
        }
        catch
        {
            Debug.LogError("<color=red> !ERROR!</color> 80s Light couldn't find a camera! Probably on an Item - make sure the UI_Character is being given its parent FIRST before creating the dummy.",this);
        }
    }

    protected override void MyLateUpdate()
    {
        // Obstruction only counts when MustBeCameraVisible is set. Otherwise the object always
        // grows toward startScale.
        amObstructed = MustBeCameraVisible && !ReturnInCamView();
        // A hidden object snaps straight to zero when its scale is not already zero and
        // PriteVan.CheckInRange does not report it within
        // myLargestDimension/2*distanceDisableMultiplier of startScale. For a largest dimension of
        // 2 and a multiplier of 1, that range is 1.
        if (amObstructed && distanceDisableMultiplier>0
            && myTransform.localScale!=Vector3.zero
            && !PriteVan.CheckInRange(myTransform.localScale,startScale, myLargestDimension/2*distanceDisableMultiplier))
        {
            myTransform.localScale = Vector3.zero;
            return;
        }
        // The step is myLargestDimension/2.5 times Game_Manager.timeReal. A largest dimension of 2
        // moves the scale vector by 0.8 per unit of that time.
        myTransform.localScale = Vector3.MoveTowards(myTransform.localScale,amObstructed ? Vector3.zero : startScale, myLargestDimension/2.5f * Game_Manager.timeReal);
    }

    protected override void EnableMe()
    {
        // We cant run the init yet because our camera will be zero at this point
        if (myTransform && AppearsScaledDown)
        {
            myTransform.localScale = Vector3.zero;
        }
    }

    public override void RoomEnter()
    {
        base.RoomEnter();
        SetRenderers(true);
        // The renderers come on first, and then the scale jumps straight to its visible or hidden
        // value, so the object does not grow in on entering the room.
        SnapScale();
    }

    public override void RoomLeave()
    {
        base.RoomLeave();
        SetRenderers(false);
    }

    private void SetRenderers(bool amOn)
    {
        // base.RoomEnter and base.RoomLeave set amInRoom before this runs, so the flag matches the
        // value passed in.
        amOn &= amInRoom;
        for (int i=0;i<allR.Length;i++)
        {
            allR[i].enabled = amOn || amItem;
        }
        enabled = amOn || amItem;
        // The component, and with it its LateUpdate, stays off unless there is something to
        // animate: a visibility requirement or a scaled-down start.
        enabled &= MustBeCameraVisible || AppearsScaledDown;
    }
    private void SnapScale()
    {
        // With AppearsScaledDown the object always snaps to zero. Otherwise it gets startScale if
        // no visibility is required or the camera sees it now.
        myTransform.localScale = !AppearsScaledDown && (!MustBeCameraVisible || ReturnInCamView()) ? startScale : Vector3.zero;
    }

    Renderer[] allR;

    // Options
    public float distanceDisableMultiplier = 1;
    public bool MustBeCameraVisible;
    public bool BlockedBySmall;
    public bool InvertCamViewCheck;
    /// <summary>
    /// Every bit is set here, but Awake overwrites the mask before it is used.
    /// </summary>
    LayerMask viewBlockLayer = unchecked((int)(0xFFFFFFFF)); 
    public bool AppearsScaledDown;
    public float startCheckDistance;

    // Delegate Prep
    delegate bool CheckSeeCamera();
    delegate Camera ReturnCam();
    delegate Transform ReturnCam_Transform();
    delegate Vector3 StartPointFind();


    void Awake()
    {
        MyCamera = ReturnCam_Default;
        MyCamera_Transform = ReturnCam_Transform_Default;

        viewBlockLayer = (1 << LayerMask.NameToLayer("Terrain")) | (1 << LayerMask.NameToLayer("TerrainObstacle")) | (1 << LayerMask.NameToLayer("Default"));
        // With BlockedBySmall, characters, obstacles and debris also block the view on top of the
        // terrain layers.
        if (BlockedBySmall)
            viewBlockLayer |= (1 << LayerMask.NameToLayer("CharacterHits")) | (1 << LayerMask.NameToLayer("Obstacle")) | (1 << LayerMask.NameToLayer("Debris"));
    }

    /// <summary>
    /// Casts from the camera toward the start point over their exact distance. Any hit on
    /// viewBlockLayer counts as not seen.
    /// </summary>
    bool CamCheck_CamSeesMe()
    {
        // When they see us
        return !Physics.Raycast(MyCamera_Transform().position, myReturnStartPoint()-MyCamera_Transform().position, (MyCamera_Transform().position-myReturnStartPoint()).magnitude, viewBlockLayer);
    }

    bool CamCheck_ISeeCam()
    {
        // When we see them
        return !Physics.Raycast(myReturnStartPoint(), MyCamera_Transform().position-myReturnStartPoint(), (MyCamera_Transform().position-myReturnStartPoint()).magnitude, viewBlockLayer);
    }


    Vector3 ReturnStartPoint_Default()
    {
        return myTransform.position;
    }
    Vector3 ReturnStartPoint_Distance()
    {
        // Moves the start point startCheckDistance units toward the camera. With a distance of 0.5
        // the ray begins half a unit in front of the object.
        return myTransform.position + (MyCamera_Transform().position - myTransform.position).normalized*startCheckDistance;
    }

    bool ReturnInCamView()
    {
        // The margin passed is 0.98 + myLargestDimension/10, so 1.18 for a largest dimension of 2.
        // && means the raycast runs only when ReturnCameraSees passes.
        return Cam_Main.ReturnCameraSees(myTransform.position,Vector3.zero, MyCamera(), 0.98f + myLargestDimension/10) && myCamCheck();
    }

    float myLargestDimension;

    Vector3 startScale;
    bool amItem;

    [Space(10)]
    [Header("DEBUG ONLY:")]
    public bool amObstructed;

    ReturnCam MyCamera;
    ReturnCam_Transform MyCamera_Transform;

    Camera myLinkedCamera;
    Transform myLinkedCamera_Transform;

    CheckSeeCamera myCamCheck;
    StartPointFind myReturnStartPoint;
}
