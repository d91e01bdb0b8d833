// think joint debris
public class Obj_Debris : Debris_Main
{
    // do debris bounce madly
    public bool ErraticBounce;


    // init debris
    protected override void StartInit()
    {
        // Must run first so myRoom is set before InitDebris reads it.
        FindRoom();
        InitDebris(myRoom, DebrisType.Destruction, DecayOnRest, ErraticBounce, Decay_Manager.Condemn_Debris);
    }
}
