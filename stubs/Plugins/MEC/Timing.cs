// Stand-in for MEC (More Effective Coroutines): Timing runs IEnumerator<float> coroutines on the engine
// stand-in's player loop, stepped by a hidden Timing component in its Update, FixedUpdate and LateUpdate.
// A yielded float is the time (Time.time) to resume at: 0 or any past time resumes at the next step of
// the coroutine's segment; WaitUntilDone yields NaN and parks the coroutine until another one ends.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MEC
{
    public enum Segment { Update, FixedUpdate, LateUpdate }

    public readonly struct CoroutineHandle
    {
        internal readonly int Id; // 0: no coroutine
        internal CoroutineHandle(int id) { Id = id; }
    }

    public class Timing : MonoBehaviour
    {
        private sealed class Routine
        {
            public IEnumerator<float> Body;
            public int Id, Stamp, WaitFor;
            public Segment Segment;
            public float Until;
            public bool Done;
        }

        private static Timing _instance;
        private static int _nextId;
        private static Routine _current;
        private readonly Dictionary<int, Routine> _alive = new Dictionary<int, Routine>();
        private readonly List<Routine>[] _lists = { new List<Routine>(), new List<Routine>(), new List<Routine>() };
        private int _fixedTick;

        private static Timing Instance
        {
            get
            {
                if (_instance == null)
                {
                    var go = new GameObject("Timing Controller");
                    DontDestroyOnLoad(go);
                    _instance = go.AddComponent<Timing>();
                }
                return _instance;
            }
        }

        public static CoroutineHandle RunCoroutine(IEnumerator<float> coroutine) => RunCoroutine(coroutine, Segment.Update);

        // Like MEC, the first step runs at once, up to the first yield.
        public static CoroutineHandle RunCoroutine(IEnumerator<float> coroutine, Segment segment)
        {
            if (coroutine == null)
                return default;
            var timing = Instance;
            var routine = new Routine { Body = coroutine, Id = ++_nextId, Segment = segment, Stamp = timing.Tick(segment) };
            timing._alive[routine.Id] = routine;
            timing._lists[(int)segment].Add(routine);
            timing.Step(routine);
            return new CoroutineHandle(routine.Id);
        }

        public static int KillCoroutines(CoroutineHandle handle)
        {
            if (_instance == null || !_instance._alive.TryGetValue(handle.Id, out var routine))
                return 0;
            _instance.Finish(routine);
            return 1;
        }

        public static bool IsRunning(CoroutineHandle handle) => _instance != null && _instance._alive.ContainsKey(handle.Id);

        public static float WaitForSeconds(float waitTime) => Time.time + (float.IsNaN(waitTime) ? 0f : waitTime);

        // Parks the running coroutine until the other one ends; outside a coroutine, or for one that
        // has already ended, it just waits for the next step.
        public static float WaitUntilDone(CoroutineHandle otherCoroutine)
        {
            if (_current == null || !IsRunning(otherCoroutine) || otherCoroutine.Id == _current.Id)
                return 0f;
            _current.WaitFor = otherCoroutine.Id;
            return float.NaN;
        }

        public static float WaitUntilDone(IEnumerator<float> newCoroutine) =>
            WaitUntilDone(RunCoroutine(newCoroutine, _current?.Segment ?? Segment.Update));

        private int Tick(Segment segment) => segment == Segment.FixedUpdate ? _fixedTick : Time.frameCount;

        private void Update() => Run(Segment.Update, Time.frameCount);

        private void FixedUpdate() => Run(Segment.FixedUpdate, ++_fixedTick);

        private void LateUpdate() => Run(Segment.LateUpdate, Time.frameCount);

        private void OnDestroy()
        {
            if (_instance == this)
                _instance = null;
            _alive.Clear();
            foreach (var list in _lists)
                list.Clear();
        }

        private void Run(Segment segment, int tick)
        {
            var list = _lists[(int)segment];
            int count = list.Count; // coroutines started during this step wait for the next one
            for (int i = 0; i < count; i++)
            {
                var routine = list[i];
                if (routine.Done || routine.Stamp == tick)
                    continue;
                if (routine.WaitFor != 0)
                {
                    if (_alive.ContainsKey(routine.WaitFor))
                        continue;
                    routine.WaitFor = 0;
                }
                else if (routine.Until > Time.time)
                {
                    continue;
                }
                routine.Stamp = tick;
                Step(routine);
            }
            list.RemoveAll(r => r.Done);
        }

        private void Step(Routine routine)
        {
            var previous = _current;
            _current = routine;
            try
            {
                if (!routine.Body.MoveNext())
                {
                    Finish(routine);
                }
                else if (!routine.Done)
                {
                    float next = routine.Body.Current;
                    if (!float.IsNaN(next))
                        routine.WaitFor = 0;
                    routine.Until = float.IsNaN(next) ? 0f : next;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                Finish(routine);
            }
            finally
            {
                _current = previous;
            }
        }

        private void Finish(Routine routine)
        {
            routine.Done = true;
            _alive.Remove(routine.Id);
        }
    }
}
