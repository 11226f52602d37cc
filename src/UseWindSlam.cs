/*
 * Runs a jumping ground slam in two phases inside Update. While airborne it plays a wind sound
 * until the fall begins, then throws the player toward a target and spawns trail and burst
 * effects. After OnLanding queues the attack, it plays the slam animation, spawns a WindSlam on
 * the next frame and hands off to the base jump state. Empowered use adds two delayed follow-up
 * slams further along the aim, and the ultimate chains jumps between ultStartPos and ultEndPos
 * through SetOnEnterVars until ultJumpCount.
 */
using UnityEngine;

public partial class Player : Entity
{
	public partial class UseWindSlam : BaseJumpState
	{
		public static string staticID = "UseWindSlam";

		public override void Update()
		{
			if(!hasLanded)
			{
				// The sound starts only while audioStopwatch isn't running and the flag is set at
				// once, so it isn't restarted every frame; each play raises calcPitch by 0.05.
				if(!fallAnimPlayed && !parentThrow.isFalling && !audioStopwatch.IsRunning)
				{
					audioStopwatch.IsRunning = true;
					SoundManager.PlayAudioWithDistance("WindCircle",
						parent.transform.position, null, 24, 0.5f, calcPitch, true);

					calcPitch += 0.05f;
				}

				if(!fallAnimPlayed && parentThrow.isFalling)
				{
					fallAnimPlayed = true;
					parent.anim.PlayDirectional(parent.FallAnimStr);

					SetThrowVars(0.1f, jumpHeight, 0);

					if(isUltimate)
					{
						// An even ultCounter targets ultEndPos and an odd one ultStartPos, so the
						// jumps alternate; while more jumps remain the aim is reversed for the
						// next slam and facing.
						parentThrow.ThrowToTargetVector(ultCounter%2 == 0 ? ultEndPos : ultStartPos);
					
						if(ultInProgress)
						{
							inputVector = -inputVector;
						}
					}
					else
					{
						// A normal jump aims up to 6 units along the aim, linecast against walls
						// and obstacles.
						parentThrow.ThrowToTargetVector(Globals.GetSafeLinecastVector(startPosition,
							inputVector, 6, ChaosCollisions.layerAllWallAndObst));
					}

					Vector3 effectsPos = parent.spriteRenderer.transform.position
						+ Vector3.up;

					Vector3 effectsDir = (effectsPos - (Vector3)parentThrow.targetPosition).normalized;

					PoolManager.GetPoolItem<SectionedTrailEmitter>("WindTrail")
						.Emit(effectsPos, parentThrow.targetPosition + Vector2.up, -1, false, -1, true, -1, 0.1f);

					PoolManager.GetPoolItem<SectionedTrailEmitter>("WindTrail")
						.Emit(effectsPos, parentThrow.targetPosition + Vector2.up, -1, false, -1, true, -1, 0.2f);

					PoolManager.GetPoolItem<DashAirBurst>()
						.Burst(effectsPos, effectsDir);
				}
			}
			else
			{
				if(atkQueued)
				{
					// The slam animation starts on the first landed frame and the WindSlam spawns
					// on the next.
					if(firstFrame)
					{
						firstFrame = false;
						parent.anim.PlayDirectional(parent.GSlamAnimStr, normalizedTime:animExecTime);
					}
					else
					{
						atkQueued = false;

						if(IsEmpowered)
						{
							// empCompleted takes ultInProgress, so follow-ups are skipped on
							// landings mid-chain.
							empCompleted = ultInProgress;
							empCounter = 0;

							calcDelay = 0.1f;
							empStopwatchID = ChaosStopwatch.Begin(calcDelay); // Creates after small delay
						}

						CameraController.ShakeCamera(1, false);
						CreateWindSlam(parent.attackOriginTrans.position, isUltimate && ultInProgress ? 3 : 1);
						SoundManager.PlayWithDistAndSPR("ThrowBoulder", startPosition);
					}
				}
				else
				{
					if(landingStopwatch.IsRunning)
					{
						if(parent.anim.AnimPlayed(cancelThreshold))
						{
							parent.anim.PlayDirectional(parent.GSlamAnimStr, normalizedTime:cancelThreshold);
						}
					}

					if(CancelToSkills())
						return;

					// Until the follow-ups finish this returns early, holding off the ultimate
					// chain and base.Update. Counter 1 spawns 1.5 units along the aim, counter 2
					// at 3 units, each delay being the previous one times odPauseValue.
					if(!empCompleted)
					{
						if(ChaosStopwatch.Check(empStopwatchID))
						{
							if(empCounter < 2)
							{
								empCounter++;
								CreateWindSlam(parent.attackOriginTrans.position + ((Vector3)inputVector * 1.5f * (empCounter)), 2);
								calcDelay *= odPauseValue;
								empStopwatchID = ChaosStopwatch.Begin(calcDelay);
								return;
							}
							else
							{
								empCompleted = true;
							}
						}
						else
							return;
					}

					if(isUltimate)
					{
						
						// With ultJumpCount 3, landings raise ultCounter to 1 and 2 with
						// ultInProgress true, then to 3 where it turns false and the camera
						// unlocks; the landing after that reaches base.Update.
						if(ultCounter < ultJumpCount)
						{
							ultCounter++;
							ultInProgress = ultCounter < ultJumpCount;

							if(!ultInProgress)
							{
								SetCameraLock(false);
								jumpTime = 0.5f;
								landingDelay = 0.25f;
							}
							parent.FaceTarget((Vector3)((Vector2)parent.transform.position + inputVector), 4);
							SetOnEnterVars();
						
						}
						else
							base.Update();
					}
					else
						base.Update();
				}
			}
		}

		public override void OnExit()
		{
			if(isUltimate)
			{
				SetCameraLock(false);
			}

			base.OnExit();
			ultCounter = 0;
		}

		public override void OnLanding()
		{
			base.OnLanding();

			atkQueued = true;
			
			if(ultInProgress)
				return;

			parent.airborneStat.RemoveMod(airborneStatMod);
			parent.TogglePreventFallCollider(true);
		}

		void SetThrowVars(float givenTime, float givenHeight, float givenBalance)
		{
			parentThrow.baseFlightTime = givenTime;
			parentThrow.throwHeight = givenHeight;
			parentThrow.isFallingThreshold = givenBalance;
		}

		void CreateWindSlam(Vector2 givenPosition, int givenLevel = 1)
		{
			currentWS = this.ChaosInst<WindSlam>(WindSlam.Prefab, givenPosition,
				Globals.GetRotationQuaternion(inputVector), null);

			currentWS.attack.SetAttackInfo(parent.skillCategory, skillID, givenLevel, isUltimate);

			currentWS.attack.knockbackOverwriteVector = inputVector;

			if(inputVector.x < 0)
			{
				currentWS.transform.localScale = new Vector3(-1, 1, 1);
			}
		}

		void SetCameraLock(bool givenStatus)
		{
			// Locking stores the local offset and unparents cameraLockTransform so it stays put;
			// unlocking reparents it and restores that offset.
			if(givenStatus)
			{
				camStartPos = parent.cameraLockTransform.localPosition;
				parent.cameraLockTransform.parent = null;
			}
			else
			{
				parent.cameraLockTransform.parent = parent.transform;
				parent.cameraLockTransform.localPosition = camStartPos;
			}
		}
	}
}
