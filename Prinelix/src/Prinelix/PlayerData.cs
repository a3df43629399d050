namespace Prinelix
{
    // The player a proximity event is about.
    public class PlayerData
    {
        public PlayerData(IPlayer player)
        {
            Player = player;
        }

        public IPlayer Player { get; }
    }
}
