/*
 * Base component for animation-event receivers, holding a protected owner reference that
 * subclasses share.
 */
using UnityEngine;

public class AnimEvents_Base : MonoBehaviour
{
    protected Target_Object myOwner;
}
