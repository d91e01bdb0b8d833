/*
 * An automated tester that drives PlayerOne with random actions. CreateStressTester spawns it on a
 * new GameObject. Start destroys any earlier tester's object, takes the static slot and survives
 * scene loads. Each frame Update switches off the player's combatant component and then runs the
 * random routines: pathing, aim jumps and sweeps, forced timer ends, and stage-swap frame
 * tracking. Any new key press other than Space or L ends it, unless the right mouse button is
 * held.
 */
using UnityEngine;

public class Dev_StressTester : MonoBehaviour
{
    public static Dev_StressTester currentTester;
    Combatant_Base targetChar;

    public static void CreateStressTester()
    {
        var newObj = new GameObject();
        newObj.AddComponent<Dev_StressTester>();
        newObj.name = "StressTester";
    }
    private void Start()
    {
        Debug.Log("<color=cyan>Starting Stress Tester!</color>");
        // Only the newest tester survives, because the earlier one's whole GameObject is
        // destroyed.
        if (currentTester)
            Destroy(currentTester.gameObject);
        currentTester = this;
        DontDestroyOnLoad(gameObject);
    }
    private void LateUpdate()
    {
    }
    private void FixedUpdate()
    {
    }
    private void Update()
    {
        targetChar = Controller_Base.PlayerOne;
        if (!targetChar) return;

        // Switched off every frame, and nothing here switches it back on, not even EndMe.
        targetChar.enabled = false;
        RandomlyMove();
        RandomlyAim();
        RandomlyAttack();
        RandomlyKill();
        RandomlyCreateWeapon();
        RandomlyAdvanceOrEndStage();
        SkipTimers();

        if (Input.GetKeyDown(KeyCode.Space))
        { AdvanceStage(); }
        else if (Input.GetKeyDown(KeyCode.L))
        { }
        else if (Input.anyKeyDown && !Input.GetKey(KeyCode.Space) &&
            !Input.GetKey(KeyCode.L) && !Input.GetMouseButton(1))
        { EndMe(); }
    }
    public void EndMe()
    { Destroy(gameObject); }
    public void RandomlyMove()
    {
        // A new destination is picked only once the current waypoint list is empty, with a 10%
        // chance per frame.
        if (targetChar.myWaypoints.Count != 0) return;

        if (PriteVan.RandomChance(0.1f))
        {
            var newWaypoint = PriteVan.RandomElement(targetChar.myRoom.allWaypoints.GetComponentsInChildren<Path_Node>());
            if (newWaypoint)
                Pathfind_Main.CreatePathMission(targetChar, newWaypoint.myTransform.position);
            return;
        }
    }
    public void RandomlyAim()
    {
        if (PriteVan.RandomChance(0.001f))
        {
            // With a 0.1% chance per frame, aim, look point and intended aim all jump to a
            // randVect(10) offset from the character.
            targetChar.aim_Final = targetChar.lookPoint = targetChar.aim_Intended = PriteVan.randVect(10) + targetChar.myTransform.position;
        }
        else
        {
            // Otherwise aim_Final moves by the unit vector perpendicular to up and to the
            // character-to-aim direction, so the aim sweeps sideways a little each frame.
            targetChar.aim_Final += Vector3.Cross((targetChar.aim_Final - targetChar.myPosition).normalized, Vector3.up);
        }
    }
    public void RandomlyAttack()
    {
    }
    public void RandomlyKill()
    {
        if (PriteVan.RandomChance(0.01f))
        {
            var curWM = Wave_Manager.currentManager;
            if (curWM)
            { }
        }
    }
    public void RandomlyCreateWeapon()
    { }
    public float lastStageSwapFrame = -1;
    public void RandomlyAdvanceOrEndStage()
    {
        // The count restarts on the first call and on every frame while a transition runs.
        if (lastStageSwapFrame == -1 || Transitions_Main.ReturnTransitionRunning())
            lastStageSwapFrame = Time.frameCount;
        // 60 * 60 = 3600 frames, which is one minute at 60 fps; AdvanceStage then resets the
        // count.
        if (Time.frameCount - lastStageSwapFrame > 60 * 60)
        {
            AdvanceStage();
        }
    }
    public void AdvanceStage()
    {
        lastStageSwapFrame = Time.frameCount;
    }
    public void SkipTimers()
    {
        // With a 5% chance per frame, ends the first Timer_Main that FindObjectOfType returns.
        if (PriteVan.RandomChance(0.05f))
        {
            var foundTimer = FindObjectOfType<Timer_Main>();
            if (foundTimer)
                foundTimer.EndTimer();
            return;
        }
    }
}
