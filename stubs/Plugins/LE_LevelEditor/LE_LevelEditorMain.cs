// Stand-in for the level editor (LE_LevelEditor): the editor's main object with its registered object
// prefabs and the container that placed objects go under. Instance creates it on first use.
using System.Collections.Generic;
using UnityEngine;
using LE_LevelEditor.Core;

namespace LE_LevelEditor
{
    public class LE_LevelEditorMain : MonoBehaviour
    {
        private static LE_LevelEditorMain _instance;

        public List<LE_Object> MapObjectReferences = new List<LE_Object>();
        public Transform ObjectDumpContainer;

        public static LE_LevelEditorMain Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new GameObject("LE_LevelEditorMain").AddComponent<LE_LevelEditorMain>();
                return _instance;
            }
        }

        private void Awake()
        {
            if (_instance == null)
                _instance = this;
        }

        private void OnDestroy()
        {
            if (_instance == this)
                _instance = null;
        }

        // Creates the container for placed objects and drops references to destroyed prefabs.
        public void InitializeObjects()
        {
            if (ObjectDumpContainer == null)
            {
                ObjectDumpContainer = new GameObject("Objects").transform;
                ObjectDumpContainer.parent = transform;
            }
            MapObjectReferences.RemoveAll(o => o == null);
        }
    }
}

namespace LE_LevelEditor.Core
{
    // A level-editor object, found by its prefab id.
    public class LE_Object : MonoBehaviour
    {
        public string PrefabId;
    }
}
