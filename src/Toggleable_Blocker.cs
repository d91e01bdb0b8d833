/*
 * Drives a toggleable wall that, while up, limits the camera and enables an off-limits area, and
 * it can swap object lists on completion. At start it applies the toggleable's StartUp state and
 * picks which camera border setters to call from how the wall's forward lines up with the room. It
 * can also switch off all child colliders. Each late update, while the camera is in this room and
 * the wall is still up, it sends the camera a border point in front of the wall. CheckToggle sets
 * the toggle, the done flag, the animator flag and the off-limits colliders together.
 */
using System.Collections.Generic;
using UnityEngine;

public class Toggleable_Blocker : Toggleable_Controller
{
	/// <summary>
	/// Receives the world x and z of the border point.
	/// </summary>
	protected delegate void CamBorderFunction (float inValX, float inValZ);

    public bool amCameraStopper = true;

    public bool disableVisualBorder = true;
        public Renderer wallVisual; // To delancify
        public Animator WallVisual; // To prevent accidental player collision during Skirmish
    public List<GameObject> EnableObjectsOnComplete = new List<GameObject>(); // When WE're complete
    public List<GameObject> DisableObjectsOnComplete = new List<GameObject>(); // When WE're complete
    public Event_Area_OffLimits myOffLimits; // Our offlimits collider area;
    public bool disableCollider; // If we don't want to block
	protected Color wallColor;
	protected bool amDone;
    protected CamBorderFunction myBorderFunction; // Default border finder

    // Used to determine when to start or prep shutDown //
	void Start () 
	{
        StartInit();
    }

    protected virtual void StartInit()
    {
		// Activating and then deactivating an inactive off-limits object lets its Awake run before
		// use while leaving it inactive.
		if (!myOffLimits.gameObject.activeSelf) 
		{
			myOffLimits.gameObject.SetActive (true);
			myOffLimits.gameObject.SetActive (false);
		}

        CheckToggle(myToggleable.StartUp, false);

		if(wallVisual)
		{ wallVisual.gameObject.SetActive(false); }

        // The animator visual shows only when the border visual is kept. Nulling the reference
        // also stops RunUpdate and CheckToggle from driving it.
        WallVisual?.gameObject.SetActive(!disableVisualBorder);
        if (disableVisualBorder) WallVisual = null;

        // Determine ultimately how we border people
        if(amCameraStopper)
        {
            Vector2 dir = new Vector2(myTransform.forward.x, myTransform.forward.z).normalized;
            myBorderFunction = null;
            // Dot products against the room's right and forward axes at or beyond 0.4 choose the
            // camera limits. A diagonal wall can set both an X and a Z limit, and a wall near
            // neither axis sets none.
            if (Cam_Main.ReturnDot_Right(dir, myRoom) >= 0.4f) myBorderFunction += Cam_Main.gameCam.SetBorderX_Min;
            else if (Cam_Main.ReturnDot_Right(dir, myRoom) <= -0.4f) myBorderFunction += Cam_Main.gameCam.SetBorderX_Max;

            if (Cam_Main.ReturnDot_Forward(dir, myRoom) >= 0.4f) myBorderFunction += Cam_Main.gameCam.SetBorderZ_Min;
            else if (Cam_Main.ReturnDot_Forward(dir, myRoom) <= -0.4f) myBorderFunction += Cam_Main.gameCam.SetBorderZ_Max;
        }

        if (disableCollider)
        {
            foreach(Collider c in GetComponentsInChildren<Collider>())
            {
                c.enabled = false;
            }
        }
    }

    protected virtual void CheckToggle(bool inSetToggle, bool checkForComplete)
    {
        myToggleable.SetState(inSetToggle);

        // The wall counts as done once the toggleable is down, which stops RunUpdate from pushing
        // borders.
        amDone = !myToggleable.amUp;
        if (WallVisual) WallVisual.SetBool("AmOn", !amDone);

        // Turn on our area
        myOffLimits.SetCollidersActive(inSetToggle);
    }

    public override void SetAutomatorState(PriteVan.BoolOps inBoolOp)
    {
        // Applies the operator to the current up state. The true completion flag only matters to
        // subclasses, because this class's CheckToggle does not read it.
        CheckToggle(PriteVan.AlterBoolByOperator(myToggleable.amUp, inBoolOp), true);
    }

	// Update is called once per frame
	void LateUpdate () 
	{
		RunUpdate ();
	}

	protected bool RunUpdate()
	{
        if (myRoom != Cam_Main.currentRoom) 
		{ return false; }

        // Refreshes the animator flag every frame in the room, even after the wall is done.
        if (WallVisual) WallVisual.SetBool("AmOn", !amDone);

        if (amDone)
			{ return false; }

        // Places the border point ahead along the wall's forward by the room's camera distance
        // over 1.25; a camDistance of 20 gives 16 units.
        Vector3 nextPos = myTransform.position + myTransform.forward * (myRoom.camDistance/1.25f);
		myBorderFunction?.Invoke (nextPos.x, nextPos.z);
		return true;
    }

    /// <summary>
    /// True activates EnableObjectsOnComplete and deactivates DisableObjectsOnComplete; false
    /// reverses both.
    /// </summary>
    public void EnableObjects(bool inComplete)
    {
        for (int i = 0; i < EnableObjectsOnComplete.Count; i++)
        {
            EnableObjectsOnComplete[i].SetActive(inComplete);
        }

        for (int i = 0; i < DisableObjectsOnComplete.Count; i++)
        {
            DisableObjectsOnComplete[i].SetActive(!inComplete);
        }
    }
}
