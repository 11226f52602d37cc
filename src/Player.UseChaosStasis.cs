/*
 * Freezes enemies caught in a six-unit circle for 2.5 seconds, then replays the hits they took
 * while frozen. ExecuteSkill starts HandleStatis, which spawns a circle attack for one frame to
 * collect enemies through collision callbacks. Each collected enemy's damage-enter event is hooked
 * so every incoming hit is recorded and turned harmless, and the recorded hits are dealt
 * afterwards. OnEnter clears the shared lists for each cast.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class Player : Entity
{
	public class UseChaosStasis : SkillState
	{
		public static string staticID = "UseChaosStasis";
		public UseChaosStasis(FSM fsm, Player parentPlayer) :
			base(staticID, fsm, parentPlayer)
		{
			SetAnimTimes(0.2f, 0.2f, 0.3f, odPauseValue, 0.9f, 1f);
			// Field initializers run before the constructor body, so stasisDuration is already 2.5
			// here.
			stasisTimer = new ChaosQuickStopwatch(stasisDuration);
			stasisAttack = new AttackInfo();
			stasisAttack.skillID = "ChaosStasis" + parentPlayer.playerID;
			stasisAttack.damage = 0;
			stasisAttack.elementType = ElementType.Neutral;
			stasisAttack.showDamageNumber = false;
			stasisAttack.isCritical = false;
			stasisAttack.knockbackVector = Vector3.zero;
			stasisAttack.knockbackMultiplier = 0;
			stasisAttack.knockbackOverwrite = false;
		}
		ChaosQuickStopwatch stasisTimer;
		AttackInfo stasisAttack;
		int maxAtkCounter;
		List<Enemy> enemies = new List<Enemy>();
		/// <summary>
		/// Each hit entity maps to a copy of every attack it received while frozen, in arrival
		/// order.
		/// </summary>
		Dictionary<Entity, List<AttackInfo>> atkHistory = new Dictionary<Entity, List<AttackInfo>>();
		float stasisDuration = 2.5f, stasisRadius = 6;
		public override string OnEnterAnimStr { get { return parent.GSlamAnimStr; } }

		public override void OnEnter()
		{
			base.OnEnter();
			enemies.Clear();
			atkHistory.Clear();
			maxAtkCounter = 0;
		}

		public override void ExecuteSkill()
		{
			base.ExecuteSkill();
			parent.StartCoroutine(HandleStatis());
		}


		void OnEntityCollision(Entity entity)
		{
			if (entity is Enemy == false) return;
			enemies.Add((Enemy)entity);
		}

		/// <summary>
		/// A copy is stored before the live AttackInfo is overwritten to zero damage, neutral
		/// element, no crit and no knockback, so the frozen hit lands harmlessly. maxAtkCounter
		/// tracks the longest list, which gives the number of replay rounds.
		/// </summary>
		void HijackAttackInfo(AttackInfo atkInfo, Entity atkEntity, Entity hurtEntity)
		{
			if (atkHistory.ContainsKey(hurtEntity) == false)
				atkHistory[hurtEntity] = new List<AttackInfo>();
			atkHistory[hurtEntity].Add(new AttackInfo(atkInfo));
			if (maxAtkCounter == 0 || atkHistory[hurtEntity].Count > maxAtkCounter)
				maxAtkCounter = atkHistory[hurtEntity].Count;
			atkInfo.skillID = stasisAttack.skillID;
			atkInfo.damage = stasisAttack.damage;
			atkInfo.elementType = ElementType.Neutral;
			atkInfo.showDamageNumber = false;
			atkInfo.isCritical = false;
			atkInfo.knockbackVector = Vector3.zero;
			atkInfo.knockbackMultiplier = 0;
			atkInfo.knockbackOverwrite = false;
		}

		IEnumerator HandleStatis()
		{
			Attack newAttack = Globals.ChaosInst<Attack>(Attack.CirclePrefab, null, parent.transform.position);
			newAttack.SetAttackInfo(parent.skillCategory, staticID, 1, false);
			((CircleCollider2D)newAttack.collider).radius = stasisRadius;
			newAttack.entityCollisionEventHandlers += OnEntityCollision;
			// Waiting one frame lets the collider report overlaps before the circle is destroyed.
			// Null entries are then dropped, and the coroutine ends if no enemy was caught.
			yield return null;
			GameObject.Destroy(newAttack.gameObject);
			enemies.RemoveAll((e) => e == null);
			if (enemies.Count == 0)
				yield break;
			for (int a = 0; a < enemies.Count; a++)
			{
				if (enemies[a] == null) continue;
				// Disabling the enemy component freezes it, and the translucent purple tint marks
				// it as held.
				enemies[a].enabled = false;
				enemies[a].spriteRenderer.color = new Color(0.7f, 0.6f, 1, 0.5f);
				enemies[a].health.takeDamageEnterHandlersWithHurtEntity += HijackAttackInfo;
			}
			stasisTimer.IsRunning = true;
			while (stasisTimer.IsRunning)
				yield return null;
			for (int a = 0; a < enemies.Count; a++)
			{
				if (enemies[a] == null) continue;
				enemies[a].enabled = true;
				enemies[a].spriteRenderer.color = Color.white;
				enemies[a].health.takeDamageEnterHandlersWithHurtEntity -= HijackAttackInfo;
			}
			// The hits are replayed round by round, with a 0.05 second gap between hits. For
			// example, if A was hit three times and B once, round 0 deals A's first hit and B's
			// hit, and rounds 1 and 2 deal only A's remaining hits.
			for (int b = 0; b < maxAtkCounter; b++)
			{
				foreach (KeyValuePair<Entity, List<AttackInfo>> atkEntry in atkHistory)
				{
					List<AttackInfo> atkList = atkEntry.Value;
					if (atkList == null || atkList.Count <= b) continue;
					atkEntry.Key.health.TakeDamage(atkList[b], null);
					yield return new WaitForSeconds(0.05f);
				}
			}
		}
	}
}
