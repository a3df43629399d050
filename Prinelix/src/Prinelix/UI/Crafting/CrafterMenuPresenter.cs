/*
 * Runs the full crafting menu. It pages through crafting categories, lists the current category's
 * subcategories and, for the chosen subcategory, builds combination buttons; clicking one closes
 * the menu and hands the combination to the player's crafter. Show picks a category from the held
 * tool. Show(category) then checks the tool requirement, snapshots the crafter's materials and
 * rebuilds the buttons; on first display it also switches the player's input maps to the menu and
 * freezes mouse look, and Hide restores both. Content switches fade out, swap the content, then
 * fade back in through LeanTween tweens on this object.
 */
using Prinelix.Crafting;
using Prinelix.Utilities;
using StrandedMod.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace Prinelix.UI.Crafting
{
	public class CrafterMenuPresenter : ControllerBase, INeedPlayerComponent, ICloseOnFallthrough, ICraftingMaterialsProvider, IMenuPanel
	{
		/// <summary>
		/// Base fade duration in seconds. The whole menu fades in over twice this, 0.3 s.
		/// </summary>
		private const float FADE_TIME = 0.15f;
		[SerializeField]
		private CrafterMenuViewAdapterBase _view;

		[SerializeField]
		private QuickCrafterMenuPresenter _quickCrafter;

        [SerializeField]
        private CraftingMaterialTooltipPresenter _tooltipPresenter;

        [SerializeField]
        private UnityEvent _opened;

        /// <summary>
        /// Snapshot of the crafter's materials, taken on each Show(category). Combination buttons
        /// read it through ICraftingMaterialsProvider to count what is on hand.
        /// </summary>
        private IEnumerable<IBase> _availableMaterials;
		private IPlayer _player;
		private IList<CraftingCategory> _categories;
		/// <summary>
		/// Neighbours of the current category, recomputed with wrap-around by
		/// PopulateCategoryButtons. The next and previous handlers show these.
		/// </summary>
		private CraftingCategory _nextCategory;
		private CraftingCategory _previousCategory;
		private CraftingCategory _currentCategory;
		/// <summary>
		/// Remembered subcategory. It is set to null after a category change so SelectFirstButton
		/// falls back to the first one.
		/// </summary>
		private CraftingSubcategory _currentSubcategory;
		private PostEffects.IMenuEffectsController _menuEffects;
        private Crafter _crafter;
        private Holder _holder;

        IEnumerable<IBase> ICraftingMaterialsProvider.GetCraftingMaterials()
		{
			return _availableMaterials;
		}
		public IEnumerable<IBase> AvailableMaterials
		{
			get { return _availableMaterials; }
		}
		IPlayer INeedPlayerComponent.Player
		{
			get { return _player; }
		}
		public event EmptyEventHandler Opened;
		protected virtual void OnOpened()
		{
			if (Opened != null)
				Opened();

            // The serialized UnityEvent fires after the C# Opened event.
            _opened?.Invoke();
        }
		public event EmptyEventHandler Closed;
		protected virtual void OnClosed()
		{
			if (Closed != null)
				Closed();
		}
		public event EmptyEventHandler CategoryIncremented;
		protected virtual void OnCategoryIncremented()
		{
			if (CategoryIncremented != null)
				CategoryIncremented();
		}
		public event EmptyEventHandler CategoryDecremented;
		protected virtual void OnCategoryDecremented()
		{
			if (CategoryDecremented != null)
				CategoryDecremented();
		}

        bool IMenuPanel.Active
        {
            get { return _view.Visible; }
        }

        private void Start()
		{
			// Falls back to a null-object view so later calls on _view need no null checks.
			if (_view == null)
			{
				Debug.LogError("CrafterMenuPresenter:: No view component assigned!");
				_view = NullCrafterMenuViewAdapter.Instance;
			}

			ControllerFocus.Instance?.Subscribe(this);

			_categories = CraftingCombinations.Categories;
			// First() throws if the category list, or the first category's subcategories, are
			// empty.
			_currentCategory = _categories.First();
			_currentSubcategory = _currentCategory.Subcategories.First();

			SetControlEvents();

            _quickCrafter.CrafterKeyFellThrough += QuickCrafter_CraftingKeyFellThrough;

            // Starts hidden. Hide only does work when the view reports itself visible.
            Hide();
		}
		
		public override void SetView(ViewAdapterBase view)
		{
			_view = view as CrafterMenuViewAdapterBase;
			
			if (_view == null)
			{
				Debug.LogError("CrafterMenuPresenter:: No view component assigned!");
				_view = NullCrafterMenuViewAdapter.Instance;
			}
		}
		/// <summary>
		/// Show, Update and Hide use the player, holder and crafter stored here, so this must be
		/// called before them.
		/// </summary>
		public void SetPlayer(IPlayer player)
		{
			_player = player;
            _crafter = _player.Crafter;
            _holder = _player.Holder;

            // If the player camera lacks the effects component, this falls back to the
            // NullMenuEffectsController instance, so Show and Hide can call _menuEffects without a
            // null check.
            _menuEffects = (PostEffects.IMenuEffectsController)_player.PlayerCamera.Camera.GetComponent<PostEffects.MainMenuEffectsController>() ?? NullObject<PostEffects.NullMenuEffectsController>.Instance;
		}

		private void OnDestroy()
		{
			ControllerFocus.Instance?.Unsubscribe(this);

            _quickCrafter.CrafterKeyFellThrough -= QuickCrafter_CraftingKeyFellThrough;

            ClearControlEvents();
		}

		private void SetControlEvents()
		{
			_view.NextCategoryButton.Click += NextCategoryButton_Click;
			_view.PreviousCategoryButton.Click += PreviousCategoryButton_Click;
		}
		private void ClearControlEvents()
		{
			_view.NextCategoryButton.Click -= NextCategoryButton_Click;
			_view.PreviousCategoryButton.Click -= PreviousCategoryButton_Click;
		}

		private void Update()
		{
			if (!_view.Visible)
				return;

			// Cancel and Quit close the menu with a UI refresh. The category keys reuse the button
			// handlers with a null sender.
			if (_player.Input.GetButtonDown((int)RewiredManager.Actions.Cancel_Inventory) || _player.Input.GetButtonDown((int)RewiredManager.Actions.Quit))
			{
				Hide(true);
			}

			if (_player.Input.GetButtonDown((int)RewiredManager.Actions.Previous_Category))
			{
				PreviousCategoryButton_Click(null);
			}

			if (_player.Input.GetButtonDown((int)RewiredManager.Actions.Next_Category))
			{
				NextCategoryButton_Click(null);
			}
		}

		private void QuickCrafter_CraftingKeyFellThrough()
		{
			// When the quick crafter's key falls through to here, it toggles this menu.
			if (_view.Visible)
			{
				Hide(true);
			}
			else
			{
				Show();
			}
		}

		public void Show()
		{
			// Keeps the current category unless the held item says otherwise. Empty hands reset to
			// the first category, and a held item whose type is no category's tool also falls back
			// to the first.
			CraftingCategory activeCategory = _currentCategory;

			if (_holder.CurrentObject.IsNullOrDestroyed())
			{
				activeCategory = _categories.First();
			}
			else if (_holder.CurrentObject.CraftingType != _currentCategory.ToolRequired)
			{
				CraftingCategory selectCategory = _categories.FirstOrDefault(cat => cat.ToolRequired == _holder.CurrentObject.CraftingType);

				activeCategory = selectCategory ?? _categories.First();
			}

			// Background effects and the Opened event come before the category is built. The whole
			// canvas then fades up from alpha 0.
			_menuEffects.SetMaskTexture(_view.BlurMaskTexture);
			_menuEffects.Show();

			OnOpened();

			Show(activeCategory);

			FadeCanvasGroup_OnBegin();
			FadeIn(FadeCanvasGroup_OnUpdate, FadeCanvasGroup_OnComplete, FADE_TIME * 2);
		}
		public void Show(CraftingCategory category)
		{
			// Reference comparison. It decides whether the scroll positions and the remembered
			// subcategory are reset below.
			bool newCategory = _currentCategory != category;

            _currentCategory = category;

            bool hasTool = true;
			
			// For a category that needs a tool not currently held, a matching tool found in the
			// holder's storage is selected. hasTool then follows whether that selection succeeded.
			if (!category.ToolRequired.Equals(AttributeType.None, InteractiveType.None))
			{
				if (_holder.CurrentObject.IsNullOrDestroyed() || (!_holder.CurrentObject.IsNullOrDestroyed() && _holder.CurrentObject.CraftingType != category.ToolRequired))
				{
					hasTool = false;

					IPickupable toolFromStorage = _holder.Storage.Get<IPickupable>(category.ToolRequired);

					if (!toolFromStorage.IsNullOrDestroyed())
						hasTool = _holder.Select(toolFromStorage);
				}
			}

			if (!hasTool)
				_view.InfoLabel.Text = string.Format("A <b>{0}</b> IS REQUIRED FOR {1}.", category.ToolRequired.ToString().ToUpper(), category.Name.ToUpper());

			_view.CategoryLabel.Text = category.Name.ToUpper();
            _view.InfoContainer.Active = !hasTool;

            // The NoHammer mod setting keeps combinations interactable even without the required
            // tool. The info label still appears.
            if (ModSettingsManager.ModSettings.GeneralSettings.NoHammer)
                _view.CombinationsCanvasGroup.Interactable = true;
            else
                _view.CombinationsCanvasGroup.Interactable = hasTool;

            // Must run before the buttons are built, because each combination button counts
            // materials from this snapshot during Initialize.
            _availableMaterials = _crafter.GetCraftingMaterials();

			PopulateCategoryButtons();
			CreateSubcategoryButtons();

			if (newCategory)
			{
				ResetSubcategoryScrollview();
				ResetCombinationScrollview();

				_currentSubcategory = null;
			}

			SelectFirstButton();

			// The input swap and UI hiding happen only while the view is hidden. Switching
			// categories inside the open menu therefore does not cache the maps again.
			if (!_view.Visible)
			{
				_player.Input.SetAndCacheMapsEnabled(false, (int)ControllerMapPriority.Default);
                _player.Input.SetAndCacheMapsEnabled(true, (int)RewiredUtilities.ActionCategory.Menu);
				_player.PlayerCamera.MouseLook.Freeze(true);
				_player.PlayerUI.Refresh(RefreshUIMode.Hide);
				
				_view.Show();
			}
		}
		public void Hide(bool refresh = false)
		{
			if (_view.Visible)
			{
                // Mirrors the swap in Show(category): default maps back on, menu maps off. A
                // refresh is requested only by Cancel, Quit, the quick-crafter key and
                // ICloseOnFallthrough.
                _player.Input.SetAndCacheMapsEnabled(true, (int)ControllerMapPriority.Default);
                _player.Input.SetAndCacheMapsEnabled(false, (int)RewiredUtilities.ActionCategory.Menu);
				_player.PlayerCamera.MouseLook.Freeze(false);

				if (refresh)
				{
					_player.PlayerUI.Refresh(RefreshUIMode.Refresh);
				}

				OnClosed();

                _tooltipPresenter.Hide();

				_menuEffects.Hide();

				_view.Hide();
			}
		}

        void ICloseOnFallthrough.Close()
        {
            Hide(true);
        }

		/// <summary>
		/// Selects a button ISelectHandler button in the current menu consisting of a subcategory selet or a crafting combination select
		/// </summary>
		public void SelectFirstButton()
		{
			// Buttons are matched to the subcategory by their label text. If none matches, nothing
			// is selected and the combination list is left as it was.
			CraftingSubcategory subcategoryToSelect = _currentSubcategory ?? _currentCategory.Subcategories.First();

			if (subcategoryToSelect != null)
			{
				foreach (var subcategoryButton in _view.SubcategoryButtons)
				{
					if (subcategoryButton.Text == subcategoryToSelect.Name)
					{
						_currentSubcategory = subcategoryToSelect;
						subcategoryButton.Select();
						EventSystem.current.SetSelectedGameObject(subcategoryButton.gameObject);
						// Rebuilding passes the combinations group's current interactable state
						// into each button as its enabled flag.
						CreateCombinations(subcategoryToSelect.Combinations);
						_view.SetNavigation(_currentSubcategory);
					}
				}
			}
		}

		private void PopulateCategoryButtons()
		{
			// Wrap-around example with three categories: current index 2 gives next 0 and previous
			// 1, and current index 0 gives previous 2.
			int curCategoryIndex = _categories.IndexOf(_currentCategory);
			int nextCategoryIndex = curCategoryIndex + 1;

			if (nextCategoryIndex > _categories.Count - 1)
			{
				nextCategoryIndex = 0;
			}

			int previousCategoryIndex = curCategoryIndex - 1;

			if (previousCategoryIndex < 0)
			{
				previousCategoryIndex = _categories.Count - 1;
			}
			
			_nextCategory = _categories[nextCategoryIndex];
			_previousCategory = _categories[previousCategoryIndex];

			_view.NextCategoryButton.Text = _nextCategory.Name;
			_view.PreviousCategoryButton.Text = _previousCategory.Name;
		}

		private void CreateSubcategoryButtons()
		{
			_view.DestroySubcategoryButtons();

			foreach (CraftingSubcategory subcategory in _currentCategory.Subcategories)
			{
				var button = _view.CreateSubcategoryButton();

				button.Initialize(subcategory);
				button.Click += SubcategoryButton_Click;
				button.Selected += SubcategoryButton_Selected;
				button.Deselected += SubcategoryButton_Deselected;
				button.MouseEnter += SubcategoryButton_MouseEnter;
				button.MouseLeave += SubcategoryButton_MouseLeave;
			}
		}

		private void CreateCombinations(IEnumerable<CraftingCombination> combinations)
		{
			_view.DestroyCombinationButtons();

			foreach (CraftingCombination combination in combinations)
			{
				CombinationButtonPresenter button = _view.CreateCombinationButton();
				// Passing this menu as the materials provider ties each button's counts to
				// _availableMaterials.
				button.Initialize(combination, _tooltipPresenter, this, _view.CombinationsCanvasGroup.Interactable);
				button.Click += CombinationButton_Click;
				button.Selected += CombinationButton_Selected;
			}
		}

		private void CombinationButton_Click(CombinationButtonPresenter sender)
		{
			// The menu closes, without a UI refresh, before the crafter constructs the
			// combination.
			Hide();
            _crafter.Construct(sender.Combination);
		}
		private void CombinationButton_Selected(CombinationButtonPresenter sender)
		{
			_view.Scrollview.FocusElement(sender.transform);
		}
		/// <summary>
		/// Keyboard or controller selection anchors the tooltip at the button's position; mouse
		/// hover uses the pointer event instead.
		/// </summary>
		private void SubcategoryButton_Selected(TMPCraftingSubcategoryButtonViewAdapter sender)
		{
			_tooltipPresenter.Show(sender.Subcategory.Name.ToTitleCase(), sender.transform.position);
		}
		private void SubcategoryButton_Deselected(TMPCraftingSubcategoryButtonViewAdapter sender)
		{
			_tooltipPresenter.Hide();
		}
		private void SubcategoryButton_MouseEnter(TMPCraftingSubcategoryButtonViewAdapter sender, PointerEventData eventData)
		{
			_tooltipPresenter.Show(sender.Subcategory.Name.ToTitleCase(), eventData);
		}
		private void SubcategoryButton_MouseLeave(TMPCraftingSubcategoryButtonViewAdapter sender, PointerEventData eventData)
		{
			_tooltipPresenter.Hide();
		}
		private void SubcategoryButton_Click(object sender)
		{
			// The combination list fades out, is rebuilt for the clicked subcategory in the
			// completion callback, then fades back in.
			FadeCombinationCanvasGroup_OnBegin();
			FadeOut(FadeCombinationCanvasGroup_OnUpdate, () =>
			{
				// The subcategory button's Click supplies the subcategory itself as sender.
				CraftingSubcategory subcategory = (CraftingSubcategory)sender;

				_currentSubcategory = subcategory;
				CreateCombinations(subcategory.Combinations);
				_view.SetNavigation(_currentSubcategory);

				FadeIn(FadeCombinationCanvasGroup_OnUpdate, FadeCombinationCanvasGroup_OnComplete, FADE_TIME);
			}, FADE_TIME);
		}

		private void NextCategoryButton_Click(object sender)
		{
			FadeCategoryCanvasGroup_OnBegin();
			FadeOut(FadeCategoryCanvasGroup_OnUpdate, () =>
			{
				Show(_nextCategory);
				FadeIn(FadeCategoryCanvasGroup_OnUpdate, FadeCategoryCanvasGroup_OnComplete, FADE_TIME);
			}, FADE_TIME);

            // The event fires at once, before the faded switch to the next category has happened.
            OnCategoryIncremented();
        }
		private void PreviousCategoryButton_Click(object sender)
		{
            FadeCategoryCanvasGroup_OnBegin();
			FadeOut(FadeCategoryCanvasGroup_OnUpdate, () =>
			{
				Show(_previousCategory);
				FadeIn(FadeCategoryCanvasGroup_OnUpdate, FadeCategoryCanvasGroup_OnComplete, FADE_TIME);
			}, FADE_TIME);

            // Like the next handler, this raises its event before the switch to the previous
            // category completes.
            OnCategoryDecremented();
        }

		private void FadeIn(Action<float> onUpdate, Action onComplete, float time)
		{
			// Cancelling every tween on this object stops any fade already running, and its
			// completion callback does not run. A quick second click therefore replaces a pending
			// switch instead of stacking a second one.
			LeanTween.cancel(gameObject);
			// Fade-in waits 0.1 s and ignores time scale, so it still runs when the game's time
			// scale is zero.
			LeanTween.value(gameObject, onUpdate, 0f, 1f, time).setDelay(0.1f).setEaseInCirc().setOnComplete(onComplete).setIgnoreTimeScale(true);
		}
		private void FadeOut(Action<float> onUpdate, Action onComplete, float time)
		{
            LeanTween.cancel(gameObject);
			// Fade-out starts at once, and the content swap happens in its completion callback.
			LeanTween.value(gameObject, onUpdate, 1f, 0f, time).setEaseInCirc().setOnComplete(onComplete).setIgnoreTimeScale(true);
		}

		private void FadeCanvasGroup_OnBegin()
		{
			_view.CanvasGroup.Alpha = 0f;
		}
		private void FadeCanvasGroup_OnUpdate(float value)
		{
			_view.CanvasGroup.Alpha = value;
		}
		private void FadeCanvasGroup_OnComplete()
		{
		}

		private void FadeCategoryCanvasGroup_OnBegin()
		{
		}
		private void FadeCategoryCanvasGroup_OnUpdate(float value)
		{
			_view.CategoryCanvasGroup.Alpha = value;
		}
		private void FadeCategoryCanvasGroup_OnComplete()
		{
		}

		private void FadeCombinationCanvasGroup_OnBegin()
		{
		}
		private void FadeCombinationCanvasGroup_OnUpdate(float value)
		{
			_view.CombinationsCanvasGroup.Alpha = value;
		}
		private void FadeCombinationCanvasGroup_OnComplete()
		{
		}

		/// <summary>
		/// Both scroll resets run only from Show(category), when the category has changed.
		/// </summary>
		private void ResetCombinationScrollview()
		{
			_view.Scrollview.NormalizedVerticalPosition = 1f;
		}
		private void ResetSubcategoryScrollview()
		{
			_view.SubcategoriesScrollview.NormalizedHorizontalPosition = 1f;
		}
	}
}
