using UnityEngine;

namespace Prinelix
{
    /// <summary>
    /// Developer tools on the player. Fly mode drops the player's physics (and harm): it moves along
    /// the view, up with jump, down with crouch and faster with sprint. Create puts a copy of a
    /// prefab before the view. A player made with startInFlyMode starts flying.
    /// </summary>
    public class DeveloperMode : MonoBehaviour, INeedPlayerComponent
    {
        private const float FLY_SPEED = 8f;
        private const float FLY_SPRINT = 4f;
        private const float CREATE_DISTANCE = 2f;

        public bool startInFlyMode;

        private IPlayer _player;

        public static DeveloperMode Instance { get; private set; }

        public IPlayer Player => _player;
        public bool InFlyMode { get; private set; }

        private void Awake()
        {
            Instance = this;
        }

        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        public void SetPlayer(IPlayer player)
        {
            _player = player;
        }

        private void Start()
        {
            if (startInFlyMode && !InFlyMode)
            {
                SwitchModes();
            }
        }

        public void SwitchModes()
        {
            InFlyMode = !InFlyMode;
            _player.Movement.GodMode = InFlyMode;
            _player.Movement.CharacterController.enabled = !InFlyMode;
        }

        private void Update()
        {
            if (!InFlyMode)
            {
                return;
            }
            Transform view = _player.PlayerCamera.transform;
            Rewired.Player input = _player.Input;
            Vector3 direction = view.forward * input.GetAxis((int)RewiredManager.Actions.Move_Vertical)
                + view.right * input.GetAxis((int)RewiredManager.Actions.Move_Horizontal)
                + Vector3.up * ((input.GetButton((int)RewiredManager.Actions.Jump) ? 1f : 0f) - (input.GetButton((int)RewiredManager.Actions.Crouch) ? 1f : 0f));
            float speed = FLY_SPEED * (input.GetButton((int)RewiredManager.Actions.Sprint) ? FLY_SPRINT : 1f);
            _player.Movement.transform.position += direction * speed * Time.deltaTime;
        }

        // A body is sent off along the view at force (a velocity change).
        public void Create(GameObject prefab, float force)
        {
            Transform view = _player.PlayerCamera.transform;
            GameObject created = Instantiate(prefab, view.position + view.forward * CREATE_DISTANCE, Quaternion.identity);
            created.name = prefab.name;
            Rigidbody body = created.GetComponent<Rigidbody>();
            if (body != null)
            {
                body.AddForce(view.forward * force, ForceMode.VelocityChange);
            }
        }
    }
}
