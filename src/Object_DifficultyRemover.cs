/*
 * Deactivates and immediately destroys either its own object or the listed targets when the
 * current difficulty is in the removal list. CheckRemove can be rerun from the context menu.
 */
using UnityEngine;
using System.Collections.Generic;

public class Object_DifficultyRemover : Object_Remover {

    public List<GameDifficulty> RemoveObjectOnTheseDifficulties = new List<GameDifficulty>();
    public List<GameObject> AffectTheseInstead = new List<GameObject>();

    void Awake () {
        CheckRemove();
    }
    [ContextMenu("RetryRemove")]
    void CheckRemove () {
        bool enabled = !RemoveObjectOnTheseDifficulties.Contains(Stage_Manager.currentDifficulty);
        // A non-empty target list means only those objects are touched; null entries are skipped
        // and this object stays.
        if(AffectTheseInstead.Count > 0) {
            foreach(GameObject g in AffectTheseInstead) {
                if(g) {
                    g.SetActive(enabled);
                    if(!enabled)DestroyImmediate(g);
                }
            }
        }else {
            gameObject.SetActive(enabled);
            if(!enabled)DestroyImmediate(gameObject);
        }
    }
}
