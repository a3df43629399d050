// Stand-in for Rewired (input): a controller map (the bindings of one controller type for one map
// category and layout, enabled or not) and its action element maps (one key or mouse button bound to
// one action, with the pole it adds). Maps round-trip through their XML form, e.g.
// <KeyboardMap><categoryId>0</categoryId><layoutId>0</layoutId><enabled>true</enabled><buttonMaps>
// <ActionElementMap><actionId>4</actionId><elementIdentifierId>32</elementIdentifierId>
// <keyboardKeyCode>Space</keyboardKeyCode><axisContribution>Positive</axisContribution>
// </ActionElementMap></buttonMaps></KeyboardMap>.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using UnityEngine;

namespace Rewired
{
    public sealed class ControllerMap
    {
        internal ControllerMap(ControllerType controllerType, int categoryId, int layoutId, bool enabled)
        {
            this.controllerType = controllerType;
            this.categoryId = categoryId;
            this.layoutId = layoutId;
            this.enabled = enabled;
        }

        public ControllerType controllerType { get; }
        public int categoryId { get; }
        public int layoutId { get; }
        public bool enabled { get; set; }
        public IList<ActionElementMap> AllMaps { get; } = new List<ActionElementMap>();

        public string ToXmlString() =>
            new XElement(controllerType + "Map",
                new XElement("categoryId", categoryId),
                new XElement("layoutId", layoutId),
                new XElement("enabled", enabled),
                new XElement("buttonMaps", AllMaps.Select(e => new XElement("ActionElementMap",
                    new XElement("actionId", e.actionId),
                    new XElement("elementIdentifierId", e.elementIdentifierId),
                    controllerType == ControllerType.Keyboard ? new XElement("keyboardKeyCode", e.keyCode) : null,
                    new XElement("axisContribution", e.axisContribution))))
            ).ToString(SaveOptions.DisableFormatting);

        internal static ControllerMap FromXml(ControllerType controllerType, string xml)
        {
            try
            {
                var root = XElement.Parse(xml);
                if (root.Name.LocalName != controllerType + "Map")
                    throw new FormatException("root element " + root.Name.LocalName + " is not a " + controllerType + "Map");
                var map = new ControllerMap(controllerType, (int)root.Element("categoryId"), (int)root.Element("layoutId"),
                    (bool?)root.Element("enabled") ?? true);
                foreach (var e in root.Element("buttonMaps")?.Elements("ActionElementMap") ?? Enumerable.Empty<XElement>())
                {
                    var key = controllerType == ControllerType.Keyboard ? Enum.Parse<KeyCode>((string)e.Element("keyboardKeyCode")) : KeyCode.None;
                    var pole = Enum.Parse<Pole>((string)e.Element("axisContribution") ?? nameof(Pole.Positive));
                    map.AllMaps.Add(new ActionElementMap(controllerType, (int)e.Element("actionId"), (int)e.Element("elementIdentifierId"), key, pole));
                }
                return map;
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is System.Xml.XmlException)
            {
                Debug.LogError("Rewired: cannot read controller map XML: " + e.Message);
                return null;
            }
        }
    }

    public sealed class ActionElementMap
    {
        internal ActionElementMap(ControllerType controllerType, int actionId, int elementIdentifierId, KeyCode keyCode, Pole axisContribution)
        {
            this.controllerType = controllerType;
            this.actionId = actionId;
            this.elementIdentifierId = elementIdentifierId;
            this.keyCode = keyCode;
            this.axisContribution = axisContribution;
        }

        public ControllerType controllerType { get; }
        public int actionId { get; }
        // The key code for the keyboard, the button index for the mouse.
        public int elementIdentifierId { get; }
        public KeyCode keyCode { get; }
        public Pole axisContribution { get; }

        // A readable name such as "Left Shift" or "Left Mouse Button".
        public string elementIdentifierName =>
            controllerType == ControllerType.Keyboard ? Regex.Replace(keyCode.ToString(), "(?<=[a-z])(?=[A-Z0-9])", " ")
            : elementIdentifierId == 0 ? "Left Mouse Button"
            : elementIdentifierId == 1 ? "Right Mouse Button"
            : elementIdentifierId == 2 ? "Middle Mouse Button"
            : "Mouse Button " + elementIdentifierId;

        internal bool IsPressed => controllerType == ControllerType.Mouse ? Input.GetMouseButton(elementIdentifierId) : Input.GetKey(keyCode);
    }
}
