/*
 * Empty subclass; all behaviour is inherited from PartLogger unchanged.
 */
using UnityEngine;

public class SubPart_CharBone : PartLogger
{

}
