/*
 * Builds the settings controls for the player HUD and the inventory bar. PlayerHudUi and InvRect
 * look up their objects by name under ModContainer.Container on every access. Each throws
 * ArgumentNullException when the container or the child is missing. Awake wires a show/hide
 * switch, attaches PlayerHud and InventoryPanel, and hooks four corner toggles that move the HUD
 * through HudPivot. It also hooks four edge toggles that dock the inventory bar, then hides the
 * HUD.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace StrandedMod
{
    public class PlayerHudSettings : MonoBehaviour
    {
        private Toggle bottomLeft, bottomRight, topLeft, topRight;
        private RectTransform rect;

        private static GameObject PlayerHudUi
        {
            get
            {
                var container = ModContainer.Container;
                if (container == null) throw new ArgumentNullException(nameof(container));
                var rect = container.transform.SearchTransform<RectTransform>("PlayerHud");
                if (rect == null) throw new ArgumentNullException(nameof(rect));
                return rect.gameObject;
            }
        }

        private static GameObject InvRect
        {
            get
            {
                var container = ModContainer.Container;
                if (container == null) throw new ArgumentNullException(nameof(container));
                var rect = container.transform.SearchTransform<RectTransform>("InventoryPanel");
                if (rect == null) throw new ArgumentNullException(nameof(rect));
                return rect.gameObject;
            }
        }

        private void Awake()
        {
            transform.SearchTransform<Toggle>("PlayerHudShowHide").SwitchToggleText();
            // The switch shows or hides the HUD and its number bar, which both start hidden.
            transform.SearchTransform<Toggle>("PlayerHudShowHide").onValueChanged.AddListener(value =>
            {
                PlayerHudUi.SetActive(value);
                InvRect.SetActive(value);
            });
            // If the HUD object is active here, Unity runs PlayerHud's Awake at once. Hiding the
            // HUD at the end of this method then pauses PlayerHud's Update until the switch shows
            // it again.
            PlayerHudUi.AddComponent<PlayerHud>();

            // The corner listeners capture this RectTransform once, while the edge listeners look
            // up InvRect again on every call.
            rect = PlayerHudUi.GetComponent<RectTransform>();

            if (rect == null) Debug.Log("RECT WAS NULL!");

            InvRect.GetOrAddComponent<InventoryPanel>();

            bottomLeft = transform.SearchTransform("BottomLeftToggle").GetComponent<Toggle>();
            bottomRight = transform.SearchTransform("BottomRightToggle").GetComponent<Toggle>();
            topLeft = transform.SearchTransform("TopLeftToggle").GetComponent<Toggle>();
            topRight = transform.SearchTransform("TopRightToggle").GetComponent<Toggle>();

            var bottomMiddle = transform.SearchTransform("BottomMiddleToggle").GetComponent<Toggle>();
            var topMiddle = transform.SearchTransform("TopMiddleToggle").GetComponent<Toggle>();
            var leftMiddle = transform.SearchTransform("LeftMiddleToggle").GetComponent<Toggle>();
            var rightMiddle = transform.SearchTransform("RightMiddleToggle").GetComponent<Toggle>();

            // Each corner toggle acts only when turned on, and turning it off leaves the HUD where
            // it is.
            bottomLeft.onValueChanged.AddListener(value =>
            {
                if (value) HudPivot(rect, 0, 0);
            });

            bottomRight.onValueChanged.AddListener(value =>
            {
                if (value) HudPivot(rect, 1, 0);
            });

            topLeft.onValueChanged.AddListener(value =>
            {
                if (value) HudPivot(rect, 0, 1);
            });

            topRight.onValueChanged.AddListener(value =>
            {
                if (value) HudPivot(rect, 1, 1);
            });

            // Docks the inventory bar at the bottom. Anchors (0,0) to (1,0) stretch it across the
            // parent's full width, sizeDelta (0, 80) keeps that width and sets the height to 80,
            // and pivot (0.5, 0) holds its lower edge on the parent's bottom.
            bottomMiddle.onValueChanged.AddListener(value =>
            {
                if (!value) return;
                InvRect.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 80);
                InvRect.GetComponent<RectTransform>().anchorMin = new Vector2(0, 0);
                InvRect.GetComponent<RectTransform>().anchorMax = new Vector2(1, 0);
                InvRect.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0);
            });
            
            topMiddle.onValueChanged.AddListener(value =>
            {
                if (!value) return;
                InvRect.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 80);
                InvRect.GetComponent<RectTransform>().anchorMin = new Vector2(0, 1);
                InvRect.GetComponent<RectTransform>().anchorMax = new Vector2(1, 1);
                InvRect.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 1);
            });
            
            // The side docks swap the axes: the anchors span the parent's full height along one
            // edge, and sizeDelta (100, 0) gives a width of 100.
            leftMiddle.onValueChanged.AddListener(value =>
            {
                if (!value) return;
                InvRect.GetComponent<RectTransform>().sizeDelta = new Vector2(100, 0);
                InvRect.GetComponent<RectTransform>().anchorMin = new Vector2(0, 0);
                InvRect.GetComponent<RectTransform>().anchorMax = new Vector2(0, 1);
                InvRect.GetComponent<RectTransform>().pivot = new Vector2(0, 0.5f);
            });
            
            rightMiddle.onValueChanged.AddListener(value =>
            {
                if (!value) return;
                InvRect.GetComponent<RectTransform>().sizeDelta = new Vector2(100, 0);
                InvRect.GetComponent<RectTransform>().anchorMin = new Vector2(1, 0);
                InvRect.GetComponent<RectTransform>().anchorMax = new Vector2(1, 1);
                InvRect.GetComponent<RectTransform>().pivot = new Vector2(1, 0.5f);
            });
            
            PlayerHudUi.gameObject.SetActive(false);
        }

        /// <summary>
        /// Sets both anchors and the pivot to the same normalized point, for example (1, 0) for
        /// bottom-right. The HUD keeps its own size, and its anchoredPosition becomes an offset
        /// from that corner of the parent.
        /// </summary>
        private static void HudPivot(RectTransform hudRect, float x, float y)
        {
            hudRect.anchorMin = new Vector2(x, y);
            hudRect.anchorMax = new Vector2(x, y);
            hudRect.pivot = new Vector2(x, y);
        }
    }
}
