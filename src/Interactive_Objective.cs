/*
 * Declares an empty subclass of Interactive_MainOLD with no members of its own.
 */
using UnityEngine;


public class Interactive_Objective : Interactive_MainOLD
{
}
