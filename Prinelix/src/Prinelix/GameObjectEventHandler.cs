using UnityEngine;

namespace Prinelix
{
    /// <summary>
    /// Provides a wrapper for the GameObjectEventHandler.
    /// </summary>
    public delegate void GameObjectEventHandler(GameObject go);
}
