using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Only stores filenames and starts empty. This class holds no loading code itself.
/// </summary>
public class SceneRules : MonoBehaviour
{
    #region Properties

    /// <summary>
    /// The EventCards to automatically load into the scene, by Filename.
    /// </summary>
    [Tooltip("The EventCards to automatically load into the scene, by Filename.")]
    public List<string> EventCards = new List<string>();
    #endregion

}
