/*
 * Empty MonoBehaviour that, unlike its siblings, does not derive from Actuator_PHYSICS.
 */
using UnityEngine;

public class Actuator_Fire : MonoBehaviour
{

}
