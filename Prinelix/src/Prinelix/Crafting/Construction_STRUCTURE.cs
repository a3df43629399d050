/*
 * Groups construction pieces under one rigidbody-backed object. Its list of pieces is saved as
 * reference ids and rebuilt on load. The structure's gameObject is destroyed when its last piece
 * is removed.
 */
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Prinelix.Crafting
{
	public class Construction_STRUCTURE: BaseObject
	{
		[SerializeField, PREFAB_PROCESSOR_GetComponent]
		private Rigidbody _rigidbody;

		private List<Constructing> _constructions = new List<Constructing>();
		public IList<Constructing> Constructions { get { return _constructions; } }

		public Rigidbody rigidbody { get { return _rigidbody; } }

		public virtual void AddConstruction(Constructing constructing)
		{
			_constructions.Add(constructing);
		}

		public void RemoveConstruction(Constructing constructing)
		{
			_constructions.Remove(constructing);

			// Reaching zero destroys the structure itself, so callers must not use it after
			// removing its final piece.
			if (_constructions.Count == 0)
			{
				gameObject.Destroy();
			}
		}

		public TConstruction GetConstruction<TConstruction>() where TConstruction : Constructing
		{
			// Matches the exact runtime type, so subclasses of TConstruction are not returned.
			// Gives the first match in list order, or null.
			return _constructions.FirstOrDefault(construction => construction.GetType() == typeof(TConstruction)) as TConstruction;
		}
		public virtual void Recenter()
		{
		}

		public override JObject Save()
		{
			JObject data = base.Save();
			JObject constructionsArray = new JObject();

			for (int i = 0; i < _constructions.Count; i++)
			{
				Constructing construction = _constructions[i];

				// The index prefix keeps keys unique when pieces share a name: two pieces named X
				// become "[0]X" and "[1]X". Load reads only the values.
				constructionsArray.AddField("[" + i + "]" + construction.name, construction.ReferenceId);
			}

			data.AddField("Constructions", constructionsArray);

			return data;
		}

		public override void Load(JObject data)
		{
			base.Load(data);

			JObject jsonObject = data.GetField("Constructions");

			if (jsonObject != null && !jsonObject.IsNull())
			{
				for (int i = 0; i < jsonObject.Children.Count; i++)
				{
					JObject child = jsonObject.Children[i];
					string referenceId = child.GetValue<string>();

					// Each lookup is queued on the loader's DeferredLoading list instead of
					// running now. An id that resolves to nothing is simply skipped.
					LevelLoader.CurrentLoader.DeferredLoading.Add(delegate
					{
						Constructing construction = SavingUtilities.FindObjectByReferenceIdOfType<Constructing>(referenceId);

						if (construction)
						{
							construction.Structure = this;
							construction.TransformParent = transform;
							construction.transform.parent = transform;
							// The piece's stored Pos and Rot are applied as local values after
							// reparenting, and scale is reset to one.
							construction.transform.localPosition = construction.Pos;
							construction.transform.localRotation = construction.Rot;
							construction.transform.localScale = Vector3.one;

							// Goes through the virtual AddConstruction, so subclass logic such as
							// the gyro's assembly check also runs for loaded pieces.
							AddConstruction(construction);
						}
					});
				}
			}
		}
	}
}
