/*
 * At Awake, keeps or at once destroys its GameObject depending on whether the current release
 * status matches any listed status.
 */
using UnityEngine;
using static Game_Manager;

public class Dev_ReleaseStatusRemover : MonoBehaviour
{
    [Header("Check for a single match. StatusRequired means preserve on match. False means destroy.")]
    public bool StatusRequired = true;
    public ReleaseStatus[] ReleaseStatus = new ReleaseStatus[0];
    private void Awake()
    {
        for (int i = 0; i < ReleaseStatus.Length; i++)
        {
            if (Game_Manager.currentReleaseStatus ==  ReleaseStatus[i])
            {
                // The return follows any match: the object is destroyed only when StatusRequired
                // is false.
                if (!StatusRequired) DestroyImmediate(gameObject); return;
            }
        }
        // Reached only when nothing matched; an empty array counts as no match.
        if (StatusRequired) DestroyImmediate(gameObject);
    }
}
