namespace Prinelix
{
    using Prinelix.UI;

    /// <summary>
    /// Provides a simple interface for managing the game over view.
    /// </summary>
    public interface IGameOverView : IViewAdapter
    {
        /// <summary>
        /// Label adapters that show the cause of death and the number of days survived.
        /// </summary>
        ILabelViewAdapter CauseOfDeathLabel { get; }
        ILabelViewAdapter DaysSurvivedLabel { get; }
    }
}
