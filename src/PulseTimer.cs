/*
 * Keeps global frame counters that wrap at multiples of the display refresh rate, giving other
 * code periodic pulses. NewTimer replaces any existing component and calls Init, which sets FPS
 * and the derived limits before Update starts advancing the counters.
 */
using UnityEngine;


public class PulseTimer : MonoBehaviour
{
    public static PulseTimer Instance;
    public static int FPS { get; private set; }
    public static int MaxFrames { get { return FPS; } }
    public static int MaxFrames_Half { get; private set; }
    public static int MaxFrames_Combat { get; private set; }

    public static int tick = 0;
    //2s
    public static int tick_slow = 0;
    public static int tick_combat = 0;

    public static int SecondsToFrames(float inSeconds)
    {
        // Floors the result, so 0.5 s at 75 FPS gives 37 frames.
        return Mathf.FloorToInt(inSeconds * FPS);
    }
    
    public static float FPS_Mult
    {
        // Scales per-frame amounts to a 60 FPS baseline; at 120 FPS this gives 0.5.
        get { return 60f / FPS; }
    }

    void Init()
    {
        FPS = Screen.currentResolution.refreshRate;
        MaxFrames_Half = MaxFrames / 2;
        MaxFrames_Combat = MaxFrames * 5;
    }

    void Update()
    {
        tick++;
        // The greater-than check lets tick reach MaxFrames itself before resetting, so at 60 FPS a
        // cycle holds 61 values.
        if (tick > MaxFrames)
        {
            tick = 0;
        }

        tick_slow++;
        if (tick_slow > MaxFrames * 2)
        {
            tick_slow = 0;
        }

        tick_combat++;
        if (tick_combat > MaxFrames_Combat)
        {
            tick_combat = 0;
        }
    }

    public static void NewTimer(GameObject inGameManager)
    {
        var pulseTimer = inGameManager.GetComponent<PulseTimer>();

        if (pulseTimer)
        {
            Destroy(pulseTimer);
        }

        pulseTimer = inGameManager.AddComponent<PulseTimer>();
        pulseTimer.Init();
    }

    public static int ReturnRandomPulseTimerTick()
    {
        return PriteVan.randNum(MaxFrames);
    }
    
    public static int ReturnRandomPulseTimerTick_Slow()
    {
        return PriteVan.randNum(MaxFrames * 2);
    }

    public static int ReturnRandomPulseTimerTick_Opposite(int inPulseTimeTick)
    {
        // Shifts the tick by half a cycle; at 60 FPS, tick 40 maps to 10 and tick 20 to 50.
        if (inPulseTimeTick > MaxFrames / 2)
        {
            return inPulseTimeTick - (MaxFrames / 2);
        }
        else
        {
            return inPulseTimeTick + (MaxFrames / 2);
        }
    }
}
