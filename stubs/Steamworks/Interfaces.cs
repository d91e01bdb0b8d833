// Stand-in for Steamworks.NET's interfaces with no Steam client: no user, cloud off, no stats, nothing subscribed.
namespace Steamworks
{
	public static partial class SteamUser
	{
		/// <summary>No user is logged on: the nil id.</summary>
		public static CSteamID GetSteamID()
		{
			// Every member here returns fixed empty, zero or false values. Steamworks.NET instead
			// throws InvalidOperationException when Steam is not initialized, and with Steam
			// running it returns real data.
			return new CSteamID(0);
		}
	}

	public static partial class SteamFriends
	{
		public static string GetPersonaName()
		{
			return "";
		}

		public static string GetFriendPersonaName(CSteamID steamIDFriend)
		{
			return "";
		}

		/// <summary>False: nothing will be fetched.</summary>
		public static bool RequestUserInformation(CSteamID steamIDUser, bool bRequireNameOnly)
		{
			return false;
		}
	}

	public static partial class SteamUserStats
	{
		public static bool RequestCurrentStats() => false;

		public static bool GetStat(string pchName, out int pData)
		{
			pData = 0;
			return false;
		}

		public static bool SetStat(string pchName, int nData) => false;

		public static bool GetAchievement(string pchName, out bool pbAchieved)
		{
			pbAchieved = false;
			return false;
		}

		public static string GetAchievementDisplayAttribute(string pchName, string pchKey) => "";

		public static bool SetAchievement(string pchName) => false;

		public static bool ClearAchievement(string pchName) => false;

		public static bool StoreStats() => false;

		public static bool ResetAllStats(bool bAchievementsToo) => false;
	}

	/// <summary>Cloud storage is off and holds no files.</summary>
	public static partial class SteamRemoteStorage
	{
		public static bool IsCloudEnabledForAccount() => false;

		public static bool IsCloudEnabledForApp() => false;

		/// <summary>
		/// The argument is ignored here, while Steamworks.NET passes it on to Steam.
		/// </summary>
		public static void SetCloudEnabledForApp(bool bEnabled)
		{
		}

		public static int GetFileCount() => 0;

		public static string GetFileNameAndSize(int iFile, out int pnFileSizeInBytes)
		{
			pnFileSizeInBytes = 0;
			return "";
		}

		public static bool GetQuota(out ulong pnTotalBytes, out ulong puAvailableBytes)
		{
			pnTotalBytes = 0;
			puAvailableBytes = 0;
			return false;
		}

		public static bool FileExists(string pchFile) => false;

		public static int GetFileSize(string pchFile) => 0;

		public static int FileRead(string pchFile, byte[] pvData, int cubDataToRead) => 0;

		public static bool FileWrite(string pchFile, byte[] pvData, int cubData) => false;

		public static SteamAPICall_t FileWriteAsync(string pchFile, byte[] pvData, uint cubData) => SteamAPICall_t.Invalid;

		public static bool FileReadAsyncComplete(SteamAPICall_t hReadCall, byte[] pvBuffer, uint cubToRead) => false;

		public static bool FileDelete(string pchFile) => false;
	}

	/// <summary>The workshop with nothing subscribed.</summary>
	public static partial class SteamUGC
	{
		public static uint GetNumSubscribedItems() => 0;

		public static uint GetSubscribedItems(PublishedFileId_t[] pvecPublishedFileID, uint cMaxEntries) => 0;

		public static bool GetItemInstallInfo(PublishedFileId_t nPublishedFileID, out ulong punSizeOnDisk, out string pchFolder, uint cchFolderSize, out uint punTimeStamp)
		{
			punSizeOnDisk = 0;
			pchFolder = null;
			punTimeStamp = 0;
			return false;
		}

		public static UGCQueryHandle_t CreateQueryUGCDetailsRequest(PublishedFileId_t[] pvecPublishedFileID, uint unNumPublishedFileIDs)
		{
			// This always returns ulong.MaxValue, which Steamworks.NET treats as the invalid query
			// handle; with Steam running, the real call returns a usable handle.
			return new UGCQueryHandle_t(ulong.MaxValue);
		}

		public static bool SetReturnMetadata(UGCQueryHandle_t handle, bool bReturnMetadata) => false;

		public static bool SetReturnChildren(UGCQueryHandle_t handle, bool bReturnChildren) => false;

		public static SteamAPICall_t SendQueryUGCRequest(UGCQueryHandle_t handle) => SteamAPICall_t.Invalid;

		public static bool GetQueryUGCResult(UGCQueryHandle_t handle, uint index, out SteamUGCDetails_t pDetails)
		{
			pDetails = default(SteamUGCDetails_t);
			return false;
		}

		public static bool GetQueryUGCMetadata(UGCQueryHandle_t handle, uint index, out string pchMetadata, uint cchMetadatasize)
		{
			pchMetadata = null;
			return false;
		}

		public static bool GetQueryUGCPreviewURL(UGCQueryHandle_t handle, uint index, out string pchURL, uint cchURLSize)
		{
			pchURL = null;
			return false;
		}

		public static bool GetQueryUGCChildren(UGCQueryHandle_t handle, uint index, PublishedFileId_t[] pvecPublishedFileID, uint cMaxEntries) => false;

		public static bool ReleaseQueryUGCRequest(UGCQueryHandle_t handle) => false;
	}
}
