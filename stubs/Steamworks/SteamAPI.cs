// Stand-in for Steamworks.NET's entry points: there is no Steam client on this machine, so the game was not started by Steam and Steam does not start.
namespace Steamworks
{
	public static partial class SteamAPI
	{
		/// <summary>True: the game was not started through the Steam client, so it must be restarted from there.</summary>
		public static bool RestartAppIfNecessary(AppId_t unOwnAppID)
		{
			return true;
		}

		/// <summary>False: no Steam client is running.</summary>
		public static bool Init()
		{
			return false;
		}

		public static void RunCallbacks()
		{
		}

		public static void Shutdown()
		{
		}
	}

	public static partial class SteamClient
	{
		public static void SetWarningMessageHook(SteamAPIWarningMessageHook_t pFunction)
		{
		}
	}

	/// <summary>The stand-in is built for this platform, so the packing check holds.</summary>
	public static partial class Packsize
	{
		public static bool Test()
		{
			return true;
		}
	}

	/// <summary>There are no native Steam binaries to mismatch.</summary>
	public static partial class DllCheck
	{
		public static bool Test()
		{
			return true;
		}
	}
}
