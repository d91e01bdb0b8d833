/*
 * Component that stores one World_Object reference on a GameObject, assignable in the Inspector.
 */
using UnityEngine;

public class Mod_LinkToWorldObject : MonoBehaviour
{
	[Header("Used by ModTools to find this WorldObject")]
	public World_Object LinkedObject;
}
