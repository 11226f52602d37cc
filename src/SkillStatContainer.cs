/*
 * Serializable wrapper that holds an array of SkillStats records.
 */
using System;

[System.Serializable]
public class SkillStatContainer {
	
	public SkillStats[] skillStats;
	
}
