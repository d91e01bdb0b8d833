/*
 * Declares Interactive_Locker as an Interactive_Main subtype with no members of its own.
 */
using UnityEngine;

public class Interactive_Locker : Interactive_Main
{
}
