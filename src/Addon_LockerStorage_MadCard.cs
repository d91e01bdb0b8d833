/*
 * Declares a subclass of Addon_LockerStorage that adds no members or overrides.
 */
using UnityEngine;

public class Addon_LockerStorage_MadCard : Addon_LockerStorage
{

}
