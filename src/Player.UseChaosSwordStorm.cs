/*
 * Rains chaos swords onto a grid ahead of the player. ExecuteSkill fixes the grid's origin and
 * axes, and SpawnSwords runs one coroutine loop driving two stopwatches: one lays full rows
 * outward, and one drops swords on random cells. Each sword first emits a falling particle and
 * registers a 0.3 second stopwatch, and the loop deals a circle attack at that spot once it
 * expires. The loop ends when both sources are done and no swords are pending.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class Player : Entity
{
	public class UseChaosSwordStorm : SkillState
	{
		public static string staticID = "UseChaosSwordStorm";
		public UseChaosSwordStorm(FSM fsm, Player parentPlayer) :
			base(staticID, fsm, parentPlayer)
		{
			hasSignatureVariant = true;
			empoweredStat.SetInitialBaseValue(true);
			SetAnimTimes(0, 0.2f, 0, 0.55f, odPauseValue, 1f);
		}
		int waveSideCount, randSwordCount;
		Vector2 waveVec, startPos, perpVec;
		int waveStopwatchID, waveCounter;
		bool waveCompleted;
		int randStopwatchID;
		bool randCompleted;
		ChaosQuickStopwatch audioStopwatch;
		float waveDelay = 0.03f, randDelay = 0.04f, initDelay = 0.25f, dropDelay = 0.3f;
		List<int> timeIDList = new List<int>();
		Dictionary<int, Vector2> timePosDict = new Dictionary<int, Vector2>();
		bool swordsCompleted;
		static string[] emitterNames = { "ChaosSwordStraight", "ChaosSwordRight", "ChaosSwordLeft" };
		static int waveMaxCount = 7;

		public override void SetEmpowered(bool gs, BoolVarStatMod gm) { }

		public override string OnEnterAnimStr { get { return parent.GSlamAnimStr; } }

		public override void OnEnter()
		{
			base.OnEnter();
			// These fields persist between casts, so both branches set every value. The ultimate
			// has no start delay, rows of 7, and 100 random swords every 0.02 seconds. A normal
			// cast has rows of 5, and 35 random swords every 0.04 seconds after 0.25 seconds.
			if (isUltimate)
			{
				initDelay = 0;
				randDelay = 0.02f;
				randSwordCount = 100;
				waveDelay = 0;
				waveSideCount = 3;
			}
			else
			{
				initDelay = 0.25f;
				randDelay = 0.04f;
				randSwordCount = 35;
				waveDelay = 0.03f;
				waveSideCount = 2;
			}
		}

		public override void ExecuteSkill()
		{
			base.ExecuteSkill();
			// Rows are 1.125 units apart along the aim, and startPos sits one row ahead of the
			// player. Grid offsets are added to it in QueueSword.
			waveVec = inputVector * 1.125f;
			startPos = (Vector2)parent.transform.position + waveVec;
			perpVec = Globals.GetPerpendicular(inputVector);
			parent.StartCoroutine(SpawnSwords(isUltimate));
		}

		IEnumerator SpawnSwords(bool isUlt)
		{
			SoundManager.PlayAudioWithDistance("ChaosOpen", startPos);
			waveStopwatchID = ChaosStopwatch.Begin(0, true, waveDelay, waveMaxCount);
			waveCounter = 0;
			waveCompleted = false;
			randStopwatchID = ChaosStopwatch.Begin(initDelay, true, randDelay, randSwordCount);
			randCompleted = false;
			if (audioStopwatch == null)
				audioStopwatch = new ChaosQuickStopwatch(0.1f);
			timeIDList.Clear();
			timePosDict.Clear();
			swordsCompleted = false;
			while (swordsCompleted == false)
			{
				if (waveCompleted == false)
				{
					switch (ChaosStopwatch.CheckInterval(waveStopwatchID))
					{
						case StopwatchState.Ready:
							// Each Ready tick lays one row at distance waveVec * waveCounter, with
							// one sword per whole perpendicular step from -waveSideCount to
							// +waveSideCount.
							for (int a = -waveSideCount; a <= waveSideCount; a++)
							{
								QueueSword(ChaosStopwatch.Begin(dropDelay, false, 0, 0), (waveVec * waveCounter) + (perpVec * a));
							}
							waveCounter++;
							break;
						case StopwatchState.Done:
							waveCompleted = true;
							break;
					}
				}
				if (randCompleted == false)
				{
					switch (ChaosStopwatch.CheckInterval(randStopwatchID))
					{
						case StopwatchState.Ready:
							// Integer Random.Range excludes its upper bound, so the row index runs
							// from 0 to 6 and the column from -waveSideCount to waveSideCount - 1.
							QueueSword(ChaosStopwatch.Begin(dropDelay, false, 0, 0), (waveVec * Random.Range(0, waveMaxCount)) + (perpVec * Random.Range(-waveSideCount, waveSideCount)));
							break;
						case StopwatchState.Done:
							randCompleted = true;
							break;
					}
				}
				if (audioStopwatch.IsRunning == false)
				{
					audioStopwatch.IsRunning = true;
					SoundManager.PlayAudioWithDistance("ChaosPop", startPos);
				}
				// The list is walked backwards so RemoveAt doesn't shift entries that are still
				// unchecked. The position dictionary is only cleared at the start of the next
				// cast.
				for (int a = timeIDList.Count - 1; a >= 0; a--)
				{
					if (ChaosStopwatch.Check(timeIDList[a]))
					{
						PoolManager.GetPoolItem<AttackGeneric>().CircleAttack(timePosDict[timeIDList[a]], parent.skillCategory, skillID, currentLevel, isUlt, 1.25f);
						timeIDList.RemoveAt(a);
					}
				}
				// For example, a normal cast ends only after the last random sword has queued and
				// its 0.3 second drop has resolved.
				swordsCompleted = randCompleted && waveCompleted && (timeIDList.Count <= 0);
				yield return null;
			}
			SoundManager.PlayAudioWithDistance("ChaosClose", startPos);
		}

		void QueueSword(int givenID, Vector2 givenPosition)
		{
			givenPosition += startPos;
			PoolManager.GetPoolItem<ParticleEffect>(emitterNames[Random.Range(0, 3)]).Emit(1, givenPosition);
			timeIDList.Add(givenID);
			timePosDict.Add(givenID, givenPosition);
		}
	}
}
