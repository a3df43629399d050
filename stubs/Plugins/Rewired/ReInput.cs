// Stand-in for Rewired (input): ReInput with its players, the keyboard and mouse controllers and the
// map categories and layouts. Players read their actions from the engine stand-in's keyboard and mouse
// through their enabled maps, and from the state that Rewired.StandIn.RewiredInput sets.
using System.Collections.Generic;
using System.Linq;
using Rewired.StandIn;

namespace Rewired
{
    public enum ControllerType { Keyboard, Mouse }

    public enum Pole { Positive, Negative }

    public static class ReInput
    {
        public static PlayerHelper players { get; } = new PlayerHelper();
        public static ControllerHelper controllers { get; } = new ControllerHelper();
        public static MappingHelper mapping { get; } = new MappingHelper();

        public sealed class PlayerHelper
        {
            private readonly List<Player> _players = new List<Player>();

            public IList<Player> Players
            {
                get
                {
                    if (_players.Count == 0)
                        for (int i = 0; i < RewiredInput.PlayerCount; i++)
                            _players.Add(new Player(i));
                    return _players.AsReadOnly();
                }
            }

            // Null for an id no player has, as in Rewired.
            public Player GetPlayer(int playerId) => playerId >= 0 && playerId < Players.Count ? Players[playerId] : null;
        }

        public sealed class ControllerHelper
        {
            public Controller Keyboard { get; } = new Controller(ControllerType.Keyboard);
            public Controller Mouse { get; } = new Controller(ControllerType.Mouse);
        }

        public sealed class MappingHelper
        {
            // Every category that has bindings by default or in some player's maps.
            public IList<InputMapCategory> UserAssignableMapCategories =>
                RewiredInput.DefaultBindings.Select(b => b.CategoryId)
                    .Concat(players.Players.SelectMany(p => p.controllers.maps.GetAllMaps()).Select(m => m.categoryId))
                    .Distinct().OrderBy(id => id).Select(id => new InputMapCategory(id)).ToList();

            // The stand-in has the one default layout for each controller type.
            public IList<InputLayout> MapLayouts(ControllerType controllerType) => new[] { new InputLayout(0) };
        }
    }

    public class Controller
    {
        internal Controller(ControllerType type) { this.type = type; }

        public ControllerType type { get; }

        // The root element name of this controller type's map XML.
        public string mapTypeString => type + "Map";
    }

    public sealed class InputMapCategory
    {
        internal InputMapCategory(int id) { this.id = id; }
        public int id { get; }
    }

    public sealed class InputLayout
    {
        internal InputLayout(int id) { this.id = id; }
        public int id { get; }
    }
}
