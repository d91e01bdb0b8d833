/*
 * Base for driver actions: on Start it looks upward for a Vessel_Modded and an Automaton_Modded,
 * and the linked driver and floor contact come from the vessel when present, else from the
 * automaton, else null or false.
 */
using UnityEngine;

public abstract class DriverAction : MonoBehaviour
{
	public DriverCard LinkedDriver { get { return (LinkedVessel) ? LinkedVessel.ActiveDriver : ((LinkedAutomaton) ? LinkedAutomaton.DriverDefault : null); } }
    public Vessel_Modded LinkedVessel { get; set; }
    public Automaton_Modded LinkedAutomaton { get; set; }
    public Mobile_Object LinkedVesselOrAutomaton { get { return (Mobile_Object)LinkedVessel ?? LinkedAutomaton; } }
    public bool TouchingFloor { get { return (LinkedVessel) ? LinkedVessel.TouchingFloor : ((LinkedAutomaton) ? LinkedAutomaton.amTouchingFloor : false); } }

	void Start()
	{
		Init();
	}

	protected virtual void Init()
	{
		LinkedVessel = GetComponentInParent<Vessel_Modded>();
		LinkedAutomaton = GetComponentInParent<Automaton_Modded>();
	}
}
