using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GalvoNor
{
	/// <summary>
	/// A behaviour that is in one of the states it created. States are keyed by the raw integer
	/// value of their enum id, so a state can be asked for with a value of another enum type (or a
	/// byte-based enum from the network) that has the same number.
	/// Changing to the current state re-enters it (exit, then enter). A coroutine state's enter
	/// coroutine belongs to the state: it is stopped when the state is left or entered again.
	/// </summary>
	public class FiniteStateMachine : BaseGameObject
	{
		#region Variables

		private readonly Dictionary<int, FSMState> m_States = new Dictionary<int, FSMState>();
		private FSMState m_CurrentState;
		private Coroutine m_StateCoroutine;
		private int m_StateChanges;

		#endregion // Variables

		#region Getters/Setters

		/// <summary>
		/// The state the machine is in; null until the first ChangeState.
		/// </summary>
		public FSMState CurrentState
		{
			get { return m_CurrentState; }
		}

		/// <summary>
		/// Seconds since the current state was entered; 0 without a state.
		/// </summary>
		public float CurrentStateTime
		{
			get { return m_CurrentState != null ? m_CurrentState.stateTime : 0f; }
		}

		/// <summary>
		/// Same as CurrentStateTime.
		/// </summary>
		public float stateTime
		{
			get { return CurrentStateTime; }
		}

		#endregion // Getters/Setters

		#region Unity

		/// <summary>
		/// Runs the current state's update handler.
		/// </summary>
		protected virtual void Update()
		{
			if (m_CurrentState != null && m_CurrentState.onUpdateState != null)
			{
				m_CurrentState.onUpdateState();
			}
		}

		/// <summary>
		/// Runs the current state's fixed update handler.
		/// </summary>
		protected virtual void FixedUpdate()
		{
			if (m_CurrentState != null && m_CurrentState.onFixedUpdateState != null)
			{
				m_CurrentState.onFixedUpdateState();
			}
		}

		#endregion // Unity

		#region States

		/// <summary>
		/// Creates a state with the given handlers (any may be null). A state created again with
		/// the same raw value replaces the earlier one.
		/// </summary>
		public FSMState CreateState(Enum name, FSMState.OnUpdateState onUpdate = null, FSMState.OnEnterState onEnter = null, FSMState.OnExitState onExit = null)
		{
			FSMState state = new FSMState(name, onUpdate, onEnter, onExit);
			m_States[state.GetStateRawValue()] = state;
			return state;
		}

		/// <summary>
		/// Creates a state whose enter handler is a coroutine, started on this behaviour each time
		/// the state is entered.
		/// </summary>
		public FSMState CreateCoroutineState(Enum name, FSMState.OnUpdateState onUpdate = null, Func<FSMState, IEnumerator> onEnter = null, FSMState.OnExitState onExit = null)
		{
			FSMState.OnEnterState enter = null;
			if (onEnter != null)
			{
				enter = fromState =>
				{
					int changes = m_StateChanges;
					Coroutine coroutine = StartCoroutine(onEnter(fromState));
					// Kept only while the state it was started for is still the current one.
					if (changes == m_StateChanges)
					{
						m_StateCoroutine = coroutine;
					}
				};
			}
			return CreateState(name, onUpdate, enter, onExit);
		}

		public bool HasState(Enum name)
		{
			return !ReferenceEquals(name, null) && m_States.ContainsKey(FSMState.ToRawValue(name));
		}

		public bool HasState(FSMState state)
		{
			return !ReferenceEquals(state, null) && m_States.ContainsKey(state.GetStateRawValue());
		}

		public bool IsInState(Enum name)
		{
			return m_CurrentState != null && m_CurrentState == name;
		}

		/// <summary>
		/// Goes to the state with the raw value of the given enum value.
		/// </summary>
		public virtual void ChangeState(Enum newState)
		{
			if (ReferenceEquals(newState, null))
			{
				D.CoreError(name + ": ChangeState to a null state", this);
				return;
			}

			FSMState state;
			if (!m_States.TryGetValue(FSMState.ToRawValue(newState), out state))
			{
				D.CoreError(name + ": ChangeState to unknown state " + newState + " (" + FSMState.ToRawValue(newState) + ")", this);
				return;
			}

			EnterState(state);
		}

		/// <summary>
		/// Goes to this machine's state with the same raw value as the given state.
		/// </summary>
		public virtual void ChangeState(FSMState newState)
		{
			if (ReferenceEquals(newState, null))
			{
				D.CoreError(name + ": ChangeState to a null state", this);
				return;
			}

			FSMState state;
			if (!m_States.TryGetValue(newState.GetStateRawValue(), out state))
			{
				D.CoreError(name + ": ChangeState to unknown state " + newState + " (" + newState.GetStateRawValue() + ")", this);
				return;
			}

			EnterState(state);
		}

		/// <summary>
		/// Exits the current state and enters the next one, even when they are the same state. The
		/// current state is set before the enter handler runs, so a ChangeState made inside it wins.
		/// </summary>
		private void EnterState(FSMState nextState)
		{
			FSMState previousState = m_CurrentState;
			m_StateChanges++;
			if (m_StateCoroutine != null)
			{
				StopCoroutine(m_StateCoroutine);
				m_StateCoroutine = null;
			}
			if (previousState != null && previousState.onExitState != null)
			{
				previousState.onExitState(nextState);
			}

			m_CurrentState = nextState;
			nextState.MarkEntered();

			if (nextState.onEnterState != null)
			{
				nextState.onEnterState(previousState);
			}
		}

		#endregion // States
	}
}
