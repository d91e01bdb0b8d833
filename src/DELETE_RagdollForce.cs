/*
 * When a mouse click on the object is released, launches it upward with a random impulse. Start
 * looks up the camera named Main Camera.
 */
using UnityEngine;

public class DELETE_RagdollForce : MonoBehaviour
{
    public Camera mainCam;


    void Start()
    {
        mainCam = GameObject.Find("Main Camera").GetComponent<Camera>();
    }
    void Update()
    {
        
    }

    
    void OnMouseUp()
    {
        GetComponent<Rigidbody>().AddForce(new Vector3(0, PriteVan.randNum(900, 2000), 0), ForceMode.Impulse);
    }
    void OnMouseDrag()
    {
    }
}
