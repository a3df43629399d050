using System.Collections.Generic;

namespace Prinelix
{
    /// <summary>
    /// Every player camera; zooming sets the field of view of all of them.
    /// </summary>
    public class Cameras : Singleton<Cameras>
    {
        public const float DefaultFOV = 60f;

        public static List<PlayerCamera> AllCameras { get; } = new List<PlayerCamera>();

        public void SetFieldOfView(float fieldOfView)
        {
            foreach (PlayerCamera playerCamera in AllCameras)
            {
                playerCamera.Camera.fieldOfView = fieldOfView;
            }
        }

        public void ResetFieldOfView()
        {
            SetFieldOfView(DefaultFOV);
        }
    }
}
