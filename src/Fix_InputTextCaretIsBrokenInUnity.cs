/*
 * On the first selection only, finds the child named after this object plus " Input Caret" and
 * shifts its anchored position up by upp and right by rightt; later selections do nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Fix_InputTextCaretIsBrokenInUnity : MonoBehaviour, ISelectHandler {

    private bool alreadyFixed = false;
	public float upp;
	public float rightt;

    public void OnSelect(BaseEventData eventData) {
        if (alreadyFixed)
            return;

        // The flag is set before the lookup, so if the caret lookup throws, no later selection
        // tries again.
        alreadyFixed = true;

        // get the caret
        string caretName = this.gameObject.name + " Input Caret";
        RectTransform caret = (RectTransform)this.transform.Find(caretName);
        Vector2 anchoredPosition = caret.anchoredPosition;
        anchoredPosition.y += upp;
        anchoredPosition.x += rightt;
        caret.anchoredPosition = anchoredPosition;
    }

}
