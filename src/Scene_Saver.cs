/*
 * MonoBehaviour whose Awake is empty, so adding it changes nothing at runtime.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Scene_Saver : MonoBehaviour
{
    private void Awake()
    {
    }
}
