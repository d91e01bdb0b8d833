/// <summary>
/// Passes interface-wide events (GlobalEvent) on to every part of the interface listening for them.
/// </summary>
public static class UI_Manager
{
    public delegate void GlobalEventHandler(GlobalEvent inEvent, bool inActive);
    public static event GlobalEventHandler globalEventRaised;

    public static void GlobalRaiseEvent(GlobalEvent inEvent, bool inActive)
    {
        globalEventRaised?.Invoke(inEvent, inActive);
    }
}
