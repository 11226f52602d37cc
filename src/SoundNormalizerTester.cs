/*
 * Inspector test harness: each frame, every list entry with playSound ticked is unticked and its
 * named sound is played through SoundManager at the entry's volume, with a fixed 1f second
 * argument.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class SoundNormalizerTester : MonoBehaviour
{
	public List<SoundClipTest> testList = new List<SoundClipTest>();

	// Update is called once per frame
	void Update()
	{
		foreach(SoundClipTest soundTest in testList)
		{
			if(soundTest.playSound)
			{
				// Clearing the flag before playing means one tick of the box gives one playback,
				// not one per frame.
				soundTest.playSound = false;
				string soundName = soundTest.soundName;
				float volume = soundTest.volume;
				SoundManager.PlayAudio( soundName, 1f, false, volume );
			}
		}
	}

	[Serializable]
	public class SoundClipTest
	{
		public bool playSound;
		public string soundName = string.Empty;
		public float volume = -1f;
	}
}
