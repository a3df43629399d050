/*
 * Defines the crafter menu's view contract and two implementations of it. The TextMeshPro adapter
 * exposes inspector-assigned widgets through interface types, clones subcategory and combination
 * buttons from prefabs into their containers, and wires explicit navigation between them. The null
 * adapter returns shared null widgets and fresh empty lists, and its operations only log errors.
 * Every created button is recorded in a list, and the destroy methods clear the container and that
 * list together. SetNavigation reads the lists at the moment it is called, so its links describe
 * only the buttons that exist then.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prinelix.Crafting;
using Prinelix.Utilities;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Prinelix.UI.Crafting
{
    /// <summary>
    /// Abstract view surface for the crafter menu: the widgets it shows plus factory and teardown
    /// operations for its dynamic buttons, supplied by the two subclasses below.
    /// </summary>
    public abstract class CrafterMenuViewAdapterBase : ViewAdapterBase
    {
        public abstract ICanvasGroupViewAdapter CanvasGroup { get; }
        public abstract ICanvasGroupViewAdapter CategoryCanvasGroup { get; }
        public abstract ICanvasGroupViewAdapter CombinationsCanvasGroup { get; }

        public abstract IScrollviewViewAdapter Scrollview { get; }
        public abstract IScrollviewViewAdapter SubcategoriesScrollview { get; }
        public abstract ILabelViewAdapter CategoryLabel { get; }
        public abstract IGameObjectViewAdapter InfoContainer { get; }
        public abstract ILabelViewAdapter InfoLabel { get; }
        public abstract ITransformViewAdapter CategoryButtonContainer { get; }
        public abstract ILabelButtonViewAdapter NextCategoryButton { get; }
        public abstract ILabelButtonViewAdapter PreviousCategoryButton { get; }

        public abstract Texture2D BlurMaskTexture { get; }

        /// <summary>
        /// Buttons produced by the factory methods below; SetNavigation builds its links from these
        /// lists.
        /// </summary>
        public abstract IList<TMPCraftingSubcategoryButtonViewAdapter> SubcategoryButtons { get; }
        public abstract IList<CombinationButtonPresenter> CombinationButtons { get; }


        /// <summary>
        /// Each factory parents the new button under its container and records it; the matching
        /// destroy method empties both.
        /// </summary>
        public abstract TMPCraftingSubcategoryButtonViewAdapter CreateSubcategoryButton();
        public abstract CombinationButtonPresenter CreateCombinationButton();
        public abstract void DestroySubcategoryButtons();
        public abstract void DestroyCombinationButtons();


        /// <summary>
        /// Sets up the navigation links between all elements in the CrafterMenu UI. This implementation hard codes all of the connections between
        /// all elements.
        /// </summary>
        /// <param name="currentSubcategory">The subcategory that is currently being displayed on the screen.</param>
        public abstract void SetNavigation(CraftingSubcategory currentSubcategory);
    }


    /// <summary>
    /// Unity implementation whose fields are assigned in the inspector; the properties hand them
    /// out through the interface types unchanged.
    /// </summary>
    public class TMPCrafterMenuViewAdapter : CrafterMenuViewAdapterBase
    {
        #region Serialized Fields
        [SerializeField] private GameObject _crafterPanel;
        [SerializeField] private UCanvasGroupViewAdapter _canvasGroup;
        [SerializeField] private UCanvasGroupViewAdapter _categoryCanvasGroup;
        [SerializeField] private UCanvasGroupViewAdapter _combinationsCanvasGroup;
        [SerializeField] private UScrollviewViewAdapter _scrollview;
        [SerializeField] private UScrollviewViewAdapter _subcategoriesScrollview;
        [SerializeField] private TMPLabelViewAdapter _categoryLabel;
        [SerializeField] private GameObjectViewAdapter _infoContainer;
        [SerializeField] private TMPLabelViewAdapter _infoLabel;
        [SerializeField] private TransformViewAdapter _categoryButtonContainer;
        [SerializeField] private TMPLabelButtonViewAdapter _nextCategoryButton;
        [SerializeField] private TMPLabelButtonViewAdapter _previousCategoryButton;
        
        /// <summary>
        /// Template cloned by CreateSubcategoryButton; each clone is placed under
        /// _subcategoriesContainer.
        /// </summary>
        [SerializeField] private TMPCraftingSubcategoryButtonViewAdapter _subcategoryButtonPrefab;
        [SerializeField] private Transform _subcategoriesContainer;

        /// <summary>
        /// Template cloned by CreateCombinationButton; each clone is placed under
        /// _combinationsContainer.
        /// </summary>
        [SerializeField] private CombinationButtonPresenter _combinationButtonPrefab;
        [SerializeField] private Transform _combinationsContainer;

        
        [SerializeField] private Texture2D _blurMaskTexture;
        #endregion
        
        #region Properties
        public override ICanvasGroupViewAdapter CanvasGroup => _canvasGroup;
        public override ICanvasGroupViewAdapter CategoryCanvasGroup => _categoryCanvasGroup;
        public override ICanvasGroupViewAdapter CombinationsCanvasGroup => _combinationsCanvasGroup;
        public override IScrollviewViewAdapter Scrollview => _scrollview;
        public override IScrollviewViewAdapter SubcategoriesScrollview => _subcategoriesScrollview;
        public override ILabelViewAdapter CategoryLabel => _categoryLabel;
        public override IGameObjectViewAdapter InfoContainer => _infoContainer;
        public override ILabelViewAdapter InfoLabel => _infoLabel;
        public override ITransformViewAdapter CategoryButtonContainer => _categoryButtonContainer;
        public override ILabelButtonViewAdapter NextCategoryButton => _nextCategoryButton;
        public override ILabelButtonViewAdapter PreviousCategoryButton => _previousCategoryButton;
        public override Texture2D BlurMaskTexture => _blurMaskTexture;
        public override IList<TMPCraftingSubcategoryButtonViewAdapter> SubcategoryButtons => _subcategoryButtons;
        public override IList<CombinationButtonPresenter> CombinationButtons => _combinationButtons;
        #endregion
        
        #region Fields
        /// <summary>
        /// Buttons in creation order since the last matching destroy call; SetNavigation depends on
        /// this order.
        /// </summary>
        private List<TMPCraftingSubcategoryButtonViewAdapter> _subcategoryButtons = new List<TMPCraftingSubcategoryButtonViewAdapter>();
        private List<CombinationButtonPresenter> _combinationButtons = new List<CombinationButtonPresenter>();
        #endregion

        #region View members
        /// <summary>
        /// Turns the panel on, only if it is off, before the base Show runs.
        /// </summary>
        public override void Show()
        {
            if (!_crafterPanel.activeSelf)
            {
                _crafterPanel.SetActive(true);
            }
            
            base.Show();
        }
        
        
        /// <summary>
        /// Turns the panel off, only if it is on, before the base Hide runs.
        /// </summary>
        public override void Hide()
        {
            if (_crafterPanel.activeSelf)
            {
                _crafterPanel.SetActive(false);
            }
            
            base.Hide();
        }
        #endregion
        
        public override TMPCraftingSubcategoryButtonViewAdapter CreateSubcategoryButton()
        {
            // worldPositionStays is false, so the clone keeps its prefab-local layout inside the
            // container.
            TMPCraftingSubcategoryButtonViewAdapter subcategoryButton= Instantiate(_subcategoryButtonPrefab);
            subcategoryButton.transform.SetParent(_subcategoriesContainer.transform, false);
            // Each new button moves to the front of the container, so on-screen order is the
            // reverse of list order: creating A, B, C gives siblings C, B, A while the list stays
            // [A, B, C].
            subcategoryButton.transform.SetAsFirstSibling();

            _subcategoryButtons.Add(subcategoryButton);
            return subcategoryButton;
        }


        /// <summary>
        /// Unlike subcategory buttons, combination buttons are appended as the last child, so list
        /// order matches sibling order.
        /// </summary>
        public override CombinationButtonPresenter CreateCombinationButton()
        {
            CombinationButtonPresenter combinationButton = Instantiate(_combinationButtonPrefab);
            combinationButton.transform.SetParent(_combinationsContainer.transform, false);

            _combinationButtons.Add(combinationButton);
            return combinationButton;
        }


        /// <summary>
        /// Clears the list along with the container's children so the list never points at
        /// destroyed buttons.
        /// </summary>
        public override void DestroySubcategoryButtons()
        {
            BravaNia.DestroyAllChildrenImmediate(_subcategoriesContainer.transform);
            _subcategoryButtons.Clear();
        }


        /// <summary>
        /// Uses a different helper from DestroySubcategoryButtons, but empties the list the same
        /// way.
        /// </summary>
        public override void DestroyCombinationButtons()
        {
            BravaNia.DestroyAllChildren(_combinationsContainer.transform);
            _combinationButtons.Clear();
        }
        
        /// <summary>
        /// Rebuilds explicit Up/Down/Left/Right links for every subcategory, combination and
        /// category button from the current lists; call it again after buttons are rebuilt or
        /// unlock states change.
        /// </summary>
        public override void SetNavigation(CraftingSubcategory currentSubcategory)
        {
            // Button whose subcategory name equals the current one; with no match, or a null
            // argument that matches no button, this is null and the links that target it are
            // cleared.
            Transform currentSubcategoryTransform =
                _subcategoryButtons.FirstOrDefault(subcategoryButton => subcategoryButton.Subcategory.Name == currentSubcategory?.Name)?.transform;
            
            // First unlocked combination in list order; null when the list is empty or every
            // combination is locked.
            Transform firstUnlockedCombination =
                _combinationButtons.FirstOrDefault(combinationButton => combinationButton.Combination.Unlocked)?.transform;

            for (int i = 0; i < _subcategoryButtons.Count; ++i)
            {
                TMPCraftingSubcategoryButtonViewAdapter current = _subcategoryButtons[i];
                // Every subcategory button goes Up to the next-category button.
                current.transform.SetNavigation(NavigationDirection.Up, _nextCategoryButton.transform);
                // Down reaches the first unlocked combination only while the combinations group is
                // interactable; otherwise Down is cleared.
                current.transform.SetNavigation(NavigationDirection.Down, CombinationsCanvasGroup.Interactable && firstUnlockedCombination != null ? firstUnlockedCombination.transform : null);

                // Because of SetAsFirstSibling, the higher list index sits to the left: with list
                // [A, B, C], B (i=1) goes Left to C and Right to A, and the ends get null.
                int previousIndex = i + 1;
                TMPCraftingSubcategoryButtonViewAdapter previous = previousIndex < _subcategoryButtons.Count ? _subcategoryButtons[previousIndex] : null;
                current.SetNavigation(NavigationDirection.Left, previous);

                int nextIndex = i - 1;
                TMPCraftingSubcategoryButtonViewAdapter next = nextIndex >= 0 ? _subcategoryButtons[nextIndex] : null;
                current.SetNavigation(NavigationDirection.Right, next);
            }

            for (int i = 0; i < _combinationButtons.Count; ++i)
            {
                CombinationButtonPresenter current = _combinationButtons[i];

                // Up skips back past locked combinations to the nearest unlocked one, and from the
                // first unlocked entry returns to the current subcategory button. With unlock
                // states [true, false, true], index 2 goes Up to 0 and index 0 goes Up to the
                // subcategory. Locked buttons still receive links but are never targets.
                int previousIndex = GetPreviousCombination(_combinationButtons, i);
                Transform previous = previousIndex != -1 ? _combinationButtons[previousIndex].transform : currentSubcategoryTransform;
                current.transform.SetNavigation(NavigationDirection.Up, previous);

                // Down skips forward the same way and is cleared past the last unlocked one: with
                // [true, false, true], index 0 goes Down to 2 and index 2 has no Down.
                int nextIndex = GetNextCombination(_combinationButtons, i);
                Transform next = nextIndex != -1 ? _combinationButtons[nextIndex].transform : null;
                current.transform.SetNavigation(NavigationDirection.Down, next);
            }

            // The two category buttons link to each other sideways, and both drop Down to the
            // current subcategory button.
            _nextCategoryButton.transform.SetNavigation(NavigationDirection.Left, _previousCategoryButton.transform);
            _nextCategoryButton.transform.SetNavigation(NavigationDirection.Down, currentSubcategoryTransform);

            _previousCategoryButton.transform.SetNavigation(NavigationDirection.Right, _nextCategoryButton.transform);
            _previousCategoryButton.transform.SetNavigation(NavigationDirection.Down, currentSubcategoryTransform);
        }


        /// <summary>
        /// Recursive forward scan from startingIndex + 1 for an unlocked combination, returning -1
        /// when the end is reached; each consecutive locked button adds one level of recursion.
        /// </summary>
        private int GetNextCombination(IList<CombinationButtonPresenter> combinationButtons, int startingIndex)
        {
            int nextIndex = startingIndex + 1;

            if (nextIndex < combinationButtons.Count)
            {
                return (combinationButtons[nextIndex].Combination.Unlocked)
                    ? nextIndex
                    : GetNextCombination(combinationButtons, nextIndex);
            }

            return -1;
        }
        

        /// <summary>
        /// Mirror of GetNextCombination, scanning backward from startingIndex - 1 and returning -1
        /// below index 0.
        /// </summary>
        private int GetPreviousCombination(IList<CombinationButtonPresenter> combinationButtons, int startingIndex)
        {
            int previousIndex = startingIndex - 1;
            
            if (previousIndex >= 0)
            {
                return (combinationButtons[previousIndex].Combination.Unlocked) 
                    ? previousIndex 
                    : GetPreviousCombination(combinationButtons, previousIndex);
            }
        
            return -1;
        }
    }


    /// <summary>
    /// Null-object adapter: properties return shared null widgets, a black texture and new empty
    /// lists, and every operation only logs an error.
    /// </summary>
    public class NullCrafterMenuViewAdapter : CrafterMenuViewAdapterBase
    {
        #region Singleton Implementation
        public NullCrafterMenuViewAdapter()
        {
        }

        /// <summary>
        /// Shared instance, built once when the type initializes.
        /// </summary>
        public static NullCrafterMenuViewAdapter Instance { get; } =
            new NullCrafterMenuViewAdapter();
        #endregion

        #region Properties
        public override ICanvasGroupViewAdapter CanvasGroup => NullCanvasGroupViewAdapter.Instance;
        public override ICanvasGroupViewAdapter CategoryCanvasGroup => NullCanvasGroupViewAdapter.Instance;
        public override ICanvasGroupViewAdapter CombinationsCanvasGroup => NullCanvasGroupViewAdapter.Instance;
        public override IScrollviewViewAdapter Scrollview => NullScrollviewViewAdapter.Instance;
        public override IScrollviewViewAdapter SubcategoriesScrollview => NullScrollviewViewAdapter.Instance;
        public override ILabelViewAdapter CategoryLabel => NullLabelViewAdapter.Instance;
        public override IGameObjectViewAdapter InfoContainer => NullGameObjectViewAdapter.Instance;
        public override ILabelViewAdapter InfoLabel => NullLabelViewAdapter.Instance;
        public override ITransformViewAdapter CategoryButtonContainer => NullTransformViewAdapter.Instance;
        public override ILabelButtonViewAdapter NextCategoryButton => NullLabelButtonViewAdapter.Instance;
        public override ILabelButtonViewAdapter PreviousCategoryButton => NullLabelButtonViewAdapter.Instance;
        public override Texture2D BlurMaskTexture => Texture2D.blackTexture;
        /// <summary>
        /// A new empty list is returned on every access, so anything added to it is not kept.
        /// </summary>
        public override IList<TMPCraftingSubcategoryButtonViewAdapter> SubcategoryButtons => new List<TMPCraftingSubcategoryButtonViewAdapter>();
        public override IList<CombinationButtonPresenter> CombinationButtons => new List<CombinationButtonPresenter>();
        #endregion

        #region View Members
        /// <summary>
        /// Both create methods return null after logging, so callers get no button back.
        /// </summary>
        public override TMPCraftingSubcategoryButtonViewAdapter CreateSubcategoryButton()
        {
            Debug.LogError($"{nameof(NullCrafterMenuViewAdapter)}::{nameof(CreateSubcategoryButton)}:: " +
                           $"Not implemented.");
            return null;
        }


        public override CombinationButtonPresenter CreateCombinationButton()
        {
            Debug.LogError($"{nameof(NullCrafterMenuViewAdapter)}::{nameof(CreateCombinationButton)}:: " +
                           $"Not implemented.");
            return null;
        }


        public override void DestroySubcategoryButtons()
        {
            Debug.LogError($"{nameof(NullCrafterMenuViewAdapter)}::{nameof(DestroySubcategoryButtons)}:: " +
                           $"Not implemented.");
        }


        public override void DestroyCombinationButtons()
        {
            Debug.LogError($"{nameof(NullCrafterMenuViewAdapter)}::{nameof(DestroyCombinationButtons)}:: " +
                           $"Not implemented.");
        }


        public override void SetNavigation(CraftingSubcategory currentSubcategory)
        {
            Debug.LogError($"{nameof(NullCrafterMenuViewAdapter)}::{nameof(SetNavigation)}:: " +
                           $"Not implemented.");
        }
        #endregion
    }
}
