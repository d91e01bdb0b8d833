/*
 * Component whose only method is an empty Awake, so it adds no behaviour.
 */
using UnityEngine;

public class DELETE_WallMaskTest : MonoBehaviour
{
    void Awake()
    {
        
    }
}
