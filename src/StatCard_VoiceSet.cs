/*
 * Holds one character's voice lines as FMOD event paths and plays one of them on a speaker chosen
 * by a numeric index. PlayVoice maps the index to a field, then passes that path, the speaker
 * object and a third argument of 1 to Audio_Manager.PlaySound.
 */
using UnityEngine;

#region Setup

public class StatCard_VoiceSet : StatCard_Base
{
    [FMODUnity.EventRef] public string Angry;
    [FMODUnity.EventRef] public string Attack;
    [FMODUnity.EventRef] public string BigAttack;
    [FMODUnity.EventRef] public string Cheer;
    [FMODUnity.EventRef] public string Laugh;
    [FMODUnity.EventRef] public string Affirmative;
    [FMODUnity.EventRef] public string Dialogue;
    [FMODUnity.EventRef] public string Grunt;
    [FMODUnity.EventRef] public string Pain;
    [FMODUnity.EventRef] public string Death;
    [FMODUnity.EventRef] public string Gasp;
    [Space(20)]
    [FMODUnity.EventRef] public string Buy;
    [FMODUnity.EventRef] public string Sell;
    [FMODUnity.EventRef] public string Interact;
        
    public void PlayVoice(int i, GameObject inSpeaker)
    {
        // Starts empty, so 11, 12 and any index with no case still reach PlaySound, with an empty
        // path.
        string whichSound = "";
        switch (i)
        {
            case 0:
                whichSound = Angry;
                break;
            case 1:
                whichSound = Attack;
                break;
            case 2:
                whichSound = BigAttack;
                break;
            case 3:
                whichSound = Cheer;
                break;
            case 4:
                whichSound = Laugh;
                break;
            case 5:
                whichSound = Affirmative;
                break;
            case 6:
                whichSound = Dialogue;
                break;
            case 7:
                whichSound = Grunt;
                break;
            case 8:
                whichSound = Pain;
                break;
            case 9:
                whichSound = Death;
                break;
            case 10:
                whichSound = Gasp;
                break;
            
            // Shop lines sit at 50 and 51 instead of continuing the 0 to 10 run, and Interact uses
            // 13, so callers must pass exactly these numbers.
            case 50:
                whichSound = Buy;
                break;
            case 51:
                whichSound = Sell;
                break;
            case 13:
                whichSound = Interact;
                break;

            case 11:
                break;
            case 12:
                break;
        }
        // Runs for every index, including those that selected no event.
        Audio_Manager.PlaySound(whichSound, inSpeaker, 1);
    }
}
#endregion
