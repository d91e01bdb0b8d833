using UnityEngine;

/// <summary>
/// Blocker that only activates once a player squad member enters startArea.
/// </summary>
public class Toggleable_BacktrackWall : Toggleable_Blocker
{

    [Space(20), Header("_______BACKTRACK ONLY______")]
    public Collider    startArea;
    public Event_Area_OffLimits   linkedOffLimitsArea;
    public bool                     OffLimitsWhenActive;


    protected override void Init()
    {
        base.Init();
        // The linked off-limits area starts hidden and is shown only through CheckToggle.
        linkedOffLimitsArea?.gameObject.SetActive(false);
    }
    protected override void StartInit()
    {
        base.StartInit();

        // Add a component to our start area so we can tell when the player is in there
        GameObject startCollider = startArea.gameObject;
        // The helper is added at runtime onto the start area object and hides its renderer.
        BacktrackWallStarter starter = startCollider.AddComponent<BacktrackWallStarter>();
        starter.AddStarter(this);
    }

    void PlayerContact() // Called by our ChildObject Starter
    {
        CheckToggle(true, true);
    }

    protected override void CheckToggle(bool inSetToggle, bool checkForComplete)
    {
        base.CheckToggle(inSetToggle, checkForComplete);
        if (OffLimitsWhenActive)
        {
            linkedOffLimitsArea?.gameObject.SetActive(inSetToggle);
        }
        // Linked objects change only on a completed activation, never on the start-up check.
        if (inSetToggle && checkForComplete)
        {
            EnableObjects(inSetToggle);
        }
    }

    void LateUpdate()
    {
        RunUpdate();
    }

    // Sits on our start area and tells the wall when a player squad member enters
    private class BacktrackWallStarter : MonoBehaviour
    {
        private Toggleable_BacktrackWall myWall;

        public void AddStarter(Toggleable_BacktrackWall inWall)
        {
            myWall = inWall;
            GetComponent<Renderer>().enabled = false;
        }

        void OnTriggerEnter(Collider other)
        {
            if (other.gameObject.tag != "Character")
            { return; }

            // Characters outside the player squad are ignored.
            if (!Squad_Main.AmPlayerSquad(other.gameObject.GetComponent<Combatant_Base>().MySquad))
            { return; }

            myWall.PlayerContact();
            // Removes only the helper, so the wall triggers once while the area's collider stays.
            Destroy(this);
        }
    }
}
