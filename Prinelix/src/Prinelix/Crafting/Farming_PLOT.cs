/*
 * Connects a farm plot building to player interaction and saving. When the player uses a held
 * object on it, the object's kind decides the action. A Plantable starts a crop, a
 * Constructable_HOE clears it, and a water container with servings left waters it; anything else
 * falls through to the base Interact. The plot's water level is shown as an attribute value from 0
 * to 1. Plot state is stored inside this object's own save data under the "Plot" key.
 */
using BuildingWorkbench;
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using UnityEngine;

namespace Prinelix.Crafting
{
	/// <summary>
	/// Plot also requires Farming_PLOT, so the two components always sit on the same GameObject;
	/// _plot is filled in through the prefab processor attribute.
	/// </summary>
	[RequireComponent(typeof(Plot))]
	public class Farming_PLOT : ConstructionObject, IHaveAttribute, IInteractable, IBase
	{
		[PREFAB_PROCESSOR_GetComponent]
		[SerializeField]
		private Plot _plot;

		[Header("ATTRIBUTE")]

		[SerializeField]
		private IconType _type;

		/// <summary>
		/// Makes the same checks in the same order as InteractWithObject (plantable, then hoe, then
		/// water container with servings), so the label shown matches the action that would run;
		/// any other object gets an empty label.
		/// </summary>
		public override string GetInteractionDescription(IBase obj)
		{
			if (obj.IsNullOrDestroyed())
			{
				return string.Empty;
			}
			else
			{
				Plantable plantable = obj.gameObject.GetComponent<Plantable>();
				if (plantable != null)
				{
					return "PLANT " + obj.DisplayName;
				}
				else if (obj is Constructable_HOE)
				{
					return "CLEAR";
				}
				else if (IsRefillable(obj))
				{
					InteractiveObject_FOOD item = obj as InteractiveObject_FOOD;
					if (item != null && item.Servings > 0)
					{
						return "WATER";
					}
				}

				return string.Empty;
			}
		}

		IconType IHaveAttribute.Type => _type;

		/// <summary>
		/// Reports the plot's water as a fraction: 3 of 5 units gives 0.6.
		/// </summary>
		float IHaveAttribute.GetValue()
		{
			return _plot.GetNormalizedWater();
		}

		/// <summary>
		/// Subscribing here means the name prefix is set on every planting, including the one
		/// Plot.CreateCrop runs while loading.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();
			_plot.Planted += Plot_Planted;
		}

		/// <summary>
		/// The null check covers a Plot that is already gone; ClearCrop hands the plants back to
		/// the factory so they do not outlive the plot.
		/// </summary>
		private void OnDestroy()
		{
			if (_plot != null)
			{
				_plot.Planted -= Plot_Planted;
				_plot.ClearCrop();
			}
		}

		/// <summary>
		/// name is the crop's PlantType text, so a crop named X gives the prefix "X - ".
		/// </summary>
		private void Plot_Planted(string name)
		{
			DisplayNamePrefixes = name + " - ";
		}

		public override bool InteractWithObject(IPlayer player, IBase obj)
		{
			Plantable plantable = obj.gameObject.GetComponent<Plantable>();
			if (plantable != null)
			{
				// Plant returns false while a crop is still growing, and then the seed stays in
				// the player's hand.
				bool result = _plot.Plant(plantable);
				if (result)
				{
					PlayerRegistry.LocalPlayer.Holder.ReleaseAndDestroy(obj as IPickupable);
				}
				return result;
			}
			else if (obj is Constructable_HOE)
			{
				bool result = _plot.ClearCrop();
				if (result)
				{
					DisplayNamePrefixes = string.Empty;
				}
				return result;
			}
			else if (IsRefillable(obj))
			{
				InteractiveObject_FOOD item = obj as InteractiveObject_FOOD;
				if (item != null && item.Servings > 0)
				{
					// One unit of fresh water per serving; the serving is used up only if
					// WaterCrop accepts it, which needs a growing crop below full water.
					bool result = _plot.WaterCrop(1, false);
					if (result)
					{
						item.Servings--;
					}
					return result;
				}
				else
				{
					return false;
				}
			}
			else
			{
				return Interact(player);
			}
		}

		public override void Place()
		{
			base.Place();

			_plot.Place();
		}

		private bool IsRefillable(IBase obj)
		{
			// These four interactive types count as water containers for both the label and the
			// watering action.
			return obj.CraftingType.InteractiveType == InteractiveType.FOOD_WATER_BOTTLE ||
				obj.CraftingType.InteractiveType == InteractiveType.FOOD_WATER_SKIN ||
				obj.CraftingType.InteractiveType == InteractiveType.TOOLS_BUCKET ||
				obj.CraftingType.InteractiveType == InteractiveType.FOOD_COCONUT_FLASK;
		}

		public override JObject Save()
		{
			JObject jObj = base.Save();
			// A failed plot save is logged, and the base data is still returned without a "Plot"
			// field.
			try
			{
				JObject plotData = _plot.Save();

				if (plotData != null)
				{
					jObj.AddField("Plot", plotData);
				}
			}
			catch (System.Exception e)
			{
				Debug.LogError("Farming_PLOT::Save:: Error saving plot.\n" + e);
			}
			return jObj;
		}

		public override void Load(JObject data)
		{
			base.Load(data);
			try
			{
				JObject plotData = data.GetField("Plot");

				// Saves without a "Plot" field skip plot loading and leave the plot empty.
				if (plotData != null)
				{
					_plot.Load(plotData);
				}
			}
			catch (System.Exception e)
			{
				Debug.LogError("Farming_PLOT::Load:: Error loading plot.\n" + e);
			}
		}

		GameObject IBase.gameObject => gameObject;
	}
}
