/*
 * Keeps named states in a dictionary and switches between them, calling OnExit on the outgoing
 * state and OnEnter on the incoming one. A change runs at once through ChangeState, or is deferred
 * by QueueChangeState. QueueChangeState holds one pending name, which a later call overwrites,
 * until AnyStateUpdate applies it. States must be added before any change names them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FSM : IFSM
{
	public FSM()
	{
		this.states = new Dictionary<string, IState>();
		this.queuedState = string.Empty;
		this.queuedAllowSelfTransition = false;
	}

	public string currentStateName
	{
		get
		{
			return (this.currentState != null) ? this.currentState.name : string.Empty;
		}
	}

	public string previousStateName
	{
		get
		{
			return (this.previousState != null) ? this.previousState.name : string.Empty;
		}
	}

	public string nextStateName
	{
		get
		{
			return (this.nextState != null) ? this.nextState.name : string.Empty;
		}
	}

	public string defaultStateName { get; set; }

	public bool AnyStateUpdate()
	{
		// Returns true only when a queued change was applied. The queue is cleared after
		// ChangeState returns, so a change queued from OnExit or OnEnter during that call is
		// dropped.
		if (this.queuedState != string.Empty)
		{
			this.ChangeState(this.queuedState, this.queuedAllowSelfTransition);
			this.queuedState = string.Empty;
			this.queuedAllowSelfTransition = false;
			return true;
		}
		return false;
	}

	public bool HasState(string stateName)
	{
		return this.states.ContainsKey(stateName);
	}

	public IState GetState(string stateName)
	{
		return (!this.HasState(stateName)) ? null : this.states[stateName];
	}

	public void QueueChangeState(string targetStateName, bool allowSelfTransition = false)
	{
		this.queuedState = targetStateName;
		this.queuedAllowSelfTransition = allowSelfTransition;
	}

	public void ChangeState(string targetStateName, bool allowSelfTransition = false)
	{
		// Entering the current state again is skipped unless allowed, except that names containing
		// "Hurt" or "Frozen" always re-enter: with current "Hurt", target "Hurt" and the flag
		// false, OnExit and OnEnter still run.
		if (this.currentState != null && this.currentState.name == targetStateName && !allowSelfTransition && !targetStateName.Contains("Hurt") && !targetStateName.Contains("Frozen"))
		{
			return;
		}
		if (!this.states.ContainsKey(targetStateName))
		{
			UnityEngine.Debug.Log(targetStateName + " not found!");
		}
		// nextState is set before OnExit and previousState before OnEnter, so the leaving state
		// can read nextStateName and the entering one previousStateName. A missing name is logged,
		// and this lookup then throws KeyNotFoundException.
		this.nextState = this.states[targetStateName];
		if (this.currentState != null)
		{
			this.currentState.OnExit();
		}
		this.previousState = this.currentState;
		this.currentState = this.nextState;
		this.nextState = null;
		this.currentState.OnEnter();
	}

	public void ReplaceState(IState newState)
	{
		if (!this.states.ContainsKey(newState.name))
		{
			throw new Exception("Attempt to replace state that is not alreadypresent in the FSM: " + newState.name);
		}
		this.states[newState.name] = newState;
	}

	public void AddState(IState newState)
	{
		this.states.Add(newState.name, newState);
	}

	public void PrintAllStates()
	{
		foreach (KeyValuePair<string, IState> keyValuePair in this.states)
		{
			UnityEngine.Debug.Log(string.Concat(new object[]
			{
				"** FSM.STATE: [",
				keyValuePair.Key,
				"] ** STATE.TYPE: [",
				keyValuePair.Value.GetType(),
				"] **"
			}));
		}
	}

	public IState currentState;

	public IState previousState;

	public IState nextState;

	private Dictionary<string, IState> states;

	public string queuedState;

	public bool queuedAllowSelfTransition;
}
