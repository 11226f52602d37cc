/*
 * Holds a global on/off flag plus one shared Override-type modifier, both static.
 */
using UnityEngine;

public class SummonedEntity {
	public static bool useHealthOverride = false;
	public static NumVarStatMod healthOverrideMod = new NumVarStatMod("SummonedEntity", 1.0f, 0, VarStatModType.Override, false);
}
