/*
 * Adds nothing to SceneObj, so a Marker holds only the inherited CreatedObject and SerialNumber.
 */
using UnityEngine;

public class Marker : SceneObj 
{
}
