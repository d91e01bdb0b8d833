// Stand-in for Steamworks.NET's CallResult and Callback (no Steam client): they hold their handler; no call is ever answered.
namespace Steamworks
{
	public sealed partial class CallResult<T>
	{
		public delegate void APIDispatchDelegate(T param, bool bIOFailure);

		APIDispatchDelegate m_Func;
		SteamAPICall_t m_hAPICall = SteamAPICall_t.Invalid;

		public static CallResult<T> Create(APIDispatchDelegate func = null)
		{
			return new CallResult<T> { m_Func = func };
		}

		/// <summary>Holds the call waited on and its handler; no answer ever comes.</summary>
		public void Set(SteamAPICall_t hAPICall, APIDispatchDelegate func = null)
		{
			if (func != null)
			{
				m_Func = func;
			}
			m_hAPICall = hAPICall;
		}
	}

	public sealed partial class Callback<T>
	{
		public delegate void DispatchDelegate(T param);

		DispatchDelegate m_Func;

		public static Callback<T> Create(DispatchDelegate func)
		{
			return new Callback<T> { m_Func = func };
		}
	}
}
