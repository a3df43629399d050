// Stand-in for Rewired (input): a Player reads its actions once per frame, on the first query of the
// frame. An action's value is the sum of its pressed elements in the player's enabled maps (+1, or -1
// for a negative pole) plus the state the host or a test set through Rewired.StandIn.RewiredInput,
// clamped to [-1, 1]. An action that some map binds reads 0 while none of its maps is enabled.
using System;
using System.Collections.Generic;
using UnityEngine;
using Rewired.StandIn;

namespace Rewired
{
    public sealed class Player
    {
        internal sealed class ActionState
        {
            public float Direct, Value, Previous, DownTime;
            public bool Pulse;
        }

        /// <summary>
        /// Fixed for every action in this stub, unlike Rewired, where the short press time comes
        /// from each action's input behavior.
        /// </summary>
        private const float ShortPressTime = 0.25f;
        private static readonly ActionState Idle = new ActionState();
        private readonly Dictionary<int, ActionState> _actions = new Dictionary<int, ActionState>();
        private readonly Dictionary<int, float> _sums = new Dictionary<int, float>();
        private readonly HashSet<int> _bound = new HashSet<int>();
        private int _frame = -1;
        private readonly float[] _motorLevels = new float[2], _motorEnds = new float[2];

        internal Player(int id)
        {
            this.id = id;
            controllers.maps.Reset();
        }

        public int id { get; }
        public ControllerHelper controllers { get; } = new ControllerHelper();

        public bool GetButton(int actionId) => Read(actionId).Value > 0f;

        public bool GetButtonDown(int actionId)
        {
            var s = Read(actionId);
            return s.Value > 0f && s.Previous <= 0f;
        }

        public bool GetButtonUp(int actionId)
        {
            var s = Read(actionId);
            return s.Value <= 0f && s.Previous > 0f;
        }

        // True while the button is held, once it has been held for the short press time.
        public bool GetButtonShortPress(int actionId)
        {
            var s = Read(actionId);
            return s.Value > 0f && Time.unscaledTime - s.DownTime >= ShortPressTime;
        }

        public bool GetNegativeButtonDown(int actionId)
        {
            var s = Read(actionId);
            return s.Value < 0f && s.Previous >= 0f;
        }

        public float GetAxis(int actionId) => Read(actionId).Value;

        /// <summary>
        /// The stub only records the level and when it ends; no device vibrates, unlike Rewired,
        /// which sends the vibration to the player's joysticks.
        /// </summary>
        public void SetVibration(int motorIndex, float motorLevel, float duration)
        {
            if (motorIndex < 0 || motorIndex >= _motorLevels.Length)
                return;
            _motorLevels[motorIndex] = Mathf.Clamp01(motorLevel);
            _motorEnds[motorIndex] = duration > 0f ? Time.unscaledTime + duration : float.MaxValue;
        }

        public PlayerSaveData GetSaveData(bool userAssignableMapsOnly) => new PlayerSaveData(controllers.maps.GetAllMaps());

        internal ActionState State(int actionId)
        {
            if (!_actions.TryGetValue(actionId, out var s))
                _actions[actionId] = s = new ActionState();
            return s;
        }

        // Back to the state of a new player: nothing set, the default maps.
        internal void Reset()
        {
            _actions.Clear();
            _frame = -1;
            Array.Clear(_motorEnds);
            controllers.maps.Reset();
        }

        private ActionState Read(int actionId)
        {
            Refresh();
            return _actions.TryGetValue(actionId, out var s) ? s : Idle;
        }

