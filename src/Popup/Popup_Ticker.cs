/*
 * Spawns floating text ticks that rise from a start point and delete themselves once an expiry
 * time is reached. NewTick instantiates the Tick popup prefab at the camera's rotation, sets its
 * text, color and size, then attaches a ticker whose Init sets the expiry, start position and a
 * random sideways offset. Each frame the offset climbs by a speed that eases toward 0.05, and the
 * object turns to match the camera. UpdateText pushes the expiry back.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Popup
{
	public class Popup_Ticker : MonoBehaviour
	{
		private static GameObject defaultTick;

		private float lifespan;

		private float dieOn;

		public Text myText;

		private Vector3 startPos;

		private Vector3 myOffset;

		private float speed = 1f;

		public static Popup_Ticker NewTick(string inText, int inSize, Color inColor, Vector3 inStart, float inLifeSeconds)
		{
			UI_Popup uI_Popup = (UnityEngine.Object.Instantiate(UI_Popup.Default_Popups[UI_Popup.PopupType.Tick], inStart, Cam_Main.gameCam.myTransform.rotation) as GameObject).GetComponent<UI_Popup>();
			uI_Popup.myText.text = inText;
			uI_Popup.myText.color = inColor;
			uI_Popup.myText.fontSize = inSize;
			return uI_Popup.gameObject.AddComponent<Popup_Ticker>().Init(inLifeSeconds, uI_Popup.myText);
		}

		private Popup_Ticker Init(float inLife, Text inTextElement)
		{
			myText = inTextElement;
			lifespan = inLife;
			ResetLifespan();
			UpdatePos(base.transform.position);
			myOffset = Cam_Main.gameCam.myTransform.right * PriteVan.randNum(-10, 10) / 50f;
			return this;
		}

		private void ResetLifespan()
		{
			// Lifespan is multiplied by 60, so a lifespan of 2 gives an expiry 120 units after
			// timeInSceneReal.
			dieOn = Game_Manager.timeInSceneReal + lifespan * 60f;
		}

		public void UpdateText(string inString)
		{
			myText.text = inString;
			ResetLifespan();
		}

		public void UpdatePos(Vector3 inPos)
		{
			startPos = inPos;
		}

		private void Update()
		{
			myOffset += Vector3.up * (speed / 10f);
			base.transform.position = startPos + myOffset;
			speed = Mathf.MoveTowards(speed, 0.05f, 0.1f * Game_Manager.timeReal);
			base.transform.forward = Cam_Main.gameCam.transform.forward;
			if (PriteVan.RealTimerFrameReached(dieOn))
			{
				UnityEngine.Object.Destroy(base.gameObject);
			}
		}
	}
}
