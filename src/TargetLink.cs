/*
 * A base component that tags a collider as attackable and routes hits or destroy requests to a
 * linked source; the defaults refuse both.
 */
using UnityEngine;


public class TargetLink : MonoBehaviour
{
    [HideInInspector] public MonoBehaviour myLinkedSource;
    public Transform myTransform;

    /// <summary>
    /// Subclass Init methods call this after storing their links.
    /// </summary>
    protected void Init()
    {
        myTransform = transform;
        transform.tag = "AttackableObject";
    }

    public virtual bool Contact(HitData inHitData)
    {
        return false;
    }
    public virtual bool Destroy()
    {
        return false;
    }
}
