using UnityEngine;


/// <summary>
/// Declares no members. All behaviour is inherited from Effect_Room_RendererEnabler.
/// </summary>
public class Effect_RendererEnabler : Effect_Room_RendererEnabler
{
    // works with the usual base class
    // used to specify on/off within the mod system
}
