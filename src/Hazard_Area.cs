/*
 * A hazard that, once set off, shows a Hazard_Warning for WarningFrames and then activates at the
 * warning's final position. On activation it runs its event and tells a linked Hazard_CollapseArea
 * it is done. It is set off by Hazard_AreaTrigger on its area collider, by Start when it has no
 * area and StartUp is set, or by a direct BeginWarning call. While up, it destroys itself once
 * TimeTilDestroyHazard more frames have passed.
 */
using UnityEngine;

public class Hazard_Area : Hazard_Toggleable
{
	public bool PlayerFactionActivateOnly = true;
	public float scaleWarning = 1;
	public int WarningFrames = 120, TimeTilDestroyHazard = 180;
	public Collider myArea;

	public Hazard_Warning myWarning;
	public Hazard_Warning.WarningBehaviorTypes myWarningBehavior;

	public Renderer CosmeticWarning;
	public Event_Ticket ActivationEvent;
	private Hazard_CollapseArea myLinkedCollapseArea;

	protected float myFrame_ActivateWarning = -1;




	public void LinkToCollapseArea(Hazard_CollapseArea inArea)
	{
		myLinkedCollapseArea = inArea;
	}
// _______________________________________________________________________________________ INIT
	protected override void Init()
	{
		base.Init();
		if (myWarning && myWarning.transform.parent)
		{
			myWarning.gameObject.SetActive(false);
			if (myFrame_ActivateWarning == -1)
				myWarning.gameObject.SetActive(false);
		}
	}

	void Start()
	{
		if (CosmeticWarning)
			CosmeticWarning.enabled = false;
		if (myArea)
		{
			// A hazard whose warning began before Start gets its area disabled instead of armed.
			// Instances from Hazard_CollapseArea are in this case, because they call BeginWarning
			// right after creation.
			if (myFrame_ActivateWarning == -1)
				myArea.gameObject.AddComponent<Hazard_AreaTrigger>().Init(this);
			else
				myArea.enabled = false;
		}
		else if (StartUp)
			BeginWarning();
	}



// _______________________________________________________________________________________ ACTIVATION
	public void BeginWarning()
	{
		BeginWarning(null);
	}
	public void BeginWarning(Collider activatingCollider)
	{
		myFrame_ActivateWarning = Game_Manager.timeInSceneScaled;
		// A negative WarningFrames skips the warning and activates the hazard at once.
		if (WarningFrames < 0)
		{
			WarningEnd(null);
			return;
		}

		// A warning that is not a scene child is passed to NewWarning to make a new one; a child
		// warning is reused.
		if (!myWarning || !myWarning.transform.parent)
			myWarning = Hazard_Warning.NewWarning(myWarning, myRoom, null, myTransform.position, scaleWarning, WarningFrames / 60.0f, 0, null, null, WarningEnd);
		else
			myWarning.Init(null, myTransform.position, scaleWarning, WarningFrames / 60.0f, 0, null, null, WarningEnd);

		myWarning.AssignBehavior(myWarningBehavior);
		myWarning.gameObject.SetActive(true);
		myWarning.myTransform.SetParent(myRoom.allDebris);

		// Only behaviours from StickToTarget upward follow the character that set off the
		// warning.
		if (activatingCollider && myWarningBehavior >= Hazard_Warning.WarningBehaviorTypes.StickToTarget)
			myWarning.myLinkedTarget = activatingCollider.GetComponent<Target_Object>();

		if (myArea)
			myArea.enabled = false;
	}

	void Update()
	{
		// Counted from when the warning began. For example, with 120 warning frames and 180 more,
		// the hazard is destroyed 300 frames after the warning starts.
		if (TimeTilDestroyHazard > 0 && amUp && PriteVan.ScaledTimerFrameReached(myFrame_ActivateWarning, TimeTilDestroyHazard + WarningFrames))
			EndMe();
	}

	public override void SetState(bool inActive)
	{
		if (amUp || !inActive)
			return;
		base.SetState(inActive);
		HazardActivate(myTransform.position);
	}

	public void WarningEnd(Hazard_Warning inWarning)
	{
		if (!amUp)
		{
			// Activates at the warning's position, which may have followed a target. SetState
			// afterwards finds haveBeenTriggered set and does not run the activation a second
			// time.
			HazardActivate(inWarning ? inWarning.myTransform.position : myTransform.position);
			SetState(true);
		}
	}



	protected bool haveBeenTriggered = false;
	protected virtual void HazardActivate(Vector3 jumpToPoint)
	{
		if (haveBeenTriggered)
			return;
		haveBeenTriggered = true;

		myTransform.position = jumpToPoint;
		if (ActivationEvent != null && ActivationEvent.Actions.Count > 0)
			Event_Manager.CheckAndRunEventTicket(ActivationEvent);
		
		UnregisterMe();
	}

	public void EndMe()
	{
		Destroy(gameObject);
	}

	private void UnregisterMe()
	{
		if (myLinkedCollapseArea)
			myLinkedCollapseArea.HazardDone(this);
	}
}
