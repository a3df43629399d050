/*
 * Adds a held automatic firearm as an interactive object. Awake configures the base
 * InteractiveObject, mostly by writing its private fields through reflection. Use fires one shot
 * per call from a 30-round magazine, limited to one shot per 0.2 seconds. Each shot plays sound,
 * muzzle-flash and recoil coroutines, then casts rays from the first camera. Those rays can detach
 * attached food, splash where they meet low terrain, spawn a hit effect, and ignite, damage or
 * push what was hit. Update handles aim zoom and highlighting, HitParticle removes spawned hit
 * effects, and Ak47Spawn attaches the component to the loaded prefab and registers it.
 */
using System.Collections;
using System.Timers;
using Prinelix;
using Prinelix.Crafting;
using Prinelix.Serialization;
using Prinelix.Utilities;
using HighlightingSystem;
using UnityEngine;

namespace StrandedMod.ExtraPrefabs
{
    [RequireComponent(typeof(Selecting))]
    [RequireComponent(typeof(Highlighter))]
    public class Ak47 : InteractiveObject
    {
        /// <summary>
        /// Holds the hit-effect asset from LoadAssetBundle. Awake sets its layer to PARTICLES, so
        /// each instance Use spawns from it starts on that layer.
        /// </summary>
        private GameObject HitParticle = LoadAssetBundle.HitParticle;

        /// <summary>
        /// Captured once in Awake from the first camera. Update zooms toward this value minus 25
        /// and back, so it must be read before any zoom has changed the camera.
        /// </summary>
        public float DefaultFieldOfView;
        private static float FieldOfView => Cameras.AllCameras[0].Camera.fieldOfView;

        private Highlighter Highlighter => gameObject.GetComponent<Highlighter>();
        private Transform Dust => gameObject.GetComponentInChildren<Transform>().SearchTransform("dust");
        private Transform Muzzleflash => gameObject.GetComponentInChildren<Transform>().SearchTransform("MuzzleFlash");

        /// <summary>
        /// Shows capacity before remaining rounds; for example, with 12 left it reads "Ak-47
        /// 30/(12)".
        /// </summary>
        public override string GetDisplayName() => DisplayName + " " + MaxBullets + "/(" + bullets + ")";
        public override string GetHealth() => "Invincible";

        /// <summary>
        /// Time.time before which Use ignores calls. Each shot moves it 0.2 s ahead, so at most
        /// five shots fire per second: after a shot at 10.0, a call at 10.1 is dropped and one at
        /// 10.2 fires.
        /// </summary>
        private float nextFire;

        // Private Constant Int Max Ammo
        private const int MaxBullets = 30;
        // Private Int Remaining Ammo
        private int bullets;
        // Private Bool Reloading
        private bool reloading;

        private static Vector3 LocalRotationEuler => new Vector3(-180, 270, 270);
        private static Vector3 LocalPosition => new Vector3(0, -0.35f, -0.2f);

