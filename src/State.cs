/*
 * Base state holding its name, owning FSM and typed parent; its lifecycle hooks are empty
 * virtuals, and FSM.ChangeState calls OnEnter and OnExit.
 */
using UnityEngine;

public class State<T> : IState
{
	public FSM fsm;
	public T parent;

	public State(string newStateName, FSM parentFSM, T parentEntity)
	{
		this.name = newStateName;
		this.fsm = parentFSM;
		this.parent = parentEntity;
	}

	public string name
	{
		get;
		set;
	}

	public virtual void OnEnter()
	{
	}

	public virtual void OnExit()
	{
	}

	public virtual void Update()
	{
	}

	public virtual void FixedUpdate()
	{
	}

	public virtual void LateUpdate()
	{
	}
}
