/*
 * Adds no members to Marker; RestrictedZone and Zone_Spawner extend it.
 */
using UnityEngine;

public class AreaZone : Marker
{
}
