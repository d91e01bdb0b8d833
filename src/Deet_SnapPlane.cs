/*
 * On start, casts a ray forward against decal and terrain layers. On a hit it sits just off the
 * surface and faces into it.
 */
using UnityEngine;

public class Deet_SnapPlane : MonoBehaviour
{
    public int mySnapPriority;
    // Use this for initialization
    void Start()
    {
        RaycastHit p_hit;
        if (Physics.Raycast(transform.position + (transform.forward * -0.25f), transform.forward, out p_hit, 5, (1 << LayerMask.NameToLayer("Decal")) | (1 << LayerMask.NameToLayer("Terrain")) | (1 << LayerMask.NameToLayer("Terrain"))))
        {
            // Higher priorities sit slightly further out. For example, priority 10 gives 0.0015 +
            // 0.0001 = 0.0016.
            transform.position = p_hit.point - (transform.forward * (0.0015f + (mySnapPriority * 0.00001f)));
            transform.LookAt(-p_hit.normal + transform.position, transform.up);
        }
    }
}
