/*
 * World object driven by animation events; when told to, it drops a live physics copy of a linked
 * rigidbody into its room. Start sets up the mobile object and finds its room, which the drop
 * needs later as the debris parent.
 */
using UnityEngine;

public class Anim_WorldEffect : Mobile_Object
{
    [Header ("For Effects such as: Dropping Objects")]
    public Rigidbody linkedRB;

    void Start ()
    {
        Init_MobileObject ();
        FindRoom ();
    }

    #region Helpers
    public bool CanRunEffect ()
    {
        // Effects run only while this component is active and enabled.
        return isActiveAndEnabled;
    }
    #endregion Helpers

    #region Drop Object
    public void WorldEffect_DropObject ()
    {
        if (!CanRunEffect ())
            return;

        if (!linkedRB)
        {
            Debug.LogWarning ("WorldEffect: Drop Object could not happen because no object was linked!");
            return;
        }

        // The linked object stays in place; a copy is matched to its transform, parented under the
        // room's debris, activated and made non-kinematic so physics takes over.
        GameObject newDebris = Instantiate (linkedRB.gameObject);
        UI_Ref_Storage.MatchNewToOriginal (newDebris.transform, linkedRB.transform);
        newDebris.transform.parent = myRoom.allDebris;
        newDebris.gameObject.SetActive (true);
        newDebris.gameObject.GetComponent <Rigidbody>().isKinematic = false;
    }
    #endregion Drop Object
}
