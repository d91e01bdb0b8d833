using UnityEngine;
using FMODUnity;

// handles playing sounds
// only used to specify turned on for the mod system
public class Effect_SoundEmitter : StudioEventEmitter_Belvelia { }
