/*
 * Headgear item that, while held, raises the critical hit chance of the owner's projectile skills
 * through critMod and shows a laser sight that turns with the player's aim. Activate and
 * Deactivate both go through SetStatus, which sets itemHeld and resets the hide, show and
 * skill-assignment handlers; on activation it also starts the FollowAimVector coroutine. That
 * coroutine spawns the sight and rotates it every frame until itemHeld goes false. The item bar
 * shows Active only while the owner has a projectile skill, and it is refreshed whenever a skill
 * slot is assigned.
 */
using UnityEngine;
using System.Collections;

public class LaserSightItem : HeadgearItem
{
	public static string staticID = "LaserSightItem";

	private static GameObject _prefab;
	private static GameObject _prefab2;

	private NumVarStatMod critMod;
	private Transform laserSightTrans;
	/// <summary>
	/// Cleared by SetStatus(false). The aim coroutine checks this flag every frame, so clearing it
	/// is what ends the loop and destroys the sight.
	/// </summary>
	private bool itemHeld;

	public LaserSightItem()
	{
		ID = staticID;
		category = Item.Category.Offense;
		// The visor prefab is what the player wears. Prefab is the separate laser effect that
		// FollowAimVector spawns.
		headgearPrefab = Prefab2;

		critMod = new NumVarStatMod(ID, 0.06f);
	}

	public static GameObject Prefab
	{
		get
		{
			if (_prefab == null)
			{
				_prefab = ChaosBundle.Get("Assets/Prefabs/Effects/UI/LaserSight.prefab");
			}
			return _prefab;
		}
	}

	public static GameObject Prefab2
	{
		get
		{
			if (_prefab2 == null)
			{
				_prefab2 = ChaosBundle.Get("Assets/Prefabs/Headgear/ChaosVisor.prefab");
			}
			return _prefab2;
		}
	}

	protected override string ExtraInfo => PercentToStr(critMod, "+");

	public override void Activate()
	{
		base.Activate();
		SetStatus(true);
	}

	public override void Deactivate()
	{
		base.Deactivate();
		SetStatus(false);
	}

	private void SetStatus(bool givenStatus = true)
	{
		if (!(SetParentAsPlayer()))
		{
			return;
		}

		itemHeld = givenStatus;
		SetItemBarStatus();

		// Handlers are removed before being added so that repeated activations never register them
		// twice. Removing a delegate that isn't registered has no effect.
		Player.playerHideEventHandlers -= OnHide;
		Player.playerShowEventHandlers -= OnShow;
		parentPlayer.assignSkillSlotEventHandlers -= OnSkillAssigned;

		if (givenStatus)
		{
			Player.playerHideEventHandlers += OnHide;
			Player.playerShowEventHandlers += OnShow;
			parentPlayer.StartCoroutine(FollowAimVector());

			parentPlayer.assignSkillSlotEventHandlers += OnSkillAssigned;
		}

		Player.ModifySkills(critMod, parentPlayer, "criticalHitChance", Item.IsProjectileSkill, givenStatus);
	}

	private void OnSkillAssigned(Player.SkillState givenSkill, int givenSlot)
	{
		SetItemBarStatus();
	}

	private void SetItemBarStatus()
	{
		if (!(itemHeld))
		{
			RemoveFromItemBar();
		}
		else if (parentPlayer != null && (parentPlayer.HasSkillType(Item.IsProjectileSkill)))
		{
			UpdateItemBar(ItemStatusBar.ItemState.Active);
		}
		else
		{
			UpdateItemBar(ItemStatusBar.ItemState.Disabled);
		}
	}

	private IEnumerator FollowAimVector()
	{
		laserSightTrans = Globals.ChaosInst<Transform>(Prefab, parentPlayer.playerObjTrans, parentPlayer.attackOriginTrans.position);
		// FollowTransform keeps the sight at the attack origin, so the loop below only needs to
		// set its rotation.
		laserSightTrans.GetComponent<FollowTransform>().followTransform = parentPlayer.attackOriginTrans;

		while (itemHeld && (parentPlayer != null) && (laserSightTrans != null))
		{
			laserSightTrans.localEulerAngles = Globals.GetRotationVector(parentPlayer.GetInputVector(false, true, true));
			yield return null;
		}

		// Reached when the item is dropped, the owner is gone, or the sight was destroyed
		// elsewhere.
		if ((laserSightTrans != null) && (laserSightTrans.gameObject != null))
		{
			Object.Destroy(laserSightTrans.gameObject);
		}
	}

	private void ToggleLaser(Player player, bool show = true)
	{
		// The hide and show events are static on Player and fire for any player, so the player
		// passed in is compared with the owner.
		if (parentPlayer != null && parentPlayer == player &&
			laserSightTrans != null && laserSightTrans.gameObject != null)
		{
			laserSightTrans.gameObject.SetActive(show);
		}
	}

	private void OnHide(Player player) => ToggleLaser(player, false);

	private void OnShow(Player player) => ToggleLaser(player);
}
