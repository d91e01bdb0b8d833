// Stand-in for Steamworks.NET's value types (no Steam client): ids, handles, result codes and callback structs.
using System;

namespace Steamworks
{
	/// <summary>
	/// Only the OK code is defined here, with the same value 1 as in Steamworks.NET, which lists
	/// many more codes.
	/// </summary>
	public enum EResult
	{
		k_EResultOK = 1
	}

	/// <summary>
	/// This enum has no members, while Steamworks.NET names the visibilities, with Public as 0.
	/// </summary>
	public enum ERemoteStoragePublishedFileVisibility
	{
	}

	[Serializable]
	public partial struct AppId_t
	{
	}

	[Serializable]
	public partial struct CSteamID
	{
		public ulong m_SteamID;

		public CSteamID(ulong ulSteamID)
		{
			m_SteamID = ulSteamID;
		}

		public override string ToString() => m_SteamID.ToString();
		public override bool Equals(object other) => other is CSteamID id && m_SteamID == id.m_SteamID;
		public override int GetHashCode() => m_SteamID.GetHashCode();
		public static bool operator ==(CSteamID x, CSteamID y) => x.m_SteamID == y.m_SteamID;
		public static bool operator !=(CSteamID x, CSteamID y) => !(x == y);
		public static explicit operator CSteamID(ulong value) => new CSteamID(value);
	}

	[Serializable]
	public partial struct PublishedFileId_t
	{
		public ulong m_PublishedFileId;

		public PublishedFileId_t(ulong value)
		{
			m_PublishedFileId = value;
		}

		public override string ToString() => m_PublishedFileId.ToString();
		public override bool Equals(object other) => other is PublishedFileId_t id && m_PublishedFileId == id.m_PublishedFileId;
		public override int GetHashCode() => m_PublishedFileId.GetHashCode();
		public static bool operator ==(PublishedFileId_t x, PublishedFileId_t y) => x.m_PublishedFileId == y.m_PublishedFileId;
		public static bool operator !=(PublishedFileId_t x, PublishedFileId_t y) => !(x == y);
		public static explicit operator PublishedFileId_t(ulong value) => new PublishedFileId_t(value);
	}

	public partial struct SteamAPICall_t
	{
		/// <summary>The handle Steam gives when a call could not be made.</summary>
		public static readonly SteamAPICall_t Invalid = new SteamAPICall_t(0);

		public ulong m_SteamAPICall;

		public SteamAPICall_t(ulong value)
		{
			m_SteamAPICall = value;
		}
	}

	public partial struct UGCQueryHandle_t
	{
		public ulong m_UGCQueryHandle;

		public UGCQueryHandle_t(ulong value)
		{
			m_UGCQueryHandle = value;
		}
	}

	[Serializable]
	public partial struct SteamUGCDetails_t
	{
		public PublishedFileId_t m_nPublishedFileId;
		public string m_rgchTitle;
		public string m_rgchDescription;
		public ulong m_ulSteamIDOwner;
		public ERemoteStoragePublishedFileVisibility m_eVisibility;
		public string m_rgchTags;
		public uint m_unNumChildren;
	}

	public partial struct SteamUGCQueryCompleted_t
	{
		public EResult m_eResult;
		public uint m_unNumResultsReturned;
	}

	public partial struct PersonaStateChange_t
	{
		public ulong m_ulSteamID;
	}

	public partial struct RemoteStorageFileWriteAsyncComplete_t
	{
		public EResult m_eResult;
	}

	public partial struct RemoteStorageFileReadAsyncComplete_t
	{
		public SteamAPICall_t m_hFileReadAsync;
		public EResult m_eResult;
		public uint m_nOffset;
		public uint m_cubRead;
	}

	public delegate void SteamAPIWarningMessageHook_t(int nSeverity, System.Text.StringBuilder pchDebugText);
}
