/*
 * Highlights the ISelectable under the raycaster. It tracks the target through EnterObject and
 * LeaveObject, calls Select on enter and again on every CheckInput, and calls Deselect on leave.
 * Awake sets the global rim colour and rim power values for the highlight once.
 */
using UnityEngine;
using Prinelix.Utilities;

namespace Prinelix.Crafting
{
    public class Selecter : MonoBehaviour, IGameInputHandler
    {
        [SerializeField]
        private Color _selectedColor;

        private IGameInputController _controller;
        private ISelectable _selectable;

        private void Awake()
        {
            Shader.SetGlobalColor("_HighlightRimColor", _selectedColor);
            Shader.SetGlobalFloat("_HighlightRimPower", 1f);
        }

        public void Initialize(IGameInputController controller)
        {
            _controller = controller;
            _controller.Raycaster.EnterObject += Raycaster_EnterObject;
            _controller.Raycaster.LeaveObject += Raycaster_LeaveObject;
        }

        private void OnDestroy()
        {
            _controller.Raycaster.EnterObject -= Raycaster_EnterObject;
            _controller.Raycaster.LeaveObject -= Raycaster_LeaveObject;
        }

        public void CheckInput()
        {
            // Reapplied each frame while a target is under the ray.
            if(!_selectable.IsNullOrDestroyed())
            {
                ISelectableMixins.Select(_selectable);
            }
        }

        private void Raycaster_EnterObject(IBase obj)
        {
            _selectable = obj as ISelectable;

            if (!_selectable.IsNullOrDestroyed())
            {
                ISelectableMixins.Select(_selectable);
            }
        }

        private void Raycaster_LeaveObject(IBase obj)
        {
            if (!_selectable.IsNullOrDestroyed())
            {
                ISelectableMixins.Deselect(_selectable);
            }
            _selectable = null;
        }
    }
}
