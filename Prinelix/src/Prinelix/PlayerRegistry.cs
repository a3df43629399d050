using System.Collections.Generic;
using System.Reflection;
using Prinelix.Crafting;
using Prinelix.Developer;
using Prinelix.Developer.UI;
using Prinelix.Serialization;
using Prinelix.UI;
using Prinelix.Utilities;
using Rewired;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;

namespace Prinelix
{
    /// <summary>
    /// The players of the running game, one per Rewired player; the first is the local player.
    /// CreatePlayers makes them for a new scene. A player is built inactive, with its view and its
    /// screen beside it, so every part is in place and set up before any wakes; once awake it is
    /// given its input, view and screen and its parts are joined.
    /// </summary>
    public static class PlayerRegistry
    {
        // What the player stands on and looks at: all but the player, ignored, particle,
        // projectile and building-connector layers.
        private const int SOLID_MASK = ~((1 << Layers.IGNORE_RAYCAST) | (1 << Layers.PLAYER) | (1 << Layers.PARTICLES) | (1 << Layers.PROJECTILES) | (1 << Layers.CONNECTOR_FOUNDATION) | (1 << Layers.CONNECTOR_PANEL));

        private static readonly List<IPlayer> _players = new List<IPlayer>();

        public static IPlayer LocalPlayer => AllPlayers.Count > 0 ? _players[0] : null;

        // Destroyed players (a scene left) drop out.
        public static IList<IPlayer> AllPlayers
        {
            get
            {
                _players.RemoveAll(player => player.IsNullOrDestroyed());
                return _players;
            }
        }

        public static void CreatePlayers()
        {
            foreach (IPlayer player in AllPlayers)
            {
                Object.Destroy(player.transform.gameObject);
            }
            _players.Clear();
            for (int id = 0; id < ReInput.players.Players.Count; id++)
            {
                _players.Add(CreatePlayer(id));
            }
        }

        private static Player CreatePlayer(int id)
        {
            GameObject root = CreateObject("Player", null);
            root.tag = "Player";
            root.layer = Layers.PLAYER;
            GameObject view = CreateObject("PlayerCamera", null);
            view.tag = "MainCamera";
            // The screen (HUD, menus, watch) ships as the PlayerUI resource; without one it is bare.
            PlayerUI screenTemplate = Resources.Load<PlayerUI>("PlayerUI");
            GameObject screen = screenTemplate != null ? Object.Instantiate(screenTemplate).gameObject : CreateObject("PlayerUI", null);

            var player = root.AddComponent<Player>();
            Set(root.AddComponent<Movement>(), "clipMask", (LayerMask)SOLID_MASK);
            root.AddComponent<Statistics>();
            root.AddComponent<GameInputController>();
            Set(root.AddComponent<Raycaster>(), "_raycastingMask", (LayerMask)SOLID_MASK);
            Set(root.AddComponent<Selecter>(), "_selectedColor", Color.white);
            root.AddComponent<Interacter>();
            root.AddComponent<Dragger>();
            // The backpack wakes before the hands that use it.
            var inventory = root.AddComponent<Inventory>();
            var holder = root.AddComponent<Holder>();
            root.AddComponent<User>();
            // The placement preview ships as the Ghost resource.
            Set(root.AddComponent<Crafter>(), "_ghost", Object.Instantiate(Resources.Load<Ghost>("Ghost")));
            var skinner = root.AddComponent<Skinner>();
            SetAction(skinner, "Skin", skinner.DoSkinning);
            Set(skinner, "_rawhidePrefab", GetPrefab("RAWHIDE"));
            Set(skinner, "_smallMeatPrefab", GetPrefab("MEAT_SMALL"));
            Set(skinner, "_mediumMeatPrefab", GetPrefab("MEAT_MEDIUM"));
            Set(skinner, "_largeMeatPrefab", GetPrefab("MEAT_LARGE"));
            Set(skinner, "_successAudioClips", new[] { Resources.Load<AudioClip>("Skinning_Success") });
            Set(skinner, "_failureAudioClips", new[] { Resources.Load<AudioClip>("Skinning_Failure") });
            var fireLighter = root.AddComponent<FireLighter>();
            SetAction(fireLighter, "Light fire", fireLighter.DoFireLighting);
            // The player's sounds (actions, breathing loops, feet) ship as the PlayerAudio resource.
            Object.Instantiate(Resources.Load<GameObject>("PlayerAudio"), root.transform).name = "Audio";
            // The body's own voice (the intro plays on the source beside Movement).
            root.AddComponent<AudioSource>();
            // The plankton box stays at eye height over the player.
            GameObject plankton = CreateObject("Plankton", root.transform);
            plankton.transform.localPosition = new Vector3(0f, 0.8f, 0f);
            plankton.AddComponent<FollowPlayer>();
            var planktonSystem = plankton.AddComponent<PlanktonSystem>();
            planktonSystem.particleCount = 24;
            Set(planktonSystem, "_transformToFollow", plankton.transform);
            Set(planktonSystem, "_planktonShader", Shader.Find("Particles/Plankton"));
            Set(planktonSystem, "_planktonTextures", new[] { Resources.Load<Texture2D>("Plankton") });
            root.AddComponent<DeveloperMode>();
            // What sharks hunt.
            root.AddComponent<PiscusBait>();
            var watch = root.AddComponent<WatchController>();

            Transform eyes = CreateObject("CameraPosition", root.transform).transform;
            Transform body = CreateObject("CharacterPosition", root.transform).transform;
            GameObject characterObject = CreateObject("Character", root.transform);
            var animator = characterObject.AddComponent<Animator>();
            var animater = characterObject.AddComponent<Animater>();
            Set(animater, "_animator", animator);
            var character = characterObject.AddComponent<Character>();
            Set(character, "_animator", animator);
            Set(character, "_animater", animater);
            Set(character, "_playerCharacterPosition", body);
            Set(character, "_ladderHelperPosition", CreateObject("LadderHelper", root.transform).transform);
            GameObject torch = CreateObject("Torch", root.transform);
            var light = torch.AddComponent<Light>();
            light.enabled = false;
            Set(torch.AddComponent<Torch>(), "_light", light);

            var camera = view.AddComponent<Camera>();
            var mouseLook = view.AddComponent<MouseLook>();
            var cameraMovement = view.AddComponent<CameraMovement>();
            Set(cameraMovement, "_playerCameraPosition", eyes);
            Set(cameraMovement, "_animation", view.AddComponent<Animation>());
            var playerCamera = view.AddComponent<PlayerCamera>();
            Set(playerCamera, "_camera", camera);
            Set(playerCamera, "_mouseLook", mouseLook);
            Set(playerCamera, "_cameraMovement", cameraMovement);
            GameObject hands = CreateObject("Hands", view.transform);
            hands.transform.localPosition = new Vector3(0.2f, -0.3f, 0.5f);
            Set(holder, "_holdingContainer", hands.transform);
            Set(holder, "_storageProvider", inventory);
            Set(holder, "_proxies", CreateProxies(hands));
            // Skinning bleeds on the hands.
            Set(skinner, "_bloodPrefab", Singleton<ParticleManager>.Instance.piscusAttackBlood);
            Set(skinner, "_bloodParent", hands.transform);

            var playerUI = screen.GetComponent<PlayerUI>();
            if (playerUI == null)
            {
                playerUI = screen.AddComponent<PlayerUI>();
                Set(playerUI, "_hud", CreateObject("HUD", screen.transform));
            }

            foreach (GameObject part in new[] { root, view, screen })
            {
                part.SetActive(true);
            }
            player.Id = id;
            player.SetInput(ReInput.players.GetPlayer(id));
            player.SetCamera(playerCamera);
            player.SetUI(playerUI);
            player.InitializeComponents();
            var watchView = playerUI.GetUIComponent<WatchViewAdapterBase>();
            if (watchView != null)
            {
                watch.Initialize(watchView, playerUI.GetUIComponent<WatchScreenViewAdapterBase>());
            }
            // The developer console (the slash key) works for the first player's screen.
            var consoleView = playerUI.GetUIComponent<ITestingConsoleViewAdapter>();
            if (consoleView != null && id == 0)
            {
                TestingConsole.Instance.Initialize(consoleView);
            }
            return player;
        }

