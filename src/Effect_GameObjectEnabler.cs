/*
 * Hides its object on wake and shows it again after secondsTilEnable, timed by one shared
 * AutonomousEnabler created on first need. A hidden object's own Update cannot run, so the watcher
 * lives on a separate GameObject and polls every registered enabler. With
 * beginCountdownImmediately off, StartTimer must be called later, or the object stays hidden.
 */
using System.Collections.Generic;
using UnityEngine;

public class Effect_GameObjectEnabler : MonoBehaviour 
{
    public float secondsTilEnable;
    protected float createdFrame;

    public static AutonomousEnabler currentAutonomousEnabler;

    public bool beginCountdownImmediately = true;

	void Awake ()
    {
        if (!currentAutonomousEnabler)
        {
            AutonomousEnabler.NewAutonomousEnabler();
        }

        this.gameObject.SetActive(false);
        if(beginCountdownImmediately)
            StartTimer();
    }

    public void StartTimer()
    {
        // The countdown starts when StartTimer runs, not when the object was created.
        createdFrame = Game_Manager.timeInSceneReal;
        currentAutonomousEnabler.WatchEnabler(this);
    }

    public class AutonomousEnabler : MonoBehaviour
    {
        public static void NewAutonomousEnabler()
        {
            currentAutonomousEnabler = new GameObject().AddComponent<AutonomousEnabler>();
            currentAutonomousEnabler.name = "AutonomousEnabler";
        } 

        public void WatchEnabler(Effect_GameObjectEnabler inEnabler)
        {
            myEnablers.Add(inEnabler);
        }
        List<Effect_GameObjectEnabler> myEnablers = new List<Effect_GameObjectEnabler>();

        List<Effect_GameObjectEnabler> destroyEnablers = new List<Effect_GameObjectEnabler>();
        void Update()
        {
            for (int i = 0; i < myEnablers.Count; i++)
            {
                // Enablers destroyed in the meantime are dropped from the list.
                if (!myEnablers[i])
                {
                    destroyEnablers.Add(myEnablers[i]);
                    continue;
                }
                // Seconds times 60 matches timeInSceneReal's units; for example, 2 seconds shows
                // the object 120 units after StartTimer.
                if(Game_Manager.timeInSceneReal > myEnablers[i].createdFrame + myEnablers[i].secondsTilEnable * 60f)
                {
                    myEnablers[i].gameObject.SetActive(true);
                    destroyEnablers.Add(myEnablers[i]);
                }
            }

            // Removal waits until after the loop so indices stay valid while it runs; Destroy
            // removes only the enabler component, so the shown object stays active.
            while(destroyEnablers.Count > 0)
            {
                myEnablers.Remove(destroyEnablers[0]);
                if (destroyEnablers[0])
                    Destroy(destroyEnablers[0]);
                destroyEnablers.RemoveAt(0);
            }
        }
    }
}
