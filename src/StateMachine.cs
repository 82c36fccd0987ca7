/*
 * Maps keys of type T to enter, update and exit actions and runs one state at a time. SetState
 * exits the old state before entering the new one, and Update runs only the current state's
 * update.
 */
using System.Collections.Generic;
using System;

public class StateMachine<T>
{
	class State
	{
		readonly Action _enterAct;
		readonly Action _updateAct;
		readonly Action _exitAct;

		public State( Action enterAct = null, Action updateAct = null, Action exitAct = null )
		{
			// Missing actions become empty lambdas, so the calls below need no null checks.
			_enterAct	= enterAct	?? (() => {});
			_updateAct	= updateAct	?? (() => {});
			_exitAct	= exitAct	?? (() => {});
		}

		public void Enter()
		{
			_enterAct();
		}

		public void Update()
		{
			_updateAct();
		}

		public void Exit()
		{
			_exitAct();
		}
	}

	State _currentState;
	T _currentStateKey;
	T _preStateKey;
	readonly Dictionary<T, State> _stateTable = new Dictionary<T, State>();

	public StateMachine()
	{

	}

	public void Add( T key, Action enterAct = null, Action updateAct = null, Action exitAct = null )
	{
		_stateTable.Add( key, new State( enterAct, updateAct, exitAct ) );
	}

	public void SetState( T key )
	{
		// An unknown key throws KeyNotFoundException; setting the current state again runs neither
		// exit nor enter.
		if ( _currentState == _stateTable[key] )
			return;

		if ( _currentState != null )
		{
			_preStateKey = _currentStateKey;
			_currentState.Exit();
		}

		_currentState		= _stateTable[key];
		_currentStateKey	= key;
		_currentState.Enter();
	}

	public void Update()
	{
		if ( _currentState == null )
			return;

		_currentState.Update();
	}

	// Current State 初期化
	public void Clear()
	{
		// The keys are kept, so GetPreState still returns the last previous key after clearing.
		_stateTable.Clear();
		_currentState = null;
	}

	public T GetCurrentState()
	{
		if ( _currentState == null )
			return default( T );
		
		return _currentStateKey;
	}

	public T GetPreState()
	{
		if ( _preStateKey == null )
			return default(T);

		return _preStateKey;
	}
}
