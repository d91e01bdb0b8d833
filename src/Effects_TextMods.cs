/*
 * Fakes an outline on a UI Text by placing four colored copies behind it at diagonal offsets.
 */
using UnityEngine;
using UnityEngine.UI;

public class Effects_TextMods
{
    public static void SetOutline(Text inText, Color inColor, float inSize)
    {
        // The offset scales with font size. For example, size 1 at font size 20 gives 2 units.
        inSize = inSize * inText.fontSize * 0.1f;
        // The loops cover the four corners (-1,-1), (-1,1), (1,-1) and (1,1). Each call adds four
        // more copies.
        for (int a = -1; a <= 1; a+=2)
            for (int b = -1; b <= 1; b+=2)
            {
                Text copiedText = UnityEngine.Object.Instantiate(inText) as Text;
                copiedText.text = inText.text;
                copiedText.color = inColor;
                copiedText.rectTransform.SetParent(inText.rectTransform.parent);
                copiedText.rectTransform.localScale = inText.rectTransform.localScale;
                copiedText.rectTransform.localRotation = inText.rectTransform.localRotation;
                copiedText.rectTransform.localPosition = inText.rectTransform.localPosition + (Vector3.right * a* inSize) + (Vector3.up * b * inSize);
            }

        // Moving the original to the last sibling makes it draw on top of its copies.
        inText.rectTransform.SetAsLastSibling();
    }
}
