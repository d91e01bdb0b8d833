/*
 * On wake, either enables or destroys every Renderer component here, and by default also on
 * children, inactive ones included; destroying removes only the component, not its GameObject.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class Effect_DestroyRenderers : MonoBehaviour
{
    public bool EnableRenderersInstead;
    public bool AffectChildren = true;
    void Awake()
    {
        Renderer[] GetRends = AffectChildren ? GetComponentsInChildren<Renderer>(true) : GetComponents<Renderer>();
        for (int i = 0; i < GetRends.Length; i++)
        {
            if (EnableRenderersInstead)
            {
                GetRends[i].enabled = true;
            }
            else
            {
                Destroy(GetRends[i]);
            }
        }
    }
}
