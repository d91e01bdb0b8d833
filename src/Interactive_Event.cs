/*
 * Declares Interactive_Event as a type that adds nothing to Interactive_MainOLD.
 */
using UnityEngine;

public class Interactive_Event : Interactive_MainOLD
{
}
