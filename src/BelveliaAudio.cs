/*
 * Turns world positions into FMOD 3D attributes measured from an "ears" point. The offset is
 * shrunk by SoundBooster, the range modifier and CamMod, then pulled in by NeutralDistance so that
 * close sounds sit on the listener. Forward and up always come from the shared CamForward and
 * CamUp statics. Velocity is set only when a Rigidbody is given. The overloads without an ears
 * argument use FMODSoundReceiver.
 */
using UnityEngine;

public class BelveliaAudio
{


    #region Convert to 3D

    public static Vector3 FMODSoundReceiver;
    public static Vector3 ViewTargetEars;

    /// <summary>
    /// Uses FMODSoundReceiver as the ears and a range modifier of 1.
    /// </summary>
    public static FMOD.ATTRIBUTES_3D to3DAttributes_Belvelia(Vector3 position)
    {
        return to3DAttributes_Belvelia(position, FMODSoundReceiver, 1);
    }

    public static FMOD.ATTRIBUTES_3D to3DAttributes_Belvelia(Vector3 position, Vector3 inEars, float inRangeMod)
    {
        FMOD.ATTRIBUTES_3D outAttribute3D = new FMOD.ATTRIBUTES_3D
        {
            forward = FMODUnity.RuntimeUtils.ToFMODVector(CamForward),
            up = FMODUnity.RuntimeUtils.ToFMODVector(CamUp),
        };
        
        outAttribute3D.position = FMODUnity.RuntimeUtils.ToFMODVector(ConvertLocation(position, inEars, inRangeMod));
        return outAttribute3D;
    }

    public static FMOD.ATTRIBUTES_3D to3DAttributes_Belvelia(Vector3 position, Rigidbody rigidbody, float inRangeMod)
    {
        return to3DAttributes_Belvelia(position, rigidbody, FMODSoundReceiver, inRangeMod);
    }

    public static FMOD.ATTRIBUTES_3D to3DAttributes_Belvelia(Vector3 position, Rigidbody rigidbody, Vector3 inEars, float inRangeMod)
    {
        FMOD.ATTRIBUTES_3D outAttribute3D = to3DAttributes_Belvelia(position, inEars, inRangeMod);

        if (rigidbody)
            outAttribute3D.velocity = FMODUnity.RuntimeUtils.ToFMODVector(rigidbody.velocity);

        return outAttribute3D;
    }

    public static Vector3 ConvertLocation(Vector3 inLocation, Vector3 inEars, float inRangeMod)
    {
        inLocation -= inEars;

        inLocation /= SoundBooster * inRangeMod * CamMod;
        // Example with defaults: an offset of (20,0,0) with range modifier 1 becomes (10,0,0), and
        // 10 minus NeutralDistance 5 gives (5,0,0). Any scaled offset of 5 or less collapses to
        // the zero vector.
        inLocation = inLocation.normalized * Mathf.Max(0, inLocation.magnitude - NeutralDistance);

        return inLocation;
    }

    public static Vector3 CamForward = Vector3.forward;
    public static Vector3 CamUp = Vector3.up;
    public static float SoundBooster = 2;
    public static float CamMod = 1;
    public static float NeutralDistance = 5;

    #endregion


    public enum AudioTypes { SFX, Music, Ambient, Any = 100 }

}
