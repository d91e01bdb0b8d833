/*
 * Spins the object 1.5 degrees about its up axis on each frame the mouse drags it.
 */
using UnityEngine;

public class DELETE_RotateShaderModel : MonoBehaviour
{
    void Start()
    {
        
    }
    void Update()
    {
       
    }
    void OnMouseDrag()
    {
        transform.Rotate(new Vector3(0, 1.5f, 0));
    }
}
