using Prinelix.Crafting;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using UnityEngine;

namespace Prinelix
{
    /// <summary>
    /// A player: the root its parts sit on. The setters give it its input, its view and its screen
    /// (which live beside it); InitializeComponents then joins the parts: every input handler is
    /// subscribed to the game input and every part on the player, the view and the screen is told
    /// its player.
    /// </summary>
    public class Player : MonoBehaviour, IPlayer
    {
        private Rewired.Player _input;
        private PlayerCamera _playerCamera;
        private PlayerUI _playerUI;
        private Movement _movement;
        private Character _character;
        private Statistics _statistics;
        private Inventory _inventory;
        private Holder _holder;
        private Crafter _crafter;
        private GameInputController _gameInput;
        private Torch _torch;
        private Audio _audio;
        private DeveloperMode _developerMode;

        public int Id { get; set; }
        public Rewired.Player Input => _input;
        public PlayerCamera PlayerCamera => _playerCamera;
        public PlayerUI PlayerUI => _playerUI;
        public Movement Movement => Part(ref _movement);
        public Character Character => Part(ref _character);
        public Statistics Statistics => Part(ref _statistics);
        public Inventory Inventory => Part(ref _inventory);
        public Holder Holder => Part(ref _holder);
        public Crafter Crafter => Part(ref _crafter);
        public GameInputController GameInput => Part(ref _gameInput);
        public Torch Torch => Part(ref _torch);
        public Audio Audio => Part(ref _audio);
        public DeveloperMode DeveloperMode => Part(ref _developerMode);

        public void SetInput(Rewired.Player input)
        {
            _input = input;
        }

        public void SetCamera(PlayerCamera playerCamera)
        {
            _playerCamera = playerCamera;
        }

        public void SetUI(PlayerUI playerUI)
        {
            _playerUI = playerUI;
        }

        public void InitializeComponents()
        {
            foreach (GameObject part in new[] { gameObject, _playerCamera.gameObject, _playerUI.gameObject })
            {
                foreach (IGameInputHandler handler in part.GetComponentsInChildren<IGameInputHandler>(true))
                {
                    GameInput.Subscribe(handler);
                }
            }
            foreach (GameObject part in new[] { gameObject, _playerCamera.gameObject, _playerUI.gameObject })
            {
                foreach (INeedPlayerComponent component in part.GetComponentsInChildren<INeedPlayerComponent>(true))
                {
                    component.SetPlayer(this);
                }
            }
        }

        // The view and the screen go with the player.
        private void OnDestroy()
        {
            if (_playerCamera != null)
            {
                Destroy(_playerCamera.gameObject);
            }
            if (_playerUI != null)
            {
                Destroy(_playerUI.gameObject);
            }
        }

        public JObject Save()
        {
            var data = new JObject();
            data.AddField("Movement", SavingUtilities.Save(Movement));
            data.AddField("Statistics", SavingUtilities.Save(Statistics));
            data.AddField("Inventory", SavingUtilities.Save(Inventory));
            data.AddField("Holder", SavingUtilities.Save(Holder));
            return data;
        }

        // The backpack before the hands, as taking the held item stores whatever is held. The view
        // then faces the way the player was saved facing.
        public void Load(JObject data)
        {
            SavingUtilities.Load(Movement, data.GetField("Movement"));
            SavingUtilities.Load(Statistics, data.GetField("Statistics"));
            SavingUtilities.Load(Inventory, data.GetField("Inventory"));
            SavingUtilities.Load(Holder, data.GetField("Holder"));
            _playerCamera.transform.rotation = transform.rotation;
        }

        private T Part<T>(ref T part) where T : Component
        {
            return part ? part : part = GetComponentInChildren<T>(true);
        }
    }
}
