/*
 * Empty base class shared by several scene-object remover components.
 */
using UnityEngine;

public class Object_Remover : MonoBehaviour {

}
