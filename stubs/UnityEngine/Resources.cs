// Stand-in for Unity's engine API (not the engine): Resources. Asset files are engine data not held here: a typed load of an
// art type (texture, sprite, material, mesh, clip, font…) gives a blank placeholder; prefabs, cards, untyped loads and LoadAll give what a test put in EngineLoop.Assets, else nothing.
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

		public static Object Load(string path) => EngineLoop.Assets.TryGetValue(path, out Object held) ? held : null;

		public static T Load<T>(string path) where T : Object
		{
			if (EngineLoop.Assets.TryGetValue(path, out Object held) && held is T heldAsset)
				return heldAsset;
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

		public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));

		// What a test put in EngineLoop.Assets under the folder (and its subfolders), of the type asked for.
		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			string folder = path.TrimEnd('/') + "/";
			var found = new List<Object>();
			foreach (KeyValuePair<string, Object> held in EngineLoop.Assets)
				if (held.Key.StartsWith(folder) && held.Value && systemTypeInstance.IsInstanceOfType(held.Value))
					found.Add(held.Value);
			Array typed = Array.CreateInstance(systemTypeInstance, found.Count);
			Array.Copy(found.ToArray(), typed, found.Count);
			return (Object[])typed;
		}

		public static T[] LoadAll<T>(string path) where T : Object => (T[])LoadAll(path, typeof(T));

		public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true, progress = 1f };
	}
}
