// Stand-in for the RSG promise library: a promise that is resolved or rejected once, runs the
// handlers chained with Then and Catch, and logs a rejection that reaches Done unhandled.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RSG
{
    public interface IPromise
    {
        IPromise Then(Action onResolved);

        IPromise Catch(Action<Exception> onRejected);

        void Done();
    }

    public class Promise : IPromise
    {
        private enum State
        {
            Pending,
            Resolved,
            Rejected
        }

        private State _state = State.Pending;
        private Exception _rejection;
        private readonly List<Action> _resolveHandlers = new List<Action>();
        private readonly List<Action<Exception>> _rejectHandlers = new List<Action<Exception>>();

        public void Resolve()
        {
            // A promise that is already settled ignores a later Resolve or Reject here, whereas
            // RSG's Promise throws a PromiseStateException.
            if (_state != State.Pending) return;
            _state = State.Resolved;
            foreach (var handler in _resolveHandlers.ToArray()) handler();
            Clear();
        }

        public void Reject(Exception ex)
        {
            if (_state != State.Pending) return;
            _state = State.Rejected;
            _rejection = ex;
            foreach (var handler in _rejectHandlers.ToArray()) handler(ex);
            Clear();
        }

        private void Clear()
        {
            _resolveHandlers.Clear();
            _rejectHandlers.Clear();
        }

        private void OnSettled(Action onResolved, Action<Exception> onRejected)
        {
            if (_state == State.Resolved) onResolved();
            else if (_state == State.Rejected) onRejected(_rejection);
            else
            {
                _resolveHandlers.Add(onResolved);
                _rejectHandlers.Add(onRejected);
            }
        }

        public IPromise Then(Action onResolved)
        {
            var next = new Promise();
            OnSettled(() =>
            {
                try
                {
                    onResolved();
                }
                catch (Exception e)
                {
                    next.Reject(e);
                    return;
                }
                next.Resolve();
            }, next.Reject);
            return next;
        }

        public IPromise Catch(Action<Exception> onRejected)
        {
            var next = new Promise();
            OnSettled(next.Resolve, ex =>
            {
                try
                {
                    onRejected(ex);
                }
                catch (Exception e)
                {
                    next.Reject(e);
                    return;
                }
                next.Resolve();
            });
            return next;
        }

        public void Done()
        {
            // An unhandled rejection goes straight to Debug.LogException; RSG instead raises the
            // static Promise.UnhandledException event.
            OnSettled(() => { }, ex => Debug.LogException(ex));
        }
    }
}
