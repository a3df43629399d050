/*
 * Saves the game when the key bound to Quick Save is pressed during play or pause. In the save
 * callback it replaces any current notification with a confirmation.
 */
using UnityEngine;
using Prinelix;
using UnityEngine.UI;
using Newtonsoft.Json;
using Prinelix.Events;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Prinelix.UI;

namespace StrandedMod
{
    public class QuickSave : MonoBehaviour
    {
        void Update()
        {
            // Any other state, such as menus, ignores the key.
            if (Game.State != GameState.InGame && Game.State != GameState.Pause)
            {
                return;
            }

            if (Input.GetKeyDown(KeyBindings.AssignedKeys["Quick Save"]))
            {
                SaveManager.Save(() =>
                {
                    Singleton<NotificationSystem>.Instance.KillCurrentNotification();
                    EventManager.RaiseEvent(new NewNotificationEvent(new Notification("Game saved successfully", 2, true)));
                });
            }
        }
    }
}
