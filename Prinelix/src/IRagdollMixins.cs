/*
 * Extension methods that save a ragdoll's child rigidbodies as JSON and later restore them by
 * child index.
 */
using UnityEngine;
using Prinelix.Utilities;
using Prinelix.Serialization.Json;
public static class IRagdollMixins
{
    public static JObject SaveRagdoll(this IRagdoll ragdoll)
    {
        JObject obj = new JObject();
        for (int i = 0; i < ragdoll.RagdollChildren.Length; i++)
        {
            JObject childData = JSerializer.Serialize(ragdoll.RagdollChildren[i].Rigidbody);
            // Each child is stored under a key built from its index, e.g. child 2 becomes
            // "[2]Ragdoll".
            obj.AddField(string.Format("[{0}]Ragdoll", i), childData);
        }
        return obj;
    }
    public static void LoadRagdoll(this IRagdoll ragdoll, JObject ragdollData)
    {
        try
        {
            for (int i = 0; i < ragdoll.RagdollChildren.Length; i++)
            {
                // Saved data is matched to children by position, not by key, so the saved order
                // must match the current RagdollChildren order.
                JObject childData = ragdollData.Children[i];
                RagdollChild child = ragdoll.RagdollChildren[i];
                try
                {
                    JSerializer.DeserializeInto(childData, child.transform);
                }
                catch (JSerializerException)
                {
                    // Data that can't be read as a transform is read again as rigidbody data,
                    // matching what SaveRagdoll writes.
                    Debug.Log("IRagdollMixins::LoadRagdoll:: Couldn't load transform, trying rigidbody...");
                    JSerializer.DeserializeInto(childData, child.Rigidbody);
                }
            }
        }
        catch (System.Exception e)
        {
            // Any failure not handled above destroys the whole ragdoll object, so no half-loaded
            // ragdoll stays in the scene.
            Debug.LogError("IRagdollMixins::LoadRagdoll:: Error loading ragdoll. Object has now been destroyed. \n\nName: " + ragdoll.gameObject.name + "\nReference Id: " + ragdoll.ReferenceId + "\nMessage: " + e);
            BravaNia.Destroy(ragdoll.gameObject);
        }

    }
}
