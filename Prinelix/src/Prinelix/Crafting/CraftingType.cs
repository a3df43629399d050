/*
 * Identifies an item by an attribute and an interactive kind, persisted as enum names in
 * serialized strings. The enum values are parsed lazily from those strings. Equality is loose:
 * when one side's attribute is INVALID or its interactive kind is None, only the other field is
 * compared. It saves to and loads from JSON under the keys IType and MType.
 */
using Prinelix.Serialization.Json;
using Prinelix.Utilities.Reflection;
using System;
using UnityEngine;

namespace Prinelix.Crafting
{
	[Serializable]
	public class CraftingType: ISaveable, IEquatable<CraftingType>
	{
		private InteractiveType _interactiveType;
		private AttributeType _attributeType;

		[HideInInspector, SerializeField]
		private string _iTypeId;

		[HideInInspector, SerializeField]
		private string _mTypeId;

		private bool _refreshIType;
		private bool _refreshMType;

		public InteractiveType InteractiveType
		{
			get
			{
				if (_refreshIType)
				{
					// Parsing here ignores case, unlike the exact-case parse in Load.
					_interactiveType = (InteractiveType)Enum.Parse(typeof(InteractiveType), _iTypeId, true);
					_refreshIType = false;
				}

				return _interactiveType;
			}
			set
			{
				_interactiveType = value;
				// The setter keeps the stored name in step with the value, so a later refresh
				// parses back to the same value.
				_iTypeId = _interactiveType.ToString();
			}
		}

		public AttributeType AttributeType
		{
			get
			{
				if (_refreshMType)
				{
					_attributeType = (AttributeType)Enum.Parse(typeof(AttributeType), _mTypeId, true);
					_refreshMType = false;
				}

				return _attributeType;
			}
			set
			{
				_attributeType = value;
				_mTypeId = _attributeType.ToString();
			}
		}

		protected CraftingType()
		{
			// Both flags start true, so the first read after construction parses the stored
			// strings.
			_refreshIType = true;
			_refreshMType = true;
		}

		public CraftingType(AttributeType attributeType, InteractiveType interactiveType): this()
		{
			AttributeType = attributeType;
			InteractiveType = interactiveType;
		}

		public override bool Equals(object obj)
		{
			CraftingType objCrafting = obj as CraftingType;

			return Equals(objCrafting);
		}

		public bool Equals(CraftingType craftingType)
		{
			if ((object)craftingType == null)
			{
				return false;
			}

			return Equals(craftingType.AttributeType, craftingType.InteractiveType);
		}

		public bool Equals(AttributeType attributeType, InteractiveType interactiveType)
		{
			// Interactive-only match: (INVALID, X) equals (A, X) for any attribute A.
			if ((AttributeType == AttributeType.INVALID && InteractiveType != InteractiveType.None) || (attributeType == AttributeType.INVALID && interactiveType != InteractiveType.None))
				return InteractiveType == interactiveType;

			// Attribute-only match: (A, None) equals (A, Y) for any Y. Otherwise both fields must
			// match.
			if ((AttributeType != AttributeType.INVALID && InteractiveType == InteractiveType.None) || (attributeType != AttributeType.INVALID && interactiveType == InteractiveType.None))
				return AttributeType == attributeType;

			return AttributeType == attributeType && InteractiveType == interactiveType;
		}

		public static bool operator ==(CraftingType a, CraftingType b)
		{
			if ((object)a == null && (object)b == null)
				return true;

			if ((object)a == null || (object)b == null)
				return false;

			return a.Equals(b);
		}

		public static bool operator !=(CraftingType a, CraftingType b)
		{
			return !(a == b);
		}

		public override int GetHashCode()
		{
			// The result is ((13*7)+attributeHash)*7+interactiveHash.
			int hash = 13;

			hash = hash * 7 + AttributeType.GetHashCode();
			hash = hash * 7 + InteractiveType.GetHashCode();

			return hash;
		}

		public override string ToString()
		{
			string attributeDescription = AttributeType.GetDescriptionAttribute();
			string interactiveDescription = InteractiveType.GetDescriptionAttribute();

			// Trim removes the separating space when either description is empty.
			return string.Format("{0} {1}", attributeDescription, interactiveDescription).Trim();
		}

		public JObject Save()
		{
			JObject interactiveTypeJson = JSerializer.Serialize(InteractiveType);
			JObject attributeTypeJson = JSerializer.Serialize(AttributeType);

			JObject data = new JObject();
			data.AddField("IType", interactiveTypeJson);
			data.AddField("MType", attributeTypeJson);

			return data;
		}

		public void Load(JObject data)
		{
			JObject interactiveTypeJson = data.GetField("IType");

			if (interactiveTypeJson != null)
			{
				try
				{
					// The name must match exactly in case. A name that fails to parse sets
					// INVALID, and an absent field leaves the current value.
					InteractiveType = (InteractiveType)Enum.Parse(typeof(InteractiveType), interactiveTypeJson.GetValue<string>());
				}
				catch (ArgumentException)
				{
					InteractiveType = InteractiveType.INVALID;
				}
			}

			JObject attributeTypeJson = data.GetField("MType");

			if (attributeTypeJson != null)
			{
				try
				{
					AttributeType = (AttributeType)Enum.Parse(typeof(AttributeType), attributeTypeJson.GetValue<string>());
				}
				catch (ArgumentException)
				{
					AttributeType = AttributeType.INVALID;
				}
			}
		}
	}
}
