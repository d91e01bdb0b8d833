// Stand-in for Unity's engine API (not the engine): web requests; a file: address reads the file, any other fails as on a machine with no network.
namespace UnityEngine.Networking
{
	public partial class DownloadHandler
	{
		public byte[] data { get; internal set; }
	}

	public partial class DownloadHandlerTexture : DownloadHandler
	{
		Texture2D tex;

		// The texture is made from the downloaded bytes when first asked for.
		public Texture2D texture
		{
			get
			{
				if (tex == null && data != null)
				{
					Texture2D t = new Texture2D(2, 2);
					if (ImageConversion.LoadImage(t, data)) tex = t;
				}
				return tex;
			}
		}
	}

	public partial class UnityWebRequestAsyncOperation : AsyncOperation
	{
		internal UnityWebRequestAsyncOperation() { isDone = true; progress = 1f; }
	}

	public partial class UnityWebRequest
	{
		readonly string url;

		public UnityWebRequest(string url) { this.url = url; }

		public DownloadHandler downloadHandler { get; set; }
		public string error { get; private set; }
		public bool isNetworkError { get; private set; }
		public bool isHttpError { get; private set; }

		// Completes at once: a file: address is read from disk; there is no network for any other.
		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			System.Uri uri;
			if (System.Uri.TryCreate(url, System.UriKind.Absolute, out uri) && uri.IsFile)
			{
				try
				{
					byte[] bytes = System.IO.File.ReadAllBytes(uri.LocalPath);
					if (downloadHandler != null) downloadHandler.data = bytes;
				}
				catch (System.Exception)
				{
					isNetworkError = true;
					error = "Cannot connect to destination host";
				}
			}
			else
			{
				isNetworkError = true;
				error = "Cannot resolve destination host";
			}
			return new UnityWebRequestAsyncOperation();
		}
	}

	public static partial class UnityWebRequestTexture
	{
		public static UnityWebRequest GetTexture(string uri)
		{
			return new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerTexture() };
		}
	}
}
