using System.Collections.Generic;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using UnityEngine;

using JObject = Prinelix.Serialization.Json.JObject;
using JSerializer = Prinelix.Serialization.Json.JSerializer;

namespace Prinelix.Crafting
{
    /// <summary>
    /// This also runs in edit mode, so the lazy getters and Refresh can be used outside play.
    /// </summary>
    [ExecuteInEditMode]
    public class Connector : MonoBehaviour
    {
        /// <summary>
        /// <see cref="Constructing"/>
        /// </summary>
        [SerializeField] private Constructing _constructing;

        public Constructing Constructing
        {
            get { return _constructing; }
            set { _constructing = value; }
        }
        
        /// <summary>
        /// The <see cref="Constructions"/> touching this connector.
        /// </summary>
        private List<Constructing> _constructions = new List<Constructing>();

        public IList<Constructing> Constructions { get { return _constructions; } }
        
        /// <summary>
        /// <see cref="Type"/>
        /// The type of the connection.
        /// </summary>
        [SerializeField] private ConnectorType _type;

        /// <summary>
        /// <see cref="MaximumTier"/>
        /// </summary>
        [SerializeField] private AttributeType _maximumTier = AttributeType.None;

        /// <summary>
        /// <see cref="CanSet"/>
        /// </summary>
        [SerializeField] private bool _canSet = true;

        /// <summary>
        /// Whether or not the connector types must match in order to connect.
        /// </summary>
        [SerializeField] private bool _checkType = true;

        /// <summary>
        /// The type of connector this is. Two connectors must have the same type in order to connect.
        /// </summary>
        public ConnectorType Type { get { return _type; } }

        /// <summary>
        /// The maximum tier of construction that can connect to this connector.
        /// </summary>
        public AttributeType MaximumTier { get { return _maximumTier; } }

        /// <summary>
        /// Whether or not this connector can be set to any state. Some connectors are not intended to be set.
        /// </summary>
        public bool CanSet { get { return _canSet; } }

        /// <summary>
        /// <see cref="IsValid"/>
        /// </summary>
        [SerializeField] private bool _isValid;

        /// <summary>
        /// Writes are ignored silently when CanSet is false, and that includes Refresh.
        /// </summary>
        public bool IsValid { get { return _isValid; } set { if (_canSet) { _isValid = value; } } }

        /// <summary>
        /// <see cref="Collider"/>
        /// </summary>
        private SphereCollider _collider;

        public SphereCollider Collider
        {
            get
            {
                if (_collider == null)
                {
                    _collider = GetComponent<SphereCollider>();
                }
                
                return _collider;
            }
        }

        /// <summary>
        /// <see cref="Checks"/>
        /// </summary>
        private ConnectorCheck[] _checks;

        /// <summary>
        /// The checks on this connector.
        /// </summary>
        public IList<ConnectorCheck> Checks
        {
            get
            {
                if (_checks == null)
                {
                    _checks = GetComponents<ConnectorCheck>();
                }
                
                return _checks;
            }
        }

        /// <summary>
        /// Enables or disables this connector.
        /// </summary>
        /// <param name="enabled"></param>
        public void Enable(bool enabled)
        {
            this.Collider.enabled = enabled;
        }

        /// <summary>
        /// Attempts to connect this <see cref="Connector"/> to the passed <see cref="Connector"/> with the passed <see cref="Placement"/>.
        /// The placement will be affected by the passed connector.
        /// </summary>
        /// <param name="connector"></param>
        /// <param name="placement"></param>
        /// <returns></returns>
        public bool ConnectTo(Connector connector, Placement placement)
        {
            // Don't connect to the connector if the connector isn't valid.
            if (!connector.IsValid)
            {
                return false;
            }
            
            // Don't connect to the connector if it isn't the right type (if we're checking the type).
            if(_checkType && _type != connector.Type)
            {
                return false;
            }
            
            // Check if this is too tall to connect to this type, and return if false - don't connect.
            if (_maximumTier > AttributeType.None && _constructing.CraftingType.AttributeType > _maximumTier)
            {
                return false;
            }

            for (int i = 0; i < Checks.Count; ++i)
            {

                bool check = Checks[i].Check(placement, connector);
                if (!check)
                {
                    return false;
                }
            }
            
            placement.Position = connector.transform.position;
            placement.Rotation = connector.transform.rotation;

            return true;
        }

        /// <summary>
        /// Refreshes whether or not this <see cref="Connector"/> is available to be connected to.
        /// </summary>
        public void Refresh()
        {
            // The overlap test uses the parent object's layer and leaves out this connector's own
            // construction; the connector counts as free only when nothing else overlaps it.
            _constructions.Clear();
            IList<Constructing> constructions =
                PrinelixPhysics.GetComponentsInSphere<Constructing>(transform.position, Collider.radius,
                    1 << transform.parent.gameObject.layer);

            for (int i = 0; i < constructions.Count; ++i)
            {
                Constructing construction = constructions[i];
                if (construction != _constructing)
                {
                    _constructions.Add(construction);
                }
            }

            IsValid = (_constructions.Count == 0);
        }

        /// <summary>
        /// Constructions are saved as reference ids under indexed keys; Load only reads child
        /// values in order, so the key names do not matter there.
        /// </summary>
        public JObject Save()
        {
            JObject data = new JObject();

            data.AddField(nameof(IsValid), JSerializer.Serialize(IsValid));
            data.AddField(nameof(Type), JSerializer.Serialize(Type));

            JObject colliderData = JSerializer.Serialize(Collider);
            data.AddField(Collider.GetType().Name, colliderData);

            {
                JObject constructions = new JObject();
                for (int i = 0; i < _constructions.Count; ++i)
                {
                    Constructing construction = _constructions[i];
                    constructions.AddField("[" + i + "]Construction", JSerializer.Serialize(construction.ReferenceId));
                }

                data.AddField(nameof(Constructions), constructions);
            }

            return data;
        }


        public void Load(JObject data)
        {
            // Writes the backing field directly, so the saved value is restored even when CanSet
            // is false.
            bool isValid = data.GetField(nameof(IsValid)).GetValue<bool>();
            _isValid = isValid;

            // Older saves without Type fall back to the IsMultistory flag, and when that flag is
            // false the current type is kept.
            JObject type = data.GetField(nameof(Type));
            if (type)
            {
                _type = JSerializer.Deserialize<ConnectorType>(type);
            }
            else
            {
                bool isMultistory = data.GetField("IsMultistory").GetValue<bool>();
                if (isMultistory)
                {
                    _type = ConnectorType.FLOOR;
                }
            }

            JObject colliderData = data.GetField(Collider.GetType().Name);
            JSerializer.DeserializeInto(colliderData, Collider);

            _constructions = new List<Constructing>();
            JObject constructions = data.GetField(nameof(Constructions));
            if (constructions != null && !constructions.IsNull())
            {
                for (int i = 0; i < constructions.Children.Count; ++i)
                {
                    string constructionData = constructions.Children[i].GetValue<string>();
                    // References are resolved after the rest of the level loads, because the
                    // target constructions may not exist yet at this point.
                    LevelLoader.CurrentLoader.DeferredLoading.Add(() =>
                    {
                        Constructing construction = SavingUtilities.FindObjectByReferenceIdOfType<Constructing>(constructionData);
                        if (construction)
                        {
                            _constructions.Add(construction);
                        }
                        else
                        {
                            Debug.LogError($"{nameof(Connector)}::{nameof(Load)}:: Error finding construction by reference [{constructionData}]");
                        }
                    });
                }
            }
        }
    }
}
