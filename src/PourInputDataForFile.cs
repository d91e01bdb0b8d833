/// <summary>
/// Imported statically by MadCard_Base; the cards there name none of its members.
/// </summary>
public static class PourInputDataForFile
{
}