        private void Refresh()
        {
            if (_frame == Time.frameCount)
                return;
            _frame = Time.frameCount;
            _sums.Clear();
            _bound.Clear();
            foreach (var map in controllers.maps.GetAllMaps())
            {
                foreach (var element in map.AllMaps)
                {
                    _bound.Add(element.actionId);
                    if (!map.enabled)
                        continue;
                    _sums.TryGetValue(element.actionId, out float sum);
                    _sums[element.actionId] = sum + (!element.IsPressed ? 0f : element.axisContribution == Pole.Negative ? -1f : 1f);
                }
            }
            foreach (int actionId in _sums.Keys)
                State(actionId);
            foreach (var pair in _actions)
            {
                var s = pair.Value;
                bool readable = _sums.TryGetValue(pair.Key, out float keys) || !_bound.Contains(pair.Key);
                float direct = readable ? s.Direct + (s.Pulse ? 1f : 0f) : 0f;
                s.Pulse = false;
                s.Previous = s.Value;
                s.Value = Mathf.Clamp(keys + direct, -1f, 1f);
                if (s.Value > 0f && s.Previous <= 0f)
                    s.DownTime = Time.unscaledTime;
            }
        }

        public sealed class ControllerHelper
        {
            public MapHelper maps { get; } = new MapHelper();

            public sealed class MapHelper
            {
                private readonly List<ControllerMap> _maps = new List<ControllerMap>();

                public IList<ControllerMap> GetAllMaps() => _maps.AsReadOnly();

                public void SetMapsEnabled(bool state, int categoryId)
                {
                    foreach (var map in _maps)
                        if (map.categoryId == categoryId)
                            map.enabled = state;
                }

                public void SetAllMapsEnabled(bool state)
                {
                    foreach (var map in _maps)
                        map.enabled = state;
                }

                public ActionElementMap GetFirstElementMapWithAction(int actionId, bool skipDisabledMaps)
                {
                    foreach (var map in _maps)
                        if (map.enabled || !skipDisabledMaps)
                            foreach (var element in map.AllMaps)
                                if (element.actionId == actionId)
                                    return element;
                    return null;
                }

                // Every category is user-assignable in the stand-in.
                public void ClearMaps(ControllerType controllerType, bool userAssignableOnly) =>
                    _maps.RemoveAll(m => m.controllerType == controllerType);

                // Each XML replaces the map of its category and layout; unreadable ones are logged.
                public int AddMapsFromXml(ControllerType controllerType, int controllerId, IEnumerable<string> xmlData)
                {
                    int added = 0;
                    foreach (var xml in xmlData)
                    {
                        var map = ControllerMap.FromXml(controllerType, xml);
                        if (map == null)
                            continue;
                        _maps.RemoveAll(m => m.controllerType == controllerType && m.categoryId == map.categoryId && m.layoutId == map.layoutId);
                        _maps.Add(map);
                        added++;
                    }
                    return added;
                }

                internal void Reset()
                {
                    _maps.Clear();
                    foreach (var binding in RewiredInput.DefaultBindings)
                        Add(binding);
                }

                internal void Add(RewiredInput.Binding binding)
                {
                    var type = binding.MouseButton >= 0 ? ControllerType.Mouse : ControllerType.Keyboard;
                    var map = _maps.Find(m => m.controllerType == type && m.categoryId == binding.CategoryId && m.layoutId == 0);
                    if (map == null)
                        _maps.Add(map = new ControllerMap(type, binding.CategoryId, 0, RewiredInput.CategoriesEnabledAtStart.Contains(binding.CategoryId)));
                    map.AllMaps.Add(type == ControllerType.Mouse
                        ? new ActionElementMap(type, binding.ActionId, binding.MouseButton, KeyCode.None, binding.Pole)
                        : new ActionElementMap(type, binding.ActionId, (int)binding.Key, binding.Key, binding.Pole));
                }
            }
        }
    }

    public sealed class PlayerSaveData
    {
        internal PlayerSaveData(IEnumerable<ControllerMap> maps)
        {
            var list = new List<ControllerMapSaveData>();
            foreach (var map in maps)
                list.Add(new ControllerMapSaveData(map));
            AllControllerMapSaveData = list.AsReadOnly();
        }

        public IList<ControllerMapSaveData> AllControllerMapSaveData { get; }
    }

    public sealed class ControllerMapSaveData
    {
        internal ControllerMapSaveData(ControllerMap map) { this.map = map; }
        public ControllerMap map { get; }
    }
}
