/*
 * Base for entity components. Start finds an Entity on this object or its parent, reads that
 * entity's public "fsm" field by reflection into parentFSM, and takes the Rigidbody2D from the
 * entity, or from this object when there is no entity. Subclasses that override Start must call
 * base.Start.
 */
using UnityEngine;

using System;
using System.Reflection;

public class ComponentBase : MonoBehaviour {
	public IFSM parentFSM;
	public Entity entityScript;
	public Rigidbody2D rigidbody2D;
	public GameObject parentObject;

	//Because of component monobehaviors that attach to entities, Start is the new Awake for this class
	public virtual void Start() {
		entityScript = GetComponent<Entity>();
		if(entityScript == null && transform.parent != null) {
			entityScript = transform.parent.GetComponent<Entity>();
		}
		if(entityScript == null) {
			rigidbody2D = GetComponent<Rigidbody2D>();
		}
		else {
			Type thisType = entityScript.GetType();
			FieldInfo parentFSMField = thisType.GetField("fsm");
			try {
				// If the entity type has no "fsm" field, GetValue runs on a null FieldInfo. The
				// resulting NullReferenceException is swallowed and parentFSM stays null.
				parentFSM = ((IFSM)parentFSMField.GetValue(Convert.ChangeType(entityScript, entityScript.GetType())));
			}
			catch(NullReferenceException) {
			}
			rigidbody2D = entityScript.GetComponent<Rigidbody2D>();
		}
	}
}