        // A root object starts inactive; children are active in it.
        private static GameObject CreateObject(string name, Transform parent)
        {
            var gameObject = new GameObject(name);
            if (parent == null)
            {
                gameObject.SetActive(false);
            }
            else
            {
                gameObject.transform.SetParent(parent, false);
            }
            return gameObject;
        }

        // Stand-ins for the tools the hands show during the skinning and fire-lighting sequences.
        private static EventItemProxies CreateProxies(GameObject hands)
        {
            var proxies = hands.AddComponent<EventItemProxies>();
            GameObject knife = CreateObject("Knife", hands.transform);
            GameObject kindling = CreateObject("Kindling", hands.transform);
            kindling.AddComponent<Animation>().clip = new AnimationClip { name = "Kindle_Light", length = 1f };
            // What a skinning yields, shown before it goes into the backpack.
            GameObject leather = CreateObject("Leather", hands.transform);
            GameObject meat = CreateObject("Meat", hands.transform);
            foreach (GameObject proxy in new[] { knife, kindling, leather, meat })
            {
                proxy.SetActive(false);
            }
            Set(proxies, "_proxies", new[]
            {
                new EventItemProxies.EventItemProxy { AttributeType = AttributeType.Refined, InteractiveType = InteractiveType.TOOLS_KNIFE, Proxy = knife },
                new EventItemProxies.EventItemProxy { AttributeType = AttributeType.None, InteractiveType = InteractiveType.TOOLS_KINDLING, Proxy = kindling },
                new EventItemProxies.EventItemProxy { AttributeType = AttributeType.None, InteractiveType = InteractiveType.WELL_MADE_LEATHER, Proxy = leather },
                new EventItemProxies.EventItemProxy { AttributeType = AttributeType.None, InteractiveType = InteractiveType.MEAT_SMOKED_SMALLYET, Proxy = meat },
            });
            return proxies;
        }

        // The action a hold of the interact button runs on the looked-at object.
        private static void SetAction(object owner, string description, UnityAction<IBase> action)
        {
            object sceneAction = Get(owner, "_action");
            Set(sceneAction, "_playerActionRequiredDescription", "HOLD");
            Set(sceneAction, "_resultingActionDescription", description);
            ((GameActionEvent)Get(sceneAction, "_action")).AddListener(action);
        }

        private static InteractiveObject GetPrefab(string prefabId)
        {
            SaveablePrefab prefab = Prefabs.GetPrefab(prefabId);
            return prefab != null ? prefab.GetComponent<InteractiveObject>() : null;
        }

        // The parts' own serialized fields, as a scene would fill them.
        private static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
        }

        private static object Get(object target, string field)
        {
            return target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);
        }
    }
}
