// Stand-in for Unity's UI module (not the engine): canvases, rect transforms, sprites, fonts and layout padding, holding what is set.
namespace UnityEngine
{
	public enum RenderMode { ScreenSpaceCamera = 1 }
	public enum FontStyle { Normal, Bold, Italic }
	public enum TextAnchor { UpperLeft }

	[RequireComponent(typeof(RectTransform))]
	public sealed partial class Canvas : Behaviour
	{
		public RenderMode renderMode;
		public Camera worldCamera;
		public int sortingOrder;
		public float scaleFactor = 1f;

		public Rect pixelRect { get { return new Rect(0f, 0f, Screen.width, Screen.height); } }

		public static void ForceUpdateCanvases() { }
	}

	public sealed partial class RectTransform : Transform
	{
		public Vector2 anchoredPosition;
		public Vector2 sizeDelta;
		public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
		public Vector2 pivot = new Vector2(0.5f, 0.5f);

		/// <summary>The local rectangle: its size is sizeDelta plus the anchors' share of the parent's rectangle.</summary>
		public Rect rect
		{
			get
			{
				float w = sizeDelta.x, h = sizeDelta.y;
				RectTransform parentRect = parent as RectTransform;
				if (parentRect != null)
				{
					Rect parentArea = parentRect.rect;
					w += (anchorMax.x - anchorMin.x) * parentArea.width;
					h += (anchorMax.y - anchorMin.y) * parentArea.height;
				}
				return new Rect(-pivot.x * w, -pivot.y * h, w, h);
			}
		}
	}

	public sealed partial class Sprite : Object
	{
		public Texture2D texture;
	}

	public sealed partial class Font : Object { }

	/// <summary>The padding of a layout group.</summary>
	public partial class RectOffset
	{
		public int top;
		public int bottom;
	}
}
