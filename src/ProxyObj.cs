/*
 * An empty SceneObj subclass that every proxy class in these files derives from.
 */
using UnityEngine;

public class ProxyObj : SceneObj 
{
}
