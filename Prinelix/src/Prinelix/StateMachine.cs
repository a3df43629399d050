using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Prinelix
{
    // Drives an enum state through methods named after it, found on the object's own type (private
    // ones too): <State>_ExitState of the old state, then <State>_EnterState of the new one (run as
    // coroutines when they return IEnumerator), and <State>_Update / <State>_FixedUpdate each frame.
    // CurrentState already holds the new state while the exit method runs.
    public class StateMachine<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> _methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        private Enum _currentState;
        private Action _update;
        private Action _fixedUpdate;

        public Enum CurrentState
        {
            get => _currentState;
            set
            {
                if (Equals(_currentState, value))
                {
                    return;
                }
                Enum previous = _currentState;
                _currentState = value;
                if (previous != null)
                {
                    Run(previous + "_ExitState");
                }
                // An exit method that moved on to another state has already entered it.
                if (!Equals(_currentState, value))
                {
                    return;
                }
                _update = GetAction(value + "_Update");
                _fixedUpdate = GetAction(value + "_FixedUpdate");
                Run(value + "_EnterState");
            }
        }

        private void Update()
        {
            _update?.Invoke();
        }

        private void FixedUpdate()
        {
            _fixedUpdate?.Invoke();
        }

        private void Run(string methodName)
        {
            MethodInfo method = FindMethod(methodName);
            if (method != null && method.Invoke(this, null) is IEnumerator routine && isActiveAndEnabled)
            {
                StartCoroutine(routine);
            }
        }

        private Action GetAction(string methodName)
        {
            MethodInfo method = FindMethod(methodName);
            return method == null ? null : (Action)Delegate.CreateDelegate(typeof(Action), this, method);
        }

        // Searched from the object's type down to this class; cached per type.
        private MethodInfo FindMethod(string methodName)
        {
            Type type = GetType();
            if (!_methods.TryGetValue(type, out Dictionary<string, MethodInfo> methods))
            {
                _methods[type] = methods = new Dictionary<string, MethodInfo>();
            }
            if (!methods.TryGetValue(methodName, out MethodInfo method))
            {
                for (Type current = type; method == null && current != typeof(StateMachine<T>); current = current.BaseType)
                {
                    method = current.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                methods[methodName] = method;
            }
            return method;
        }
    }
}
