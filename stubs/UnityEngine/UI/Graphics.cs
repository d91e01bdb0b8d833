// Stand-in for Unity's UnityEngine.UI (not the engine): graphics (text, images, effects), holding what is set.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract partial class Graphic : UIBehaviour
	{
		public virtual Color color { get; set; } = Color.white;

		public RectTransform rectTransform { get { return transform as RectTransform; } }
	}

	public abstract partial class MaskableGraphic : Graphic { }

	public partial class Text : MaskableGraphic
	{
		// As Unity's, a null text reads back as "".
		string _text = "";
		public virtual string text { get { return _text; } set { _text = value ?? ""; } }
		public Font font;
		public int fontSize = 14;
		public FontStyle fontStyle;
		public TextAnchor alignment;
	}

	public partial class Image : MaskableGraphic
	{
		public Sprite sprite;

		private float _fillAmount = 1f;
		public float fillAmount
		{
			get { return _fillAmount; }
			set { _fillAmount = Mathf.Clamp01(value); }
		}
	}

	public partial class RawImage : MaskableGraphic
	{
		public Texture texture;
	}

	public partial class Shadow : UIBehaviour
	{
		public Color effectColor = new Color(0f, 0f, 0f, 0.5f);
	}

	public partial class Outline : Shadow { }
}
