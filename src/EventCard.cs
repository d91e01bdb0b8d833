/*
 * Serializable data for an event card: conditions and actions share one flat Parameter_JSON field
 * set with generic typed slots, and nested object, character and item parameter types can be
 * embedded in it.
 */
using UnityEngine;

[System.Serializable]
public class EventCard
{
    public string Filename;
    public string Type;

    public Condition_JSON[] Conditions;
    /// <summary>
    /// Conditions add two flags to the shared parameter set.
    /// </summary>
    [System.Serializable]
    public class Condition_JSON : Parameter_JSON
    {
        public bool AmCheckpoint;
        public bool TrueForever;
    }

    public Action_JSON[] Actions;
    /// <summary>
    /// Adds no fields, so an action differs from a parameter only by type.
    /// </summary>
    [System.Serializable]
    public class Action_JSON : Parameter_JSON
    {

    }

    public bool RepeatEvent;

    [System.Serializable]
    public class Parameter_JSON
    {
        public string Type;
        public int Amount;
        public string Location;
        public string SerialNumber;

        public string Operator;
        public string BoolOp;
        public string MathOp;

        public int Int1;
        public int Int2;

        public string String1;
        public string String2;
        public string String3;

        public bool Bool1;
        public bool Bool2;

        public string Enum;

        public string CardRef;

        //Special param slots
        public ParamCharacter_JSON CharParam1, CharParam2;
        public ParamItem_JSON ItemParam;
        public ProxyObj_Interact.InteractiveTask TaskInteractive;
        public Zone_Event.ZoneTask TaskZone;
        public CustomObj_Destructible.DestroyTask TaskDestroy;
    }
    [System.Serializable]
    public class ParamObject_JSON
    {
        [Header("   OBJECT PARAMETERS")]
        public string SerialNumber;
        public string Target;

        public Vector3 StartVelocity;
    }
    [System.Serializable]
    public class ParamCharacter_JSON : ParamObject_JSON
    {
        public string MadCard;

        public string Faction;

        public bool Awake;
    }
    [System.Serializable]
    public class ParamItem_JSON : ParamObject_JSON
    {
        public string MadCard;

        public bool AmQuest;

        public bool RandomSpawn;

        public bool Registered;
    }
}
