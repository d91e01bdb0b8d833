/*
 * An alarm that trips when a qualifying character stays inside its trigger area long enough, then
 * wakes nearby units, spawns a wave and runs an optional event. AlarmTrigger, added to the trigger
 * collider at Start, counts scaled time while characters are inside and starts TripAlarm on the
 * alarm once CountdownFrames is reached.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Hazard_Alarm : Hazard_Toggleable
{
	[Space(10)]
	public Factions myAlarmFaction = Factions.Any;
	[Range(-1.0f, 50.0f)]
	public int BangRange = -1;
	public float CountdownFrames = 120, WaitToSpawnFrames = 120;
	public List<Person_Repository> SpawnToEntranceOrVehicle;
	[Space(10)]
	public Factions myWaveFaction = Factions.Any;
	public Wave_Manager.TandemTypes WaveSpawnType = Wave_Manager.TandemTypes.AddToMatchingFaction;
	public AI_Wakeup.AlertStatus alertStatus = AI_Wakeup.AlertStatus.Combat;
	public Collider triggerArea;

	[Space(10)]
	public WaveSpawn AlarmWave;
	[Space(10)]
	public Event_Ticket ActivationEvent;



	void Start()
	{
		StartUp = false;
		Init();

		myWaveFaction = Wave_Manager.ConvertAnyToFactionForWave(myWaveFaction, AlarmWave);
		triggerArea.gameObject.AddComponent<AlarmTrigger>().Init(this);
	}

	public bool CheckCanTripAlarm(Combatant_Base inSource)
	{
		// With Any, every source can trip the alarm; otherwise the source's faction must be
		// attackable by myAlarmFaction.
		if (myAlarmFaction != Factions.Any && !Combat_Manager.FactionIsAttackable(myAlarmFaction, inSource.myFaction))
			return false;
		
		return true;
	}

	public IEnumerator TripAlarm(Combatant_Base inSource)
	{
		SetState(true);
		BangRoom(inSource);
		// Frame counts are turned into seconds at 60 per second, so 120 frames waits 2 seconds
		// between the first bang and the wave.
		yield return new WaitForSeconds(WaitToSpawnFrames / 60);
		if (AlarmWave.UnitTypes.Count > 0)
			Wave_Manager.GiveWave(AlarmWave, myWaveFaction, SpawnToEntranceOrVehicle, WaveSpawnType, myRoom, alertStatus).HeatseekTargets = true;
		if (ActivationEvent != null && ActivationEvent.Actions.Count > 0)
			Event_Manager.CheckAndRunEventTicket(ActivationEvent);
		BangRoom(inSource);
		yield return true;
	}

	public void BangRoom(Combatant_Base inSource)
	{
		// The default BangRange of -1, or a value of 0, makes no bang.
		if (BangRange > 0)
			WakeupBang.CreateBang(myTransform.position, myTransform.position, BangRange, inSource, myRoom, 0.25f, false);
	}
}

public class AlarmTrigger : MonoBehaviour
{
	public Hazard_Alarm linkedAlarm;
	public float timer_TripAlarm;
	public HashSet<GameObject> containedDudes = new HashSet<GameObject>();


	private Combatant_Base lastTriggerDude, newDude;



	public void Init(Hazard_Alarm inAlarm)
	{
		linkedAlarm = inAlarm;
		// Starts disabled so LateUpdate runs only after a qualifying character has entered.
		this.enabled = false;
	}

	void LateUpdate()
	{
		// Subtract or add to alarm timer if necessary
		if (containedDudes.Count > 0)
			timer_TripAlarm += Game_Manager.timeScaled;
		else if (timer_TripAlarm > 0)
		{
			// With nobody inside, the timer drains back, and the component switches itself off
			// again at zero.
			timer_TripAlarm -= Game_Manager.timeScaled;
			if (timer_TripAlarm < 0)
			{
				timer_TripAlarm = 0;
				this.enabled = false;
			}
		}

		// Activate alarm!
		if (timer_TripAlarm >= linkedAlarm.CountdownFrames)
		{
			// The coroutine runs on the alarm, so it keeps going after this component is destroyed
			// below.
			linkedAlarm.StartCoroutine(linkedAlarm.TripAlarm(lastTriggerDude));
			gameObject.SetActive(false);
			Destroy(this);
			this.enabled = false;
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if (!other.CompareTag("Character"))
			return;
		
		newDude = other.GetComponent<Combatant_Base>();
		if (!newDude || !linkedAlarm.CheckCanTripAlarm(newDude))
			return;

		containedDudes.Add(other.gameObject);
		this.enabled = true;

		lastTriggerDude = newDude;
	}

	void OnTriggerExit(Collider other)
	{
		if (!other.CompareTag("Character"))
			return;

		containedDudes.Remove(other.gameObject);
	}

	private void OnDisable()
	{
		containedDudes.Clear();
	}
}
