/*
 * Names every background track that BGMTransition will load. Any other name makes BGMTransition
 * fade out and stop the current music instead. Each base name appears plain and with the _Jazz and
 * _Piano suffixes that HandleBGMTrack appends for the chosen track type.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class SoundManager : MonoBehaviour
{
	public static HashSet<string> bgmSet = new HashSet<string>(new string[]
	{
		// original
		"PlayerRoom",
		"TitleScreen",
		"Tutorial",
		"Hub",
		"Fire",
		"Air",
		"Earth",
		"Lightning",
		"Ice",
		"Boss",
		"FinalBoss",
		"Ending",
		"Credits",
		// jazz
		"PlayerRoom_Jazz",
		"TitleScreen_Jazz",
		"Tutorial_Jazz",
		"Hub_Jazz",
		"Fire_Jazz",
		"Air_Jazz",
		"Earth_Jazz",
		"Lightning_Jazz",
		"Ice_Jazz",
		"Boss_Jazz",
		"FinalBoss_Jazz",
		"Ending_Jazz",
		"Credits_Jazz",
		// piano
		"PlayerRoom_Piano",
		"TitleScreen_Piano",
		"Tutorial_Piano",
		"Hub_Piano",
		"Fire_Piano",
		"Air_Piano",
		"Earth_Piano",
		"Lightning_Piano",
		"Ice_Piano",
		"Boss_Piano",
		"FinalBoss_Piano",
		"Ending_Piano",
		"Credits_Piano",
	});

	static List<string> missingList = new List<string>();
}
