/*
 * Tracks a current and previous state of type S and lets them change only along transitions
 * registered as (from, to) pairs, each with an optional comment. Allow fills the table in
 * StateTransitions, and ChangeState consults it through IsAllowed, leaving the state untouched
 * when the pair is absent. ForceChangeState moves regardless and uses the check only for the debug
 * message. The state fields are not locked by these methods; callers that need several changes to
 * happen as one step bracket them with AcquireStateLock and ReleaseStateLock. The debug helpers
 * are Conditional on DEBUG_OUT, which this file defines, so their calls here are compiled in.
 */
#define DEBUG_OUT
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Threading;

namespace Fendavel.MSystemHlp.Container
{
    public class StateMachine<S> : StateTransitions<S> 
    {
        private S _currentState = default(S);
        private S _lastState = default(S);

        private object _stateChangeLock = new Object();
        /// <summary>
        /// Static in a generic class, so one counter is shared by all StateMachine instances with
        /// the same S, not kept per instance.
        /// </summary>
        private static volatile int lockCount = 0; // for debugging only

        /// <summary>
        /// Both fields start at the initial state, so LastState equals CurrentState until the first
        /// change.
        /// </summary>
        public StateMachine(S initialState)
        {
            _currentState = initialState;
            _lastState = initialState;
        }

        public S CurrentState
        {
            get { return _currentState; }
        }

        public S LastState
        {
            get { return _lastState; }
        }


        // return true if transition to new state is allowed
        // return false if transition is not allowed - changes are ignored in this case
        public bool ChangeState(S to)
        {
            bool retval = false;

            string comment = null;
            // A rejected transition only logs; _lastState and _currentState keep their values and
            // false is returned.
            if (this.IsAllowed(_currentState, to, out comment))
            {
                StateDebugOut(String.Format("change state: {0} -> {1}, {2}", _currentState, to, comment != null ? comment : String.Empty));
                retval = true;
                // Saves the old state before the move, so after A -> B succeeds, LastState is A
                // and CurrentState is B.
                _lastState = _currentState;
                _currentState = to;
            }
            else
            {
                StateDebugOut(String.Format("state transition {0}->{1} is not allowed", _currentState.ToString(), to.ToString()));
            }

            return retval;
        }

        // for forcing a certain state transition event in an error case
        public void ForceChangeState(S to)
        {
            // check transition for information purposes only
            string comment = null;
            if (this.IsAllowed(_currentState, to, out comment))
            {
                StateDebugOut(String.Format("force change state: {0} -> {1}, {2}", _currentState, to, comment != null ? comment : String.Empty));
            }
            else
            {
                StateDebugOut(String.Format("error state transition {0}->{1} is not allowed, forcing state change", _currentState.ToString(), to.ToString()));
            }

            // Runs whether or not the pair is allowed, so LastState records the previous state
            // even for a forced move.
            _lastState = _currentState;
            _currentState = to;
        }   

        //
        // IMPORTANT:
        // use only in nested entry/exit state changes, only within 
        // from-to context to ensure state changes are atomically 
        // implemented and thus prevent otherwise caused deadlock situations!
        //
        public void AcquireStateLock()
        {
            try
            {
                // A non-zero count here means the lock is already held, either by this thread in a
                // nested call or by another thread this call will wait for; the message records
                // that depth.
                if (lockCount != 0)
                    StateDebugOut(">> AcquireStateLock; from:" + lockCount.ToString());
                // Monitor is reentrant, so the owning thread may acquire again, but each Enter
                // needs a matching ReleaseStateLock before other threads can get in.
                Monitor.Enter(_stateChangeLock);
                ++lockCount;
            }
            catch (Exception ex)
            {
                StateDebugOut("AcquireStateLock; unexpected exception:" + ex.ToString());
            }
        }

        public void ReleaseStateLock()
        {
            try
            {
                // check lock counter only
                if (lockCount != 1)
                    StateDebugOut(">> ReleaseStateLock; in:" + lockCount.ToString());
                // If the calling thread does not hold the lock, Monitor.Exit throws
                // SynchronizationLockException, which is caught and logged, and the decrement
                // below is skipped.
                Monitor.Exit(_stateChangeLock);
                --lockCount;
            }
            catch (Exception ex)
            {
                StateDebugOut("ReleaseStateLock; unexpected exception:" + ex.ToString());
            }
        }


        //
        // Debug helpers
        //
        [Conditional("DEBUG_OUT")]
        public virtual void StateDebugOut(string str)
        {
            StateMachine<S>.Debugout(str);
        }

        [Conditional("DEBUG_OUT")]
        private static void Debugout(string str)
        {
            OutputHelper.WriteLine("StateMachine: " + str);
        }
    }


    public class StateTransitions<S>
    {
        /// <summary>
        /// Maps each allowed (from, to) pair to its comment; a pair missing from the map is a
        /// forbidden transition.
        /// </summary>
        private Dictionary<Transition, string> _allowed = new Dictionary<Transition, string>();

        protected StateTransitions()
        {
        }

        /// <summary>
        /// Shares the same dictionary object with trans rather than copying it, so transitions
        /// allowed later on either instance are visible to both.
        /// </summary>
        protected StateTransitions(StateTransitions<S> trans)
        {
            _allowed = trans._allowed;
        }

        /// <summary>
        /// Registering a pair twice makes Dictionary.Add throw ArgumentException, which is caught
        /// and logged, and the first comment stays in place.
        /// </summary>
        public void Allow(S from, S to, string comment)
        {
            Transition t = new Transition(from, to);
            try
            {
                _allowed.Add(t, comment);
            }
            catch (ArgumentNullException ex)
            {
                TransitionDebugOut("Allow; unexpected exception:" + ex.ToString());
            }
            catch (ArgumentException ex)
            {
                TransitionDebugOut("Allow; exception transition already allowed:" + ex.ToString());
            }
        }

        public bool IsAllowed(S from, S to)
        {
            bool retval = false;
            Transition t = new Transition(from, to);
            try
            {
                retval = _allowed.ContainsKey(t);
            }
            catch (ArgumentNullException ex)
            {
                TransitionDebugOut("IsAllowed; unexpected exception:" + ex.ToString());
            }
            return retval;
        }

        /// <summary>
        /// comment receives the text given to Allow, which may itself be null, so a true result can
        /// still come with a null comment.
        /// </summary>
        public bool IsAllowed(S from, S to, out string comment)
        {
            bool retval = false;
            comment = null;
            Transition t = new Transition(from, to);
            try
            {
                retval = _allowed.TryGetValue(t, out comment);
            }
            catch (ArgumentNullException ex)
            {
                TransitionDebugOut("IsAllowed; unexpected exception:" + ex.ToString());
            }
            return retval;
        }


        //
        // Debug helpers
        //

        [Conditional("DEBUG_OUT")]
        public virtual void TransitionDebugOut(string str)
        {
            StateTransitions<S>.Debugout(str);
        }

        [Conditional("DEBUG_OUT")]
        private static void Debugout(string str)
        {
            OutputHelper.WriteLine("StateTransitions: " + str);
        }

        //
        // helper private struct
        //
        private struct Transition
        {
            /// <summary>
            /// The struct defines no Equals or GetHashCode of its own, so the dictionary uses
            /// default struct equality, which compares both fields; two Transitions match only when
            /// from and to are both equal.
            /// </summary>
            S _from;
            S _to;

            internal Transition(S from, S to)
            {
                _from = from;
                _to = to;
            }

        }
    }

}
