/*
 * Each frame, also in edit mode, copies LinkedText's string onto the Text on this object, and also
 * copies world position, world rotation, local scale and font size when their flags are set.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode()]
public class Text_Matcher : MonoBehaviour 
{
	public Text LinkedText;
	Text myText;
	public bool matchPosition=false;
	public bool matchRotation=false;
	public bool matchScale=false;
	public bool matchSize=false;

	void Start () 
	{
		myText = gameObject.GetComponent<Text>();
		if (!myText || !LinkedText)
		{
			// Removes only this component in play mode when either Text is missing; Update
			// skips matching while either is null.
			if (Application.isPlaying)
			{
				Destroy(this);
			}
			return;
		}
		MatchText();
	}

	void Update()
	{
		if (!myText || !LinkedText)
		{
			return;
		}
		MatchText();
	}

	public void MatchText()
	{
		myText.text = LinkedText.text;
		if (matchPosition)
		{
			myText.transform.position = LinkedText.transform.position;
		}
		if (matchRotation)
		{
			myText.transform.rotation = LinkedText.transform.rotation;
		}
		if (matchScale)
		{
			myText.transform.localScale = LinkedText.transform.localScale;
		}
		// Only the font size is copied, so font, color and alignment stay as set on this Text.
		if (matchSize)
		{
			myText.fontSize = LinkedText.fontSize;
		}
	}
}
