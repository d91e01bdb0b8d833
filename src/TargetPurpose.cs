/*
 * A serializable purpose for Interactive_Target that adds healing settings, which the target reads
 * only from its first purpose. ClonePurpose copies the base fields through CloneInit, then the
 * heal fields. Completion fires the event with value 1 and leaves TrackedEvent as it is.
 */
using UnityEngine;


[System.Serializable]
public class TargetPurpose : EventPurpose
{
    [Space(10)] public bool Heal;
    /// <summary>
    /// Heal_Wait is the delay after the last hit before healing starts; Heal_Speed divides Health
    /// to set the rate, and 0 turns healing off.
    /// </summary>
    [Range(0, 60)] public float Heal_Wait;
    [Range(0, 60)] public float Heal_Speed;

    public TargetPurpose()
    {
    }
    public TargetPurpose(string inSerialNumber, string inTrackedEvent)
    {
        SerialNumber = inSerialNumber;
        TrackedEvent = inTrackedEvent;
    }
    public static TargetPurpose ClonePurpose(TargetPurpose inPurpose)
    {
        TargetPurpose CP = new TargetPurpose();
        CP.CloneInit(inPurpose);
        CP.Heal = inPurpose.Heal;
        CP.Heal_Speed = inPurpose.Heal_Speed;
        CP.Heal_Wait = inPurpose.Heal_Wait;

        return CP;
    }

    public void CompleteMe(Target_Object inActivator)
    {
        ProcessCompletionEvent(1, inActivator);
    }
}
