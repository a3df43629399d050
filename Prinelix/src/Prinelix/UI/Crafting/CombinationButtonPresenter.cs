/*
 * Builds one crafting-recipe button. It shows the combination's name and icon, or a locked
 * placeholder, and fills a container with one material row for each distinct required material
 * type, each row counting what the provider holds against what is needed. Initialize must run
 * before any click, because it sets the combination, the tooltip target and the validity that
 * Button_Click reads. Clicks on the button or on any material row pass one shared gate and then
 * raise Click for the owning menu. Hovering a material row shows or hides the shared tooltip.
 */
using Prinelix.Crafting;
using Prinelix.Utilities;
using Prinelix.Utilities.Reflection;
using Prinelix.Utilities.UGUI;
using Smooth.Slinq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Prinelix.UI.Crafting
{
	public class CombinationButtonPresenter : MonoBehaviour, ISelectHandler
	{
		[SerializeField]
		private CombinationButtonViewAdapterBase _view;
		private CraftingCombination _combination;
		private CraftingMaterialTooltipPresenter _tooltipPresenter;
		/// <summary>
		/// Whether the owning menu allowed crafting when this button was built. Every click checks
		/// it.
		/// </summary>
		private bool _enabled;
		/// <summary>
		/// True only when every distinct material has enough on hand. It stays false for locked
		/// combinations because CreateMaterials never runs for them.
		/// </summary>
		private bool _valid;

		public CraftingCombination Combination { get { return _combination; } }
		public event Action<CombinationButtonPresenter> Click;
		protected virtual void OnClick(CombinationButtonPresenter sender)
		{
			if (Click != null)
				Click(sender);
		}
		
		public event Action<CombinationButtonPresenter> Selected;
		protected virtual void OnSelected(CombinationButtonPresenter sender)
		{
			if (Selected != null)
				Selected(sender);
		}
		
		public void Initialize(CraftingCombination combination, CraftingMaterialTooltipPresenter tooltipPresenter, ICraftingMaterialsProvider materialProvider, bool enabled)
		{
			_tooltipPresenter = tooltipPresenter;
			_combination = combination;
			_enabled = enabled;

			if (!_combination.IsLocked)
			{
			    // Lower-casing first lets title casing fix all-capital names, e.g. "IRON AXE"
			    // becomes "Iron Axe".
			    _view.NameLabel.Text = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(_combination.Name.ToLower());
			    _view.Icon.Sprite = _combination.Sprite;
			    _view.Icon.Enabled = true;
			    _view.LockedIcon.Enabled = false;
			    // Limited combinations stay visible but cannot be interacted with.
			    _view.CanvasGroup.Interactable = !_combination.IsLimited;

				_view.Button.Click += Button_Click;

				CreateMaterials(materialProvider);
			}
			else
			{
			    // Locked combinations get no click handler and no material rows.
			    _view.NameLabel.Text = "???";
			    _view.Icon.Enabled = false;
			    _view.LockedIcon.Enabled = true;
			    _view.CanvasGroup.Interactable = false;
			}
		}

		private void OnDestroy()
		{
			_tooltipPresenter.Hide();

			Click = null;
			Selected = null;
		}

		private void CreateMaterials(ICraftingMaterialsProvider materialsProvider)
		{
			BravaNia.DestroyAllChildren(_view.MaterialsContainer.transform);

			int distinctMaterialCount = 0;
			int validMaterialCount = 0;

			_combination.Materials
                .Slinq()
                .ToLookup(m => new { m.InteractiveType, m.AttributeType })
                .SlinqAndDispose()
				.ForEach(distinctMaterial =>
				{
					// Example: a combination listing one type twice and another once yields two
					// rows, with required 2 and 1. Available counts the provider's materials whose
					// CraftingType matches the same pair.
					int available = CountMaterialInCollection(distinctMaterial.key.AttributeType, distinctMaterial.key.InteractiveType, materialsProvider.GetCraftingMaterials().Slinq().Select(m => m.CraftingType).ToList());
					int required = CountMaterialInCollection(distinctMaterial.key.AttributeType, distinctMaterial.key.InteractiveType, _combination.Materials);

					CombinationMaterialPresenter material = Instantiate(_view.MaterialPrefab);
					material.transform.SetParent(_view.MaterialsContainer.transform, false);
					// Each new row is moved to the front, so rows end up in the reverse of the
					// grouping order.
					material.transform.SetAsFirstSibling();
					material.Initialize(distinctMaterial.key.AttributeType, distinctMaterial.key.InteractiveType, available, required);
					material.Click += CombinationButtonMaterial_Click;
					material.MouseEnter += CombinationButtonMaterial_MouseEnter;
					material.MouseLeave += CombinationButtonMaterial_MouseLeave;

					distinctMaterialCount++;
					
					if (available >= required)
						validMaterialCount++;
				});

			// With no materials both counts are zero, so the combination counts as valid.
			_valid = validMaterialCount == distinctMaterialCount;
		}
		
		public void OnSelect(BaseEventData eventData)
		{
			OnSelected(this);
		}
		
		public void Button_Click(object sender)
		{
			// Material-row clicks come through here too, so combinations that are locked, limited,
			// short of materials or disabled never raise Click.
			if (!_enabled || !_valid || _combination.IsLocked || _combination.IsLimited)
				return;

			OnClick(this);
		}

		private void CombinationButtonMaterial_Click(CombinationMaterialPresenter sender)
		{
			Button_Click(sender);
		}
		private void CombinationButtonMaterial_MouseEnter(CombinationMaterialPresenter sender, PointerEventData eventData)
		{
			_tooltipPresenter.Show(sender.Name, eventData);
		}
		private void CombinationButtonMaterial_MouseLeave(CombinationMaterialPresenter sender, PointerEventData eventData)
		{
			_tooltipPresenter.Hide();
		}

		private int CountMaterialInCollection(AttributeType attributeType, InteractiveType interactiveType, IEnumerable<CraftingType> materials)
		{
			// Matches each entry through CraftingType's two-argument Equals against both type
			// values.
			return materials.Slinq().Where(m => m.Equals(attributeType, interactiveType)).Count();
		}
	}
}
