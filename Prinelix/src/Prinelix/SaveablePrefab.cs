using System;
using Prinelix.Serialization.Json;
using UnityEngine;

namespace Prinelix
{
    // An object created from the prefab catalogue and saved with the world. Its ReferenceId is made
    // when first asked for, is new for every copy of a prefab, and is kept through save and load.
    public class SaveablePrefab : MonoBehaviour, ISaveablePrefab, IGenerationObject
    {
        [SerializeField] private string _prefabId;
        [SerializeField, HideInInspector] private string _referenceId;
        // The instance the reference id was made for; a clone copies the id but not this.
        private int _referenceOwner;

        public string PrefabId
        {
            get => _prefabId;
            set => _prefabId = value;
        }

        public string ReferenceId
        {
            get
            {
                if (string.IsNullOrEmpty(_referenceId) || _referenceOwner != GetInstanceID())
                {
                    ReferenceId = Guid.NewGuid().ToString();
                }
                return _referenceId;
            }
            set
            {
                _referenceId = value;
                _referenceOwner = GetInstanceID();
            }
        }

        public virtual JObject Save()
        {
            var data = new JObject();
            data.AddField("ReferenceId", ReferenceId);
            return data;
        }

        public virtual void Load(JObject data)
        {
            JObject referenceId = data.GetField("ReferenceId");
            if (referenceId)
            {
                ReferenceId = referenceId.GetValue<string>();
            }
        }

        // Called instead of Load on objects placed by a custom map.
        public virtual void OnCustomMapLoaded()
        {
        }
    }
}
