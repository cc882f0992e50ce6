using System;
using UnityEngine;

namespace GalvoNor
{
	/// <summary>
	/// One state of a FiniteStateMachine: its id (an enum value) and the handlers run on enter,
	/// exit, update and fixed update. A state is identified by the raw integer value of its id, so
	/// a state created with one enum type equals a value of another enum type with the same number
	/// (a phone's state arrives as a byte and must find the state created with the client enum).
	/// </summary>
	public class FSMState
	{
		#region Delegates

		public delegate void OnUpdateState();
		public delegate void OnFixedUpdateState();
		public delegate void OnEnterState(FSMState fromState);
		public delegate void OnExitState(FSMState toState);

		#endregion // Delegates

		#region Variables

		/// <summary>
		/// The enum value this state was created with.
		/// </summary>
		public readonly Enum name;

		public OnUpdateState onUpdateState;
		public OnFixedUpdateState onFixedUpdateState;
		public OnEnterState onEnterState;
		public OnExitState onExitState;

		private readonly int m_RawValue;
		private float m_EnterTime;

		#endregion // Variables

		#region Constructors

		public FSMState(Enum name, OnUpdateState onUpdate, OnEnterState onEnter, OnExitState onExit)
		{
			this.name = name;
			m_RawValue = ToRawValue(name);
			onUpdateState = onUpdate;
			onEnterState = onEnter;
			onExitState = onExit;
		}

		#endregion // Constructors

		#region Getters/Setters

		/// <summary>
		/// Seconds (scaled game time) since this state was last entered.
		/// </summary>
		public float stateTime
		{
			get { return Time.time - m_EnterTime; }
		}

		#endregion // Getters/Setters

		#region Methods

		/// <summary>
		/// The raw integer value of the state's enum id.
		/// </summary>
		public int GetStateRawValue()
		{
			return m_RawValue;
		}

		/// <summary>
		/// The raw integer value of any enum value, whatever its underlying type.
		/// </summary>
		public static int ToRawValue(Enum value)
		{
			return Convert.ToInt32(value);
		}

		/// <summary>
		/// Restarts the state's clock; called by the machine when it enters the state.
		/// </summary>
		internal void MarkEntered()
		{
			m_EnterTime = Time.time;
		}

		public override string ToString()
		{
			return name.ToString();
		}

		#endregion // Methods

		#region Equality

		/// <summary>
		/// A state equals another state or an enum value with the same raw value.
		/// </summary>
		public override bool Equals(object obj)
		{
			FSMState other = obj as FSMState;
			if (other != null)
			{
				return other.m_RawValue == m_RawValue;
			}

			Enum value = obj as Enum;
			if (value != null)
			{
				return ToRawValue(value) == m_RawValue;
			}

			return false;
		}

		public override int GetHashCode()
		{
			return m_RawValue;
		}

		/// <summary>
		/// Compares by raw value; a null state equals only a null value.
		/// </summary>
		public static bool operator ==(FSMState state, Enum value)
		{
			if (ReferenceEquals(state, null))
			{
				return ReferenceEquals(value, null);
			}
			if (ReferenceEquals(value, null))
			{
				return false;
			}
			return state.m_RawValue == ToRawValue(value);
		}

		public static bool operator !=(FSMState state, Enum value)
		{
			return !(state == value);
		}

		#endregion // Equality
	}
}
