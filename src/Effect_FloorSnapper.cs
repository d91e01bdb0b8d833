/*
 * Each frame snaps this object onto Terrain-layer ground, casting 5 units down from 2 units above
 * it; without a hit the position is left unchanged.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;

public class Effect_FloorSnapper : MonoBehaviour
{
    Transform myTransform;

	void Start ()
	{
        myTransform = transform;
	}

    void Update()
    {
        RaycastHit hit;
        
        if (Physics.Raycast(myTransform.position + Vector3.up * 2, Vector3.down, out hit, 5, 1 << LayerMask.NameToLayer("Terrain")))
        {
            myTransform.position = hit.point;
            
        }
    }
}
