/*
 * Keeps inspector-filled lists of UI component references so scripts can reach parts of a prefab
 * by index. Static helpers clone an object and place the clone exactly where the original sits.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_Ref_Storage : MonoBehaviour
{
	public Canvas MyCanvas;

	public List<RectTransform> Transforms;
	public List<Image> Images;
	public List<RawImage> RawImages;
	public List<Button> Buttons;
	public List<Toggle> Toggles;
	public List<Text> Text;
	public List<Scrollbar> Scrolls;
	public List<Outline> Outlines;

	public List<Color> Colors;

	public List<Animator> Animators;
	public List<UI_Ref_Storage> AdditionalRefs;
	public List<StatCard_Base> StatCards;
	public List<int> Integers;

	public static T ReturnMatchedClone<T>(T inOriginal) where T : MonoBehaviour
	{
		// Instantiate is given no parent; the clone is placed under the original's parent
		// afterwards.
		T newClone = Instantiate(inOriginal);
		// newClone.transform has the static type Transform, so the Transform overload runs and
		// sizeDelta is not copied.
		MatchNewToOriginal(newClone.transform, inOriginal.transform);

		return newClone;
	}

	public static void MatchNewToOriginal(Transform inNew, Transform inOriginal)
	{
		// Forced active, so an inactive template still yields a visible clone.
		inNew.gameObject.SetActive(true);
		// worldPositionStays false keeps local values, which the next lines overwrite with the
		// original's scale, position and rotation.
		inNew.SetParent(inOriginal.parent, false);
		inNew.localScale = inOriginal.localScale;
		inNew.localPosition = inOriginal.localPosition;
		inNew.localRotation = inOriginal.localRotation;
	}

	public static void MatchNewToOriginal(RectTransform inNew, RectTransform inOriginal)
	{
		MatchNewToOriginal(inNew.transform, inOriginal.transform);
		// The RectTransform overload also copies the size.
		inNew.sizeDelta = inOriginal.sizeDelta;
	}

	public void AnimationEvent_Disable()
	{
		// Takes no arguments, so an animation event can call it to hide the object.
		gameObject.SetActive(false);
	}

}
