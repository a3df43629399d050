using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Prinelix.UI
{
    public class UMainMenuViewAdapter : ViewAdapterBase
    {
        [SerializeField] private TMPLabelButtonViewAdapter _newGameButton;
        [SerializeField] private TMPLabelButtonViewAdapter _continueButton;
        [SerializeField] private TMPLabelButtonViewAdapter _optionsButton;

        public ILabelButtonViewAdapter NewGameButton => _newGameButton;
        public ILabelButtonViewAdapter ContinueButton => _continueButton;
        public ILabelButtonViewAdapter OptionsButton => _optionsButton;
    }

    // The main menu: New Game plays the intro or builds a world in the new-game scene, Continue loads the
    // save into the game scene. It lives across scene loads, so the intro can load the next level through it.
    public class MainMenuPresenter : ControllerBase
    {
        private const int NEW_GAME_LEVEL = 1;
        private const int GAME_LEVEL = 2;

        [SerializeField] private UMainMenuViewAdapter _view;

        private void Awake()
        {
            DontDestroyOnLoad(transform.root.gameObject);
            Game.State = GameState.MainMenu;
            if (_view != null)
                Bind();
        }

        // The options are read once the scene's objects have started, so RewiredSceneHelper hears them.
        private IEnumerator Start()
        {
            yield return null;
            Options.Load();
        }

        public override void SetView(ViewAdapterBase view)
        {
            if (_view != null)
                Unbind();
            _view = view as UMainMenuViewAdapter;
            if (_view == null)
            {
                Debug.LogError("MainMenuPresenter:: No view component assigned!");
                return;
            }
            Bind();
        }

        private void OnDestroy()
        {
            if (_view != null)
                Unbind();
        }

        // Continue is offered only when there is a save; there is no options screen in this build.
        private void Bind()
        {
            _view.NewGameButton.Click += NewGameButton_Click;
            _view.ContinueButton.Click += ContinueButton_Click;
            if (SaveManager.LoadSaveFile() != null)
                _view.ContinueButton.Show();
            else
                _view.ContinueButton.Hide();
            _view.OptionsButton.Hide();
            _view.Show();
        }

        private void Unbind()
        {
            _view.NewGameButton.Click -= NewGameButton_Click;
            _view.ContinueButton.Click -= ContinueButton_Click;
        }

        // The intro crash plays until it has once been played to its end; then New Game starts on the island.
        private void NewGameButton_Click(object sender)
        {
            Game.State = PlayerPrefs.GetInt("Completed_Tutorial") == 1 ? GameState.New : GameState.Intro;
            LoadLevel(NEW_GAME_LEVEL, LoadSceneMode.Single);
        }

        private void ContinueButton_Click(object sender)
        {
            Game.State = GameState.Load;
            LoadLevel(GAME_LEVEL, LoadSceneMode.Single);
        }

        // The intro's end loads the game scene as the shipwreck start.
        public void LoadLevel(int level, LoadSceneMode mode)
        {
            if (Game.State == GameState.InGame)
                Game.State = GameState.SHIPWRECK;
            LevelLoader.LoadLevel(level, mode, LevelLoader_Start, LevelLoader_Complete);
        }

        private void LevelLoader_Start()
        {
            _view.Hide();
        }

        private void LevelLoader_Complete()
        {
            if (Game.State == GameState.New || Game.State == GameState.Load)
                StartCoroutine(EnterGame_Sequence());
            // The loader gives the input back only to a game; the intro's player needs it too.
            else if (Game.State == GameState.Intro)
                RewiredUtilities.SetAndCacheMapsEnabled(RewiredUtilities.Players, true);
        }

        // The loader's last step, after its fade, unpauses time and gives the input back while the
        // state is still New or Load; play begins there.
        private IEnumerator EnterGame_Sequence()
        {
            while (Singleton<GameTime>.Instance.Paused && (Game.State == GameState.New || Game.State == GameState.Load))
                yield return null;

            if (Game.State == GameState.New || Game.State == GameState.Load)
                Game.State = GameState.InGame;
        }
    }
}
