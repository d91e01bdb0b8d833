// Stand-in for Unity's engine API (not the engine): asset bundles; no bundle can be read, so every load gives null.
namespace UnityEngine
{
	public partial class AssetBundleCreateRequest : AsyncOperation
	{
		internal AssetBundleCreateRequest() { isDone = true; progress = 1f; }
		public AssetBundle assetBundle { get; internal set; }
	}

	public partial class AssetBundleRequest : AsyncOperation
	{
		internal AssetBundleRequest() { isDone = true; progress = 1f; }
		public Object[] allAssets { get; internal set; } = new Object[0];
	}

	public partial class AssetBundle : Object
	{
		public bool isStreamedSceneAssetBundle { get; private set; }

		// Bundles are built by the engine's editor in its own format, which nothing here reads.
		public static AssetBundleCreateRequest LoadFromFileAsync(string path)
		{
			return new AssetBundleCreateRequest();
		}

		// No bundle is ever open.
		public static void UnloadAllAssetBundles(bool unloadAllObjects) { }

		public void Unload(bool unloadAllLoadedObjects) { }
		public string[] GetAllScenePaths() { return new string[0]; }
		public AssetBundleRequest LoadAllAssetsAsync<T>() { return new AssetBundleRequest(); }
	}
}
