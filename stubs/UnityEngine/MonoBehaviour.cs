// Stand-in for UnityEngine's MonoBehaviour and coroutines: the messages Awake, OnEnable, Start,
// Update, LateUpdate, OnDisable and OnDestroy run in Unity's order from StandIn's frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        private const BindingFlags MessageFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private bool _awoken;
        private bool _live;
        internal bool Started;
        internal readonly int Order = StandIn.NextOrder++;

        public bool useGUILayout { get; set; }

        internal bool Live => _live;

        internal void RefreshState()
        {
            if (IsDestroyed || gameObject == null) return;
            if (!gameObject.activeInHierarchy)
            {
                if (!_live) return;
                _live = false;
                Message("OnDisable");
                StandIn.StopCoroutines(this);
                return;
            }
            if (!_awoken)
            {
                _awoken = true;
                StandIn.Behaviours.Add(this);
                Message("Awake");
            }
            if (enabled && !_live && !IsDestroyed)
            {
                _live = true;
                Message("OnEnable");
            }
            else if (!enabled && _live)
            {
                _live = false;
                Message("OnDisable");
            }
        }

        internal void Message(string name)
        {
            for (var type = GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                var method = type.GetMethod(name, MessageFlags | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method == null) continue;
                var result = method.Invoke(this, null);
                // Any message that returns an IEnumerator is started as a coroutine here; in
                // Unity, Awake and Update cannot be coroutines.
                if (result is IEnumerator routine) StartCoroutine(routine);
                return;
            }
        }

        public void Invoke(string methodName, object value)
        {
            var method = GetType().GetMethod(methodName, MessageFlags);
            if (method == null) return;
            method.Invoke(this, method.GetParameters().Length == 0 ? null : new[] { value });
        }

        /// <summary>
        /// Here a delayed Invoke is a coroutine, so StopAllCoroutines cancels it; in Unity only
        /// CancelInvoke does.
        /// </summary>
        public void Invoke(string methodName, float time) => StartCoroutine(InvokeLater(methodName, time));

        private IEnumerator InvokeLater(string methodName, float time)
        {
            yield return new WaitForSeconds(time);
            Invoke(methodName, null);
        }

        /// <summary>
        /// The coroutine starts even when the GameObject is inactive; Unity logs an error and does
        /// not start it.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(this, routine);
            StandIn.Coroutines.Add(coroutine);
            coroutine.Resume();
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.Done = true;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var coroutine in StandIn.Coroutines)
                if (coroutine.Owner == this && coroutine.Routine == routine) coroutine.Done = true;
        }

        public void StopAllCoroutines() => StandIn.StopCoroutines(this);

        internal override void DestroyNow()
        {
            if (IsDestroyed) return;
            if (_live) Message("OnDisable");
            _live = false;
            StandIn.StopCoroutines(this);
            if (_awoken) Message("OnDestroy");
            StandIn.Behaviours.Remove(this);
            base.DestroyNow();
        }

        public static void print(object message) => Debug.Log(message);
    }

    public class YieldInstruction { }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;
        public WaitForSeconds(float seconds) => Seconds = seconds;
    }

    public class WaitForSecondsRealtime
    {
        internal readonly float Seconds;
        public WaitForSecondsRealtime(float time) => Seconds = time;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour Owner;
        internal readonly IEnumerator Routine;
        private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        private Func<bool> _waiting;
        internal bool AtEndOfFrame;
        internal bool Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Owner = owner;
            Routine = routine;
            _stack.Push(routine);
        }

        internal bool Ready => !Done && (_waiting == null || _waiting());

        internal void Resume()
        {
            _waiting = null;
            AtEndOfFrame = false;
            while (!Done && _stack.Count > 0)
            {
                var top = _stack.Peek();
                if (!top.MoveNext())
                {
                    _stack.Pop();
                    continue;
                }
                switch (top.Current)
                {
                    case IEnumerator nested:
                        _stack.Push(nested);
                        continue;
                    case WaitForSeconds wait:
                        var until = Time.time + wait.Seconds;
                        _waiting = () => Time.time >= until;
                        return;
                    case WaitForSecondsRealtime wait:
                        var realUntil = Time.realtimeSinceStartup + wait.Seconds;
                        _waiting = () => Time.realtimeSinceStartup >= realUntil;
                        return;
                    case WaitForEndOfFrame _:
                        AtEndOfFrame = true;
                        return;
                    case Coroutine other:
                        _waiting = () => other.Done;
                        return;
                    case AsyncOperation operation:
                        _waiting = () => operation.isDone;
                        return;
                    // WaitForFixedUpdate, null and any other value resume on the next frame here;
                    // Unity resumes WaitForFixedUpdate after the next physics step.
                    default:
                        _waiting = StandIn.NextFrame();
                        return;
                }
            }
            Done = true;
        }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;
        public WaitUntil(Func<bool> predicate) => _predicate = predicate;
        public override bool keepWaiting => !_predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;
        public WaitWhile(Func<bool> predicate) => _predicate = predicate;
        public override bool keepWaiting => _predicate();
    }
}
