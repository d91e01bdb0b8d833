/*
 * Builds image popups on top of the generic popup factory. The index overload first runs the
 * sprite overload with a null sprite, then swaps in a sprite from the popup's sprite library. The
 * sprite overload requests an Image-type popup with empty text, records its start position and
 * offset, and sets the background sprite and tint. EndPopup sets the animator's amDone flag and
 * sets maxLifespan to -1.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Popup
{
	public class Popup_Image : Popup_Bonus
	{
		public static Color Color_Basic = new Color(0.15f, 0.7f, 1f);

		public static Color Color_PlayerVictim = new Color(1f, 0.2f, 0.2f);

		public static Popup_Image CreatePopup(Transform inSource, Vector3 inStartIfNoSource, Vector3 inOffset, Room_Main inRoom, int inLifespan, float inSizeMod, Vector3 globalDirMod, int inImageIndex, Color inColor)
		{
			Popup_Image popup_Image = CreatePopup(inSource, inStartIfNoSource, inOffset, inRoom, inLifespan, inSizeMod, globalDirMod, null, inColor);
			// Indexes LibrarySprites directly, so inImageIndex must be within that collection's
			// range.
			popup_Image.myPopup.myBG.sprite = popup_Image.myPopup.LibrarySprites[inImageIndex];
			return popup_Image;
		}

		public static Popup_Image CreatePopup(Transform inSource, Vector3 inStartIfNoSource, Vector3 inOffset, Room_Main inRoom, int inLifespan, float inSizeMod, Vector3 globalDirMod, Sprite inImage, Color inColor)
		{
			Popup_Image popup_Image = UI_Popup.CreatePopup(UI_Popup.PopupType.Image, inSource, inRoom, null, "", inLifespan, inSizeMod, globalDirMod) as Popup_Image;
			popup_Image.startPos = (inSource ? inSource.position : inStartIfNoSource);
			popup_Image.myOffset = inOffset;
			popup_Image.myPopup.myBG.sprite = inImage;
			popup_Image.myPopup.myBG.color = inColor;
			return popup_Image;
		}

		protected override void StartupCalibrate()
		{
			floatUp = 1f;
			AdjustText();
			AdjustPosition();
			AdjustFacing();
		}

		public override void EndPopup()
		{
			base.GetComponent<Animator>().SetBool("amDone", true);
			maxLifespan = -1;
		}
	}
}
