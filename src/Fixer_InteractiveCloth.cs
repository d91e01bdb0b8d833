/*
 * Keeps only the last MeshCollider on this object and destroys the others. This runs on enable and
 * while selected in the editor when amActive is set, and always on Reset. After the colliders are
 * removed, an enabled Cloth is switched off and on again.
 */
using UnityEngine;

public class Fixer_InteractiveCloth : MonoBehaviour {

    [Header("  Destroy Unity's MESH COLLIDER Bug!")]
    [Header("  (all but ONE collider will be destroyed)")]
    public bool amActive;
    public Cloth myCloth;

    void Awake()
    {
        myCloth = myCloth ? myCloth : GetComponent<Cloth>();
    }

    void Update () 
	{
        
	}

    void OnEnable()
    {
        if (!amActive) return;
        RemoveColliders();
        if (myCloth && myCloth.enabled)
        {
            myCloth.enabled = false;
            myCloth.enabled = true;
        }
    }

    void OnDrawGizmosSelected()
    {
        if (!amActive) return;
        RemoveColliders();
    }

    void Reset()
    {
        RemoveColliders();
    }

    void RemoveColliders()
    {
        MeshCollider[] allCols = GetComponents<MeshCollider>();
        // With one collider or none there is nothing to remove.
        if (allCols.Length <= 1) return;
        for (int a = 0; a < allCols.Length - 1; a++)
        {
            // The last collider is kept. allowDestroyingAssets is true, so this also works on
            // prefab assets.
            DestroyImmediate(allCols[a], true);
        }
        Debug.Log("<color=green>Destroyed </color>" + allCols.Length + " <color=green>colliders on </color>" + name, this);
    }
}
