/*
 * An empty ProxyObj layer that the cover and repository proxies derive from.
 */
using UnityEngine;

public class ProxyObj_Base : ProxyObj 
{

}
