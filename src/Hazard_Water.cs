/*
 * Trigger volume that slows and splashes rigidbodies that enter it and, when Ragdoll is set, holds
 * characters in the water. Enter and exit spawn splash prefabs for heavy bodies, throttled by a
 * shared splash timer. Stay eases fast-falling bodies toward a buoyancy-limited sink speed. For a
 * ragdolled character, once the timer started on entry passes, Stay hands it to the first active
 * linked dead drop. A safe landing there gives the character tinted footprints.
 */
using UnityEngine;

public class Hazard_Water : Static_Object
{
    public GameObject SplashEffect;
    public GameObject ExitSplashEffect;

    public Color Footprints = new Color(.4f, .2f, .125f, 0.75f);

    public bool Ragdoll;

    public float Buoyancy = 2f;

    public Vector3 flowDir = Vector3.up;

    public Event_Area_DeadDrop[] DeadDropPotentials = new Event_Area_DeadDrop[0];
    public Event_Area_DeadDrop LinkedDeadDrop;

    private float myFrame_LastSplash = -1f;

    BoxCollider myBoxCollider;

    void Awake()
    {
        Init_StaticObject();

        FindRoom();
        myBoxCollider = GetComponent<BoxCollider>();

        if (flowDir == Vector3.zero)
            flowDir = Vector3.down;
        else
            flowDir.Normalize();

        // Buoyancy is a divisor at several points below, so it is kept above zero.
        Buoyancy = Mathf.Max(0.01f, Buoyancy);
    }

    Rigidbody testRB;
    private void OnTriggerEnter(Collider inCollider)
    {
        if (inCollider.gameObject.isStatic) return;

        testRB = inCollider.attachedRigidbody;
        if (!testRB || testRB.IsSleeping() || testRB.isKinematic) return;

        // Buoyancy above 15 damps the entry speed: 30 halves it, and 15 or less leaves it
        // unchanged.
        testRB.velocity /= Mathf.Max(1f, Buoyancy / 15f);

        if (testRB.mass >= 5 || testRB.tag == "Toy")
        {
            if (testRB.velocity.sqrMagnitude > 5)
                Splash(SplashEffect, myBoxCollider.ClosestPoint(inCollider.transform.position) + Vector3.up * 0.1f, Mathf.Lerp(Mathf.Abs(testRB.velocity.y / 150f * testRB.mass), 0.5f, 0.85f));
        }

        if (Ragdoll && inCollider.tag == "Character")
        {
            contactDude = inCollider.GetComponent<Combatant_Base>();

            if (!contactDude || contactDude.currentRepository) return;

            // Stamps the entry time that OnTriggerStay later compares against before handing the
            // character to a dead drop.
            contactDude.myFrame_Water = Game_Manager.timeInSceneScaled;
            contactDude.ApplyRagdoll();
        }
    }

    Combatant_Base contactDude;
    private void OnTriggerExit(Collider inCollider)
    {
        if (inCollider.gameObject.isStatic) return;

        testRB = inCollider.attachedRigidbody;
        if (testRB && testRB.mass >= 5 && !testRB.IsSleeping())
        {
            Splash(ExitSplashEffect, myBoxCollider.ClosestPoint(inCollider.transform.position) + Vector3.up * 0.1f, Mathf.Lerp(Mathf.Abs(testRB.velocity.y / 150f * testRB.mass), 0.4f, 0.85f));
            // Restores the gravity that ResistOccupant turns off while the body is inside.
            testRB.useGravity = true;
        }
        else if (testRB && Ragdoll)
            testRB.useGravity = true;
    }
    private void OnTriggerStay(Collider inCollider)
    {
        if (inCollider.gameObject.isStatic) return;

        testRB = inCollider.attachedRigidbody;

        if (testRB && !testRB.IsSleeping() && !testRB.isKinematic && !testRB.isKinematic)
        {
            // The threshold scales inversely with buoyancy: at Buoyancy 2, only bodies falling
            // faster than 5 are slowed.
            if (testRB.velocity.y < -10 / Buoyancy)
                ResistOccupant(testRB, ForceMode.Acceleration, Vector3.up, testRB.velocity.sqrMagnitude / 30f);
        }

        if (Ragdoll && testRB && inCollider.tag == "Character")
        {
            contactDude = inCollider.GetComponent<Combatant_Base>();
            if (contactDude && !contactDude.currentRepository)
            {
                SelectLinkedDeadDrop();
                // Passes only after the wait counted from myFrame_Water; until then the ragdoll
                // timer keeps being reset, so the character stays limp while it floats.
                if (PriteVan.ScaledTimerFrameReached(contactDude.myFrame_Water, 3 * 60) && LinkedDeadDrop)
                {
                    if (LinkedDeadDrop.CharacterEntersMe(contactDude) == Combatant_Base.FallIntensity.SafeFall && contactDude.currentRepository && !contactDude.AmDespawning)
                    {
                        contactDude.ClearFootprints();
                        Wounds_System.FadeBlood(contactDude, 1f);
                        contactDude.BloodyFeet(Footprints, 8, false);
                    }

                    // Restarts the wait so the next handoff attempt is delayed again.
                    contactDude.myFrame_Water = Game_Manager.timeInSceneScaled;
                }
                else
                {
                    contactDude.ResetRagdollTime();
                }
            }
        }
    }

    private void SelectLinkedDeadDrop()
    {
        // Keeps the current link while it is active; otherwise the first active candidate wins,
        // and if none is active the old link stays.
        if (DeadDropPotentials.Length == 0 || (LinkedDeadDrop && LinkedDeadDrop.gameObject.activeSelf)) return;

        for (int i = 0; i < DeadDropPotentials.Length; ++i)
            if (DeadDropPotentials[i].gameObject.activeSelf)
            {
                LinkedDeadDrop = DeadDropPotentials[i];
                return;
            }
    }

    void Splash(GameObject inSplash, Vector3 inPoint, float inPower)
    {
        // At most one splash per 10 scaled frames is shared by entry and exit splashes.
        if (!inSplash || PriteVan.ScaledTimerFrameNotReached(myFrame_LastSplash, 10)) return;

        myFrame_LastSplash = Game_Manager.timeInSceneScaled;

        Instantiate<GameObject>(inSplash, inPoint, Quaternion.LookRotation(Vector3.up), myRoom.allDebris).SetActive(true);
    }

    void ResistOccupant(Rigidbody inRB, ForceMode inMode, Vector3 inDir, float force)
    {
        if (!Ragdoll) return;

        inRB.useGravity = false;
        // Sinks toward 80 / Buoyancy downward, changing by Buoyancy / 300 per call: at Buoyancy 2
        // the target is 40, with steps of about 0.0067.
        inRB.velocity = Vector3.MoveTowards(inRB.velocity, Vector3.down * 80f / Buoyancy, Buoyancy / (5 * 60) * Time.timeScale);
        inRB.angularVelocity *= 0.75f;
    }
}
