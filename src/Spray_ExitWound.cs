/*
 * Spawns a one-off exit-wound spray from a Resources prefab under the room's debris container,
 * scaled uniformly and tinted through every listed renderer, but only when blood is enabled.
 */
using UnityEngine;
public class Spray_ExitWound : MonoBehaviour
{
	public Renderer[] BloodRenderers;
	
	public static void CreateSpray(Vector3 inPoint, Vector3 inDir, Color inColor, float inScale, Room_Main inRoom)
	{
		if(!Game_Manager.gameOptions.Game_Blood_On){

		return;
		}
		GameObject		tmpSpray = (GameObject)(GameObject.Instantiate(Resources.Load("Effects/Spray_ExitWound"), inPoint, Quaternion.LookRotation(inDir), inRoom.allDebris));
		Spray_ExitWound	tmpScr = tmpSpray.GetComponent<Spray_ExitWound>();
		
		tmpSpray.transform.localScale = Vector3.one * inScale;
		
		for(int i=0;i<tmpScr.BloodRenderers.Length;i++)
        {
            // Each renderer gets its own block, so the shared materials keep their color.
            MaterialPropertyBlock block = new MaterialPropertyBlock();
            block.SetColor("_Color", inColor );
            tmpScr.BloodRenderers[i].SetPropertyBlock( block);
        }
	}
	
	/// <summary>
	/// Destroys the whole effect object; no code in this class calls it.
	/// </summary>
	void Event_Done()
	{
		Destroy(gameObject);
	}
}
