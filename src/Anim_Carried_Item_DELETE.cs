using UnityEngine;

public class Anim_Carried_Item_DELETE : MonoBehaviour
{ 
    public float defaultGunDistance = 1.0f;

    private Transform mySnapObject;
    private float mySnapSpeed;
    [HideInInspector]          public GameObject myGrip1;
    [HideInInspector]          public GameObject myGrip2;

    void Start()
    {
        foreach (Transform child in transform)
        {
            if(child.name == "Grip1")
                myGrip1 = child.gameObject;
            if(child.name == "Grip2")
                myGrip2 = child.gameObject;
        }
    }
    // Update is called once per frame
    void Update()
    {
        if(mySnapObject != null)
        {
            moveMeToPlace();
        }
        
    }

    // sets the new snap object
    public void setMySnap(Transform inObject, float inSpeed)
    {
        mySnapObject = inObject;
        mySnapSpeed = inSpeed;
    }

    // called in update
    // moves the child objects to the correct spot rotation based on the assigned obj to snap to
    public void moveMeToPlace()
    {
        transform.rotation =    Quaternion.Slerp(transform.rotation, mySnapObject.rotation, mySnapSpeed * Time.deltaTime);
        // The target is the snap point, moved forward by defaultGunDistance along this item's
        // facing and pulled back along the snap's facing by the distance between the two grips.
        // Both grips must exist, or this throws.
        transform.position =    Vector3.Lerp(transform.position, 
                                            mySnapObject.position+transform.forward*(defaultGunDistance)-mySnapObject.forward*Vector3.Distance(myGrip1.transform.position, myGrip2.transform.position), mySnapSpeed * Time.deltaTime);
    }
}
