/*
 * A wooden block that counts as an ally and enemy target only while a player is activating it. It
 * dies through a small Idle/Dead state machine. On death it unregisters itself, and with
 * breakAsGroup it sends its sibling Blockcades to Dead as well.
 */
using UnityEngine;

public class Blockcade : WoodDestructible {
	// Inspector variables
	public bool breakAsGroup;
	public bool ignoreActivation;		// Ignores player auto-activation flags from colliders, since they'll need to be activated some other way
	public bool autoResetActivation;
	
	// Utility variables
	private GameObject activationObj;
	private bool isActivated;
	
	
	/* ---------
	 * Functions
	 * --------- */
	public override void InitComponents() {
		base.InitComponents();
		
		// Set up trigger
		activationObj = transform.Find("ActivationCollider").gameObject;
		if (ignoreActivation) { activationObj.SetActive(false); }
	}
	
	public override void InitFSM() {
		// Builds its own FSM with only Idle and Dead, so no Hurt state is registered.
		fsm = new FSM();
		fsm.defaultStateName = "Idle";
		//
		fsm.AddState(new DestructibleIdleState("Idle",fsm,this));
		fsm.AddState(new BlockcadeDeadState("Dead",fsm,this));
		//
		fsm.ChangeState(fsm.defaultStateName);
	}
	
	public override void Break() {
		// The destroyed flag stops a second run when both the dead state and the group clearing
		// reach Break.
		if (destroyed) { return; }
		destroyed = true;
		GameController.enemies.Remove(gameObject);
		GameController.allies.Remove(gameObject);
		base.Break();
	}
	
	private void SetAvailableStatus(bool givenStatus) {
		if (givenStatus) {
			if (!GameController.allies.Contains(gameObject)) { GameController.allies.Add(gameObject); }
			Enemy.AddEnemy(gameObject);
		} else {
			GameController.enemies.Remove(gameObject);
			GameController.allies.Remove(gameObject);
		}
	}
	
	public override void OnTriggerEnter2D(Collider2D col) {
		if (ignoreActivation || isActivated || !ColliderIsPlayer(col)) { return; }
		//
		isActivated = true;
		// Without autoResetActivation the collider turns off after the first activation, so the
		// block stays targetable for good.
		if (!autoResetActivation && activationObj != null) { activationObj.SetActive(false); }
		SetAvailableStatus(true);
	}
	
	public void OnTriggerExit2D(Collider2D col) {
		if (!autoResetActivation || ignoreActivation || !isActivated || !ColliderIsPlayer(col)) { return; }
		//
		isActivated = false;
		SetAvailableStatus(false);
	}
	
	private bool ColliderIsPlayer(Collider2D col) {
		// Turns the layer index into a bit and tests it against the player mask; for example,
		// layer 8 becomes 256.
		return col != null && (1<<col.gameObject.layer & ChaosCollisions.layerPlayer) != 0;
	}
	
	private void Reset() {
		if (!destroyed) { fsm.ChangeState("Dead"); }
	}
	
	private void ClearBlockGroup() {
		// Every sibling that is reset enters Dead and clears the group again. The destroyed check
		// in Reset keeps blocks that are already broken from entering Dead again.
		foreach (Blockcade cadeComp in transform.parent.GetComponentsInChildren<Blockcade>()) {
			if (cadeComp != null && cadeComp != this) { cadeComp.Reset(); }
		}
	}


	public class BlockcadeDeadState : DestructibleDeadState {
		public Blockcade parent;
		
		public BlockcadeDeadState(string newName, FSM newFSM, Blockcade newEnt) : base(newName,newFSM,newEnt){ parent = newEnt; }
		public override void OnEnter() {
			parent.Break();
			
			if (parent.breakAsGroup) { parent.ClearBlockGroup(); }
			
			if (parent.autoDestroyOnDeath && parent.gameObject != null) { Destroy(parent.gameObject,parent.autoDestroyDelay); }
		}
	}
}
