/*
 * Declares a type with no fields and an empty parameterless constructor.
 */
using UnityEngine;

public class Controller_Vehicle
{
	public Controller_Vehicle()
	{
	}
}
