/*
 * Serializable container holding the array of drop table entries.
 */
using System;

[Serializable]
public class LootTable
{
	public DropTableEntry[] dropTableEntries;
}
