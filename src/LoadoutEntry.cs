/*
 * Stores a player's loadout of outfit, relic and four arcana IDs; Sanitize swaps locked or missing
 * entries for defaults and Reset restores all defaults.
 */
using UnityEngine;

[System.Serializable]
public class LoadoutEntry
{
	static readonly string[] defaultArcanaIDs = {"WindSlashBasic", "Dash", "ShootFireArc", "ShootFireball"};
	public string outfitID = "Hope";
	public string relicID = "PlayerStart";
	public string[] arcanaIDs = new string[]{"WindSlashBasic", "Dash", "ShootFireArc", "ShootFireball"};

	public void Sanitize(Player curPlayer = null)
	{
		if(!Item.IsUnlocked(relicID, false)) relicID = "PlayerStart";

		if(curPlayer != null) {
			for(int i=0; i < arcanaIDs.Length; i++) {
				// Arcana and outfit are checked only when a player is given; a slot falls back to
				// the default at the same index, so arcanaIDs must hold at most four entries.
				if(!curPlayer.skillsDict.ContainsKey(arcanaIDs[i]) || !curPlayer.skillsDict[arcanaIDs[i]].isUnlocked)
					arcanaIDs[i] = defaultArcanaIDs[i];
			}

			if(!Outfit.OutfitExists(outfitID) || !Outfit.OutfitIsAvailable(outfitID))
				outfitID = "Hope";
		}
	}

	public void Reset()
	{
		outfitID = "Hope";
		relicID = "PlayerStart";
		arcanaIDs[0] = "WindSlashBasic";
		arcanaIDs[1] = "Dash";
		arcanaIDs[2] = "ShootFireArc";
		arcanaIDs[3] = "ShootFireball";
	}

	public override string ToString ()
	{
		return "Outfit: " + outfitID +
            "\nRelic: " + relicID +
			"\nArcana0: " + arcanaIDs[0] + 
			"\nArcana1: " + arcanaIDs[1] + 
			"\nArcana2: " + arcanaIDs[2] + 
			"\nArcana3: " + arcanaIDs[3];
	}
}
