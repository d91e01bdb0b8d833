// Stand-in for Unity's engine API (not the engine): Resources. Asset files are engine data not held here: a typed load of an
// art type (texture, sprite, material, mesh, clip, font…) gives a blank placeholder; prefabs, cards and untyped loads give nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static partial class Resources
	{
		static readonly Dictionary<(string, Type), Object> placeholders = new Dictionary<(string, Type), Object>();

		static bool IsArt(Type t) =>
			t.Assembly == typeof(Object).Assembly && typeof(Object).IsAssignableFrom(t) && !t.IsAbstract
			&& !typeof(Component).IsAssignableFrom(t) && t != typeof(GameObject) && !typeof(ScriptableObject).IsAssignableFrom(t)
			&& t.GetConstructor(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;

		public static Object Load(string path) => null;

		public static T Load<T>(string path) where T : Object
		{
			if (!IsArt(typeof(T)))
				return null;
			if (!placeholders.TryGetValue((path, typeof(T)), out Object asset) || !asset)
			{
				asset = (Object)Activator.CreateInstance(typeof(T), true);
				asset.name = path.Substring(path.LastIndexOf('/') + 1);
				placeholders[(path, typeof(T))] = asset;
			}
			return (T)asset;
		}

		public static Object[] LoadAll(string path) => new Object[0];
		public static Object[] LoadAll(string path, Type systemTypeInstance) => (Object[])Array.CreateInstance(systemTypeInstance, 0);
		public static T[] LoadAll<T>(string path) where T : Object => new T[0];

		public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true, progress = 1f };
	}
}
