using UnityEngine;

namespace Prinelix
{
    /// <summary>
    /// Turns the view with the look axes. Yaw and pitch are read back from the transform each frame,
    /// so a rotation set from outside (a climb, a cutscene, mouse look turned off) is kept. While
    /// ClampLedge, ClampLadder or ClampIntro is set the yaw stays near the direction last given to
    /// ClampViewToPos; ClampViewToPosUpdate holds the view near a direction for the current frame
    /// (an angle of 0 leaves that axis free).
    /// </summary>
    public class MouseLook : MonoBehaviour, INeedPlayerComponent
    {
        // Degrees per unit of look axis.
        private const float SENSITIVITY = 2f;
        private const float AIM_ASSIST_SENSITIVITY = 0.5f;
        private const float MAX_PITCH = 85f;
        private const float LEDGE_ANGLE = 60f;
        private const float LADDER_ANGLE = 80f;
        private const float INTRO_ANGLE = 100f;

        private IPlayer _player;
        private bool _frozen;
        private float _sensitivity = SENSITIVITY;
        private Vector3 _clampDirection = Vector3.forward;
        private bool _frameClamp;
        private Vector3 _frameDirection;
        private float _frameAngleX;
        private float _frameAngleY;

        IPlayer INeedPlayerComponent.Player => _player;

        public bool ClampLedge { get; set; }
        public bool ClampLadder { get; set; }
        public bool ClampIntro { get; set; }

        // The pitch, looking down positive (swimming dives along a view turned down).
        public float RotationY { get; private set; }

        public void SetPlayer(IPlayer player)
        {
            _player = player;
        }

        public void Freeze(bool freeze)
        {
            _frozen = freeze;
        }

        // Aiming turns the view slower.
        public void DoAimAssist()
        {
            _sensitivity = SENSITIVITY * AIM_ASSIST_SENSITIVITY;
        }

        public void ResetAimAssist()
        {
            _sensitivity = SENSITIVITY;
        }

        public void ClampViewToPos(Vector3 direction)
        {
            _clampDirection = direction;
        }

        public void ClampViewToPosUpdate(Vector3 direction, float angleX, float angleY)
        {
            _frameClamp = true;
            _frameDirection = direction;
            _frameAngleX = angleX;
            _frameAngleY = angleY;
        }

        private void LateUpdate()
        {
            Vector3 angles = transform.eulerAngles;
            float yaw = angles.y;
            float pitch = Signed(angles.x);
            if (!_frozen && _player != null)
            {
                yaw += _player.Input.GetAxis((int)RewiredManager.Actions.Look_Horizontal) * _sensitivity;
                pitch -= _player.Input.GetAxis((int)RewiredManager.Actions.Look_Vertical) * _sensitivity;
            }
            pitch = Mathf.Clamp(pitch, -MAX_PITCH, MAX_PITCH);

            float range = ClampLedge ? LEDGE_ANGLE : ClampLadder ? LADDER_ANGLE : ClampIntro ? INTRO_ANGLE : 0f;
            yaw = Clamp(yaw, Quaternion.LookRotation(_clampDirection).eulerAngles.y, range);
            if (_frameClamp)
            {
                Vector3 center = Quaternion.LookRotation(_frameDirection).eulerAngles;
                yaw = Clamp(yaw, center.y, _frameAngleX);
                pitch = Clamp(pitch, Signed(center.x), _frameAngleY);
                _frameClamp = false;
            }

            transform.rotation = Quaternion.Euler(pitch, yaw, 0f);
            RotationY = pitch;
        }

        // Within range degrees of center; a range of 0 leaves the angle as it is.
        private static float Clamp(float angle, float center, float range)
        {
            return range > 0f ? center + Mathf.Clamp(Signed(angle - center), -range, range) : angle;
        }

        private static float Signed(float angle)
        {
            return Mathf.Repeat(angle + 180f, 360f) - 180f;
        }
    }
}
