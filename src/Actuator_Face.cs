/*
 * Adds nothing to Actuator_PHYSICS and only inherits its Awake-time Rigidbody lookup.
 */
using UnityEngine;

public class Actuator_Face : Actuator_PHYSICS
{

}
