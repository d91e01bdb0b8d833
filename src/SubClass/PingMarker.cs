/*
 * Spawns a target ping prefab from Resources at a location, facing a direction and optionally
 * parented. Start tints every image with the given colour but keeps each image's own alpha. Update
 * grows the images each frame, fades them after 15 units of real time, and destroys the ping once
 * every image is nearly invisible.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace SubClass
{
	public class PingMarker : MonoBehaviour
	{
		public static void CreatePing(Vector3 inLocation, Transform inParent, Vector3 inFacing, Color inColor, bool faceCamera)
		{
			GameObject gameObject = UnityEngine.Object.Instantiate(Resources.Load("GUI/Target_Ping"), inLocation, Quaternion.LookRotation(inFacing)) as GameObject;
			PingMarker pingMarker = gameObject.AddComponent<PingMarker>();
			pingMarker.myColor = inColor;
			pingMarker.transform.position = inLocation;
			if (inParent)
			{
				pingMarker.transform.SetParent(inParent);
			}
		}

		private void Start()
		{
			this.allImages = base.GetComponentsInChildren<Image>(true);
			foreach (Image image in this.allImages)
			{
				// Only the RGB channels come from the ping colour. The alpha is copied from the
				// image.
				this.myColor.a = image.color.a;
				image.color = this.myColor;
			}
			if (this.allImages.Length > 1)
			{
				// The first image is lightened 15% towards white so it stands out from the rest.
				this.allImages[0].color = Color.Lerp(this.allImages[0].color, new Color(1f, 1f, 1f, this.allImages[0].color.a), 0.15f);
			}
		}

		private void Update()
		{
			this.myLifespan += Game_Manager.timeReal;
			int num = 0;
			foreach (Image image in this.allImages)
			{
				if (this.myLifespan > 15f)
				{
					image.color = Color.Lerp(image.color, new Color(image.color.r, image.color.g, image.color.b, 0f), 0.12f * Game_Manager.timeReal);
				}
				if (image.color.a <= 0.01f)
				{
					num++;
				}
				// Growth slows over time at 0.5 / max(1, lifespan). At lifespan 10 that is 5% per
				// unit of real time.
				image.transform.localScale *= 1f + 0.5f / Mathf.Max(1f, this.myLifespan) * Game_Manager.timeReal;
			}
			// The ping is destroyed only when every image has alpha at or below 0.01.
			if (num == this.allImages.Length)
			{
				UnityEngine.Object.Destroy(base.gameObject);
			}
		}

		private Image[] allImages;

		private float myLifespan;

		private Color myColor;
	}
}
