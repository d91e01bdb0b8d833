/*
 * Keeps one selection ring per World_Object, held in that object's mySelectionRing field.
 * CreateOrSetSelector reuses the existing ring or instantiates a prefab from "GUI/" and parents it
 * to the object, then applies color, alpha and spin on every call. Update removes a ring whose
 * object is gone or now holds another ring. Deselect resets a permanent ring to its first color,
 * alpha and spin, or destroys a non-permanent one.
 */
using UnityEngine;
using UnityEngine.UI;

public class Target_Selector : MonoBehaviour
{
	World_Object followObj;
	public bool amPerma=false;
	Color myColor;
	float myAlpha;
	public Animator myAnimator;
	public Image[] allImages;

	public static Target_Selector CreateOrSetSelector(World_Object inObj, Color inColor, float inAlpha, float inSpin, bool amPerma = false)
	{
		return CreateOrSetSelector(inObj, inColor, inAlpha, inSpin, amPerma, "Target_Select");
	}
	public static Target_Selector CreateOrSetSelector(World_Object inObj, Color inColor, float inAlpha, float inSpin, bool amPerma, string inPath)
	{
		Target_Selector returnValue = inObj.mySelectionRing;
		if (returnValue==null)
        {
			//create new item
			returnValue = (Instantiate(Resources.Load("GUI/" + inPath), inObj.myTransform.position, Quaternion.identity) as GameObject).GetComponent<Target_Selector>();
			inObj.mySelectionRing = returnValue;
			//set other values
			returnValue.myColor = inColor; returnValue.myAlpha = inAlpha;
			returnValue.followObj = inObj;
			returnValue.transform.SetParent(inObj.myTransform);
			returnValue.transform.localPosition = Vector3.zero;
			returnValue.transform.localScale = Vector3.one;
			returnValue.transform.localRotation = Quaternion.LookRotation(Vector3.up);
			returnValue.amPerma = amPerma;
		}
		returnValue.SetColor(inColor, inAlpha);
		returnValue.myAnimator.SetFloat("spinSpeed", inSpin);
		return returnValue;
	}
	public void SetColor(Color inColor, float inAlpha)
    {
		foreach (Image inImg in allImages)
        {
			inColor.a = inAlpha;
			inImg.color = inColor;
        }
    }

	private void Update()
    {
		// Once the ring has been replaced on its object, it ends itself here, so two rings never
		// stay on one object.
		if (!followObj || !followObj.mySelectionRing || followObj.mySelectionRing.GetInstanceID() != GetInstanceID())
        {
			EndMe();
			return;
        }
    }
	public static void Deselect(World_Object inObj)
    {
		if (inObj.mySelectionRing)
        {
			inObj.mySelectionRing.DeselectMe();
        }
    }
	void DeselectMe()
    {
		if (amPerma)
        {
			//reset values
			SetColor(myColor, myAlpha);
			myAnimator.SetFloat("spinSpeed", 1);
			myAnimator.SetLayerWeight(1, 0);
			return;
        }
		//end self
		EndMe();
    }
	public void EndMe()
    {
		// The link is cleared only if it still points here, so ending a replaced ring leaves the
		// newer ring attached.
		if (followObj && followObj.mySelectionRing == this)
        {
			followObj.mySelectionRing = null;
        }
		Destroy(gameObject);
    }

	public static void ResetAllSelectors()
    {
		if (!UI_Game.currentUI_Game)
        {
			return;
        }
		foreach(UI_Game_PlayerStats bar in UI_Game.currentUI_Game.allPlayerStats)
        {
			bar.ResetMySelector();
        }
		foreach (SubClass.SquadmateUI bar in UI_Game.currentUI_Game.SquadmateIcons)
		{
			bar.ResetMySelector();
		}
    }
}