        /// <summary>
        /// Expects a Rigidbody on this object, because the original and current drag values are
        /// read from it. Highlighter and Selecting are guaranteed by RequireComponent.
        /// </summary>
        protected override void Awake()
        {
            #region Unique

            name = "Ak-47";

            DisplayName = "Ak-47";

            CanPickUp = true;
            CanDrag = true;
            CanUse = true;
            CanUseOnObjects = true;
            PrefabId = "12345678-1234-5678-1234-123456789012";
            CraftingType = new CraftingType(AttributeType.Tools, PrefabHolder.NewAk47().Type);
            #endregion

            #region HighLight

            gameObject.GetComponent<Highlighter>().SeeThroughOn();
            gameObject.GetComponent<Highlighter>().OnParams(Crafter.CRAFTING_COLOR);
            gameObject.AddComponent<HighlighterRenderer>();

            #endregion

            #region Replics

            // The base class keeps these values in private fields, so they are set by name through
            // reflection. The strings must match InteractiveObject's field names exactly.
            typeof(InteractiveObject).SetPrivateFieldValue(this, "_classification", InteractiveObjectClassification.Awesome);
            typeof(InteractiveObject).SetPrivateFieldValue(this, "_invincible", true);
            typeof(InteractiveObject).SetPrivateFieldValue(this, "_description", "Avtomat Kalashnikova");
            typeof(InteractiveObject).SetPrivateFieldValue(this, "_originalDurabilityPoints", DurabilityPoints);
            typeof(InteractiveObject).SetPrivateFieldValue(this, "_damage", 20f);
            typeof(InteractiveObject).SetPrivateFieldValue(this, "_originalDrag", gameObject.GetComponent<Rigidbody>().drag);
            typeof(InteractiveObject).SetPrivateFieldValue(this, "_originalAngularDrag", gameObject.GetComponent<Rigidbody>().angularDrag);
            typeof(InteractiveObject).SetPrivateFieldValue(this, "_currentDrag", gameObject.GetComponent<Rigidbody>().drag);
            typeof(InteractiveObject).SetPrivateFieldValue(this, "_colliders", gameObject.GetComponentsInChildren<Collider>());
            #endregion

            // Idle and primary animations start as the axe ones. Reload switches both to
            // PistolReload for one second and then restores these same values.
            typeof(InteractiveObject).SetPrivateFieldValue(this, "_idle", AnimationType.AxeIdle);

            typeof(InteractiveObject).SetPrivateFieldValue(this, "_primary", AnimationType.AxeUse);
            typeof(InteractiveObject).SetPrivateFieldValue(this, "_primaryOnObject", AnimationType.AxeUse);

            // Update reapplies these two values every frame if anything has changed them.
            typeof(InteractiveObject).SetPrivateFieldValue(this, "_localHoldingPosition", LocalPosition);
            typeof(InteractiveObject).SetPrivateFieldValue(this, "_localHoldingRotation", LocalRotationEuler);

            typeof(InteractiveObject).SetPrivateFieldValue(this, "_nonKinematic", true);

            // Starts with a full magazine and records the camera's unzoomed field of view.
            DefaultFieldOfView = FieldOfView;
            bullets = MaxBullets;

            HitParticle.transform.SetLayerRecursively(Layers.PARTICLES);
        }

        /// <summary>
        /// Using the gun on an object fires exactly as using it in the air does.
        /// </summary>
        public override void UseOnObject(IPlayer player, IBase obj) => this.Use(player);

        public override void Use(IPlayer player)
        {
            // An empty trigger pull only starts the reload. StartCoroutine runs Reload up to its
            // first yield at once, so bullets is 30 and reloading is true before the check below,
            // which then returns without firing.
            if (bullets < 1 && !reloading)
            {
                StartCoroutine(Reload());
                nextFire = Time.time + 0.2f;
            }

            if (reloading)
                return;

            if (Time.time < nextFire)
                return;

            nextFire = Time.time + 0.2f;
            bullets--;

            // Ammo is spent and effects are played before anything is aimed at, so a shot that
            // hits nothing still uses a round.
            StartCoroutine(Recoil());
            StartCoroutine(CreateParticle());
            GetComponent<AudioSource>().time = 0.4f;
            GetComponent<AudioSource>().Play();

            // A shot that knocks attached food loose ends here, with no splash, hit effect or
            // damage.
            if (FoodHit())
                return;

            // This ray tests terrain only and has no length limit. A hit at y -0.4 or lower gets a
            // small splash, with its height replaced by Ocean.QueryWaves at that x and z.
            if (Physics.Raycast(new Ray(Cameras.AllCameras[0].Camera.transform.position, Cameras.AllCameras[0].Camera.transform.forward), out RaycastHit terrainHit, float.PositiveInfinity, 1 << Layers.TERRAIN) && terrainHit.point.y <= -0.4f)
            {
                Vector3 point = terrainHit.point;
                point.y = Ceto.Ocean.Instance.QueryWaves(point.x, point.z);

                ParticleManager.CreateParticle(Singleton<ParticleManager>.Instance.waterSplash_Small, point);
            }

            // The main hit test reaches 100 units on all layers; beyond that the shot does nothing
            // more.
            if (!Physics.Raycast(new Ray(Cameras.AllCameras[0].Camera.transform.position, Cameras.AllCameras[0].Camera.transform.forward), out RaycastHit hit, 100f))
                return;

            Instantiate(HitParticle, hit.point, Quaternion.LookRotation(hit.normal)).AddComponent<HitParticle>();

            if (hit.transform.gameObject.GetComponent<BaseObject>() != null)
            {
                IIgnitable ignite = hit.transform.gameObject.GetComponent<BaseObject>() as IIgnitable;

                // Random.Range(0, 12) over ints returns 0 to 11, so an ignitable target catches
                // fire on about one shot in 12.
                if (Random.Range(0, 12) == 3 && ignite != null)
                    ignite.Ignite();
            }

            if (hit.transform.gameObject.GetComponent<InteractiveObject_MININGROCK>() != null)
            {
                InteractiveObject_MININGROCK mining = hit.transform.gameObject.GetComponent<InteractiveObject>() as InteractiveObject_MININGROCK;
                if (mining != null)
                {
                    // Clears the rock's _requirePick flag before damaging it, and the flag is not
                    // restored afterwards.
                    typeof(InteractiveObject_MININGROCK).SetPrivateFieldValue(mining, "_requirePick", false);
                    mining.Damage(damage);

                    DamageObject(mining);
                }
            }

            // Only a rigidbody that carries an InteractiveObject is pushed. It gets an impulse of
            // 5 along the line from the camera to the object's origin, not to the hit point.
            if (hit.rigidbody == null || hit.rigidbody.gameObject.GetComponent<InteractiveObject>() == null)
                return;

            Vector3 forceDirection = hit.transform.position - Cameras.AllCameras[0].Camera.transform.position;
            hit.rigidbody.AddForce(forceDirection.normalized * 5f, ForceMode.Impulse);

            InteractiveObject io = hit.rigidbody.gameObject.GetComponent<InteractiveObject>();

            // Past this point only a living IKillable or a damageable object continues; io cannot
            // be null here because of the check above.
            if (!(io is IKillable ik && ik.IsAlive))
                if (io == null || !io.IsDamageable)
                    return;

            Timer delayHit = new Timer(700);

            delayHit.Elapsed += BulletHit(io, delayHit);
        }

