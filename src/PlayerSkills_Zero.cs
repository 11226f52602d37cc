/*
 * Leaves an ice decoy at the dash's start point, with effects and a sound, on each entry with
 * cooldown ready. When empowered, a second decoy is created at the end point a frame after exit by
 * a coroutine run on the player. Each decoy copies the player's sprite, facing and shadow
 * placement, and draws with its own material copy recolored through shader properties. It also
 * renames its hurt box and floor contact and puts the contact on the AllyFloorContact layer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Chaos.AnimatorExtensions;

public partial class Player
{
  #region CreateIceDecoy
  public class IceDashState : BaseDashState
  {
    // ░▒▓ | Private State Fields | ▓▒░ \\
    private IceDecoy currentID;

    // ░▒▓ | Static ID | ▓▒░ \\
    public static string staticID = "IceDash";

    // ░▒▓ | Constructors | ▓▒░ \\
    public IceDashState(FSM fsm, Player parentPlayer) : base (staticID, fsm, parentPlayer)
    {
      InitChargeSkillSettings(2, 0.0f, skillData, this);
    }

    // ░▒▓ | Core Methods | ▓▒░ \\
    public override void OnEnter()
    {
      base.OnEnter();
      if (cooldownReady)
      {
        CreateIceDecoy(parent.transform.position);
        SoundManager.PlayWithDistAndSPR("IceDash", parent.transform.position);
      }
    }

    public override void OnExit()
    {
      // Checked before base.OnExit, and the position is captured at exit, so the clone marks where
      // the dash ended.
      if (cooldownReady && IsEmpowered)
      {
        parent.StartCoroutine(DelayedClone(parent.transform.position));
      }

      base.OnExit();
    }

    // ░▒▓ | Ice Decoy Methods | ▓▒░ \\
    private void CreateIceDecoy(Vector2 givenLocation)
    {
      currentID = this.ChaosInst<IceDecoy>(IceDecoy.Prefab, givenLocation);
      currentID.gameObject.name = skillID + parent.skillCategory;
      currentID.parentEnt = parent;
      currentID.parentGroup = GameController.allies;
      currentID.attack.SetAttackInfo(parent.skillCategory, skillID, 1);
      currentID.duration = 1.5f;
      currentID.facingDirection = parent.facingDirection;
      currentID.isFacingRight = parent.isFacingRight;
      currentID.spriteRenderer.sprite = parent.spriteRenderer.sprite;
      // new Material copies the player's material, so the property changes below affect only the
      // decoy.
      currentID.spriteRenderer.material = new Material(parent.spriteRenderer.material);
      currentID.spriteRenderer.material.SetFloat("_PaletteIndex", 19); // White/Blue Iced
      currentID.spriteRenderer.material.SetColor("_OutlineColor", Globals.transparentColor);
      currentID.spriteRenderer.material.SetColor("_FlashColor", Color.white);
      currentID.spriteRenderer.material.SetFloat("_FlashAmount", 0);
      currentID.shadowTrans.localPosition = parent.shadowSprite.transform.localPosition;
      currentID.shadowTrans.localScale = parent.shadowSprite.transform.localScale;
      currentID.hurtBoxTransform.name = "AllyHurtBox";
      currentID.floorContact.name = "AllyFloorContact";
      currentID.floorContact.layer = LayerMask.NameToLayer("AllyFloorContact");

      // POST-STRUCTURE
      PoolManager.GetPoolItem<ParticleEffect>("IcicleFloorBreakEffect").Emit(30, givenLocation);
      PoolManager.GetPoolItem<ParticleEffect>("SnowEmitter").Emit(5, givenLocation + Vector2.up * 1.25f, ParticleEffectOverrides.RadiusOne);
      PoolManager.GetPoolItem<ParticleEffect>("IceFloorBurst").Emit(30, givenLocation);
    }

    private IEnumerator DelayedClone(Vector2 givenPosition)
    {
      // Waits one frame before creating the second decoy.
      yield return null;
      CreateIceDecoy(givenPosition);
    }
  }
  #endregion
}
