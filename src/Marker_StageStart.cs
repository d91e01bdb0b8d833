using System.Collections.Generic;

/// <summary>
/// A custom stage's entry point; Converter_Marker replaces it with a Stage_Starter when the stage card exists.
/// </summary>
public class Marker_StageStart : Marker
{
	public string Stage = "";
	public List<string> WorldChanges_PrerReq = new List<string>();
	public List<string> WorldChanges_Forbid = new List<string>();
	public bool AmQuestIfUnbeaten;
}
