using UnityEngine;

/// <summary>
/// Holds all BoolVarStatMods for whether or not an enemy can be empowered.
/// </summary>
public static class EmpowerStatMods
{
	/// <summary>
	/// Lazily created single instances, so every caller shares the same stat mod objects.
	/// </summary>
	private static BoolVarStatMod _defaultEmpowerMod;
	public static BoolVarStatMod DefaultEmpowerMod
	{
		get
		{
			if(_defaultEmpowerMod == null)
			{
				_defaultEmpowerMod = new BoolVarStatMod("DefaultEmpower", true, 60);
			}

			return _defaultEmpowerMod;
		}
	}

	private static BoolVarStatMod _debugEmpowerMod;
	public static BoolVarStatMod DebugEmpowerMod
	{
		get
		{
			if (_debugEmpowerMod == null)
			{
				_debugEmpowerMod = new BoolVarStatMod("DebugEmpower", true, 0);
			}

			return _debugEmpowerMod;
		}
	}
}
