/// <summary>
/// Orb behaviour modes, with Default at zero and Frisbee at one.
/// </summary>
public enum ShockBurstOrbMode { Default, Frisbee }
