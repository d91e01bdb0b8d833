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
		/// <summary>The local rectangle: sizeDelta, centred (anchors and pivot stand at the centre).</summary>
		public Rect rect { get { return new Rect(-0.5f * sizeDelta.x, -0.5f * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }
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
