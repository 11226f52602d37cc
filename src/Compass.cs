/*
 * Keeps one persistent set of pointers that follow the camera and aim at level targets such as the
 * exit, the merchants and other rooms. Awake maps each indicator type to its array slot, and
 * Activate and Deactivate use that map to reach the matching CompassIndicator. Each LateUpdate
 * recenters on the camera, then hides or places and rotates every active pointer. Turning a
 * pointer on or off also writes the Level found flags and asks PortalManager for directed portals;
 * a level load turns every pointer off.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Rewired;

public class Compass : MonoBehaviour {
	static Compass instance = null;
	public static Compass Instance{
		get { return instance; }
	}

	public enum CompassIndicatorType {
		Exit,
		ItemMerchant,
		SpellMerchant,
		MiscRoom,
		CursedStore,
		PinataRoom,
		NurseRoom,
		SlotsRoom,
		CollectorRoom,
		Arcana,
		Relic,
		HealthPowerup,
		TailorRoom,
		StartRoom,
		BankerRoom,
		TreasureChest,
	}
	static public List<CompassIndicatorType> miscTypeList = new List<CompassIndicatorType>() {
		CompassIndicatorType.CursedStore, CompassIndicatorType.PinataRoom, CompassIndicatorType.NurseRoom,
		CompassIndicatorType.SlotsRoom, CompassIndicatorType.TailorRoom, CompassIndicatorType.CollectorRoom,
		CompassIndicatorType.BankerRoom
	};

	public CompassIndicator[] compassIndicators;
	Dictionary<CompassIndicatorType, int> compassIndicatorDict;

	/// <summary>
	/// A second copy destroys its own GameObject and returns before building the map. If two
	/// entries share an indicatorID, the later index wins; a type with no entry throws
	/// KeyNotFoundException in Activate or Deactivate.
	/// </summary>
	void Awake(){
		if (instance != null && instance != this) {
			Destroy (this.gameObject);
			return;
		} else {
			instance = this;
		}
		DontDestroyOnLoad (this.gameObject);

		//Set reference dictionary
		compassIndicatorDict = new Dictionary<CompassIndicatorType, int> ();
		for (int i = 0; i < compassIndicators.Length; i++) {
			compassIndicatorDict [compassIndicators[i].indicatorID] = i;
		}	
	}

	/// <summary>
	/// revealedByMap is passed on as skipLevelVar, so a pointer shown by the map sets no Level flag
	/// and creates no directed portal.
	/// </summary>
	public void Activate(CompassIndicatorType indicatorID, Vector3 targetPosition = default(Vector3), Transform targetTransform = null, bool revealedByMap = false) {
		//Temp disable compass in boss rushes
		if (Level.isBossRushMode) {
			return;
		}

		compassIndicators[compassIndicatorDict[indicatorID]].Activate(targetPosition, targetTransform, revealedByMap);
	}

	public void Deactivate(CompassIndicatorType indicatorID) {
		compassIndicators[compassIndicatorDict[indicatorID]].Deactivate();
	}

	/// <summary>
	/// Deactivate also calls SetLevelVars(false), so this clears the found flags for every
	/// indicator type in the array.
	/// </summary>
	void OnLevelWasLoaded() {
		for (int i = 0; i < compassIndicators.Length; i++) {
			compassIndicators [i].Deactivate ();
		}
	}

	void LateUpdate() {
		transform.position = new Vector3(GameController.cameraController.transform.position.x, GameController.cameraController.transform.position.y, transform.position.z);
			
		for (int i = 0; i < compassIndicators.Length; i++) {
			CompassIndicator currIndicator = compassIndicators [i];
			if (!currIndicator.active) {
				continue;
			}

			Vector3 targetPos = currIndicator.targetPosition;
			if (currIndicator.targetTransform != null) {
				targetPos = currIndicator.targetTransform.position;
			}

			// Distance uses x and y only. With the defaults (max 24, min 1, hide 10), a target 8
			// away hides the sprite. At 16 the lerp factor is 16 / 24 * 0.75 = 0.5, so the pointer
			// sits 1 + 23 * 0.5 = 12.5 units out. From 32 away the factor clamps to 1 and the
			// offset stays at 24.
			float targetDist = Vector2.Distance (transform.position, targetPos);
			if (targetDist <= currIndicator.pointerHideDist) {
				currIndicator.spriteRenderer.enabled = false;
				continue;
			} else {
				currIndicator.spriteRenderer.enabled = true;
			}

			//Move uv on direction- vector dependent on distance
			Vector2 movementDir = ((Vector2)transform.position - (Vector2)targetPos).normalized * (Mathf.Lerp (currIndicator.minPointerDist, currIndicator.maxPointerDist, 
				Mathf.Clamp(targetDist / currIndicator.maxPointerDist * 0.75f, 0, 1)));
			// The vector ran from target to compass, so negating it puts the sprite on the side
			// facing the target.
			movementDir = -movementDir;
			currIndicator.spriteTransform.localPosition = new Vector3 (movementDir.x, movementDir.y, 0);

			//Rotate on z-axis pointing towards the target position
			float angle = Globals.Vector2AngleWithPivot((Vector2)currIndicator.spriteTransform.position + Vector2.up, (Vector2)currIndicator.spriteTransform.position, targetPos);
			currIndicator.spriteTransform.localEulerAngles = new Vector3 (currIndicator.spriteTransform.localEulerAngles.x, 
				currIndicator.spriteTransform.localEulerAngles.y, -angle);
		}
	}

}

[System.Serializable]
public class CompassIndicator {
	public Compass.CompassIndicatorType indicatorID;

	public bool active;
	public SpriteRenderer spriteRenderer;
	[HideInInspector]
	public Transform spriteTransform;
	public Vector3 targetPosition;
	public Transform targetTransform;

	public float maxPointerDist = 24.0f;
	public float minPointerDist = 1.0f;
	public float pointerHideDist = 10.0f;

	public void Deactivate() {
		active = false;

		if (spriteRenderer != null) {
			spriteRenderer.enabled = false;
		}
		targetPosition = Vector3.zero;
		targetTransform = null;

		SetLevelVars (false);
	}

	public void Activate(Vector3 targetPosition = default(Vector3), Transform targetTransform = null, bool skipLevelVar = false) {
		active = true;

		spriteRenderer.enabled = true;
		spriteTransform = spriteRenderer.transform;

		this.targetPosition = targetPosition;
		this.targetTransform = targetTransform;

		if (!skipLevelVar) {
			SetLevelVars (true);
		}
	}

	/// <summary>
	/// Exit, ItemMerchant and SpellMerchant each have their own flag and portal type. Every other
	/// type, including those outside miscTypeList, takes the default branch and sets miscRoomFound.
	/// Passing false only clears the flag and makes no portal call.
	/// </summary>
	public void SetLevelVars(bool found = true) {
		switch (indicatorID) {
		case Compass.CompassIndicatorType.Exit:
			Level.exitFound = found;

			if (found) {
				//Reset directed search
				PortalManager.ResetDirectedPortals ();
			}
			break;
		case Compass.CompassIndicatorType.ItemMerchant:
			Level.itemStoreFound = found;

			if (found) {
				PortalManager.CreateDirectedPortal (Portal.PortalType.Item);
			}
			break;
		case Compass.CompassIndicatorType.SpellMerchant:
			Level.skillStoreFound = found;

			if (found) {
				PortalManager.CreateDirectedPortal (Portal.PortalType.Skill);
			}
			break;
		default:
			Level.miscRoomFound = found;

			if (found) {
				PortalManager.CreateDirectedPortal (Portal.PortalType.Misc);
			}
			break;
		}
	}
}

//Exit Compass
public class ExitCompass : Compass {
	static ExitCompass instance = null;
	public static new ExitCompass Instance{
		get { return instance; }
	}
}
