/*
 * Base connector rule whose Check always returns true; subclasses override it to reject a
 * connection.
 */
using UnityEngine;
using Prinelix.Utilities;

namespace Prinelix.Crafting
{
    public class ConnectorCheck : MonoBehaviour
    {
        public virtual bool Check(Placement placement, Connector connector)
        {
            return true;
        }
    }
}
