using UnityEngine;

public class CustomAddon_Platform : Platform_CharacterSticker
{
    public Transform RiderHolder;


    protected override void Init()
    {
        // choose a transform to be the parent for attached characters
        myRiderContainer = RiderHolder;
        // The container is assigned before base.Init so the base setup sees RiderHolder.
        base.Init();
    }
}
