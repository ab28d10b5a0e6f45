using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace StateManagement
{
	/// <summary>
	/// Keeps a history of app states (statesCronicles, last entry is current) plus an optional
	/// overriding state that shadows the last entry while set. Awake seeds one Undefined state, so
	/// the history is never empty and indexing Count - 1 is valid.
	/// </summary>
	public class AppStateManager : Manager<AppStateManager>
	{
		public interface IStateListener
		{
			void OnMajorStateChanged(State oldState, State newState);
			void OnMinorStateChanged(string oldStateName, string newStateName);
		}

		public interface IExtraStateListener
		{
			void OnExtraStateAdded(ExtraStateData extraStateData);
			void OnExtraStateRemoved(ExtraState extraState);
		}

		private class Parenthesis
		{
			public string name;
			public int stateIdx;
			public int stepIdx;

			public Parenthesis(int stateIdx, int stepIdx)
			{
				name = null;
				this.stateIdx = stateIdx;
				this.stepIdx = stepIdx;
			}

			public Parenthesis(string name, int stateIdx, int stepIdx)
			{
				this.name = name;
				this.stateIdx = stateIdx;
				this.stepIdx = stepIdx;
			}
		}

		List<IStateListener> allListeners;
		List<IExtraStateListener> allExtraStateListeners;
		List<AppState> statesCronicles;
		AppState overridingState;
		List<ExtraStateData> extraStates;
		List<Parenthesis> parenthesis;
		#region State listeners management
		public void Subscribe(IStateListener listener)
		{
			if (allListeners == null)
				allListeners = new List<IStateListener>();

			// Add callback only if not already present
			if (!allListeners.Contains(listener))
			{
				// Listeners are inserted at the front and invoked from the back, so they are
				// notified in the order they subscribed.
				allListeners.Insert(0, listener);
			}
		}

		public bool IsSubscribed(IStateListener listener)
		{
			if (allListeners == null)
				return false;
			return allListeners.Contains(listener);
		}

		public void Unsubscribe(IStateListener listener)
		{
			if (allListeners == null)
				return;

			if (allListeners.Contains(listener))
			{
				allListeners.Remove(listener);
			}
		}

		void InvokeMajorStateChanged(State oldState, State newState)
		{
			if (allListeners == null)
				return;

			// Iterating backwards lets a listener unsubscribe itself during the callback without
			// skipping the next one.
			for (int i = allListeners.Count - 1; i >= 0; i--)
			{
				allListeners[i].OnMajorStateChanged(oldState, newState);
			}
		}

		void InvokeMinorStateChanged(string oldStateName, string newStateName)
		{
			if (allListeners == null)
				return;

			for (int i = allListeners.Count - 1; i >= 0; i--)
			{
				allListeners[i].OnMinorStateChanged(oldStateName, newStateName);
			}
		}

		public void Subscribe(IExtraStateListener listener)
		{
			if (allExtraStateListeners == null)
				allExtraStateListeners = new List<IExtraStateListener>();

			// Add callback only if not already present
			if (!allExtraStateListeners.Contains(listener))
			{
				allExtraStateListeners.Insert(0, listener);
			}
		}

		public bool IsSubscribed(IExtraStateListener listener)
		{
			if (allExtraStateListeners == null)
				return false;
			return allExtraStateListeners.Contains(listener);
		}

		public void Unsubscribe(IExtraStateListener listener)
		{
			if (allExtraStateListeners == null)
				return;

			if (allExtraStateListeners.Contains(listener))
			{
				allExtraStateListeners.Remove(listener);
			}
		}

		void InvokeExtraStateAdded(ExtraStateData extraStateData)
		{
			if (allExtraStateListeners == null)
				return;

			// Backwards iteration for the same reason as the state listeners: removal during a
			// callback stays safe.
			for (int i = allExtraStateListeners.Count - 1; i >= 0; i--)
			{
				allExtraStateListeners[i].OnExtraStateAdded(extraStateData);
			}
		}

		void InvokeExtraStateRemoved(ExtraState extraState)
		{
			if (allExtraStateListeners == null)
				return;

			for (int i = allExtraStateListeners.Count - 1; i >= 0; i--)
			{
				allExtraStateListeners[i].OnExtraStateRemoved(extraState);
			}
		}
		#endregion

		public AppState CurrentState
		{
			get
			{
				if (overridingState != null)
					return overridingState;

				// Without an override this is the last history entry; it relies on Awake having
				// seeded the list.
				return statesCronicles[statesCronicles.Count - 1];
			}
		}

		public StepDescription CurrentStep
		{
			get
			{
				if (overridingState != null)
					return overridingState.StepDescription();

				return statesCronicles[statesCronicles.Count - 1].StepDescription();
			}
		}

		public State CurrentMajor
		{
			get
			{
				if (overridingState != null)
					return overridingState.MajorState;

				return statesCronicles[statesCronicles.Count - 1].MajorState;
			}
		}

		public string CurrentMinor
		{
			get
			{
				if (overridingState != null)
					return overridingState.MinorState;

				return statesCronicles[statesCronicles.Count - 1].MinorState;
			}
		}

		public void Awake()
		{
			base.Awake();

			overridingState = null;
			statesCronicles = new List<AppState>();
			// Seeding an Undefined state guarantees Count >= 1, which every accessor below relies
			// on.
			statesCronicles.Add(new AppState(State.Undefined, null));
			extraStates = new List<ExtraStateData>();
			parenthesis = new List<Parenthesis>();
		}

		/// <summary>
		/// Get the current application state.
		/// </summary>
		/// <returns>The most recent state sequence. This is represented by an AppState object. It has the following properties:
		/// <list type="number">
		/// <item>
		/// <description>MajorState: the major state when the application has changed state (enter in one menu, etc).</description>
		/// </item> 
		/// <item>
		/// <description>MinorState: the state inside a major state for a more detailed description. For example, a major state <i>RESULT</i> may have
		/// a minor state <i>WEDGE_SPINNING</i>, <i>STARS_COUNTING</i>, or when the result has to be shown to continue, something like <i>WAITING_USER_INTERACTION_TIMER_For_SHOW_PRIZE</i>.
		/// </description>
		/// </item>
		/// </list>
		/// </returns>
		public AppState GetState(bool ignoreOverrides = false)
		{
			if (overridingState != null && !ignoreOverrides)
				return overridingState;

			return statesCronicles[statesCronicles.Count - 1];
		}

		/// <summary>
		/// Has the state previous state?
		/// </summary>
		/// <returns>True if the state has a previous state.</returns>
		public bool HasPreviousMajorState(bool ignoreOverrides = false)
		{
			// With an override active, the whole history counts as "previous", so one entry is
			// enough; otherwise the current entry does not count and two are needed.
			if (overridingState != null && !ignoreOverrides)
				return statesCronicles.Count >= 1;

			return statesCronicles.Count >= 2;
		}

		public int GetOlderMajorStateIdx(bool ignoreOverrides = false)
		{
			// Returns a non-positive distance reaching the oldest entry, for use with
			// GetPreviousMajorState(int). With 3 entries and no override this is -2; with an
			// override it is -3 because the override is distance 0.
			if (overridingState != null && !ignoreOverrides)
				return -statesCronicles.Count;

			return -statesCronicles.Count + 1;
		}

		/// <summary>
		/// Get the previous major state. The major state with always this name: when the application passes throug a major state, to 
		/// react to it actions or new views are shown. After a major state can appear a lot or little of minor states for that major.
		/// </summary>
		/// <returns>The previous state.</returns>
		public AppState GetPreviousMajorState(bool ignoreOverrides = false)
		{
			// With an override, the previous state is the top of the history rather than the one
			// below it.
			if (overridingState != null && !ignoreOverrides)
				return statesCronicles[statesCronicles.Count - 1];

			// check if exists at least one state
			if (statesCronicles.Count >= 2)
				return statesCronicles[statesCronicles.Count - 2];

			return null;
		}

		/// <summary>
		/// Get the major state previous to the state passed as state distance.
		/// </summary>
		/// <returns>The previous state.</returns>
		public AppState GetPreviousMajorState(int stateDistance, bool ignoreOverrides = false)
		{
			// oncstraint positive/nevative distance
			if (stateDistance > 0)
				stateDistance = -stateDistance;

			if (overridingState != null && !ignoreOverrides)
			{
				if (stateDistance == 0)
					return overridingState;
				// The override uses up distance 0, so shifting by one makes -1 land on the top
				// history entry.
				stateDistance++;
			}
			// check if exists at least one state
			if (stateDistance > -statesCronicles.Count)
				return statesCronicles[statesCronicles.Count - 1 + stateDistance];

			return null;
		}

		public StepDescription GetStep(bool ignoreOverrides = false)
		{
			if (overridingState != null && !ignoreOverrides)
				return overridingState.StepDescription();

			return statesCronicles[statesCronicles.Count - 1].StepDescription();
		}

		public bool HasPreviousStep(bool ignoreOverrides = false)
		{
			// Count >= 1 always holds after Awake, so with an override this is always true.
			if (overridingState != null && !ignoreOverrides)
				return overridingState.HasPreviousStep() || statesCronicles.Count >= 1;

			return statesCronicles[statesCronicles.Count - 1].HasPreviousStep() || statesCronicles.Count >= 2;
		}

		public StepDescription GetPreviousStep(bool ignoreOverrides = false)
		{
			if (overridingState != null && !ignoreOverrides)
			{
				if (overridingState.HasPreviousStep())
					return overridingState.PreviousStepDescription();

				if (statesCronicles.Count >= 1)
				{
					return statesCronicles[statesCronicles.Count - 1].StepDescription();
				}
				// Returns a default StepDescription (Undefined or default major, null minor)
				// rather than null, since the struct cannot be null.
				return new StepDescription();
			}

			if (statesCronicles[statesCronicles.Count - 1].HasPreviousStep())
				return statesCronicles[statesCronicles.Count - 1].PreviousStepDescription();

			if (statesCronicles.Count >= 2)
			{
				return statesCronicles[statesCronicles.Count - 2].StepDescription();
			}

			return new StepDescription();
		}

		public StepDescription GetPreviousStep(int step, bool ignoreOverrides = false)
		{
			// Step 0 means the current step and always respects overrides, whatever
			// ignoreOverrides says.
			if (step == 0)
				return GetStep();
			else if (step < 0)
				step = -step;

			if (overridingState != null && !ignoreOverrides)
			{
				// Walks the steps from newest to oldest, subtracting each state's step count until
				// the offset falls inside one. With an override of 2 steps, step 3 becomes offset
				// 1 in the top history state.
				if (step < overridingState.GetStepsCount())
					return overridingState.PreviousStepDescription(step);

				step -= overridingState.GetStepsCount();
			}

			for (int i = statesCronicles.Count - 1; i >= 0; i--)
			{
				if (step < statesCronicles[i].GetStepsCount())
					return statesCronicles[i].PreviousStepDescription(step);

				step -= statesCronicles[i].GetStepsCount();
			}

			// An offset past the whole history yields a default description instead of throwing.
			return new StepDescription();
		}

		/// <summary>
		/// Is the passed state the current state?
		/// </summary>
		/// <returns><c>true</c>, if the passed state is in the current state, <c>false</c> otherwise.</returns>
		/// <param name="state">The state to check</param>
		public bool IsInState(AppState state, bool ignoreOverrides = false)
		{
			if (overridingState != null && !ignoreOverrides)
				return overridingState.Equals(state);

			return statesCronicles[statesCronicles.Count - 1].Equals(state);
		}

		/// <summary>
		/// Checks if is in major state.
		/// </summary>
		/// <returns>true</c> if the passed state is in the current state, <c>false</c> otherwise.</returns>
		/// <param name="state">The state to check.</param>
		public bool IsInMajorState(AppState state, bool ignoreOverrides = false)
		{
			if (overridingState != null && !ignoreOverrides)
				return overridingState.MajorState == state.MajorState;

			return statesCronicles[statesCronicles.Count - 1].MajorState == state.MajorState;
		}

		public bool WasInState(AppState state, bool ignoreOverrides = false)
		{
			if (!HasPreviousStep(ignoreOverrides))
				return false;

			return state.EqualsTo(GetPreviousStep(ignoreOverrides));
		}

		public bool WasInMajorState(AppState state, bool ignoreOverrides = false)
		{
			if (!HasPreviousMajorState(ignoreOverrides))
				return false;

			// Safe to dereference: HasPreviousMajorState guarantees GetPreviousMajorState returns
			// an entry.
			return GetPreviousMajorState(ignoreOverrides).MajorState == state.MajorState;
		}

		public bool WasInStep(StepDescription state, bool ignoreOverrides = false)
		{
			if (!HasPreviousStep(ignoreOverrides))
				return false;

			return state.EqualsTo(GetPreviousStep(ignoreOverrides));
		}

		public bool WasInStep(State major, string minor, bool ignoreOverrides = false)
		{
			if (!HasPreviousStep(ignoreOverrides))
				return false;

			return GetPreviousStep(ignoreOverrides).EqualsTo(new StepDescription(major, minor));
		}

		/// <summary>
		/// Checks if is in major state.
		/// </summary>
		/// <returns>true</c> if the passed state is in the current state, <c>false</c> otherwise.</returns>
		/// <param name="state">The state to check.</param>
		public bool IsInMajorState(State major, bool ignoreOverrides = false)
		{
			if (overridingState != null && !ignoreOverrides)
				return overridingState.MajorState == major;

			return statesCronicles[statesCronicles.Count - 1].MajorState == major;
		}

		public bool IsInStep(State major, string minor, bool ignoreOverrides = false)
		{
			if (overridingState != null && !ignoreOverrides)
				return overridingState.EqualsTo(major, minor);

			return statesCronicles[statesCronicles.Count - 1].EqualsTo(major, minor);
		}

		public bool WasInMajorState(State major, bool ignoreOverrides = false)
		{
			if (!HasPreviousMajorState(ignoreOverrides))
				return false;

			return GetPreviousMajorState(ignoreOverrides).MajorState == major;
		}

		/// <summary>
		/// Is the passed state the current state?
		/// </summary>
		/// <returns><c>true</c>, if the passed state is in the current state, <c>false</c> otherwise.</returns>
		/// <param name="state">The state to check as a string with the format shown in State constructor with a string</param>
		public bool IsInState(string stateString, bool ignoreOverrides = false)
		{
			if (overridingState != null && !ignoreOverrides)
				return overridingState.Equals(new AppState(stateString));

			return statesCronicles[statesCronicles.Count - 1].Equals(new AppState(stateString));
		}

		public bool IsInMinorState(string minor, bool ignoreOverrides = false)
		{
			if (overridingState != null && !ignoreOverrides)
				return overridingState.EqualsTo(overridingState.MajorState, minor);

			// Compares the minor against the current major, so only the minor name decides the
			// result.
			return statesCronicles[statesCronicles.Count - 1].EqualsTo(statesCronicles[statesCronicles.Count - 1].MajorState, minor);
		}

		public bool WasInMinorState(string minor, bool ignoreOverrides = false)
		{
			if (!HasPreviousStep(ignoreOverrides))
				return false;

			string previousStepMinor = GetPreviousStep(ignoreOverrides).minor;

			// Two null minors count as equal, so a step with no minor matches a null query.
			if (previousStepMinor == null && minor == null)
				return true;

			if (previousStepMinor != null && minor != null)
				return previousStepMinor.Equals(minor);

			return false;
		}

		public bool HasExtraStates()
		{
			return extraStates.Count > 0;
		}

		public int GetExtraStatesNumber()
		{
			return extraStates.Count;
		}

		public ExtraStateData GetExtraState()
		{
			if (extraStates.Count > 0)
				return extraStates[0];

			return null;
		}

		public ExtraStateData GetExtraState(int idx)
		{
			if (idx >= 0 && extraStates.Count > idx)
				return extraStates[idx];

			return null;
		}

		public List<ExtraStateData> GetAllExtraStates()
		{
			// Returns the live list, not a copy; callers that modify it change the manager's
			// state.
			return extraStates;
		}

		/// <summary>
		/// Retreive the first extra state of type passed of null if it's not found
		/// </summary>
		/// <returns>ExtraState of the type searched or <c>null</c> if not found</returns>
		/// <param name="extraState">Extra state to find</param>
		public ExtraStateData GetExtraStateOfType(ExtraState extraState)
		{
			for (int i = 0; i < extraStates.Count; i++)
			{
				if (extraStates[i].extraState == extraState)
					return extraStates[i];
			}

			return null;
		}

		public string StringDump(int maxStates = 0)
		{
			StringBuilder output = new StringBuilder();
			int minIndex;

			// A maxStates of zero or less dumps the full history; otherwise only the newest
			// maxStates entries.
			if (maxStates <= 0)
				minIndex = 0;
			else
				minIndex = Math.Max(0, statesCronicles.Count - maxStates);

			for (int i = minIndex; i < statesCronicles.Count; i++)
			{
				// The separator goes before every entry except index 0, so a trimmed dump starts
				// with "; --> ".
				if (i > 0)
					output.Append("; --> ");

				output.Append(statesCronicles[i].StringDump());
			}

			// The override is appended straight after the last entry, with no separator.
			if (overridingState != null)
				output.Append(overridingState.StringDump());

			return output.ToString();
		}

		public void ChangeState(State majorState, string minorState = null)
		{
			AppState oldState = CurrentState;
			statesCronicles.Add(new AppState(majorState, minorState));
			NotifyChange(oldState.StepDescription(), CurrentStep);
		}

		public void ChangeMinorState(string minorState = null)
		{
			StepDescription oldStep = CurrentStep;
			CurrentState.AddStep(minorState);
			InvokeMinorStateChanged(oldStep.minor, minorState);
		}

		public void Back(bool canGoBackToMajorState = true, bool ignoreOverrides = false, bool canExitOverrideState = false)
		{
			StepDescription oldStep = CurrentStep;

			if (overridingState != null && !ignoreOverrides)
			{
				if (overridingState.HasPreviousStep())
					overridingState.RemoveStep();
				else if (canExitOverrideState)
					overridingState = null;
			}
			else
			{
				AppState topState = statesCronicles[statesCronicles.Count - 1];
				if (topState.HasPreviousStep())
					topState.RemoveStep();
				else if (canGoBackToMajorState && statesCronicles.Count >= 2)
					statesCronicles.RemoveAt(statesCronicles.Count - 1);
			}

			NotifyChange(oldStep, CurrentStep);
		}

		public void SetOverridingState(State majorState, string minorState = null)
		{
			StepDescription oldStep = CurrentStep;
			overridingState = new AppState(majorState, minorState);
			NotifyChange(oldStep, CurrentStep);
		}

		public void RemoveOverridingState()
		{
			if (overridingState == null)
				return;

			StepDescription oldStep = CurrentStep;
			overridingState = null;
			NotifyChange(oldStep, CurrentStep);
		}

		public AppStateManager OpenParenthesis()
		{
			return OpenParenthesis(null);
		}

		public AppStateManager CloseParenthesis()
		{
			if (parenthesis.Count > 0)
				CloseParenthesisAt(parenthesis.Count - 1);
			return this;
		}

		public AppStateManager OpenParenthesis(string name, bool onlyIfNotAlreadyPresent = false)
		{
			if (onlyIfNotAlreadyPresent && parenthesis.Exists(p => p.name == name))
				return this;

			AppState topState = statesCronicles[statesCronicles.Count - 1];
			parenthesis.Add(new Parenthesis(name, statesCronicles.Count - 1, topState.GetStepsCount() - 1));
			return this;
		}

		public AppStateManager CloseParenthesis(string name)
		{
			int idx = parenthesis.FindLastIndex(p => p.name == name);
			if (idx >= 0)
				CloseParenthesisAt(idx);
			return this;
		}

		public AppStateManager RemoveParenthesis()
		{
			if (parenthesis.Count > 0)
				parenthesis.RemoveAt(parenthesis.Count - 1);
			return this;
		}

		public AppStateManager RemoveParenthesis(string name)
		{
			int idx = parenthesis.FindLastIndex(p => p.name == name);
			if (idx >= 0)
				parenthesis.RemoveAt(idx);
			return this;
		}

		public AppStateManager ClearParenthesis()
		{
			parenthesis.Clear();
			return this;
		}

		/// <summary>
		/// Goes back to the state and step that were current when the parenthesis opened, dropping
		/// it and every parenthesis opened after it.
		/// </summary>
		void CloseParenthesisAt(int idx)
		{
			Parenthesis closing = parenthesis[idx];
			parenthesis.RemoveRange(idx, parenthesis.Count - idx);

			StepDescription oldStep = CurrentStep;
			if (closing.stateIdx < statesCronicles.Count - 1)
				statesCronicles.RemoveRange(closing.stateIdx + 1, statesCronicles.Count - closing.stateIdx - 1);

			AppState topState = statesCronicles[statesCronicles.Count - 1];
			while (topState.GetStepsCount() - 1 > closing.stepIdx)
				topState.RemoveStep();

			NotifyChange(oldStep, CurrentStep);
		}

		void NotifyChange(StepDescription oldStep, StepDescription newStep)
		{
			if (oldStep.major != newStep.major)
				InvokeMajorStateChanged(oldStep.major, newStep.major);
			else if (!oldStep.EqualsTo(newStep))
				InvokeMinorStateChanged(oldStep.minor, newStep.minor);
		}

		public void AddExtraState(ExtraState extraState)
		{
			ExtraStateData extraStateData = new ExtraStateData(extraState);
			extraStates.Add(extraStateData);
			InvokeExtraStateAdded(extraStateData);
		}

		public void RemoveExtraState(ExtraState extraState)
		{
			ExtraStateData extraStateData = GetExtraStateOfType(extraState);
			if (extraStateData == null)
				return;

			extraStates.Remove(extraStateData);
			InvokeExtraStateRemoved(extraState);
		}

		public void ClearHistory()
		{
			statesCronicles.RemoveRange(0, statesCronicles.Count - 1);
			parenthesis.Clear();
		}
	}

	public class ExtraStateData
	{
		public ExtraState extraState;

		public ExtraStateData(ExtraState extraState)
		{
			this.extraState = extraState;
		}
	}

	/// <summary>
	/// A major state and an optional minor name. A null minor is a distinct value that only equals
	/// another null minor.
	/// </summary>
	public struct StepDescription
	{
		public State major;
		public string minor;

		public StepDescription(State major, string minor = null)
		{
			this.major = major;
			this.minor = minor;
		}

		public bool EqualsTo(StepDescription other)
		{
			if (major != other.major)
				return false;

			if (minor == null && other.minor == null)
				return true;

			// The null check comes first because Equals cannot be called on a null minor; a null
			// minor against a non-null one is unequal.
			return minor != null && minor.Equals(other.minor);
		}

		public override string ToString()
		{
			if (minor != null)
				return major.ToString() + AppState.STR_SEPARATOR + minor;

			return major.ToString();
		}
	}
}
