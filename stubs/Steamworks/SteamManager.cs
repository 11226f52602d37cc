// Stand-in for Steamworks.NET's SteamManager component (global namespace): reports whether the Steam
// API was initialised. There is no Steam client here, so it stays false unless a test's own call
// sets it with SetInitialized(true).
public class SteamManager
{
	static bool initialized;

	public static bool Initialized
	{
		get { return initialized; }
	}

	/// <summary>For tests only: pretends the Steam API is (or is no longer) initialised.</summary>
	public static void SetInitialized(bool value)
	{
		initialized = value;
	}
}
