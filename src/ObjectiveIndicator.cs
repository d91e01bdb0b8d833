/*
 * A world-space marker created from a Resources prefab. It follows a transform plus an offset, is
 * kept within 35 units of the game camera and is turned along the camera-to-marker line. It scales
 * up from near zero after Start. Once EndMe is called, it freezes in place, shrinks and destroys
 * itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class ObjectiveIndicator : MonoBehaviour {
    Transform clingObject;
    public Vector3 floating;
    Image myImage;
    Transform myTransform;

    public bool amDone;

    public static ObjectiveIndicator CreateIndicator(Transform inClingObj, Sprite inSprite, Vector3 inFloating) {
        var newObjTemp = Object.Instantiate(Resources.Load("UI/UI_ObjectiveIndicator_Use")) as GameObject;
        var newObj = newObjTemp.AddComponent<ObjectiveIndicator>();
        newObj.name = (inSprite ? inSprite.name : "") + "_" + inClingObj.name;
        newObj.floating = inFloating;
        newObj.clingObject = inClingObj;

        newObj.transform.parent = inClingObj.parent;
        newObj.myImage = newObj.GetComponent<UI_Ref_Storage>().Images[0];
        if (inSprite) {
            newObj.myImage.sprite = inSprite;
        }

        return newObj;
    }

    void Start() {
        myTransform = transform;
        // Without a target, the marker is destroyed at once.
        if (!clingObject) {
            EndMe();
            Destroy(this.gameObject);
            return;
        }

        myImage.transform.localScale = Vector3.one * 0.01f;
        MakeAdjustments();
    }

    void Update() {
        MakeAdjustments();

        // When done, the step is divided by the current scale, so shrinking speeds up as the
        // marker gets smaller: at scale 0.5 the step doubles.
        myImage.transform.localScale = Vector3.Lerp(myImage.transform.localScale, amDone ? Vector3.zero : Vector3.one, (0.2f * Game_Manager.timeReal) / (amDone ? myImage.transform.localScale.x : 1.0f));
        if (amDone && myImage.transform.localScale.x < 0.01f) {
            Destroy(this.gameObject);
        }
    }

    void MakeAdjustments() {
        // Once done, the marker stays where it is, so the target may already be gone. Example: a
        // target 50 units away is drawn 35 units along the same ray.
        Vector3 pointerPosition = amDone ? myTransform.position : clingObject.position + floating;
        myTransform.position = Cam_Main.gameCamPosition + (pointerPosition - Cam_Main.gameCamPosition).normalized * Mathf.Min((Cam_Main.gameCamPosition - pointerPosition).magnitude, 35.0f);

        myTransform.rotation = Quaternion.LookRotation(myTransform.position - Cam_Main.gameCamPosition, Vector3.up);
    }
    public void EndMe() {
        amDone = true;
    }
}