        /// <summary>
        /// Shows the flash only while the gun is above world y 0, and only for 0.1 s. It uses a
        /// random scale of 1 to 1.5 and a random roll of up to 10 degrees either way, and needs the
        /// Dust and Muzzleflash lookups to find their children.
        /// </summary>
        private IEnumerator CreateParticle()
        {
            if (transform.position.y > 0)
            {
                Muzzleflash.gameObject.SetActive(true);
                Dust.GetComponentInChildren<Light>().enabled = true;

                float scale = Random.Range(1f, 1.5f);
                Muzzleflash.localScale = Vector3.one * scale;

                Vector3 euler = Muzzleflash.localEulerAngles;
                euler.z = Random.Range(-10f, 10f);
                Muzzleflash.localEulerAngles = euler;

                yield return new WaitForSeconds(0.1f);

                Dust.GetComponentInChildren<Light>().enabled = false;
                Muzzleflash.gameObject.SetActive(false);
            }

            yield return null;
        }

        /// <summary>
        /// Refills at the start rather than the end. Use relies on the reloading flag, not on
        /// bullets, to block firing during the one-second wait.
        /// </summary>
        private IEnumerator Reload()
        {
            bullets = MaxBullets;

            reloading = true;
            typeof(InteractiveObject).SetPrivateFieldValue(this, "_idle", AnimationType.PistolReload);
            typeof(InteractiveObject).SetPrivateFieldValue(this, "_primary", AnimationType.PistolReload);
            yield return new WaitForSeconds(1f);
            reloading = false;
            typeof(InteractiveObject).SetPrivateFieldValue(this, "_idle", AnimationType.AxeIdle);
            typeof(InteractiveObject).SetPrivateFieldValue(this, "_primary", AnimationType.AxeUse);
        }

        /// <summary>
        /// Casts 100 units on the interactive-object layer only. Returns true only when the first
        /// thing hit is attached food and a 1-in-4 roll (Random.Range(0, 4) == 3) succeeds, in
        /// which case the food is detached first.
        /// </summary>
        private static bool FoodHit()
        {
            if (Physics.Raycast(new Ray(Cameras.AllCameras[0].Camera.transform.position, Cameras.AllCameras[0].Camera.transform.forward), out RaycastHit food, 100f, 1 << Layers.INTERACTIVE_OBJECTS))
            {
                if (!(food.transform.gameObject.GetComponent<InteractiveObject>() is InteractiveObject_FOOD meat))
                    return false;
                if (!meat.IsAttached)
                    return false;

                if (Random.Range(0, 4) != 3)
                    return false;

                meat.DetachFromImpact();
                return true;
            }

            return false;
        }

