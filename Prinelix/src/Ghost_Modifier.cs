/*
 * While a raft-layer object is enabled, physics ignores collisions between raft-layer objects, and
 * disabling it turns them back on. This setting applies to the whole layer pair, not just to this
 * object.
 */
using UnityEngine;

public class Ghost_Modifier : MonoBehaviour
{
	void OnEnable()
    {
        if(this.gameObject.layer == Layers.CONSTRUCTIONS_RAFTS)
        {
            Physics.IgnoreLayerCollision(Layers.CONSTRUCTIONS_RAFTS, Layers.CONSTRUCTIONS_RAFTS, true);
        }
	}
	
	void OnDisable()
    {
        if (this.gameObject.layer == Layers.CONSTRUCTIONS_RAFTS)
        {
            Physics.IgnoreLayerCollision(Layers.CONSTRUCTIONS_RAFTS, Layers.CONSTRUCTIONS_RAFTS, false);
        }
    }
}
