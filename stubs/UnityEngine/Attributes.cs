// Stand-in for Unity's engine API (not the engine): inspector and serialization attributes (SerializeField and RequireComponent are acted on here).
using System;

namespace UnityEngine
{
	public sealed partial class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed partial class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public partial class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public partial class SpaceAttribute : Attribute { public SpaceAttribute(float height) { } }

	[AttributeUsage(AttributeTargets.Field)]
	public partial class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed partial class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }

	[AttributeUsage(AttributeTargets.Field)]
	public partial class TextAreaAttribute : Attribute { public TextAreaAttribute() { } public TextAreaAttribute(int minLines, int maxLines) { } }

	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public sealed partial class ContextMenu : Attribute { public ContextMenu(string itemName) { } }

	// A component the engine adds along with the one carrying this (see GameObject.AddComponent).
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed partial class RequireComponent : Attribute
	{
		internal readonly Type required;
		/// <summary>
		/// Takes one type only. Unity's RequireComponent also has constructors taking two and three
		/// required types.
		/// </summary>
		public RequireComponent(Type requiredComponent) { required = requiredComponent; }
	}

	// A static method the player calls once at start, before the first scene loads (EngineLoop.RunInitializeOnLoadMethods).
	[AttributeUsage(AttributeTargets.Method)]
	public sealed partial class RuntimeInitializeOnLoadMethodAttribute : Attribute { public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType) { } }
	/// <summary>
	/// BeforeSceneLoad is the only load type here. Unity's enum also has AfterSceneLoad and other
	/// load points.
	/// </summary>
	public enum RuntimeInitializeLoadType { BeforeSceneLoad }

	[AttributeUsage(AttributeTargets.Class)] public sealed partial class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed partial class SelectionBaseAttribute : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed partial class DisallowMultipleComponent : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed partial class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed partial class CreateAssetMenuAttribute : Attribute
	{
		public string menuName { get; set; }
		public string fileName { get; set; }
		public int order { get; set; }
	}

	/// <summary>
	/// Only HideInHierarchy is defined here. Unity's HideFlags also has None, HideInInspector,
	/// DontSave and other flags.
	/// </summary>
	public enum HideFlags
	{
		HideInHierarchy = 1
	}
}

namespace UnityEngine.Serialization
{
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public partial class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}
