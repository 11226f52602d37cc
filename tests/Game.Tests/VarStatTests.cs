using Xunit;

// The VarStat rules that every stat modifier (relics, outfits, status effects, skills) rests on.
public class VarStatTests
{
	[Fact]
	public void VarStat_ModsLayerByTypeThenPriority_AndIdsReplace()
	{
		NumVarStat stat = new NumVarStat(100);
		// Added in the wrong order on purpose: the stat sorts them (multiply, add, late multiply).
		stat.AddMod(new NumVarStatMod("late", 0.1f, 10, VarStatModType.LateMultiplicative));
		stat.AddMod(new NumVarStatMod("add", 10f, 10, VarStatModType.Additive));
		stat.AddMod(new NumVarStatMod("mult", 0.5f, 10, VarStatModType.Multiplicative));
		Assert.Equal((100f * 1.5f + 10f) * 1.1f, stat.ModifiedValue, 3);

		// Same ID: replaced in place, not stacked.
		stat.AddMod(new NumVarStatMod("add", 20f, 10, VarStatModType.Additive));
		Assert.Equal((100f * 1.5f + 20f) * 1.1f, stat.ModifiedValue, 3);
		Assert.Equal(3, stat.modifiers.Count);

		// Removing an unknown ID changes nothing.
		stat.RemoveMod("none");
		Assert.Equal((100f * 1.5f + 20f) * 1.1f, stat.ModifiedValue, 3);
	}

	[Fact]
	public void VarStat_OverrideHidesOtherMods_LowestPriorityOverrideWins_RemovalRestores()
	{
		NumVarStat stat = new NumVarStat(100);
		stat.AddMod(new NumVarStatMod("add", 10f, 10, VarStatModType.Additive));
		NumVarStatMod high = new NumVarStatMod("high", 7f, 50, VarStatModType.Override);
		NumVarStatMod low = new NumVarStatMod("low", 3f, 5, VarStatModType.Override);
		stat.AddMod(high);
		stat.AddMod(low);
		Assert.True(stat.HasOverrideMod);
		Assert.Equal(3f, stat.ModifiedValue);

		stat.RemoveMod(low);
		Assert.Equal(7f, stat.ModifiedValue);
		stat.RemoveMod(high);
		Assert.False(stat.HasOverrideMod);
		Assert.Equal(110f, stat.ModifiedValue);

		// OverrideWithMods sets the value and lets the later mods apply on top.
		stat.AddMod(new NumVarStatMod("base", 50f, 10, VarStatModType.OverrideWithMods));
		Assert.Equal(60f, stat.ModifiedValue);
	}

	[Fact]
	public void VarStat_BaseChangeRecalculates_DeserializeDropsMods()
	{
		NumVarStat stat = new NumVarStat(10);
		stat.AddMod(new NumVarStatMod("mult", 1f, 10, VarStatModType.Multiplicative));
		stat.BaseValue = 20;
		Assert.Equal(40f, stat.ModifiedValue);

		stat.OnAfterDeserialize();
		Assert.Empty(stat.modifiers);
		Assert.Equal(20f, stat.ModifiedValue);

		BoolVarStat flag = new BoolVarStat(false);
		flag.AddMod(new BoolVarStatMod("on", true, 10));
		flag.AddMod(new BoolVarStatMod("off", false, 20));
		Assert.False(flag.CurrentValue); // the mod sorted last decides
		flag.RemoveMod("off");
		Assert.True(flag.CurrentValue);
	}
}
