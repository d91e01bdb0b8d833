using UnityEngine;

public class SceneObj : MonoBehaviour 
{
    #region Properties

    //NOT Serializable!
    /// <summary>
    /// If the SceneObj has a ProxyObj, this relates to the object in the scene environment.
    /// (Actually creates a physical layer over a simple Proxy.)
    /// </summary>
    public MonoBehaviour CreatedObject { get; set; }

    /// <summary>
    /// Empty by default. Unity serializes this public field but not the CreatedObject property.
    /// </summary>
    public string SerialNumber = "";


    #endregion
   
}
