/*
 * Describes a story stage: which characters must play, which extra characters fill seats when more
 * controllers are active, each one's default loadout and wardrobe, the prizes, and whether the
 * squad is wiped on victory. Character sets pair a character card with loadout and wardrobe cards,
 * and these are resolved through OrOverride on lookup.
 */
using System.Collections.Generic;
using UnityEngine;

public class StatCard_Stage_CAMPAIGN : StatCard_Stage
{
    [Space(15)]
    [Header("\tSTORY STAGE DETAILS")]
    public StatCard_Stage_CAMPAIGN LinkedOverworld; // If present, when loading the stage from the internal world loader, remember the destination for beating the stage!

    public List<StatCard_Character> ReturnRequiredCharacters()
    {
        List<StatCard_Character> result = new List<StatCard_Character>();
        // This uses MyCharacter as stored, without OrOverride, unlike ReturnCharacterSet.
        foreach (StageCharacterSet r in RequiredCharacters)
        {
            result.Add(r.MyCharacter);
        }
        return result;
    }
    public StatCard_Loadout ReturnDefaultLoadoutByCharacter(Char_Data inChar)
    {
        StageCharacterSet set = ReturnCharacterSet(inChar);
        if(set != null)
        {
            return set.GetLoadoutOrOverride();
        }
        return null;
    }
    public StatCard_Loadout_Wardrobe ReturnDefaultWardrobeByCharacter(Char_Data inChar)
    {
        StageCharacterSet set = ReturnCharacterSet(inChar);
        if (set != null)
        {
            return set.GetWardrobeOrOverride();
        }
        return null;
    }

    /// <summary>
    /// Searches the required sets before the bonus sets and returns the first whose character,
    /// after OrOverride, equals the character's card. If a character appears in both lists the
    /// required set wins, and the result is null when nothing matches.
    /// </summary>
    private StageCharacterSet ReturnCharacterSet(Char_Data inChar)
    {
        for (int i = 0; i < RequiredCharacters.Count; i++)
        {
            if (RequiredCharacters[i].MyCharacter.OrOverride() == inChar.myCard)
            {
                return RequiredCharacters[i];
            }
        }
        for (int i = 0; i < BonusPlayerCharacters.Count; i++)
        {
            if (BonusPlayerCharacters[i].MyCharacter.OrOverride() == inChar.myCard)
            {
                return BonusPlayerCharacters[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Starts with all required characters, then adds bonus characters in list order until the
    /// count reaches the active controller count. Required characters are never trimmed, so four
    /// required characters with two controllers still gives four.
    /// </summary>
    public List<StatCard_Character> ReturnCharactersByPlayerCount()
    {
        int myPlayerCount = Joystick_Manager.ReturnActiveControlsCount();
        List<StatCard_Character> myCharacters = ReturnRequiredCharacters();
        foreach (StageCharacterSet s in BonusPlayerCharacters)
        {
            if (myCharacters.Count >= myPlayerCount)
            {
                break;
            }
            myCharacters.Add(s.MyCharacter);
        }
        return myCharacters;
    }

    /// <summary>
    /// Follows the same filling rule as ReturnCharactersByPlayerCount but returns the sets
    /// themselves. One required set, three bonus sets and three active controllers give the
    /// required set plus the first two bonus sets.
    /// </summary>
    public List<StageCharacterSet> ReturnCharacterSetsForStage()
    {
        int myPlayerCount = Joystick_Manager.ReturnActiveControlsCount();
        List<StageCharacterSet> myCharacters = new List<StageCharacterSet>(RequiredCharacters);
        foreach (StageCharacterSet s in BonusPlayerCharacters)
        {
            if (myCharacters.Count >= myPlayerCount)
            {
                break;
            }
            myCharacters.Add(s);
        }
        return myCharacters;
    }

    public List<StageCharacterSet> RequiredCharacters = new List<StageCharacterSet>();
    public List<StageCharacterSet> BonusPlayerCharacters = new List<StageCharacterSet>();

    [Header("\tPRIZES")]
    [Space(10)]
    public List<StatCard_Loadout> Prize_Loadout = new List<StatCard_Loadout>();
    public List<StatCard_Loadout_Wardrobe> Prize_Wardrobe = new List<StatCard_Loadout_Wardrobe>();

    [Header("\tCOMPLETION")]
    [Space(10)]
    [Tooltip("This causes the game to have to load up a new, appopriate squad when you arrive at your destination. EX: Beat Mag Bandit as Hank, go to Industrial as SanDeim. This only works if the scene has a Stage.")]
    public bool WipeSquadAfterVictory; // This causes the game to have to load up a new, appopriate squad when you arrive at your destination. EX: Beat Mag Bandit as Hank, go to Industrial as SanDeim. This only works if the scene has a Stage.

    // METHODS

    public override bool MenuType_StoryOrCustom { get { return true; } }
}
/// <summary>
/// Ties one character card to its default loadout and wardrobe for a campaign stage.
/// </summary>
[System.Serializable]
public class StageCharacterSet
{
    public StatCard_Character MyCharacter;
    public StatCard_Loadout DefaultLoadout;
    public StatCard_Loadout_Wardrobe DefaultWardrobe;

    /// <summary>
    /// Resolves the loadout through OrOverride on each call and returns the result without changing
    /// the stored reference.
    /// </summary>
    public StatCard_Loadout GetLoadoutOrOverride()
    {
        return DefaultLoadout.OrOverride();
    }
    public StatCard_Loadout_Wardrobe GetWardrobeOrOverride()
    {
        return DefaultWardrobe.OrOverride();
    }
}
