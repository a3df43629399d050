/*
 * A view with two labels, and a presenter that fills them and shows the screen when a
 * GameOverEvent is raised. The presenter listens from Awake to OnDestroy, so a destroyed presenter
 * is not called.
 */
using Prinelix.Events;
using UnityEngine;

namespace Prinelix.UI
{
    public class UGameOverViewAdapter : ViewAdapterBase, IGameOverView
    {
        [SerializeField] private TMPLabelViewAdapter _causeOfDeathLabel;
        [SerializeField] private TMPLabelViewAdapter _daysSurvivedLabel;

        public ILabelViewAdapter CauseOfDeathLabel => _causeOfDeathLabel;
        public ILabelViewAdapter DaysSurvivedLabel => _daysSurvivedLabel;
    }

    // The game-over screen: when the player dies it shows what killed them and the days survived.
    public class GameOverPresenter : ControllerBase
    {
        [SerializeField] private UGameOverViewAdapter _view;

        private void Awake()
        {
            EventManager.AddListener<GameOverEvent>(EventManager_GameOver);
        }

        private void OnDestroy()
        {
            EventManager.RemoveListener<GameOverEvent>(EventManager_GameOver);
        }

        public override void SetView(ViewAdapterBase view)
        {
            // A view of any other type leaves _view null.
            _view = view as UGameOverViewAdapter;
        }

        private void EventManager_GameOver(GameOverEvent e)
        {
            // Each entry of Cause is joined, separated by a comma and a space.
            _view.CauseOfDeathLabel.Text = string.Join(", ", e.Cause);
            // The day count is read at the moment of the event.
            _view.DaysSurvivedLabel.Text = GameCalendar.Instance.DaysElapsed.ToString();
            _view.Show();
        }
    }
}
