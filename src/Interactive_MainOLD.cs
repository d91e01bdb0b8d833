/*
 * Declares an empty subclass of Static_Object with no members of its own.
 */
using UnityEngine;


public class Interactive_MainOLD : Static_Object
{
}
