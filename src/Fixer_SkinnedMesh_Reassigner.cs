/*
 * When enabled, or when run from the context menu, it copies the root bone and bone list from
 * CopyBonesFrom onto every active SkinnedMeshRenderer on this object and its children.
 */
using UnityEngine;

public class Fixer_SkinnedMesh_Reassigner : MonoBehaviour {

    [Header("DO NOT USE THIS!! Use ReassignBoneWeigthsToNewMesh")]
    public SkinnedMeshRenderer CopyBonesFrom;

    [ContextMenu("Fix Skinned Mesh")]
    void OnEnable ()
    {
        SkinnedMeshRenderer[] allRenderers = GetComponentsInChildren<SkinnedMeshRenderer>();

        for(int a = 0; a < allRenderers.Length; a++)
        {
            allRenderers[a].rootBone = CopyBonesFrom.rootBone;
            allRenderers[a].bones = CopyBonesFrom.bones;
        }
			

	}
}
