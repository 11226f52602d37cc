// Stand-in for the Steamworks.NET package (Steamworks.SteamUserStats, Callback<T>,
// GameOverlayActivated_t): a sign-in and achievement platform, not rebuilt. No Steam client runs
// here; SteamManager.Initialized is false until a test's own call sets it (SteamManager.SetInitialized).
// Achievements that the game sets are kept in memory only.
using System;
using System.Collections.Generic;

namespace Steamworks
{
	/// <summary>Achievements and stats of the signed-in user, kept in memory.</summary>
	public static class SteamUserStats
	{
		static readonly HashSet<string> achieved = new HashSet<string>();
		static readonly HashSet<string> stored = new HashSet<string>();

		/// <summary>Asks for the user's current stats; fails (false) while Steam is not initialised.</summary>
		public static bool RequestCurrentStats()
		{
			if (!SteamManager.Initialized)
				return false;
			return true;
		}

		/// <summary>Marks the achievement as unlocked locally; fails while Steam is not initialised.</summary>
		public static bool SetAchievement(string pchName)
		{
			if (!SteamManager.Initialized || string.IsNullOrEmpty(pchName))
				return false;
			achieved.Add(pchName);
			return true;
		}

		/// <summary>Reads back whether the achievement is unlocked.</summary>
		public static bool GetAchievement(string pchName, out bool pbAchieved)
		{
			pbAchieved = pchName != null && achieved.Contains(pchName);
			return SteamManager.Initialized;
		}

		/// <summary>Sends the locally set achievements on (here: records them as stored).</summary>
		public static bool StoreStats()
		{
			if (!SteamManager.Initialized)
				return false;
			foreach (string name in achieved)
				stored.Add(name);
			return true;
		}

		/// <summary>Forgets every achievement and request (for tests).</summary>
		public static void ResetAllStats(bool bAchievementsToo)
		{
			if (bAchievementsToo)
			{
				achieved.Clear();
				stored.Clear();
			}
		}
	}

	/// <summary>Sent when the Steam overlay opens (m_bActive 1) or closes (m_bActive 0).</summary>
	public struct GameOverlayActivated_t
	{
		public byte m_bActive;
	}

	/// <summary>A registered handler for Steam callbacks of type T. Run(T) delivers one to every live registration.</summary>
	public class Callback<T>
	{
		public delegate void DispatchDelegate(T param);

		static readonly List<Callback<T>> registered = new List<Callback<T>>();
		DispatchDelegate func;

		public static Callback<T> Create(DispatchDelegate func)
		{
			Callback<T> callback = new Callback<T>();
			callback.func = func;
			registered.Add(callback);
			return callback;
		}

		public void Unregister()
		{
			registered.Remove(this);
		}

		public void Dispose()
		{
			Unregister();
		}

		/// <summary>Delivers a callback, as the Steam client would (for tests); nothing is sent while Steam is not initialised.</summary>
		public static void Run(T param)
		{
			if (!SteamManager.Initialized)
				return;
			foreach (Callback<T> callback in registered.ToArray())
				if (callback.func != null)
					callback.func(param);
		}
	}
}
