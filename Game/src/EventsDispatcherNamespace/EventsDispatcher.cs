/*
 * A name-keyed event bus reached through a lazily created singleton, with overloads for zero to
 * three arguments. An event is identified by its name together with its concrete class, so one
 * name used with different argument types or counts gives separate events. Subscribe adds a
 * listener to a standard event whose delegate starts as a no-op, and Invoke calls that chain. When
 * Invoke finds no standard event, it instead stores a pending event holding the arguments, and
 * each later Subscribe with the same name and types calls the new listener with those values at
 * once. Pending events are only ever added, so they replay to every later subscriber.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace EventsDispatcherNamespace
{
    // ---------------------------------------------------------------------------------------------
    //  Extension Class -----------------------------------------------------------------------------------------------------
    // ---------------------------------------------------------------------------------------------
    public static class EventsDispatcherExtensions
    {
        /// <summary>
        /// Every event's delegate is seeded with a no-op lambda, so more than one entry in the
        /// invocation list means at least one real listener.
        /// </summary>
        public static bool HasListeners(this Delegate _delegate)
        {
            return _delegate.GetInvocationList().Count() > 1;
        }
    }

    // ---------------------------------------------------------------------------------------------
    //  Event Dispatcher Class -----------------------------------------------------------------------------------------------------
    // ---------------------------------------------------------------------------------------------
    public class EventsDispatcher
    {
        /// <summary>
        /// Created by the first Get call; the constructor is public, so other instances with their
        /// own separate lists can also be made.
        /// </summary>
        private static EventsDispatcher Instance;
        /// <summary>
        /// Events with live listeners; an entry is dropped once unsubscribing leaves only the no-op
        /// seed.
        /// </summary>
        private List<MyEventBase> standardEvents;
        /// <summary>
        /// Invocations that found no standard event, kept with their arguments; nothing here
        /// removes them, so each stays for the instance's lifetime.
        /// </summary>
        private List<MyEventBase> pendingEvents;

        // ---------------------------------------------------------------------------
        #region Classes
        // ---------------------------------------------------------------------------
        public enum EventType { Standard, Pending }
        
        /// <summary>
        /// Wraps one stored argument of a pending event together with its type.
        /// </summary>
        public class PendingEventGenericParameter<T>
        {
            public T value;
            public Type type;

            public PendingEventGenericParameter(T _value)
            {
                value = _value;
                // Records the generic argument, not the runtime type of value, so the match checks
                // compare the types declared at Invoke with those declared at Subscribe.
                type = typeof(T);
            }
        }
        public class MyEventBase { public string name; }
        // ------------
        public class MyEvent : MyEventBase
        {
            public Action method;

            public MyEvent()
            {
                // The no-op seed keeps method non-null, so GetInvocationList and += work on a
                // fresh event; HasListeners discounts it.
                method = () => { };
            }
        }
        public class MyEvent<A> : MyEventBase
        {
            public Action<A> method;

            public MyEvent()
            {
                method = (_value) => { };
            }
        }
        public class MyEvent<A, B> : MyEventBase
        {
            public Action<A, B> method;

            public MyEvent()
            {
                method = (_value1, _value2) => { };
            }
        }
        public class MyEvent<A, B, C> : MyEventBase
        {
            public Action<A, B, C> method;

            public MyEvent()
            {
                method = (_value1, _value2, _value3) => { };
            }
        }
        // ------------
        public class MyPendingEvent : MyEventBase
        {
            public MyPendingEvent(string _name)
            {
                name = _name;
            }
        }
        public class MyPendingEvent<A> : MyEventBase
        {
            public PendingEventGenericParameter<A> firstParameter;

            public MyPendingEvent(string _name, A _value)
            {
                name = _name;
                firstParameter = new PendingEventGenericParameter<A>(_value);
            }
        }
        public class MyPendingEvent<A,B> : MyEventBase
        {
            public PendingEventGenericParameter<A> firstParameter;
            public PendingEventGenericParameter<B> secondParameter;

            public MyPendingEvent(string _name, A _firstValue, B _secondValue)
            {
                name = _name;
                firstParameter = new PendingEventGenericParameter<A>(_firstValue);
                secondParameter = new PendingEventGenericParameter<B>(_secondValue);
            }
        }
        public class MyPendingEvent<A, B, C> : MyEventBase
        {
            public PendingEventGenericParameter<A> firstParameter;
            public PendingEventGenericParameter<B> secondParameter;
            public PendingEventGenericParameter<C> thirdParameter;

            public MyPendingEvent(string _name, A _firstValue, B _secondValue, C _thirdValue)
            {
                name = _name;
                firstParameter = new PendingEventGenericParameter<A>(_firstValue);
                secondParameter = new PendingEventGenericParameter<B>(_secondValue);
                thirdParameter = new PendingEventGenericParameter<C>(_thirdValue);
            }
        }
        #endregion

        /// <summary>
        /// Lets GetEvent search either list by EventType; it holds the same list objects as the two
        /// fields, so additions and removals through the fields are seen here.
        /// </summary>
        private Dictionary<EventType, List<MyEventBase>> listByEventTypeDictionary;

        public EventsDispatcher()
        {
            standardEvents = new List<MyEventBase>();
            pendingEvents = new List<MyEventBase>();
            listByEventTypeDictionary = new Dictionary<EventType, List<MyEventBase>>();

            listByEventTypeDictionary.Add(EventType.Standard, standardEvents);
            listByEventTypeDictionary.Add(EventType.Pending, pendingEvents);
        }

        /// <summary>
        /// Get the singleton instance of this class.
        /// </summary>
        /// <returns>The Singleton Instance</returns>
        public static EventsDispatcher Get()
        {
            if (Instance == null)
            {
                Instance = new EventsDispatcher();
            }

            return Instance;
        }

        private T CreateEvent<T>(string _name) where T : MyEventBase, new()
        {
            // Adds only to standardEvents; pending events are built with their own constructors in
            // Invoke and added there.
            T newEvent = new T();
            newEvent.name = _name;
            standardEvents.Add (newEvent);

            return newEvent;
        }
        /// <summary>
        /// Returns the first entry with that name whose class is T, or null if there is none.
        /// </summary>
        private T GetEvent<T>(string _name, EventType _type = EventType.Standard) where T : MyEventBase
        {
            // Matches exact name and runtime class, so MyEvent<int> and MyEvent<string> with the
            // same name are different entries; the first match in list order wins.
            MyEventBase eventBase = listByEventTypeDictionary[_type].Find(customEvent => customEvent.name.Equals(_name) && customEvent is T);
            return eventBase as T;
        }
        /// <summary>
        /// Matches by target instance (null for static methods) and method name.
        /// </summary>
        private static bool ListenerAlreadyExists(IEnumerable<Delegate> _delegates, object _target, string _name)
        {
            // Compares target and method name only, so two delegates to same-named methods on the
            // same target count as one listener; for static methods both targets are null and
            // object.Equals treats them as equal.
            return _delegates.Any(function => object.Equals(function.Target, _target) && function.Method.Name.Equals(_name));
        }

        #region Interface Subscribe

        public void Subscribe(string _name, Action _listener)
        {
            // First check if exists an event with the same name
            MyEvent myEvent = GetEvent<MyEvent>(_name); 

            // if doesn't exist, we create an event structure.
            if (myEvent == null)
            {
                myEvent = CreateEvent<MyEvent> (_name);
            }

            // Stays null unless a stored pending event with this name is found.
            MyPendingEvent myPendingEvent = null;
            // The replay runs before the duplicate check, so subscribing the same listener twice
            // calls it twice for a pending event but adds it to the chain once. Example:
            // Invoke("Ready") with no subscribers stores a pending event; Subscribe("Ready", f)
            // then calls f at once and adds it.
            if (PendingEventMatchIsValid(_name, ref myPendingEvent))
            {
                _listener();
            }

            // Look for the same target and method name.
            if (ListenerAlreadyExists(myEvent.method.GetInvocationList(), _listener.Target, _listener.Method.Name))
            {
                return;
            }

            // We're ready to add the new method
            myEvent.method += _listener;
        }
        public void Unsubscribe(string _name, Action _listener)
        {
            // First check if exists an event with the same name
            MyEvent myEvent = GetEvent<MyEvent>(_name, EventType.Standard);
            if (myEvent == null)
            {
                return;
            }

            // Look for the same target and method name.
            if (!ListenerAlreadyExists(myEvent.method.GetInvocationList(), _listener.Target, _listener.Method.Name))
            {
                return;
            }

            // -= removes the last occurrence of an equal delegate from the chain.
            myEvent.method -= _listener;
            // If only the no-op remains the entry is removed, so the next Invoke under this name
            // takes the pending path instead.
            if (!myEvent.method.HasListeners())
            {
                standardEvents.Remove(myEvent);
            }
        }
        public void Invoke(string _name)
        {
            // First check if exists an event with the same name
            MyEvent myEvent = GetEvent<MyEvent>(_name, EventType.Standard);
            // The call is kept as a pending event unless one with this name is already stored; in
            // that case the new one is discarded and the first stays.
            if (myEvent==null) // pending event
            {
                MyPendingEvent myPendingEvent = new MyPendingEvent(_name);
                if (!PendingEventMatchIsValid(_name, ref myPendingEvent))
                {
                    pendingEvents.Add(myPendingEvent);
                }
                return;
            }

            // Reached only by an entry left with just the no-op; such a call is neither delivered
            // nor stored.
            if (!myEvent.method.HasListeners())
            {
                return;
            }

            // Runs the chain in subscription order, starting with the no-op seed.
            myEvent.method();
        }
        /// <summary>
        /// Leaves the ref argument untouched on a miss, so Invoke keeps its freshly built event to
        /// store and Subscribe keeps null.
        /// </summary>
        private bool PendingEventMatchIsValid(string _name, ref MyPendingEvent _myPendingEvent)
        {
            MyPendingEvent myPendingEvent = GetEvent<MyPendingEvent>(_name, EventType.Pending);

            // The typed lookup already matched the class, and this class has no arguments, so
            // existence alone decides.
            bool matchIsValid = myPendingEvent != null;

            if(matchIsValid)
            {
                _myPendingEvent = myPendingEvent;
            }
            return matchIsValid;
        }
        #endregion

        #region Interface Subscribe Parametric
        public void Subscribe<A>(string _name, Action<A> _listener)
        {
            // First check if exists an event with the same name
            MyEvent<A> myEvent = GetEvent<MyEvent<A>>(_name, EventType.Standard);

            // if doesn't exist, we create an event structure.
            if (myEvent == null)
            {
                myEvent = CreateEvent<MyEvent<A>>(_name);
            }

            MyPendingEvent<A> myPendingEvent = null;
            // Finds only a pending event stored by Invoke<A> with this name; one stored with
            // another type or arity is a different class and is skipped.
            if (PendingEventMatchIsValid(_name,ref myPendingEvent))
            {
                // Replays the first stored value to the new listener, not the latest one.
                _listener(myPendingEvent.firstParameter.value);
            }

            // Look for the same target and method name.
            if (ListenerAlreadyExists(myEvent.method.GetInvocationList(), _listener.Target, _listener.Method.Name))
            {
                return;
            }

            // We're ready to add the new method
            myEvent.method += _listener;
        }
        public void Unsubscribe<A>(string _name, Action<A> _listener)
        {
            // First check if exists an event with the same name
            MyEvent<A> myEvent = GetEvent<MyEvent<A>>(_name, EventType.Standard);
            if (myEvent == null)
            {
                return;
            }

            // Look for the same target and method name.
            if (!ListenerAlreadyExists(myEvent.method.GetInvocationList(), _listener.Target, _listener.Method.Name))
            {
                return;
            }

            myEvent.method -= _listener;
            if (!myEvent.method.HasListeners())
            {
                standardEvents.Remove(myEvent);
            }
        }
        public void Invoke<A>(string _name, A _value)
        {
            // First check if exists an event with the same name
            MyEvent<A> myEvent = GetEvent<MyEvent<A>>(_name, EventType.Standard);
            if (myEvent == null) // pending event
            {
                MyPendingEvent<A> myPendingEvent = new MyPendingEvent<A>(_name, _value);
                // Example: Invoke<int>("Score", 5) and then Invoke<int>("Score", 7) with no
                // subscribers store only 5; a later Subscribe<int>("Score", f) calls f(5).
                if (!PendingEventMatchIsValid(_name, ref myPendingEvent))
                {
                    pendingEvents.Add(myPendingEvent);
                }
                return;
            }

            // An event whose chain is only the no-op neither delivers nor stores the value.
            if(!myEvent.method.HasListeners())
            {
                return;
            }

            myEvent.method(_value);
        }
        private bool PendingEventMatchIsValid<A>(string _name, ref MyPendingEvent<A> _myPendingEvent)
        {
            MyPendingEvent<A> myPendingEvent = GetEvent<MyPendingEvent<A>>(_name, EventType.Pending);

            // A stored event of other generic types is skipped by the typed lookup, so this type
            // check matches once one is found.
            bool matchIsValid = myPendingEvent != null && myPendingEvent.firstParameter.type == typeof(A);

            if (matchIsValid)
            {
                _myPendingEvent = myPendingEvent;
            }
            return matchIsValid;
        }
        #endregion

        #region Interface Subscribe Parametric Double
        public void Subscribe<A, B>(string _name, Action<A,B> _listener)
        {
            // First check if exists an event with the same name
            MyEvent<A,B> eventStructure = GetEvent<MyEvent<A,B>>(_name, EventType.Standard);

            // if doesn't exist, we create an event structure.
            if (eventStructure == null)
            {
                eventStructure = CreateEvent<MyEvent<A,B>>(_name);
            }

            MyPendingEvent<A,B> myPendingEvent = null;
            // Same replay-then-deduplicate order as the other overloads: the stored pair is
            // delivered even to a listener that is already in the chain.
            if (PendingEventMatchIsValid(_name, ref myPendingEvent))
            {
                // Delivers both stored values in the order they were given to Invoke.
                _listener(myPendingEvent.firstParameter.value, myPendingEvent.secondParameter.value);
            }

            // Look for the same target and method name.
            bool isSameListener = ListenerAlreadyExists(eventStructure.method.GetInvocationList(), _listener.Target, _listener.Method.Name);

            if (isSameListener)
            {
                return;
            }

            // We're ready to add the new method
            eventStructure.method += _listener;
        }
        public void Unsubscribe<A,B>(string _name, Action<A,B> _listener)
        {
            // First check if exists an event with the same name
            MyEvent<A,B> myEvent = GetEvent<MyEvent<A,B>>(_name, EventType.Standard);
            if (myEvent == null)
            {
                return;
            }

            // Look for the same target and method name.
            if (!ListenerAlreadyExists (myEvent.method.GetInvocationList(), _listener.Target, _listener.Method.Name))
            {
                return;
            }

            myEvent.method -= _listener;
            // Dropping the emptied entry lets a later Subscribe create a fresh one and makes a
            // later Invoke become pending.
            if (!myEvent.method.HasListeners())
            {
                standardEvents.Remove(myEvent);
            }
        }
        public void Invoke<A,B>(string _name, A _value1, B _value2)
        {
            // First check if exists an event with the same name
            MyEvent<A,B> myEvent = GetEvent<MyEvent<A,B>>(_name, EventType.Standard);
            if (myEvent == null) // pending event
            {
                MyPendingEvent<A,B> myPendingEvent = new MyPendingEvent<A,B>(_name, _value1, _value2);
                // An existing pending event for this name and these types wins, and these two
                // values are discarded.
                if (!PendingEventMatchIsValid(_name, ref myPendingEvent))
                {
                    pendingEvents.Add(myPendingEvent);
                }
                return;
            }

            if (!myEvent.method.HasListeners())
            {
                return;
            }

            // Each listener receives the same pair; one that throws stops the listeners after it.
            myEvent.method(_value1, _value2);
        }
        private bool PendingEventMatchIsValid<A,B> (string _name, ref MyPendingEvent<A,B> _myPendingEvent)
        {
            MyPendingEvent<A,B> myPendingEvent = GetEvent<MyPendingEvent<A,B>>(_name, EventType.Pending);

            // Each recorded parameter type must equal the matching type argument, in position.
            bool matchIsValid = myPendingEvent != null && myPendingEvent.firstParameter.type == typeof(A) && myPendingEvent.secondParameter.type == typeof(B);

            if (matchIsValid)
            {
                _myPendingEvent = myPendingEvent;
            }
            return matchIsValid;
        }
        #endregion

        #region Interface Subscribe Parametric Triple
        public void Subscribe<A, B,C>(string _name, Action<A, B,C> _listener)
        {
            // First check if exists an event with the same name
            MyEvent<A, B,C> eventStructure = GetEvent<MyEvent<A, B,C>>(_name, EventType.Standard);

            // if doesn't exist, we create an event structure.
            if (eventStructure == null)
            {
                eventStructure = CreateEvent<MyEvent<A, B,C>>(_name);
            }

            MyPendingEvent<A, B,C> myPendingEvent = null;
            // Only a pending event stored by Invoke with the same name and the same three type
            // arguments is replayed.
            if (PendingEventMatchIsValid(_name, ref myPendingEvent))
            {
                // The stored triple goes to the new listener before the duplicate check below.
                _listener(myPendingEvent.firstParameter.value, myPendingEvent.secondParameter.value, myPendingEvent.thirdParameter.value);
            }

            // Look for the same target and method name.
            bool isSameListener = ListenerAlreadyExists(eventStructure.method.GetInvocationList(), _listener.Target, _listener.Method.Name);

            if (isSameListener)
            {
                return;
            }

            // We're ready to add the new method
            eventStructure.method += _listener;
        }
        public void Unsubscribe<A, B,C>(string _name, Action<A, B,C> _listener)
        {
            // First check if exists an event with the same name
            MyEvent<A, B,C> myEvent = GetEvent<MyEvent<A, B,C>>(_name, EventType.Standard);
            if (myEvent == null)
            {
                return;
            }

            // Look for the same target and method name.
            if (!ListenerAlreadyExists(myEvent.method.GetInvocationList(), _listener.Target, _listener.Method.Name))
            {
                return;
            }

            myEvent.method -= _listener;
            if (!myEvent.method.HasListeners())
            {
                // Removing the emptied entry means a later Invoke with these types becomes pending
                // until someone subscribes again.
                standardEvents.Remove(myEvent);
            }
        }
        public void Invoke<A, B,C>(string _name, A _value1, B _value2,C _value3)
        {
            // First check if exists an event with the same name
            MyEvent<A, B,C> myEvent = GetEvent<MyEvent<A, B,C>>(_name, EventType.Standard);
            if (myEvent == null) // pending event
            {
                MyPendingEvent<A, B,C> myPendingEvent = new MyPendingEvent<A, B,C>(_name, _value1, _value2,_value3);
                // Keeps the first stored triple for this name and these types; later triples are
                // discarded.
                if (!PendingEventMatchIsValid(_name, ref myPendingEvent))
                {
                    pendingEvents.Add(myPendingEvent);
                }
                return;
            }

            if (!myEvent.method.HasListeners())
            {
                return;
            }

            myEvent.method(_value1, _value2, _value3);
        }
        private bool PendingEventMatchIsValid<A, B,C>(string _name, ref MyPendingEvent<A, B,C> _myPendingEvent)
        {
            MyPendingEvent<A, B,C> myPendingEvent = GetEvent<MyPendingEvent<A, B,C>>(_name, EventType.Pending);

            // All three recorded types must equal A, B and C in position for the stored triple to
            // be replayed.
            bool matchIsValid = myPendingEvent != null && myPendingEvent.firstParameter.type == typeof(A) && myPendingEvent.secondParameter.type == typeof(B) && myPendingEvent.thirdParameter.type == typeof(C);

            if (matchIsValid)
            {
                _myPendingEvent = myPendingEvent;
            }
            return matchIsValid;
        }
        #endregion
    }
}
