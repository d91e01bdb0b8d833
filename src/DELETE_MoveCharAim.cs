/*
 * Jolts the attached Rigidbody at random during physics steps. Sometimes it gets a random
 * horizontal push, and more rarely an upward kick.
 */
using UnityEngine;

public class DELETE_MoveCharAim : MonoBehaviour
{
    void Start()
    {
        
    }
    void Update()
    {
    }

    #region Demos/debugging
    void FixedUpdate()
    {
        
        // Each event fires only when randNum returns 0, so a larger upper bound makes it rarer.
        if (PriteVan.randNum(0, 10) == 0)
        {

            GetComponent<Rigidbody>().velocity += (Vector3.forward * PriteVan.randNum(-15,15))
                + (Vector3.right * PriteVan.randNum(-15, 15));

        }
        if (PriteVan.randNum(0, 60) == 0)
        {
            GetComponent<Rigidbody>().velocity += (Vector3.up * PriteVan.randNum(5, 15));

        }
    }
    #endregion


}
