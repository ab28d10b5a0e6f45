/*
 * Models a major state plus a stack of minor steps: AddStep pushes a step, RemoveStep pops one,
 * and the current minor state is the top step. Equality and hashing look only at the major state
 * and the current step, not at the history, so two states reached by different paths compare
 * equal.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace StateManagement
{
	/// <summary>
	/// A major state and the minor steps taken inside it, oldest first; the last step is the
	/// current minor state.
	/// </summary>
	public class AppState
	{
		public const string STR_SEPARATOR = "/";

		private readonly List<string> minorStates = new List<string>();

		public State MajorState { get; private set; }

		public string MinorState
		{
			// Throws if RemoveStep has popped every step, so at least one step must stay.
			get { return minorStates[minorStates.Count - 1]; }
		}

		public AppState(State majorState, string minorState)
		{
			MajorState = majorState;
			minorStates.Add(minorState);
		}

		/// <summary>
		/// Parses "Major" or "Major/Minor", as StepDescription.ToString writes it.
		/// </summary>
		public AppState(string stateString)
		{
			// Only the first separator splits the string, so "X/a/b" gives major X and minor
			// "a/b"; with no separator the minor state is null. Enum.Parse throws on a name that
			// State doesn't have.
			int separator = stateString.IndexOf(STR_SEPARATOR, StringComparison.Ordinal);
			if (separator < 0)
			{
				MajorState = (State)Enum.Parse(typeof(State), stateString);
				minorStates.Add(null);
			}
			else
			{
				MajorState = (State)Enum.Parse(typeof(State), stateString.Substring(0, separator));
				minorStates.Add(stateString.Substring(separator + STR_SEPARATOR.Length));
			}
		}

		public void AddStep(string minorState)
		{
			minorStates.Add(minorState);
		}

		public void RemoveStep()
		{
			minorStates.RemoveAt(minorStates.Count - 1);
		}

		public StepDescription StepDescription()
		{
			return new StepDescription(MajorState, MinorState);
		}

		public int GetStepsCount()
		{
			return minorStates.Count;
		}

		public bool HasPreviousStep()
		{
			return minorStates.Count > 1;
		}

		public StepDescription PreviousStepDescription()
		{
			return PreviousStepDescription(1);
		}

		/// <summary>
		/// Step 0 is the current step, 1 the one before it.
		/// </summary>
		public StepDescription PreviousStepDescription(int step)
		{
			// Counts back from the end: with steps [a, b, c], step 1 gives b and step 2 gives a,
			// so step must be below GetStepsCount.
			return new StepDescription(MajorState, minorStates[minorStates.Count - 1 - step]);
		}

		public bool EqualsTo(State major, string minor)
		{
			return StepDescription().EqualsTo(new StepDescription(major, minor));
		}

		public bool EqualsTo(StepDescription step)
		{
			return StepDescription().EqualsTo(step);
		}

		public override bool Equals(object obj)
		{
			AppState other = obj as AppState;
			return other != null && EqualsTo(other.MajorState, other.MinorState);
		}

		public override int GetHashCode()
		{
			// Hashes the same current step that Equals compares, so equal states hash alike.
			return StepDescription().ToString().GetHashCode();
		}

		public string StringDump()
		{
			// Dumps the whole history: major M with steps [null, a, b] gives "M/a/b", because null
			// steps add no separator.
			StringBuilder output = new StringBuilder(MajorState.ToString());
			for (int i = 0; i < minorStates.Count; i++)
			{
				if (minorStates[i] != null)
				{
					output.Append(STR_SEPARATOR).Append(minorStates[i]);
				}
			}
			return output.ToString();
		}
	}
}
