/*
 * Shared helpers for player skill states: leaving a skill by animation thresholds, instantiating
 * prefabs at the attack origin, configuring the target line, and stamping attacks with the skill's
 * identity.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Chaos.AnimatorExtensions;
using Rewired;
using Rewired.ComponentControls;

public partial class Player : Entity
{
    public partial class SkillState : State<Player>
    {
        public static string staticID = String.Empty; //The static ID of the skill

        public static int MaxSkillFlags = 8;

        // Skill levels by name, for the skills that pick a level of their StatData per hit.
        public const int skillLvOne = 1, skillLvTwo = 2, skillLvThree = 3, skillLvFour = 4;

        public virtual bool ExitToSkillOrRunOrIdle()
        {
            // Checked in priority order: a skill cancel past cancelThreshold beats running past
            // runThreshold, which beats idling past exitThreshold. A false result means the skill
            // keeps playing.
            currentAnimTime = parent.anim.GetAnimTime();
            if (currentAnimTime >= cancelThreshold && parent.HandleSkills(true))
            {
                return true;
            }
            if (currentAnimTime >= runThreshold && GetInputVector() != Vector2.zero)
            {
                fsm.ChangeState("Run");
                return true;
            }

            if (currentAnimTime >= exitThreshold)
            {
                fsm.ChangeState(fsm.defaultStateName);
                return true;
            }

            return false;
        }

        public T ChaosInst<T>(GameObject givenPrefab, Vector2? givenPosition = null, Quaternion? givenQuaternion = null, Transform parentTransform = null)
        {
            // Each argument left null falls back: to the player's parent transform, to the attack
            // origin, and to no rotation.
            return Globals.ChaosInst<T>(givenPrefab, parentTransform ?? parent.transform.parent, givenPosition ?? parent.attackOriginTrans.position, givenQuaternion ?? Quaternion.identity);
        }

        public void SetTargetLineVars(bool groundBased = true, bool stopOnDestructible = true, bool stopOnEnemy = true)
        {
            // Ground-based lines use the TargetLineGround mask name and others use TargetLineAir;
            // the targetNames list comes from skillData when it is set.
            parent.targetLine.SetCollisionLayerMask(groundBased ? "TargetLineGround" : "TargetLineAir", stopOnDestructible, stopOnEnemy, skillData?.GetValue<List<string>>("targetNames"));
        }

        public void SetAttackInfo(Attack givenAtk)
        {
            givenAtk.SetAttackInfo(parent.skillCategory, skillID, currentLevel, isUltimate);
        }
    }
}
