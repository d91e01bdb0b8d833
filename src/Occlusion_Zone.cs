using UnityEngine;

//--------OCCLUSION_ZONE--------
public class Occlusion_Zone : MonoBehaviour {
	//--------REFERENCES--------
	[Header("Objects in List removed when off camera.")]
	public GameObject[] OccludedObjects = new GameObject[0];
	
	private Room_Main myRoom;
	private Bounds myBounds;
	
	private bool amActive = true;
	
	//--------BUILT IN FUNCTIONS--------
	// Use this for initialization
	void Start () {
		myRoom = GetComponentInParent<Room_Main>();
		// Bounds are taken once, so moving the collider later has no effect.
		myBounds = GetComponent<Collider>().bounds;
	}
	
	// Update is called once per frame
	void LateUpdate () {
		//if not our room, don't care
		if (amActive != (Cam_Main.currentRoom == myRoom && myBounds.Contains(Cam_Main.gameCam.ReturnFocalCharacterPosition(false)))){
			SetOcclude(!amActive);
		}
	}
	
	
	//--------CUSTOM FUNCTIONS--------
	void SetOcclude(bool inActive){
		for (int i = 0; i < OccludedObjects.Length; i++){
			OccludedObjects[i].SetActive(inActive);
		}
		
		amActive = inActive;
	}
}
