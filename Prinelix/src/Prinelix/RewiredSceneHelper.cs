/*
 * Persists player 0's Rewired controller maps through the game's Options. Before Options are
 * saved, each map's XML is converted to JSON, and the results are gathered into one object stored
 * as a string in InputSettings.RewiredJsonData. When Options are loaded, the Input.RewiredData
 * entry is read back, and the mouse and keyboard maps it holds are converted back to XML to
 * replace that type's current maps.
 */
using UnityEngine;
using Rewired;
using System.Xml;
using Newtonsoft.Json;
using System.Collections.Generic;
using Prinelix.Utilities;
using Prinelix.Serialization.Json;

namespace Prinelix
{
    public class RewiredSceneHelper : MonoBehaviour
    {
        private RewiredSceneHelper _Instance;

        private void Awake()
        {
            if (_Instance != null)
            {
                BravaNia.Destroy(gameObject);
                return;
            }
            else
                _Instance = this;
        }

        /// <summary>
        /// Subscribed in Start and removed in OnDestroy, so Options events reach only a live
        /// helper.
        /// </summary>
        private void Start()
        {
            Options.PreSave += Options_PreSave;
            Options.Loaded += Options_Loaded;
        }

        private void OnDestroy()
        {
            Options.PreSave -= Options_PreSave;
            Options.Loaded -= Options_Loaded;
            _Instance = null;
        }

        private void Options_PreSave()
        {
            SaveRewiredSettings();
        }

        private void Options_Loaded(JObject data)
        {
            LoadRewiredSettings(data);
        }

        private void SaveRewiredSettings()
        {
            var player = ReInput.players.GetPlayer(0);
            var saveData = player.GetSaveData(true);

            JObject controllerMapsData = new JObject();

            var controllerMapDataCount = 0;
            foreach (var mapInfo in saveData.AllControllerMapSaveData)
            {
                var xml = new XmlDocument();
                // With XmlResolver null the parser does not fetch external resources the map XML
                // refers to.
                xml.XmlResolver = null;
                xml.LoadXml(mapInfo.map.ToXmlString());
                // Each map becomes a JSON string whose single top-level key is the XML root
                // element, the key GetJsonControllerMap later looks up.
                var json = JsonConvert.SerializeXmlNode(xml);
                var controllerData = new JObject(json);
                // Keys are numbered from 0, e.g. "[0]ControllerMapData", so maps never overwrite
                // each other.
                controllerMapsData.AddField(string.Format("[{0}]ControllerMapData", controllerMapDataCount++), controllerData);
            }

            Options.InputSettings.RewiredJsonData = controllerMapsData.ToString();
        }

        public void LoadRewiredSettings(JObject data)
        {
            // A missing Input section is logged as an error and a missing RewiredData as a
            // warning; either way the current maps stay.
            JObject inputData = data.GetField("Input");
            if (inputData == null || inputData.IsNull())
            {
                Debug.LogError("LoadRewiredSettings:: Null or empty.");
                return;
            }

            JObject rewiredData = inputData.GetField("RewiredData");
            if (rewiredData == null || rewiredData.IsNull())
            {
                Debug.LogWarning("LoadRewiredSettings:: Null or empty.");
                return;
            }

            Options.InputSettings.RewiredJsonData = rewiredData.GetValue<string>();

            var player = ReInput.players.GetPlayer(0);
            var controllerMapsData = rewiredData.Children;

            var mouseXmlMaps = GetXmlControllerMapsFromJson(GetJsonControllerMaps(controllerMapsData, ReInput.controllers.Mouse));
            var keyboardXmlMaps = GetXmlControllerMapsFromJson(GetJsonControllerMaps(controllerMapsData, ReInput.controllers.Keyboard));

            // A type's maps are cleared only when saved maps for it were found, so unmatched data
            // keeps current bindings and the Add calls below receive empty lists.
            if (mouseXmlMaps.Count > 0)
                player.controllers.maps.ClearMaps(ControllerType.Mouse, true);

            if (keyboardXmlMaps.Count > 0)
                player.controllers.maps.ClearMaps(ControllerType.Keyboard, true);

            player.controllers.maps.AddMapsFromXml(ControllerType.Mouse, 0, mouseXmlMaps);
            player.controllers.maps.AddMapsFromXml(ControllerType.Keyboard, 0, keyboardXmlMaps);
        }

        private List<string> GetXmlControllerMapsFromJson(IList<string> jsonData)
        {
            var xmlData = new List<string>();

            foreach (var controllerMapData in jsonData)
            {
                var xmlDocument = JsonConvert.DeserializeXmlNode(controllerMapData);
                var mapXml = xmlDocument.OuterXml;
                if (!string.IsNullOrEmpty(mapXml))
                {
                    xmlData.Add(mapXml);
                }
            }

            return xmlData;
        }

        /// <summary>
        /// Groups results by user-assignable category, then layout; a saved map has one categoryId
        /// and one layoutId, so it is added at most once.
        /// </summary>
        private List<string> GetJsonControllerMaps(IList<JObject> controllerMapsData, Controller controller)
        {
            var controllerMapsJsonData = new List<string>();

            foreach (var category in ReInput.mapping.UserAssignableMapCategories)
            {
                foreach (var layout in ReInput.mapping.MapLayouts(controller.type))
                {
                    foreach (var controllerMapData in controllerMapsData)
                    {
                        var map = GetJsonControllerMap(controllerMapData, controller, category.id, layout.id);
                        if (!string.IsNullOrEmpty(map))
                        {
                            controllerMapsJsonData.Add(map);
                        }
                    }
                }
            }

            return controllerMapsJsonData;
        }



        /// <summary>
        /// Returns the saved object when its section named by controller.mapTypeString carries the
        /// given category and layout, otherwise null.
        /// </summary>
        private string GetJsonControllerMap(JObject controllerMapData, Controller controller, int categoryId, int layoutId)
        {
            var controllerData = controllerMapData.GetField(controller.mapTypeString);
            if (controllerData == null)
                return null;

            var savedCategoryId = controllerData.GetField("categoryId").GetValue<int>();
            if (categoryId != savedCategoryId)
                return null;

            var savedLayoutId = controllerData.GetField("layoutId").GetValue<int>();
            if (layoutId != savedLayoutId)
                return null;

            // The whole object is returned because DeserializeXmlNode needs that single root
            // property to rebuild the root element.
            return controllerMapData.ToString();
        }
    }
}
