/*
 * The phases the static Game.State moves through, from None at start to Shutdown on quit.
 */
namespace Prinelix
{
    public enum GameState
    {
        None,
        MainMenu,
        Intro,
        New,
        Load,
        SHIPWRECK,
        InGame,
        Pause,
        Develop,
        COUNTDOWN,
        Outro,
        Tutorial_Outro,
        Shutdown
    }
}
