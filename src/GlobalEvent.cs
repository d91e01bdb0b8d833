/// <summary>
/// Events raised to the whole interface through UI_Manager.GlobalRaiseEvent.
/// </summary>
public enum GlobalEvent
{
    UI_Squad,
}
