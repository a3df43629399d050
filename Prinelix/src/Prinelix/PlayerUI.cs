using Prinelix.UI;
using UnityEngine;

namespace Prinelix
{
    /// <summary>
    /// The player's screen: the HUD and the player's own menus below it. A cleared HUD comes back by
    /// itself once no sequence owns the player's input; a hidden one waits for Refresh.
    /// </summary>
    public class PlayerUI : MonoBehaviour, INeedPlayerComponent
    {
        [SerializeField]
        private GameObject _hud;

        private IPlayer _player;
        private bool _cleared;

        IPlayer INeedPlayerComponent.Player => _player;

        public void SetPlayer(IPlayer player)
        {
            _player = player;
        }

        public T GetUIComponent<T>()
        {
            return GetComponentInChildren<T>(true);
        }

        public void Refresh(RefreshUIMode mode)
        {
            _cleared = mode == RefreshUIMode.Clear;
            if (_hud != null)
            {
                _hud.SetActive(mode == RefreshUIMode.Refresh);
            }
        }

        private void Update()
        {
            if (_cleared && _player != null && _player.GameInput.CurrentHandler == null)
            {
                Refresh(RefreshUIMode.Refresh);
            }
        }
    }
}
