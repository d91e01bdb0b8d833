// Stand-in for Unity's engine API (not the engine): ScriptableObject data objects.
using System;

namespace UnityEngine
{
	public partial class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

		internal static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			SerializedFields.FillNulls(so, 0);
			return so;
		}
	}
}
