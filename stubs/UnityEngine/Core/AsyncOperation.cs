// Engine stand-in (UnityEngine): AsyncOperation, a load that completes during the next frame's update
// (scene loads wait while allowSceneActivation is false).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        static readonly List<AsyncOperation> s_pending = new List<AsyncOperation>();
        internal Action _work;
        readonly int _frame;
        bool _done;

        public AsyncOperation() : this(null) { }
        internal AsyncOperation(Action work)
        {
            _work = work;
            _frame = Time.frameCount;
            s_pending.Add(this);
        }

        /// <summary>
        /// Unity's AsyncOperation also has a progress value and a completed event. This one has
        /// neither; isDone only turns true once Complete has run.
        /// </summary>
        public bool isDone => _done;
        public bool allowSceneActivation { get; set; } = true;

        internal void Complete()
        {
            if (_done) return;
            s_pending.Remove(this);
            try { _work?.Invoke(); }
            catch (Exception e) { Debug.LogException(e); }
            _work = null;
            _done = true;
        }

        internal static void Advance()
        {
            foreach (var op in s_pending.ToArray())
                if (op._frame < Time.frameCount && op.allowSceneActivation) op.Complete();
        }

        internal static void Clear() => s_pending.Clear();
    }
}
