#pragma warning disable CS0649 // Field is never assigned to, and will always have its default value (null).
#if UNITY_EDITOR
using UnityEditor;
using UnityEditor.SceneManagement;
#endif
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SceneEditorHelpers
{
    public SceneEditorHelpers()
    {
    }
}
