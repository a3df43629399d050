/*
 * Fills a zone either from saved JSON or by procedural generation, spreading the heavy work over
 * frames with MEC coroutines. Loading sets this loader as LevelLoader.CurrentLoader, creates each
 * saved prefab at a staging spot and queues its deserialization. It then drains four action lists
 * in a fixed order before clearing them and restoring the previous loader. Generation walks the
 * biome's object definitions with a generator reseeded from the world and zone seeds, and sends
 * every placement to a callback. That callback either records an instance to create over later
 * frames or records billboard data for zone imposters. The number of items handled per frame rises
 * as the local player gets closer and moves faster.
 */
using System;
using System.Collections.Generic;
using Prinelix.Rendering;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using MEC;
using SharpNeatLib.Maths;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Prinelix.Terrain {
    public class ZoneLoader : ILoader {
        /// <summary>
        /// Lower bound on items handled per frame by ProcessList_Sequence, so a list always
        /// progresses even when the player is far away or standing still.
        /// </summary>
        private const int MIN_PROCESSING_STEPS_PER_FRAME = 4;
        /// <summary>
        /// Side length of the generation-point grid read in GenerateProceduralObjectsProcedural;
        /// both grid loops stop before INDEX_SIZE minus the step.
        /// </summary>
        private const int INDEX_SIZE = 256;
        /// <summary>
        /// Set for the whole of GenerateZone_Sequence, which spans several frames, and for the
        /// synchronous GenerateZoneBillboards.
        /// </summary>
        private bool _isGenerating;
        /// <summary>
        /// Staging position for prefabs created during a load; it is reset to (0, 5000, 0) at each
        /// load start and advanced 50 along z per prefab, so each one starts at its own spot.
        /// </summary>
        private Vector3 _position;
        /// <summary>
        /// One action per created prefab, queued by CreatePrefabFromData; they run before the
        /// public DeferredLoading list and are cleared when the load ends.
        /// </summary>
        private readonly List<Action> _internalDeferredLoading = new List<Action>();

        /// <summary>
        /// Static, so every ZoneLoader instance shares these two lists; GenerateObjects clears both
        /// at the start of each generation.
        /// </summary>
        private static List<BillboardGeneratedObject> _billboardableGeneratedObjects =
            new List<BillboardGeneratedObject>();

        private static List<GeneratedObject> _generatedObjects = new List<GeneratedObject>();
        /// <summary>
        /// These three queues are exposed below so other code can append work during a load;
        /// LoadZone_Sequence drains them in the order deferred, post, then physical, and clears
        /// them at the end.
        /// </summary>
        private readonly List<Action> _deferredLoading = new List<Action>();
        private readonly List<Action> _postLoading = new List<Action>();
        private readonly List<Action> _physicalLoading = new List<Action>();

        /// <summary>
        /// Reseeded at the start of each object definition, so a given world seed and zone seed
        /// always yield the same placements.
        /// </summary>
        private readonly FastRandom _random = new FastRandom();

        /// <summary>
        /// Returns the live list, not a copy, so actions added through it are run by the current
        /// load.
        /// </summary>
        public IList<Action> DeferredLoading {
            get { return _deferredLoading; }
        }

        public IList<Action> PostLoading {
            get { return _postLoading; }
        }

        public IList<Action> PhysicalLoading {
            get { return _physicalLoading; }
        }

        /// <summary>
        /// Set on the current loader at the start of LoadZone_Sequence and cleared just before the
        /// previous loader is put back.
        /// </summary>
        public bool IsLoading { get; set; }

        public bool IsGenerating {
            get { return _isGenerating; }
        }

        /// <summary>
        /// The returned value is meant to be yielded from another MEC coroutine, which then pauses
        /// until the load coroutine finishes.
        /// </summary>
        public float LoadZone_Async(Zone zone, JObject data) {
            return Timing.WaitUntilDone(LoadZone(zone, data));
        }

        public CoroutineHandle LoadZone(Zone zone, JObject data) {
            return Timing.RunCoroutine(LoadZone_Sequence(zone, data));
        }

        /// <summary>
        /// The previous loader is saved here and restored at the end, so code that reads
        /// LevelLoader.CurrentLoader sees this loader only while its load is running.
        /// </summary>
        private IEnumerator<float> LoadZone_Sequence(Zone zone, JObject data) {
            var previousLoader = LevelLoader.CurrentLoader;
            LevelLoader.CurrentLoader = this;
            LevelLoader.CurrentLoader.IsLoading = true;
            // Each load starts staging prefabs from the same point.
            ResetTemporaryLoadingPosition();

            zone.Enter();

            // Rain is optional; when the field is absent, the zone keeps its current value.
            var zoneRainData = data.GetField("Rain");
            if (zoneRainData != null) {
                zone.Rain = zoneRainData.GetValue<int>();
            }

            // A missing or JSON-null Objects field is logged, but the load still drains the queues
            // and marks the zone loaded.
            var zoneSavedObjectData = data.GetField("Objects");
            if (zoneSavedObjectData != null &&
                !zoneSavedObjectData.IsNull()) {
                // Each saved entry goes through CreatePrefabFromData in per-frame batches; this
                // only creates objects and queues their deserialization.
                yield return ProcessList_Async(zoneSavedObjectData.Children,
                                               (callbackData,
                                                callbackZone) => CreatePrefabFromData(callbackData,
                                                                                      callbackZone),
                                               zone);
            }
            else {
                Debug.LogError("ZoneLoader::LoadZoneAsync:: Zone [" +
                               zone.ZoneName +
                               "] [Objects] field is null or empty.");
            }

            // Two single-frame waits separate creating every prefab from running the queued
            // deserialization actions.
            yield return 0;
            yield return 0;
            // Because CurrentLoader is this instance at this point, these lists are this loader's
            // own. Per-object deserialization runs first, then the deferred and post lists, so
            // actions queued by earlier stages are picked up by later ones. An action must not add
            // to the list currently being enumerated, since the list enumerator fails once its
            // list changes.
            yield return ProcessList_Async(_internalDeferredLoading,
                                           (callback,
                                            callbackZone) => InvokeCallback(callback,
                                                                            callbackZone),
                                           zone);
            yield return ProcessList_Async(LevelLoader.CurrentLoader.DeferredLoading,
                                           (callback,
                                            callbackZone) => InvokeCallback(callback,
                                                                            callbackZone),
                                           zone);
            yield return ProcessList_Async(LevelLoader.CurrentLoader.PostLoading,
                                           (callback,
                                            callbackZone) => InvokeCallback(callback,
                                                                            callbackZone),
                                           zone);

            // Physical actions all run in one frame, and null entries are skipped. Count is read
            // on every pass, so actions appended during this loop also run.
            for (var i = 0; i < LevelLoader.CurrentLoader.PhysicalLoading.Count; i++) {
                LevelLoader.CurrentLoader.PhysicalLoading[i]?.Invoke();
            }

            // The zone is flagged only after every queue has run; HasVisited then turns off the
            // map-editor branch in CreatePrefabFromData on later loads of this zone.
            zone.Loaded = true;
            zone.HasVisited = true;

            // Emptying the queues leaves the next load with no leftover actions; IsLoading is
            // cleared on this loader before CurrentLoader is switched back.
            _internalDeferredLoading.Clear();
            LevelLoader.CurrentLoader.DeferredLoading.Clear();
            LevelLoader.CurrentLoader.PostLoading.Clear();
            LevelLoader.CurrentLoader.PhysicalLoading.Clear();
            LevelLoader.CurrentLoader.IsLoading = false;

            LevelLoader.CurrentLoader = previousLoader;
        }

        /// <summary>
        /// Same yieldable pattern as LoadZone_Async, here waiting on the generation coroutine.
        /// </summary>
        public float GenerateZone_Async(Zone zone,
                                        int seed) {
            return Timing.WaitUntilDone(GenerateZone(zone));
        }

        public CoroutineHandle GenerateZone(Zone zone) {
            return Timing.RunCoroutine(GenerateZone_Sequence(zone));
        }

        /// <summary>
        /// The whole placement pass runs at once in the first frame; only creating the recorded
        /// objects is spread over later frames.
        /// </summary>
        private IEnumerator<float> GenerateZone_Sequence(Zone zone) {
            _isGenerating = true;

            zone.Enter();

            GenerateObjects(zone, GenerateObject);

            zone.CreateImposters(_billboardableGeneratedObjects);
            yield return ProcessList_Async(_generatedObjects,
                                           (obj,
                                            callbackZone) => CreateGeneratedPrefab(obj,
                                                                                   callbackZone),
                                           zone);

            zone.Loaded = true;
            zone.HasVisited = true;

            _isGenerating = false;
        }

        /// <summary>
        /// Synchronous variant that records only billboard data and passes it to CreateImposters;
        /// it creates no instances and marks the zone Discovered but not Loaded.
        /// </summary>
        public void GenerateZoneBillboards(Zone zone) {
            _isGenerating = true;

            GenerateObjects(zone, GenerateBillboardObject);

            zone.CreateImposters(_billboardableGeneratedObjects);
            zone.Discovered = true;

            _isGenerating = false;
        }

        /// <summary>
        /// generateCallback decides what each placement becomes. Grid data is built first because
        /// procedural placement reads zone.GenerationPoints. Categories for the zone's own biome
        /// and those marked RANDOM both apply, in list order, so earlier definitions claim occupied
        /// points first; generation types other than the two below are skipped.
        /// </summary>
        private void GenerateObjects(Zone zone,
                                     Action<IGenerationObject, Vector3, Quaternion> generateCallback) {
            zone.GenerateGridData();
            _billboardableGeneratedObjects.Clear();
            _generatedObjects.Clear();

            for (var i = 0; i < StrandedWorld.Instance.ProceduralObjectsManager.BiomeGeneration.Count; i++) {
                var biomeCategory = StrandedWorld.Instance.ProceduralObjectsManager.BiomeGeneration[i];
                if (biomeCategory.Biome == zone.Biome ||
                    biomeCategory.Biome == Zone.BiomeType.RANDOM) {
                    for (var j = 0; j < biomeCategory.ProceduralObjects.Count; j++) {
                        var zoneObjects = biomeCategory.ProceduralObjects[j];

                        switch (zoneObjects.generationType) {
                            case ZoneGenerationType.Position:
                                GenerateProceduralObjectsPosition(zoneObjects,
                                                                  zone,
                                                                  generateCallback);

                                break;

                            case ZoneGenerationType.Procedural:
                                GenerateProceduralObjectsProcedural(zoneObjects,
                                                                    zone,
                                                                    generateCallback);

                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Makes spawnAmount attempts. Each passing attempt puts one weighted-random object at the
        /// same fixed point, zone.WorldPosition plus manualPosition, with no rotation.
        /// </summary>
        private void GenerateProceduralObjectsPosition(ZoneObjects zoneObjects,
                                                       Zone zone,
                                                       Action<IGenerationObject, Vector3, Quaternion> generateCallback) {
            if (zoneObjects.objects == null ||
                zoneObjects.objects.Length == 0) {
                Debug.LogError("ZoneObjectGenerator::GenerateProceduralObjectsPosition:: Objects to generate was null or empty.");

                return;
            }

            // Reseeding for each definition makes its results independent of how many draws
            // earlier definitions used.
            _random.Reinitialise(StrandedWorld.WORLD_SEED - zone.Seed);
            // Weighted pick: with rarities 1 and 3 the total is 4. A draw of 2.5 fails 2.5 < 1,
            // drops to 1.5, then passes 1.5 < 3, so index 1 is chosen, three times in four on
            // average. If every rarity is 0, no test passes and index 0 is kept.
            var totalRarity = 0f;

            if (zoneObjects.objects.Length != 0) {
                for (int i = 0; i < zoneObjects.objects.Length; i++) {
                    ZoneObjects.ZoneObject zoneObject = zoneObjects.objects[i];
                    totalRarity += zoneObject.Rarity;
                }
            }

            for (var i = 0; i < zoneObjects.spawnAmount; i++) {
                var randomCheck = (float)_random.NextDouble();
                // spawnChance is a percentage: 25 lets draws below 0.25 through, roughly one
                // attempt in four. The weighting draw is taken only when this passes.
                if (randomCheck < (zoneObjects.spawnChance / 100f)) {
                    int chosenObjectIndex = 0;

                    if (zoneObjects.objects.Length != 0) {
                        float randomValue = (float)_random.NextDouble() * totalRarity;

                        for (int j = 0; j < zoneObjects.objects.Length; j++) {
                            if (randomValue < zoneObjects.objects[j].Rarity) {
                                chosenObjectIndex = j;

                                break;
                            }

                            randomValue -= zoneObjects.objects[j].Rarity;
                        }
                    }

                    Vector3 position = zone.WorldPosition + zoneObjects.manualPosition;
                    Quaternion rotation = Quaternion.identity;

                    var obj = zoneObjects.objects[chosenObjectIndex].Obj;

                    generateCallback(obj,
                                     position,
                                     rotation);
                }
            }
        }

        /// <summary>
        /// Visits every detailAmountFactor-th grid point on both axes, so the factor must be
        /// positive. With a factor of 4, i and j run 0, 4, … 248 (stopping before 252), which is 63
        /// values each, or 3969 points.
        /// </summary>
        private void GenerateProceduralObjectsProcedural(ZoneObjects zoneObjects,
                                                         Zone zone,
                                                         Action<IGenerationObject, Vector3, Quaternion> generateCallback) {
            if (zoneObjects.objects == null ||
                zoneObjects.objects.Length == 0) {
                Debug.LogError("ZoneLoader::GenerateProceduralObjectsProcedural:: Objects to generate was null or empty.");

                return;
            }

            _random.Reinitialise(StrandedWorld.WORLD_SEED - zone.Seed);
            var totalRarity = 0f;

            if (zoneObjects.objects.Length != 0) {
                for (int i = 0; i < zoneObjects.objects.Length; i++) {
                    ZoneObjects.ZoneObject zoneObject = zoneObjects.objects[i];
                    totalRarity += zoneObject.Rarity;
                }
            }

            var detailAmountFactor = zoneObjects.detailAmountFactor;
            var objectCount = 0;

            for (var i = 0; i < (INDEX_SIZE - detailAmountFactor); i += detailAmountFactor) {
                for (var j = 0; j < (INDEX_SIZE - detailAmountFactor); j += detailAmountFactor) {
                    // A maxObjectCount of 0 means no limit; objectCount only increases when the
                    // limit is nonzero.
                    if (zoneObjects.maxObjectCount != 0 && objectCount >= zoneObjects.maxObjectCount) {
                        // This return ends the whole definition, not just the current row.
                        return;
                    }

                    var gp = zone.GenerationPoints[i, j];

                    // The chance draw is taken at every visited point, before the occupancy and
                    // range checks.
                    var randomCheck = (float)_random.NextDouble();
                    if (randomCheck < (zoneObjects.spawnChance / 100f)) {
                        // With occupyPoint, a point already taken is skipped and a used point is
                        // marked taken. Without it, occupancy is neither checked nor set.
                        if ((zoneObjects.occupyPoint &&
                             !gp.Occupied) ||
                            !zoneObjects.occupyPoint) {
                            // Height and soil bounds include the minimum and exclude the maximum;
                            // steepness must lie strictly between its two bounds.
                            if ((gp.Position.y >= zoneObjects.minHeight &&
                                 gp.Position.y < zoneObjects.maxHeight) &&
                                (gp.Soilmap >= zoneObjects.minStrength &&
                                 gp.Soilmap < zoneObjects.maxStrength) &&
                                (gp.steepNess < zoneObjects.maxSteepness &&
                                 gp.steepNess > zoneObjects.minSteepness)) {
                                int chosenObjectIndex = 0;

                                if (zoneObjects.objects.Length != 0) {
                                    float randomValue = (float)_random.NextDouble() * totalRarity;

                                    for (int k = 0; k < zoneObjects.objects.Length; k++) {
                                        if (randomValue < zoneObjects.objects[k].Rarity) {
                                            chosenObjectIndex = k;

                                            break;
                                        }

                                        randomValue -= zoneObjects.objects[k].Rarity;
                                    }
                                }

                                // Offsets are drawn in hundredths: a minimum x of -0.5 and a
                                // maximum of 0.5 become Next(-50, 50), and the result divided by
                                // 100 lands between -0.5 and 0.5. The int casts truncate, so 0.257
                                // counts as 25.
                                var positionOffset = new Vector3(
                                    (_random.Next((int)(zoneObjects.minPositionOffset.x * 100),
                                                  (int)(zoneObjects.maxPositionOffset.x * 100)) /
                                     100f),
                                    (_random.Next((int)(zoneObjects.minPositionOffset.y * 100),
                                                  (int)(zoneObjects.maxPositionOffset.y * 100)) /
                                     100f),
                                    (_random.Next((int)(zoneObjects.minPositionOffset.z * 100),
                                                  (int)(zoneObjects.maxPositionOffset.z * 100)) /
                                     100f));

                                // offsetPosition applies to every object of the definition; the
                                // random offset is added on top.
                                Vector3 position = gp.Position + zoneObjects.offsetPosition + positionOffset;
                                Quaternion rotation = Quaternion.identity;

                                // The bias blends from upright toward the ground point's rotation:
                                // 0 keeps the object upright, 1 uses gp.Rotation in full, and
                                // Quaternion.Lerp clamps values outside that range.
                                if (zoneObjects.terrainSnap) {
                                    rotation = Quaternion.Lerp(Quaternion.identity,
                                                               gp.Rotation,
                                                               zoneObjects.TerrainSnapBias);
                                }

                                // Drawn for every placed object, even when neither rotation flag
                                // uses it, so it always advances the random sequence.
                                var yRotation = _random.Next(0,
                                                             360);

                                // randomRotation takes priority when both flags are set. With
                                // terrainSnap, the yaw is multiplied on the right, so it turns the
                                // object about its tilted up axis.
                                if (zoneObjects.randomRotation) {
                                    rotation = zoneObjects.terrainSnap
                                                   ? rotation * Quaternion.Euler(Vector3.up * yRotation)
                                                   : Quaternion.Euler(Vector3.up * yRotation);
                                }
                                else if (zoneObjects.randomFullRotation) {
                                    var xRotation = _random.Next(0,
                                                                 360);
                                    var zRotation = _random.Next(0,
                                                                 360);

                                    rotation = zoneObjects.terrainSnap
                                                   ? rotation * Quaternion.Euler(new Vector3(xRotation,
                                                                                             yRotation,
                                                                                             zRotation))
                                                   : Quaternion.Euler(new Vector3(xRotation,
                                                                                  yRotation,
                                                                                  zRotation));
                                }

                                if (zoneObjects.occupyPoint) {
                                    gp.Occupied = true;
                                }

                                var obj = zoneObjects.objects[chosenObjectIndex].Obj;

                                generateCallback(obj,
                                                 position,
                                                 rotation);

                                if (zoneObjects.maxObjectCount != 0) {
                                    objectCount++;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only records prefab, position and rotation; CreateGeneratedPrefab instantiates the
        /// record later, during GenerateZone_Sequence.
        /// </summary>
        private void GenerateObject(IGenerationObject generationObject,
                                    Vector3 position,
                                    Quaternion rotation) {
            var generatedObject = new GeneratedObject();
            generatedObject.Prefab = generationObject.gameObject;
            generatedObject.Position = position;
            generatedObject.Rotation = rotation;

            _generatedObjects.Add(generatedObject);
        }

        /// <summary>
        /// A generator of several billboard entries adds all of them, and a null result adds
        /// nothing. Otherwise, an object with a billboard controller adds one entry. Any other
        /// object contributes nothing to the imposters.
        /// </summary>
        private void GenerateBillboardObject(IGenerationObject generationObject,
                                             Vector3 position,
                                             Quaternion rotation) {
            var multiBillboardableObject = generationObject as IGenerateBillboardableObjects;
            if (multiBillboardableObject != null) {
                var billboardableGeneratedObjects = multiBillboardableObject.GenerateBillboardableObjects(position,
                                                                                                          rotation);

                if (billboardableGeneratedObjects != null) {
                    _billboardableGeneratedObjects.AddRange(billboardableGeneratedObjects);
                }
            }
            else {
                var billboardableObject = generationObject as ICanBillboard;
                if (billboardableObject?.BillboardController != null) {
                    var generatedObject = new BillboardGeneratedObject();
                    generatedObject.Prefab = generationObject.gameObject;
                    generatedObject.Position = position;
                    generatedObject.Rotation = rotation;
                    generatedObject.BillboardController = billboardableObject.BillboardController;

                    _billboardableGeneratedObjects.Add(generatedObject);
                }
            }
        }

        /// <summary>
        /// Entries with no prefab field, or with an empty id, are logged and skipped. Otherwise the
        /// prefab is created now, parented to SaveContainer and staged, while reading its saved
        /// state is deferred to a closure over prefab, data and zone.
        /// </summary>
        private void CreatePrefabFromData(JObject data,
                                          Zone zone) {
            var prefabData = data.GetField("prefab");
            if (!prefabData) {
                Debug.LogError("ZoneLoader::LoadZoneAsync:: Error loading. No prefab id field found for object data.");

                return;
            }

            var prefabId = prefabData.GetValue<string>();

            if (string.IsNullOrEmpty(prefabId)) {
                Debug.LogError("ZoneLoader::LoadZoneAsync:: Error loading instantiated object with empty prefab id.");
            }
            else {
                var prefab = Prefabs.CreatePrefabFromId(prefabId);

                if (prefab) {
                    prefab.transform.SetParent(zone.SaveContainer);
                    // Staging example: the first prefab goes to (0, 5000, 0), the second to (0,
                    // 5000, 50) and the third to (0, 5000, 100).
                    prefab.transform.position = _position;
                    _position += new Vector3(0f, 0f, 50f);

                    // The name is captured now so the error branch can still report it once prefab
                    // no longer compares non-null.
                    var prefabName = prefab.name;
                    _internalDeferredLoading.Add(() => {
                                                     // The prefab will be null if it was destroyed
                                                     // before the loading could take place.
                                                     if (prefab != null) {
                                                         // If we're loading into the map editor,
                                                         // ignore default serialization and simply
                                                         // read the transform.
                                                         if (zone.IsMapEditor &&
                                                             !zone.HasVisited) {
                                                             try {
                                                                  var transformData =
                                                                       data.GetField(typeof(Transform).Name);
                                                                 // Only the saved entry keyed by the Transform type
                                                                 // name is applied. An exception from that read or
                                                                 // from OnCustomMapLoaded sends control to the catch,
                                                                 // which destroys the object.
                                                                 JSerializer.DeserializeInto(transformData,
                                                                                             prefab.gameObject
                                                                                                   .transform);
                                                                 prefab.OnCustomMapLoaded();
                                                             } catch (Exception exception) {
                                                                 // Since this object had childish behaviour when
                                                                 // modified at runtime, we remove it as it is now
                                                                 // deemed corrupted.
                                                                 Debug
                                                                    .LogError("ZoneLoader::LoadZoneAsync:: Error loading editor object. Object has now been destroyed. \n\n" +
                                                                              "Name: " +
                                                                              prefab.name +
                                                                              "\n" +
                                                                              "Message: " +
                                                                              exception);

                                                                 BravaNia.Destroy(prefab.gameObject);
                                                             }
                                                         }
                                                         else {
                                                             // Load the rest of the object if all properly
                                                             // serializable components have.
                                                             if (!SavingUtilities.Load(prefab,
                                                                                       data)) {
                                                                 // Since this object had childish behaviour when
                                                                 // modified at runtime, we remove it as it is now
                                                                 // deemed corrupted.
                                                                 Debug
                                                                    .LogError("ZoneLoader::LoadZoneAsync:: Error loading. Object has now been destroyed. \n\n" +
                                                                              "Name: " +
                                                                              prefab.name +
                                                                              "\n" +
                                                                              "Reference Id: " +
                                                                              prefab
                                                                                 .ReferenceId);

                                                                 BravaNia.Destroy(prefab.gameObject);
                                                             }
                                                         }
                                                     }
                                                     else {
                                                         Debug
                                                            .LogError("ZoneLoader::LoadZoneAsync:: Error loading prefab [" +
                                                                      prefabName +
                                                                      "]. Object was modified before loading began. \n" +
                                                                      "Check the object's Awake, Start, Update and FixedUpdate methods for missing [LevelLoader.IsLoading] checks.");
                                                     }
                                                 });
                }
            }
        }

        /// <summary>
        /// Assigning transform.parent keeps the world position, so the object stays at its
        /// generated position and rotation under SaveContainer.
        /// </summary>
        private void CreateGeneratedPrefab(GeneratedObject generatedObject,
                                           Zone zone) {
            var generatedPrefab = Object.Instantiate(generatedObject.Prefab,
                                                     generatedObject.Position,
                                                     generatedObject.Rotation);
            generatedPrefab.transform.position = generatedObject.Position;
            generatedPrefab.transform.rotation = generatedObject.Rotation;
            generatedPrefab.transform.parent = zone.SaveContainer;
        }

        /// <summary>
        /// Adapts a plain Action to the item callback shape that ProcessList expects; the zone is
        /// ignored and null entries are skipped.
        /// </summary>
        private void InvokeCallback(Action action,
                                    Zone zone) {
            action?.Invoke();
        }

        private void ResetTemporaryLoadingPosition() {
            _position = new Vector3(0f, 5000f, 0f);
        }

        /// <summary>
        /// Yieldable wrapper that pauses the calling coroutine until the list has been fully
        /// processed.
        /// </summary>
        private float ProcessList_Async<T>(IList<T> collection,
                                           Action<T, Zone> callback,
                                           Zone zone) {
            return Timing.WaitUntilDone(ProcessList(collection, callback, zone));
        }

        private CoroutineHandle ProcessList<T>(IList<T> collection,
                                               Action<T, Zone> callback,
                                               Zone zone) {
            return Timing.RunCoroutine(ProcessList_Sequence(collection, callback, zone));
        }

        /// <summary>
        /// Each frame recomputes the batch size and handles that many items, then yields. With 10
        /// items and a batch of 4, frames handle 4, 4, then 2 before MoveNext fails, so 3 frames;
        /// an empty list still takes one frame. A null callback just consumes the items.
        /// </summary>
        private IEnumerator<float> ProcessList_Sequence<T>(IList<T> collection,
                                                           Action<T, Zone> callback,
                                                           Zone zone) {
            var enumerator = collection.GetEnumerator();
            var stop = false;
            while (!stop) {
                // collection.Count is the full list size on every frame, not the number left, so
                // the batch size doesn't shrink as items are consumed.
                var steps = GetProcessingSteps(collection.Count,
                                               zone.transform.position);

                for (var i = 0; i < steps; i++) {
                    if (!enumerator.MoveNext()) {
                        stop = true;

                        break;
                    }

                    callback?.Invoke(enumerator.Current,
                                     zone);
                }

                yield return 0;
            }

            enumerator.Dispose();
        }

        /// <summary>
        /// Items per frame equal the quantity divided by the seconds the player needs, at current
        /// speed, to come within 125 units of the zone. With 200 items, a distance of 325 and a
        /// speed of 10, that is 200 / (200 / 10) = 10 per frame.
        /// </summary>
        private int GetProcessingSteps(int quantity,
                                       Vector3 position) {
            const float cutoff = 125f;
            var characterVelocity = PlayerRegistry.LocalPlayer.Movement.CharacterController.velocity.magnitude;
            var remainingDistance = (position - PlayerRegistry.LocalPlayer.Movement.transform.position).magnitude -
                                    cutoff;
            // Inside the cutoff the time is negative, and with a positive distance but zero speed
            // it is infinite. Both cases give a quotient of 0 or less, so the minimum of 4
            // applies.
            var remainingTime = remainingDistance / characterVelocity;
            var processingSteps = Mathf.CeilToInt(quantity / remainingTime);
            processingSteps = Mathf.Max(processingSteps,
                                        MIN_PROCESSING_STEPS_PER_FRAME);

            return processingSteps;
        }
    }
}
