/*
 * Spawns a short-lived object for a noise. After a reaction delay, it passes the combatants found
 * in range to AI_Wakeup.CheckWakeup_Sound one at a time, with short random gaps, then destroys
 * itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WakeupBang : Static_Object
{
    public List<Combatant_Base> charactersToCheck;

    public float myRange;
    public bool ignoreIfCreatorDead;
    public Target_Object mySource;
    public Vector3 myLocation;
    public Vector3 myDangerLocation;

    public static void CreateBang(Vector3 inLocation, Vector3 inDangerLocation, float inRange, Target_Object inSource, Room_Main inRoom, float inReactionDelayInSeconds, bool inIgnoreIfCreatorDead)
    {
        WakeupBang inBang = new GameObject().AddComponent<WakeupBang>();

        inBang.Init_StaticObject();

        inBang.myTransform.position = inBang.myLocation = inLocation;
        inBang.myDangerLocation = inDangerLocation;
        inBang.myRoom = inRoom;
        inBang.myRange = inRange;
        inBang.mySource = inSource;
        inBang.ignoreIfCreatorDead = inIgnoreIfCreatorDead;

        // Parented under the room's sounds container, and named with its range.
        inBang.myTransform.SetParent(inRoom.allSounds.transform);
        inBang.name = "BANG [" + inRange + "] ";
        inBang.StartCoroutine(inBang.WakeupCheck(inReactionDelayInSeconds));
    }

    public IEnumerator WakeupCheck(float inReactionDelay)
    {
        // Characters are gathered after 0.1 seconds, and that wait counts toward the reaction
        // delay, so delays under 0.1 add nothing more.
        yield return new WaitForSeconds(0.1f);
        charactersToCheck = myRoom.ReturnObjectsInArea<Combatant_Base>(myLocation, myRange, 1 << LayerMask.NameToLayer("Character") | 1 << LayerMask.NameToLayer("CharacterIntangible"));

        yield return new WaitForSeconds(Mathf.Max(0f, inReactionDelay - 0.1f));

        // With ignoreIfCreatorDead set, the loop stops once the source is gone or dead, and later
        // characters go unchecked.
        while (charactersToCheck.Count > 0 && (!ignoreIfCreatorDead||(mySource != null && mySource.myState != StateList.Dead)))
        {
            try
            {
                // Exceptions from a single check are caught so the rest of the list still runs.
                if (charactersToCheck[0])
                {
                    AI_Wakeup.CheckWakeup_Sound(charactersToCheck[0], this);
                }
            }
            catch { 
            }
            charactersToCheck.RemoveAt(0);
            // Gaps of randNum(1, 10) hundredths of a second stagger the reactions.
            yield return new WaitForSeconds(((float)PriteVan.randNum(1, 10)) / 100f);
        }
        // Runs whether the list ran out or the loop stopped early.
        Destroy(this.gameObject);
    }
}
