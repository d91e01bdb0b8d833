// Stand-in for Unity's UnityEngine.UI (not the engine): layout components, holding what is set.
namespace UnityEngine.UI
{
	public abstract partial class LayoutGroup : EventSystems.UIBehaviour
	{
		public RectOffset padding = new RectOffset();
	}

	public abstract partial class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		public float spacing;
	}

	public partial class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
	public partial class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

	public partial class GridLayoutGroup : LayoutGroup
	{
		public Vector2 cellSize = new Vector2(100f, 100f);
		public Vector2 spacing;
		public int constraintCount = 2;
	}

	public partial class LayoutElement : EventSystems.UIBehaviour
	{
		public float minWidth = -1f;
		public float preferredWidth = -1f;
		public float preferredHeight = -1f;
	}

	public static partial class LayoutRebuilder
	{
		// There is no layout pass to run: sizes stay as they were set.
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
	}
}
