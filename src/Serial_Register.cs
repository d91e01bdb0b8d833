/*
 * Empty MonoBehaviour: attaching it adds no behaviour.
 */
using UnityEngine;

public class Serial_Register : MonoBehaviour
{

}
