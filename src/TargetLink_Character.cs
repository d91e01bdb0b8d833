/*
 * Forwards hits on this collider to a background character's HitContact and refuses destruction
 * through the link.
 */
using UnityEngine;


public class TargetLink_Character : TargetLink
{
    Char_Background.BackgroundCharacterEvents myLinkedCharacter;
    /// <summary>
    /// Returns itself so the component can be added and set up in one expression.
    /// </summary>
    public TargetLink_Character Init(Char_Background.BackgroundCharacterEvents inLinkedCharacter)
    {
        myLinkedSource = inLinkedCharacter;
        myLinkedCharacter = inLinkedCharacter;
        Init();

        return this;
    }

    public override bool Contact(HitData inHitData)
    {
        return myLinkedCharacter.HitContact(inHitData);
    }
    public override bool Destroy()
    {
        return false;
    }
}
