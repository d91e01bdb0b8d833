/*
 * Turns a collider into a turnstile sensor that spins a transform as combatants push through.
 */
using UnityEngine;

public class Deet_Turnstile : Static_Object
{
    public Collider myTurnstileCollider;
    public Transform myTurnstile;
    TurnstileDetector myDetector;

    public bool CanPassThroughMe = true;
    public float MotionMult = 1f;

    private void Awake()
    {
        // InitCollider returns null when the collider or the turnstile transform is missing, and
        // then the passage setting is skipped.
        myDetector = TurnstileDetector.InitCollider(this.myTurnstileCollider, this.myTurnstile, this.MotionMult);
        if (myDetector) myDetector.SetAllowPassage(CanPassThroughMe);
        Init_StaticObject();
    }


}

public class TurnstileDetector : MonoBehaviour
{
    protected Transform myTurnstile;
    protected Collider myCollider2;
    float motionMult;

    public static TurnstileDetector InitCollider(Collider inCollider, Transform inTurnstile, float inMotionMult)
    {
        // The detector lives on the collider's object, so its trigger callbacks and
        // transform.forward come from that object.
        if (!inCollider || !inTurnstile) return null;

        TurnstileDetector detector = inCollider.gameObject.AddComponent<TurnstileDetector>();
        detector.myTurnstile = inTurnstile;
        detector.myCollider2 = inCollider;
        detector.motionMult = inMotionMult;
        return detector;
    }

    private void OnTriggerStay(Collider inCollider)
    {
        Combatant_Base myCombatant = inCollider.GetComponent<Combatant_Base>();
        if (myCombatant && myCombatant.myRigidbody)
        {
            // Only the part of the velocity along the detector's forward turns the turnstile, and
            // moving backwards turns it the other way.
            float spinValue = Vector3.Dot(transform.forward, myCombatant.myRigidbody.velocity);
            // Called every physics step while the combatant stays inside. A forward speed of 2.34
            // rounds to 2.3 degrees per step before motionMult, around the turnstile's own forward
            // axis.
            myTurnstile.Rotate(Vector3.forward, Mathf.Round(spinValue * 10) / 10 * motionMult);
        }
    }

    public void SetAllowPassage( bool inAllow )
    {
        // Trigger callbacks fire only while the collider is a trigger, so a blocking turnstile
        // never spins.
        myCollider2.isTrigger = inAllow;
    }
}
