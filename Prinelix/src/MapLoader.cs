/*
 * Instantiates map objects from a JSON object whose children each name a prefab id, matched
 * against the level editor's MapObjectReferences. Each clone is placed at a staging position,
 * parented under ObjectDumpContainer, and, when its entry carries an "_E" field, given Transform
 * data deserialized from that entry. LoadMap starts the sequence on MEC and returns the handle so
 * callers can wait on it. The ILoader queues and IsLoading are exposed for callers and are not
 * read by this sequence.
 */
using System;
using System.Collections.Generic;
using Prinelix.Serialization.Json;
using LE_LevelEditor;
using LE_LevelEditor.Core;
using MEC;
using Slinqable = Smooth.Slinq.Slinqable;
using UnityEngine;

public class MapLoader : MonoBehaviour, ILoader
{
    public IList<Action> DeferredLoading { get { return _deferredLoading; } }
    public IList<Action> PostLoading { get { return _postLoading; } }
    public IList<Action> PhysicalLoading { get { return _physicalLoading; } }
    public bool IsLoading { get; set; }

    private List<Action> _deferredLoading = new List<Action>();
    private List<Action> _postLoading = new List<Action>();
    private List<Action> _physicalLoading = new List<Action>();

    public CoroutineHandle LoadMap(JObject data)
    {
        return Timing.RunCoroutine(LoadMap_Sequence(data));
    }

    public IEnumerator<float> LoadMap_Sequence(JObject data)
    {
        // Staging position starts at height 5000 and moves 50 along z per created object, so the
        // third one lands at (0, 5000, 100) unless Transform data overrides it; skipped entries do
        // not advance it.
        var position = new Vector3(0, 5000, 0);

        var singleton = LE_LevelEditorMain.Instance;
        // Editor objects are initialised and one frame passes before MapObjectReferences is read.
        singleton.InitializeObjects();
        yield return 0f;

        if (data != null && !data.IsNull())
        {
            // A return inside this lambda skips only the current child; the remaining children are
            // still processed.
            Slinqable.Slinq(data.Children).ForEach(itemData =>
            {
                var prefabField = itemData.GetField("prefab");

                if (!prefabField)
                {
                    Debug.LogError("MapLoader::LoadMap:: Error loading. No prefab id field found for object data.");
                    return;
                }

                var thisPrefabId = prefabField.GetValue<string>();
                if (string.IsNullOrEmpty(thisPrefabId))
                {
                    Debug.LogError("MapLoader::LoadMap:: Error loading instantiated object with empty prefab id.");
                    return;
                }

                GameObject newObject = null;

                // Linear scan of the references; the first one whose PrefabId matches wins.
                foreach (var LEobj in singleton.MapObjectReferences)
                    if (LEobj.PrefabId == thisPrefabId)
                    {
                        newObject = Instantiate(LEobj.gameObject);
                        // Strips Unity's "(Clone)" suffix so the instance carries the prefab's
                        // name.
                        newObject.name = newObject.name.Replace("(Clone)", "");
                        break;
                    }

                if (newObject)
                {
                    var transform = newObject.GetComponent<Transform>();
                    transform.position = position;
                    // Assigning transform.parent keeps the world position, so the staging position
                    // set above survives re-parenting.
                    transform.parent = singleton.ObjectDumpContainer;

                    position += new Vector3(0, 0, 50);

                    var name = newObject.name;

                    if (newObject)
                    {
                        var editorObject = itemData.GetField("_E");
                        // Only entries flagged with "_E" get their saved Transform applied; others
                        // stay at the staging position.
                        if (editorObject)
                        {
                            try
                            {
                                var baseData = itemData.GetField(nameof(Transform));
                                JSerializer.DeserializeInto(baseData, newObject.gameObject.transform);
                            }
                            catch (System.Exception e)
                            {
                                Debug.LogError("MapLoader::LoadMap:: Error loading editor object. Object has now been destroyed. \n\nName: " + newObject.name + "\nMessage: " + e);
                            }
                        }
                    }
                    else
                    {
                        Debug.LogError("MapLoader::LoadMap:: Error loading prefab [" + name + "]. Object was modified before loading began. \nCheck the object's Awake, Start, Update and FixedUpdate methods for missing [LevelLoader.IsLoading] checks.");
                    }
                }
                else
                {
                    Debug.LogError("mapLoader:: Error loading object " + thisPrefabId + " :: no object to be instantiated!");
                }
            });
        }
        else
        {
            Debug.LogError("mapLoader:: Error loading map data:: no data!");
        }
    }
}
