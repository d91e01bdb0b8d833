/*
 * Placeholder receiver whose empty ToggleOpen lets Animator events with that name find a method;
 * neither it nor the field does anything.
 */
using UnityEngine;

public class Animator_ActionList_Empty : MonoBehaviour
{
    [Header ("This class does nothing! It's only here so the Animator")]
    [Header ("event is referencing! Ex: Effect_Hole vs Spawner_Ground")]
    [Header ("doesnt throw errors because we don't have a method its")]
    public int blank;

    public void ToggleOpen (int i) {}
}
