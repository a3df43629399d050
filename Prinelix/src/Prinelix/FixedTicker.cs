using System.Collections.Generic;

namespace Prinelix
{
    // Ticks many small movers from one FixedUpdate instead of one message each; inactive ones are
    // skipped. Adding or removing during a tick takes effect from the next one.
    public class FixedTicker : Singleton<FixedTicker>
    {
        private readonly List<IFixedTick> _ticks = new List<IFixedTick>();
        private IFixedTick[] _snapshot = new IFixedTick[0];
        private bool _dirty;

        public void Add(IFixedTick tick)
        {
            if (!_ticks.Contains(tick))
            {
                _ticks.Add(tick);
                _dirty = true;
            }
        }

        public void Remove(IFixedTick tick)
        {
            _dirty |= _ticks.Remove(tick);
        }

        private void FixedUpdate()
        {
            if (_dirty)
            {
                _snapshot = _ticks.ToArray();
                _dirty = false;
            }
            foreach (IFixedTick tick in _snapshot)
            {
                if (_ticks.Contains(tick) && tick.Active)
                {
                    tick.FixedTick();
                }
            }
        }
    }
}
