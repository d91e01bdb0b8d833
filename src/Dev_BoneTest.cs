/*
 * Editor tool that copies the bone list and root bone from one skinned mesh to every other skinned
 * mesh under this object, this object included, and logs each one.
 */
using UnityEngine;

public class Dev_BoneTest : MonoBehaviour
{
    [Header("Use Dropdown Menu to Assign Bones")]
    public SkinnedMeshRenderer CopyBonesFrom;

    [ContextMenu("Assign Bones From Original")]
    public void AssignBones()
    {
        if (!CopyBonesFrom) return;

        SkinnedMeshRenderer[] allSMRs = GetComponentsInChildren<SkinnedMeshRenderer>();
        foreach (var cSMR in allSMRs)
        {
            // Skipping the source keeps it from being reassigned to itself.
            if (cSMR == CopyBonesFrom) continue;

            cSMR.bones = CopyBonesFrom.bones;
            cSMR.rootBone = CopyBonesFrom.rootBone;
            Debug.Log( cSMR.name + " updating bones: " + cSMR.rootBone + "/ " + (cSMR.bones != null ? cSMR.bones.Length.ToString() : "NONE") );
        }
    }
}
