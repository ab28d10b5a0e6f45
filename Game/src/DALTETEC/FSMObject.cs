using System;
using System.Collections.Generic;

namespace DALTETEC.Core
{
    /// <summary>
    /// A struct, so a field needs no construction before AddState. Each callback gets the target
    /// and the seconds spent in the state, read from timeSource.
    /// </summary>
    public struct FSMObject<TData, TState>
    {
        private class Callbacks
        {
            public Action<TData, float> enter;
            public Action<TData, float> exec;
            public Action<TData, float> fixedExec;
            public Action<TData, float> exit;
        }

        public TData target;
        public TimeSource timeSource;

        private Dictionary<TState, Callbacks> states;
        private Callbacks current;
        private TState state;
        private float enterTime;

        /// <summary>
        /// Setting runs the old state's exit and the new state's enter, even when it is the same
        /// state.
        /// </summary>
        public TState State
        {
            get { return state; }
            set
            {
                if (current != null && current.exit != null)
                {
                    current.exit(target, TimeInState);
                }
                state = value;
                current = states[value];
                enterTime = timeSource.TotalTime;
                if (current.enter != null)
                {
                    current.enter(target, 0);
                }
            }
        }

        private float TimeInState
        {
            get { return timeSource.TotalTime - enterTime; }
        }

        public void AddState(TState state, Action<TData, float> enter, Action<TData, float> exec, Action<TData, float> fixedExec, Action<TData, float> exit)
        {
            if (states == null)
            {
                states = new Dictionary<TState, Callbacks>();
            }
            states[state] = new Callbacks { enter = enter, exec = exec, fixedExec = fixedExec, exit = exit };
        }

        public void Update()
        {
            if (current != null && current.exec != null)
            {
                current.exec(target, TimeInState);
            }
        }

        public void FixedUpdate()
        {
            if (current != null && current.fixedExec != null)
            {
                current.fixedExec(target, TimeInState);
            }
        }
    }
}
