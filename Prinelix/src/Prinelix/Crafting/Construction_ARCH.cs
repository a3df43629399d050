/*
 * A wall panel with a door opening. Its extra wall collider is on only while it is placed or
 * destroyed, and it refuses damage while its door connector reports not valid.
 */
using Prinelix.Serialization.Json;
using UnityEngine;

namespace Prinelix.Crafting
{
    public class Construction_ARCH : Construction_PANEL, IHaveAttribute
    {
        [SerializeField]
        private Connector _doorConnector;
        [SerializeField]
        private Collider _wallCollider;

        public override void Place()
        {
            // The wall collider takes part in base placement and is switched off again right
            // after, so the placed arch is left without it.
            _wallCollider.enabled = true;
            base.Place();
            _wallCollider.enabled = false;
        }

        public override void Destroy()
        {
            _wallCollider.enabled = true;
            base.Destroy();
        }

        public override void Damage(float damage)
        {
            // Refused damage only shows a short notification, and base damage is not applied.
            if (!_doorConnector.IsValid)
            {
                Singleton<NotificationSystem>.Instance.KillCurrentNotification();
                Singleton<NotificationSystem>.Instance.NewNotification("I can't destroy this. It supports a door.", 2f);
            }
            else
                base.Damage(damage);
        }
    }
}