        private ElapsedEventHandler BulletHit(BaseObject io, System.IDisposable delayHit)
        {
            delayHit.Dispose();
            if (io != null)
                io.Damage(damage);

            return null;
        }

        /// <summary>
        /// Kicks the gun up to local y -0.25 and back to -0.35, the holding height in
        /// LocalPosition. Each move lasts four times the current frame time, about 0.067 s at 60
        /// fps.
        /// </summary>
        private IEnumerator Recoil()
        {
            LeanTween.moveLocalY(gameObject, -0.25f, Time.deltaTime * 4f);
            yield return new WaitForSeconds(Time.deltaTime * 4f);
            LeanTween.moveLocalY(gameObject, -0.35f, Time.deltaTime * 4f);
        }

        private void Update()
        {
            // Zoom applies only while the local player holds this gun.
            if (PlayerRegistry.LocalPlayer != null && PlayerRegistry.LocalPlayer.Holder != null)
            {
                if (PlayerRegistry.LocalPlayer.Holder.CurrentObject == gameObject.GetComponent<BaseObject>())
                {
                    // Holding the right mouse button lerps toward DefaultFieldOfView - 25;
                    // otherwise it lerps back to the default, closing 5 times deltaTime of the gap
                    // each frame. For example, with a default of 60, a current value of 60 and dt
                    // 0.02, the result is 60 + (35 - 60) * 0.1 = 57.5.
                    Cameras.AllCameras[0].Camera.fieldOfView = Input.GetMouseButton(1)
                        ? Mathf.Lerp(Cameras.AllCameras[0].Camera.fieldOfView, DefaultFieldOfView - 25f, 5f * Time.deltaTime)
                        : Mathf.Lerp(Cameras.AllCameras[0].Camera.fieldOfView, DefaultFieldOfView, 5f * Time.deltaTime);
                }
            }

            if (LocalHoldingPosition != LocalPosition)
                typeof(InteractiveObject).SetPrivateFieldValue(this, "_localHoldingPosition", LocalPosition);
            if (LocalHoldingRotation != LocalRotationEuler)
                typeof(InteractiveObject).SetPrivateFieldValue(this, "_localHoldingRotation", LocalRotationEuler);

            // Uses Camera.main here, not the first camera used elsewhere.
            Ray ray = new Ray(Camera.main.transform.position, Camera.main.transform.forward);

            // If nothing is within 4 units, the highlight stays as it was.
            if (!Physics.Raycast(ray, out RaycastHit hit, 4))
                return;

            if (hit.collider.gameObject == gameObject)
                Highlighter.On();
            else
                Highlighter.Off();
        }

        /// <summary>
        /// Ignores the holding flag, so both picking up and dropping set the scale to 0.3.
        /// </summary>
        public override void Hold(bool holding) => transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
    }

    /// <summary>
    /// Added to each spawned hit effect; destroys that effect after a random 0.8 to 1.8 seconds.
    /// </summary>
    public class HitParticle : MonoBehaviour
    {
        private IEnumerator Start()
        {
            float time = Random.Range(0.8f, 1.8f);

            yield return new WaitForSeconds(time);

            DestroyImmediate(gameObject);
        }
    }

    /// <summary>
    /// Turns the loaded prefab into the gun: adds the Ak47 component, gives it the same prefab id
    /// that Ak47.Awake sets, and registers the prefab reference unless it is already present. Obj
    /// stays null if PrefabHolder produced no prefab.
    /// </summary>
    public class Ak47Spawn : MonoBehaviour
    {
        public static GameObject Obj { get; private set; }

        private void Awake()
        {
            GameObject prefab = PrefabHolder.Ak47GameObject;
            if (prefab == null)
                return;

            SaveablePrefab saveable = prefab.AddComponent<Ak47>();
            saveable.PrefabId = "12345678-1234-5678-1234-123456789012";

            if (!Prefabs.PrefabReferences.Contains(prefab.GetPrefabReferences()))
                Prefabs.PrefabReferences.Add(prefab.AddPrefabReferences("12345678-1234-5678-1234-123456789012"));

            Obj = prefab;
        }
    }
}
