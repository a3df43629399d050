using System;
using UnityEngine;

namespace Prinelix.Crafting
{
    // The models the player's hands show during scripted actions (kindling while lighting a fire, the
    // knife while skinning, the paddle while rowing), each found by the item type it stands for.
    public class EventItemProxies : MonoBehaviour
    {
        [Serializable]
        public class EventItemProxy
        {
            public AttributeType AttributeType;
            public InteractiveType InteractiveType;
            public GameObject Proxy;
        }

        [SerializeField] private EventItemProxy[] _proxies = new EventItemProxy[0];

        // Null when no proxy stands for the type.
        public GameObject GetProxy(AttributeType attributeType, InteractiveType interactiveType)
        {
            foreach (EventItemProxy proxy in _proxies)
            {
                if (proxy.AttributeType == attributeType && proxy.InteractiveType == interactiveType)
                {
                    return proxy.Proxy;
                }
            }
            return null;
        }

        // True while any proxy is shown, i.e. the hands are busy.
        public bool CheckProxiesActive()
        {
            foreach (EventItemProxy proxy in _proxies)
            {
                if (proxy.Proxy && proxy.Proxy.activeSelf)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
