/*
 * Fires one lightning beam from each spawn point along its negative right axis, stretches the beam
 * to the first terrain hit and places an impact effect there, with sound and camera shake.
 */
using UnityEngine;

public class Hazard_ElectroTurret : Hazard_Toggleable
{
	public Transform[] SpawnLightingPoints = new Transform[0];
	[Header("                 ____ZAPPPPP!!!____")]
	public Transform myLightning;
	public Transform LightnihgSplode;
	[FMODUnity.EventRef]
	public string FireSound;

	// ________________________________________________________________________________
	public void Event_LightningBlast()
	{
		Audio_Manager.PlaySound(FireSound, myTransform.position, 0.5f);
		Cam_Main.CamShake(10, myTransform.position);
		for (int i = 0; i < SpawnLightingPoints.Length; i++)
		{
			Transform newLight = Instantiate(myLightning, SpawnLightingPoints[i].position, SpawnLightingPoints[i].rotation, myRoom.allObstacles.transform);
			newLight.gameObject.SetActive(true);
			RaycastHit rh;
			Physics.Raycast(SpawnLightingPoints[i].position, -SpawnLightingPoints[i].right, out rh, 1000, 1 << LayerMask.NameToLayer("Terrain") | 1 << LayerMask.NameToLayer("TerrainInvis") | 1 << LayerMask.NameToLayer("TerrainObstacle"));
			// A miss leaves rh.point at zero, so a point 35 units out is used instead.
			if (rh.point == Vector3.zero)
			{
				rh.point = SpawnLightingPoints[i].position + -SpawnLightingPoints[i].right * 35;
				rh.normal = SpawnLightingPoints[i].right;
			}
			// For example, a hit 23 units away gives a length of 20, and the beam centre moves
			// 12.9 units out.
			newLight.localScale = new Vector3((rh.point - SpawnLightingPoints[i].position).magnitude - 3, newLight.localScale.y, newLight.localScale.z);
			newLight.position += -newLight.right * (newLight.localScale.x / 2 + 2.9f);
			Instantiate(LightnihgSplode, rh.point + SpawnLightingPoints[i].right * 0.25f, Quaternion.LookRotation(rh.normal), myRoom.allDebris).gameObject.SetActive(true);

			Material newMat = null;
			foreach (Renderer r in newLight.gameObject.GetComponentsInChildren<Renderer>())
			{
				if (r.name.Contains("Lightning"))
				{
					// One material clone is shared by the beam's Lightning renderers and tiled by
					// length; a length of 20 gives a tiling of 2.5.
					if (newMat == null)
						newMat = Effects_ObjectVisuals.ReturnMaterialCloned_NoCheck(r.sharedMaterial);
					r.sharedMaterial = newMat;
				}
			}
			if (newMat)
				newMat.SetTextureScale("_MainTex", new Vector2(0.5f + newLight.localScale.x / 10, 1));
		}
	}
}
