using UnityEngine;

/// <summary>
/// A camera zone placeholder; Converter_Marker replaces it with a Camera_Area and hands it the zone's trigger colliders.
/// </summary>
public class Zone_Camera : Marker
{
	public bool AmActive = true;
	public float Priority;
	public bool IgnoreWhenMultiplayer;
	public float TransitionFrames = 40;

	[Header("Camera")]
	public Transform CameraPoint;
	[Range(0, 1)] public float StationaryModifier = 1;

	[Header("Movement")]
	[Range(0, 1)] public float Influence = 1;
	[Range(0, 1)] public float InfluenceByDistance;
	public float InfluenceDistanceStart = 3;
	[Range(0, 1)] public float AxisMult_X;
	[Range(0, 1)] public float AxisMult_Y;
	[Range(0, 1)] public float AxisMult_Z;
	public bool SnapCamOnEnter;

	[Header("Zone Cutoff")]
	public float DistanceCutoff = 200;
	public bool CutoffTracksAspectRatio;
}
