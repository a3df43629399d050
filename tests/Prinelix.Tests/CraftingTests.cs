/*
 * Drives crafting, building, fire, harvesting and farming through the inputs a player uses, then
 * checks the world's objects, health points and attribute values. A player is set on a bare
 * terrain box (SpawnOnGround) or in a started game, given items and aimed with LookAt. It is then
 * moved on by key presses, UIInput clicks on menu buttons, engine frames and jumps of the game
 * clock. The private helpers build on each other: Foundation and Campfire feed Build, PlantAPotato
 * combines Build, Hold and HoldInteract, and BuildFromMenu clicks through the crafting menu. The
 * farming facts put GameTime.TIME_SCALE back in a finally block.
 */
using System.Linq;
using Prinelix;
using Prinelix.Crafting;
using Prinelix.Serialization;
using Prinelix.UI;
using Prinelix.UI.Crafting;
using Prinelix.Utilities;
using StrandedMod.Settings;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Prinelix.Tests
{
    // Crafting, building, fire, harvesting and farming, driven as a player drives them.
    public class CraftingTests : GameTest
    {
        // The booted program's player over a flat terrain box whose top is at y 2, without the world.
        private static IPlayer SpawnOnGround()
        {
            // Only Boot and the AudioManager prefab are set up here, and no world is started.
            // Helpers that ask StrandedWorld for heights, such as Ahead, are used only by the
            // facts that call StartGame.
            Boot();
            Object.Instantiate(Resources.Load<GameObject>("AudioManager"));
            // A 200 by 1 by 200 box centred at y 1.5 spans y 1 to 2, so its top is at y 2. It is
            // put on the TERRAIN layer.
            var ground = new GameObject("Ground") { layer = Layers.TERRAIN };
            ground.AddComponent<BoxCollider>().size = new Vector3(200f, 1f, 200f);
            ground.transform.position = new Vector3(0f, 1.5f, 0f);
            PlayerRegistry.CreatePlayers();
            IPlayer player = PlayerRegistry.LocalPlayer;
            // One unit above the box's top (3 against 2). The ten frames run before the player is
            // returned, so callers start from a player the engine has already stepped.
            player.transform.position = new Vector3(0f, 3f, 0f);
            Engine.RunFrames(10);
            return player;
        }

        /// <summary>
        /// Gives the item and makes sure it is the held object. Select runs only when Give left
        /// something else, or nothing, in the hands. The cast lets the held pickup be compared with
        /// the item.
        /// </summary>
        private static InteractiveObject Hold(IPlayer player, string prefabId)
        {
            InteractiveObject item = Give(player, prefabId);
            if (player.Holder.CurrentObject != (IPickupable)item)
                player.Holder.Select(item);
            return item;
        }

        /// <summary>
        /// Creates the saveable prefab from its id and moves it to position. Two frames then run
        /// before the caller touches it. The result is the prefab's component of type T, null if it
        /// has none.
        /// </summary>
        private static T Spawn<T>(string prefabId, Vector3 position) where T : Component
        {
            SaveablePrefab prefab = Prefabs.CreatePrefabFromId(prefabId);
            prefab.transform.position = position;
            Engine.RunFrames(2);
            return prefab.GetComponent<T>();
        }

        // With the hammer in hand, Tab opens the building recipes: a click on the subcategory, then on
        // the recipe, which the player then places where they look with the use button.
        private static T BuildFromMenu<T>(IPlayer player, string subcategory, string recipe, Vector3 aim, params string[] materials) where T : Component
        {
            // Every material id is given before the menu opens.
            foreach (string id in materials)
                Give(player, id);
            LookAt(player, aim);
            Press(KeyCode.Tab);
            var view = player.PlayerUI.GetUIComponent<TMPCrafterMenuViewAdapter>();
            // Single throws unless exactly one subcategory button carries that name, and the click
            // must land (Click returns true). Thirty frames then pass before the recipe buttons
            // are read.
            Assert.True(UIInput.Click(view.SubcategoryButtons.Single(b => b.Subcategory.Name == subcategory).gameObject));
            Engine.RunFrames(30);
            Assert.True(UIInput.Click(view.CombinationButtons.Single(b => b.Combination.Name == recipe).gameObject));
            Engine.RunFrames(5);
            Press(KeyCode.Mouse0);
            // Returns whichever T the world holds, so null means a refused placement only while no
            // other T exists yet.
            return Object.FindObjectOfType<T>();
        }

        /// <summary>
        /// The foundation is given two sticks and a lashing. A null aim is passed on to Build
        /// unchanged.
        /// </summary>
        private static Construction_FOUNDATION Foundation(IPlayer player, Vector3? aim = null) => Build<Construction_FOUNDATION>(player, "FOUNDATION", aim, "STICK", "STICK", "LASHING");

        /// <summary>
        /// A campfire is given two sticks and two rocks and always passes a null aim to Build.
        /// </summary>
        private static Construction_CAMPFIRE Campfire(IPlayer player) => Build<Construction_CAMPFIRE>(player, "CAMPFIRE", null, "STICK", "STICK", "ROCK", "ROCK");

        // Hold interact past the short press: the first action on the looked-at object runs.
        private static void HoldInteract()
        {
            InputState.SetKey(KeyCode.E, true);
            Engine.RunFrames(30);
            // Releasing E and running two more frames leaves the key up, so the next HoldInteract
            // or Press starts from a released key.
            InputState.SetKey(KeyCode.E, false);
            Engine.RunFrames(2);
        }

        /// <summary>
        /// Counts every SaveablePrefab the scene finds with that prefab id, such as the rocks or
        /// lashings that harvesting drops.
        /// </summary>
        private static int Count(string prefabId) => Object.FindObjectsOfType<SaveablePrefab>().Count(p => p.PrefabId == prefabId);

        /// <summary>
        /// A point distance units along the player's facing, with its height replaced by the
        /// terrain height StrandedWorld gives there. For example, 4 ahead of a player at the origin
        /// facing +z gives (0, ground height, 4). It needs the started world.
        /// </summary>
        private static Vector3 Ahead(IPlayer player, float distance)
        {
            Vector3 position = player.transform.position + player.transform.forward * distance;
            position.y = Singleton<StrandedWorld>.Instance.GetHeight(position);
            return position;
        }

        [Fact]
        public void TabOpensTheMenuAndAClickCraftsIntoTheHands()
        {
            // The crude axe's three materials go into the player's belongings before Tab opens the
            // menu.
            IPlayer player = SpawnOnGround();
            InteractiveObject[] materials = { Give(player, "STICK"), Give(player, "ROCK"), Give(player, "LASHING") };

            Press(KeyCode.Tab);
            // The presenter is read through IMenuPanel for its Active flag. The clip name on the
            // menu's AudioSource tells which sound played last.
            var menu = (IMenuPanel)player.PlayerUI.GetUIComponent<CrafterMenuPresenter>();
            AudioSource sound = player.PlayerUI.GetUIComponent<CrafterMenuAudio>().GetComponent<AudioSource>();
            Assert.True(menu.Active);
            Assert.Equal("Crafting_Open", sound.clip.name);
            // The axe's recipe button is looked up by name among every combination button in the
            // scene. Single fails the check if it appears twice or not at all.
            CombinationButtonPresenter axe = Object.FindObjectsOfType<CombinationButtonPresenter>().Single(b => b.Combination.Name == "CRUDE AXE");
            Assert.True(UIInput.Click(axe.gameObject));
            Engine.RunFrames(3);

            // Three frames after the click, the craft has closed the menu, shown the HUD again and
            // put the crude axe in the hands.
            Assert.False(menu.Active);
            Assert.Equal("Crafting_Close", sound.clip.name);
            Assert.True(player.PlayerUI.transform.Find("HUD").gameObject.activeSelf);
            Assert.Equal("CRUDE_AXE", ((InteractiveObject)player.Holder.CurrentObject).PrefabId);
            // Each material is now a destroyed engine object, which converts to false.
            Assert.All(materials, m => Assert.False(m));
        }

        [Fact]
        public void TheMenuTakesTheCategorysToolFromTheBackpackAndNeedsEveryMaterial()
        {
            IPlayer player = SpawnOnGround();
            // An axe, a hammer and a single stick: only the hammer is expected to come into the
            // hands when the category changes.
            Give(player, "CRUDE_AXE");
            InteractiveObject hammer = Give(player, "CRUDE_HAMMER");
            Give(player, "STICK");
            var view = player.PlayerUI.GetUIComponent<TMPCrafterMenuViewAdapter>();

            Press(KeyCode.Tab);
            Assert.Equal("CRAFTING", view.CategoryLabel.Text);
            // Holding E for thirty frames in the open menu moves it from CRAFTING to BUILDING, and
            // the hammer comes out of the backpack into the hands.
            Press(KeyCode.E, 30);
            Assert.Equal("BUILDING", view.CategoryLabel.Text);
            Assert.Same(hammer, player.Holder.CurrentObject);
            // With no recipe chosen, the info panel stays hidden while the recipe buttons still
            // take clicks.
            Assert.False(view.InfoContainer.Active);
            Assert.True(view.CombinationsCanvasGroup.Interactable);

            // One stick of the two: the foundation can't be built.
            Assert.True(UIInput.Click(view.CombinationButtons.Single(b => b.Combination.Name == "FOUNDATION").gameObject));
            Engine.RunFrames(3);
            // Three frames after the refused click, the menu is still open and no foundation
            // exists.
            Assert.True(view.Visible);
            Assert.Null(Object.FindObjectOfType<Construction_FOUNDATION>());

            // Escape closes it and gives the gameplay keys back: Tab opens it again.
            Press(KeyCode.Escape);
            Assert.False(view.Visible);
            Press(KeyCode.Tab);
            Assert.True(view.Visible);
        }

        [Fact]
        public void FoundationsArePlacedWithTheUseButtonAndSnapIntoOneStructure()
        {
            IPlayer player = SpawnOnGround();
            var first = Foundation(player);
            Assert.NotNull(first.Structure);
            // The ground's top is at y 2, so the foundation stands 0.15 above it. The last
            // argument compares to two decimals.
            Assert.Equal(2.15f, first.transform.position.y, 2);

            // Looking at its far edge, the next one takes the edge connector's place.
            var second = Foundation(player, first.transform.position + Vector3.forward * 3f);

            // The second foundation lands exactly three units along +z from the first, joins its
            // structure and makes it two pieces.
            Assert.Equal(first.transform.position + Vector3.forward * 3f, second.transform.position);
            Assert.Same(first.Structure, second.Structure);
            Assert.Equal(2, first.Structure.Constructions.Count);
            // No storage slot holds a live object: everything the two builds were given has been
            // used.
            Assert.DoesNotContain(player.Holder.Storage.Storage, item => !item.IsNullOrDestroyed());
        }

        [Fact]
        public void PiecesAreRefusedWhereTheyDontFitAndAWallOnAnEdgeCapsItsEnds()
        {
            IPlayer player = SpawnOnGround();
            var foundation = Foundation(player);

            // On top of it, away from any connector; cancelling keeps the materials.
            Assert.Null(Foundation(player, foundation.transform.position + Vector3.right * 0.2f));
            Press(KeyCode.Escape);
            Assert.Single(Object.FindObjectsOfType<Construction_FOUNDATION>());
            // The refused foundation's materials remain: two live items are in storage and a stick
            // is in the hands.
            Assert.Equal(2, player.Holder.Storage.Storage.Count(item => !item.IsNullOrDestroyed()));
            Assert.Equal("STICK", ((InteractiveObject)player.Holder.CurrentObject).PrefabId);
            // A wall off any foundation edge.
            Assert.Null(Build<Construction_PANEL>(player, "WALL", foundation.transform.position + new Vector3(0f, 0f, -3f), "LASHING"));
            Press(KeyCode.Escape);

            Transform edge = foundation.transform.Find("WallN");
            // Aimed at the WallN edge and passing no materials of its own. Placing it makes the
            // foundation count one wall and gives the wall two Cap children.
            var wall = Build<Construction_PANEL>(player, "WALL", edge.position);
            Assert.Equal(edge.position, wall.transform.position);
            Assert.Same(foundation.Structure, wall.Structure);
            Assert.Equal(1, foundation.Walls);
            Assert.Equal(2, wall.transform.Cast<Transform>().Count(child => child.name.StartsWith("Cap")));
        }

        [Fact]
        public void TheGhostShowsWhilePlacingAndASpotTakenByACrateIsRefused()
        {
            IPlayer player = StartGame();
            Hold(player, "CRUDE_HAMMER");
            // Four units ahead at terrain height. The crate spawns 0.4 above that spot, and Spawn
            // runs two frames.
            Vector3 spot = Ahead(player, 4f);
            Spawn<Interactive_STORAGE>("CRATE", spot + Vector3.up * 0.4f);
            // With the crate on the spot, no foundation is placed. The ghost shows the Foundation
            // mesh with _Placeable at 0.
            Assert.Null(BuildFromMenu<Construction_FOUNDATION>(player, "FOUNDATIONS", "FOUNDATION", spot, "STICK", "STICK", "LASHING"));
            var ghost = Object.FindObjectOfType<Ghost>();
            // The block is reused: GetPropertyBlock refills it from the renderer each time it is
            // read.
            var shown = new MaterialPropertyBlock();
            ghost.GetComponent<Renderer>().GetPropertyBlock(shown);
            Assert.Equal("Foundation", ghost.GetComponent<MeshFilter>().sharedMesh.name);
            Assert.Equal(0f, shown.GetFloat("_Placeable"));
            // Nor is one hung in the air, far above the ground.
            LookAt(player, player.PlayerCamera.transform.position + new Vector3(0f, 5f, 2f));
            Press(KeyCode.Mouse0);
            Assert.Null(Object.FindObjectOfType<Construction_FOUNDATION>());

            // Beside the crate the ghost shows a free spot, and the foundation stands there.
            LookAt(player, spot + Vector3.right * 4f);
            Engine.RunFrames(3);
            ghost.GetComponent<Renderer>().GetPropertyBlock(shown);
            // 1 once the ghost is away from the crate, against 0 on the crate's spot. Placing the
            // foundation then hides the ghost.
            Assert.Equal(1f, shown.GetFloat("_Placeable"));
            Press(KeyCode.Mouse0);
            Assert.NotNull(Object.FindObjectOfType<Construction_FOUNDATION>());
            Assert.False(ghost.gameObject.activeSelf);

            // A campfire has its ghost too, and the crate's spot is refused to it; a campfire or a still
            // aimed at the foot of a campfire is refused too, as its ghost reaches down over the campfire.
            Assert.Null(Build<Construction_CAMPFIRE>(player, "CAMPFIRE", spot + Vector3.up * 0.4f, "STICK", "STICK", "ROCK", "ROCK"));
            // The same ghost object now shows the Campfire mesh, so the ghost is shared between
            // recipes.
            Assert.Equal("Campfire", ghost.GetComponent<MeshFilter>().sharedMesh.name);
            Press(KeyCode.Escape);
            var campfire = Build<Construction_CAMPFIRE>(player, "CAMPFIRE", spot + Vector3.left * 4f, "STICK", "STICK", "ROCK", "ROCK");
            // A point 0.1 below and 0.8 towards -z from the campfire's position, at its foot.
            Vector3 beside = campfire.transform.position - new Vector3(0f, 0.1f, 0.8f);
            Assert.Null(Build<Construction_CAMPFIRE>(player, "CAMPFIRE", beside, "STICK", "STICK", "ROCK", "ROCK"));
            // Escape drops the refused campfire before the still is tried at the same spot.
            Press(KeyCode.Escape);
            Assert.Null(Build<Constructing_STILL>(player, "WATER STILL", beside, "STICK", "STICK", "LASHING", "LASHING"));
        }

        [Fact]
        public void ADoorIsBuiltInADoorwayAndTheDoorwayHoldsIt()
        {
            IPlayer player = StartGame();
            Hold(player, "CRUDE_HAMMER");
            var foundation = Foundation(player);
            // The doorway goes on the foundation's WallN connector, given two sticks and two
            // lashings.
            var doorway = BuildFromMenu<Construction_ARCH>(player, "WALLS", "DOORWAY", foundation.transform.Find("WallN").position, "STICK", "STICK", "LASHING", "LASHING");
            // The doorway's child named Door is the connector the door is aimed at. The door ends
            // exactly there and joins the foundation's structure.
            Transform connector = doorway.transform.Find("Door");
            var door = BuildFromMenu<Construction_DOOR>(player, "WALLS", "DOOR", connector.position, "STICK", "STICK", "LASHING");
            Assert.Equal(connector.position, door.transform.position);
            Assert.Same(foundation.Structure, door.Structure);

            // An axe can't break the doorway while the door hangs in it.
            Hold(player, "CRUDE_AXE");
            // Aimed one unit along x and 1.2 up from the doorway's position.
            LookAt(player, doorway.transform.position + new Vector3(1f, 1.2f, 0f));
            Swing(doorway, 1);
            // One axe swing leaves the doorway still at 100 points.
            Assert.Equal(100f, doorway.HealthPoints);
        }

        [Fact]
        public void AHookHangsOnlyOnAConstructionAndATrophyHangsOnIt()
        {
            IPlayer player = StartGame();
            Hold(player, "CRUDE_HAMMER");
            var foundation = Foundation(player);
            var wall = Build<Construction_PANEL>(player, "WALL", foundation.transform.Find("WallN").position, "STICK", "STICK", "LASHING", "LASHING");
            // Four units to the side of the foundation, the hook has nothing to hang on and is
            // refused. Escape cancels that placement.
            Assert.Null(BuildFromMenu<Constructing_HOOK>(player, "WALLS", "HOOK", foundation.transform.position + Vector3.left * 4f, "STICK", "LASHING"));
            Press(KeyCode.Escape);
            // Aimed 1.5 up the wall and passing no materials; the cancelled attempt left its stick
            // and lashing with the player.
            var hook = BuildFromMenu<Constructing_HOOK>(player, "WALLS", "HOOK", wall.transform.position + Vector3.up * 1.5f);
            // The hook sits 0.1 short of the wall's z, compared to two decimals.
            Assert.Equal(wall.transform.position.z - 0.1f, hook.transform.position.z, 2);

            var trophy = (ConstructionObject_TROPHY)Hold(player, "TROPHY");
            // The player steps 1.5 along +z before aiming at the hook. Holding interact with the
            // trophy in hand hangs it there and leaves the hands empty.
            player.transform.position += Vector3.forward * 1.5f;
            LookAt(player, hook.transform.position);
            HoldInteract();
            Assert.True(trophy.IsAttached);
            Assert.Same(trophy, hook.Attached);
            Assert.Null(player.Holder.CurrentObject);
        }

        [Fact]
        public void AHammerRepairsAPieceAndBrokenPiecesFreeTheirConnectorsAndStructure()
        {
            IPlayer player = SpawnOnGround();
            var first = Foundation(player);
            var second = Foundation(player, first.transform.position + Vector3.forward * 3f);
            // The first foundation's N connector is taken by the second (not valid) and becomes
            // valid again once the second is broken.
            Connector north = first.MyConnectors.Single(c => c.name == "N");
            Assert.False(north.IsValid);
            InteractiveObject axe = Give(player, "CRUDE_AXE");
            player.transform.position += Vector3.forward * 3f;
            LookAt(player, second.transform.position);

            // One axe swing leaves 75 points and switches on the Worn child. Four hammer swings
            // bring it back to 100 with Whole shown.
            Swing(second, 1);
            Assert.Equal(75f, second.HealthPoints);
            Assert.True(second.transform.Find("Worn").gameObject.activeSelf);
            Hold(player, "CRUDE_HAMMER");
            Swing(second, 4);
            Assert.Equal(100f, second.HealthPoints);
            Assert.True(second.transform.Find("Whole").gameObject.activeSelf);

            // Select takes the axe already in storage, without giving a new one. Swing without a
            // count ends with the piece gone, as the next check shows.
            player.Holder.Select(axe);
            Swing(second);
            Assert.False(second);
            Assert.True(north.IsValid);
            // After the second piece is broken, the structure holds only one piece. Breaking that
            // last one removes the structure object too, checked two frames later.
            Assert.Single(first.Structure.Constructions);
            Construction_STRUCTURE structure = first.Structure;
            player.transform.position += Vector3.back * 3f;
            LookAt(player, first.transform.position);
            Swing(first);
            Engine.RunFrames(2);
            Assert.False(structure);
        }

        [Fact]
        public void AKindledCampfireCooksMeatAndBurnsDownOverGameHours()
        {
            IPlayer player = SpawnOnGround();
            var fire = Campfire(player);
            Give(player, "KINDLING");
            LookAt(player, fire.transform.position);

            // Hold interact for the fire-lighting action, then press use until it catches (six
            // presses, each within a second of the last).
            HoldInteract();
            // At most thirty presses of twenty frames each; the loop stops as soon as the fire
            // burns.
            for (int i = 0; i < 30 && !fire.IsBurning; i++)
                Press(KeyCode.Mouse0, 20);
            Assert.True(fire.IsBurning);
            // Its light flickers.
            var light = fire.GetComponentInChildren<Light>();
            // Sixty frames of the child light's intensity, one reading per frame. The values must
            // differ at least once and each must lie between 0.8 and 1.3.
            float[] intensities = Enumerable.Range(0, 60).Select(i => { Engine.Frame(); return light.intensity; }).ToArray();
            Assert.True(intensities.Distinct().Count() > 1);
            Assert.All(intensities, intensity => Assert.InRange(intensity, 0.8f, 1.3f));

            // The meat spawns 0.4 above the fire and ten frames run. Three game hours added
            // straight to the clock then cook it while the fire still burns.
            var meat = Spawn<InteractiveObject_FOOD>("MEAT_SMALL", fire.transform.position + Vector3.up * 0.4f);
            Engine.RunFrames(10);
            GameTime.Instance.MilitaryTime += 3f;
            Assert.True(meat.Cooking.Cooked);
            Assert.StartsWith("Cooked ", meat.DisplayName);
            Assert.True(fire.IsBurning);

            // Four hours of fuel at 0.6 an hour: gone within the next four.
            GameTime.Instance.MilitaryTime += 4f;
            Engine.RunFrames(2);
            Assert.False(fire.IsBurning);
        }

        [Fact]
        public void ATorchCarriesFireFromOneCampfireToAnotherWhichLogsRefillAndHandsPutOut()
        {
            IPlayer player = SpawnOnGround();
            var lit = Campfire(player);
            // Lit directly with Ignite. The second campfire, three units to the side, stays cold.
            lit.Ignite();
            player.transform.position += Vector3.right * 3f;
            var cold = Campfire(player);
            var torch = (Interactive_FIRE_TORCH)Hold(player, "FIRE_TORCH");

            // Back at the lit fire, holding interact lights the torch. Three units over, the same
            // action lights the cold fire from the torch.
            player.transform.position += Vector3.left * 3f;
            LookAt(player, lit.transform.position);
            HoldInteract();
            Assert.True(torch.IsBurning);
            player.transform.position += Vector3.right * 3f;
            LookAt(player, cold.transform.position);
            HoldInteract();
            Assert.True(cold.IsBurning);

            // Two hours of fuel in the torch, four in each fire.
            GameTime.Instance.MilitaryTime += 3f;
            Engine.RunFrames(2);
            Assert.False(torch.IsBurning);
            // The torch is out and shows as Empty, while the other fire still burns.
            Assert.StartsWith("Empty ", torch.DisplayName);
            Assert.True(cold.IsBurning);

            // The fire's value before the log. Holding interact with a log consumes it and adds
            // 3/12 = 0.25, so 0.5 would become 0.75, compared to two decimals.
            float fuel = ((IHaveAttribute)cold).GetValue();
            InteractiveObject log = Hold(player, "LOG");
            HoldInteract();
            Assert.False(log);
            Assert.Equal(fuel + 3f / 12f, ((IHaveAttribute)cold).GetValue(), 2);

            // H leaves the hands empty. Holding interact with nothing held then puts the fire out.
            Press(KeyCode.H);
            HoldInteract();
            Assert.False(cold.IsBurning);
        }

        [Fact]
        public void ASpitCooksAndASmokerSmokesOverCampfiresThatStandFirmUnderThem()
        {
            IPlayer player = SpawnOnGround();
            var fire = Campfire(player);
            // The spit is built at the fire's own position with three sticks and joins the fire's
            // structure.
            var spit = Build<Constructing_SPIT>(player, "SPIT", fire.transform.position, "STICK", "STICK", "STICK");
            Assert.Same(fire.Structure, spit.Structure);
            var meat = (InteractiveObject_FOOD)Hold(player, "MEAT_SMALL");
            // Interacting 0.6 above the spit hangs the meat on it. After Ignite, three game hours
            // cook it.
            LookAt(player, spit.transform.position + Vector3.up * 0.6f);
            HoldInteract();
            Assert.Same(meat, spit.Food);
            fire.Ignite();
            GameTime.Instance.MilitaryTime += 3f;
            Assert.True(meat.Cooking.Cooked);

            // A second fire three units over, with a smoker over it. Five game hours both smoke
            // and cook the meat hung there.
            player.transform.position += Vector3.right * 3f;
            var smoked = Campfire(player);
            var smoker = Build<Constructing_SMOKER>(player, "SMOKER", smoked.transform.position, "STICK", "STICK", "STICK", "LASHING");
            meat = (InteractiveObject_FOOD)Hold(player, "MEAT_SMALL");
            LookAt(player, smoker.transform.position + Vector3.up);
            HoldInteract();
            Assert.True(meat.IsAttached);
            smoked.Ignite();
            GameTime.Instance.MilitaryTime += 5f;
            Assert.True(meat.Smoking.Smoked);
            Assert.True(meat.Cooking.Cooked);

            // The fire's rack connector is taken: an axe can't break it.
            Hold(player, "CRUDE_AXE");
            // Aimed low and 0.5 towards -z, so the raycaster picks the fire rather than the smoker
            // above it. One swing then leaves the fire at 50 points.
            LookAt(player, smoked.transform.position + new Vector3(0f, 0.1f, -0.5f));
            Assert.Same(smoked, player.GameInput.Raycaster.CurrentObject);
            Swing(smoked, 1);
            Assert.Equal(50f, smoked.HealthPoints);
        }

        [Fact]
        public void TheElectricTorchLightsTheWayOnlyWhileHeld()
        {
            IPlayer player = SpawnOnGround();
            Hold(player, "TORCH");
            var light = player.Torch.GetComponent<Light>();
            // The camera is pitched 80 degrees up and turned 30. Seventy frames of the use button
            // switch the light on, and the torch sits 0.2 above the camera, within 0.01.
            player.PlayerCamera.transform.rotation = Quaternion.Euler(-80f, 30f, 0f);
            Press(KeyCode.Mouse0, 70);
            Assert.True(light.enabled);
            Assert.True(Vector3.Distance(player.PlayerCamera.transform.position + Vector3.up * 0.2f, player.Torch.transform.position) < 0.01f);
            // H puts the torch away, and its light goes off.
            Press(KeyCode.H);
            Assert.False(light.enabled);
        }

        [Fact]
        public void AStillGathersWaterEachGameHourAndFillsABottle()
        {
            IPlayer player = StartGame();
            // Built with a null aim. The bottle stays in hand for the rest.
            var still = Build<Constructing_STILL>(player, "WATER STILL", null, "STICK", "STICK", "LASHING", "LASHING");
            var bottle = (InteractiveObject_FOOD)Hold(player, "WATER_BOTTLE");
            GameTime.Instance.MilitaryTime += 2f;
            // Two game hours give 0.4, a step of 0.2 an hour.
            Assert.Equal(0.4f, ((IHaveAttribute)still).GetValue());

            // A half-drunk bottle fills up again.
            bottle.Servings = 1;
            LookAt(player, still.transform.position + Vector3.up * 0.4f);
            HoldInteract();
            Assert.Equal(2, bottle.Servings);
            Assert.Equal(0.2f, ((IHaveAttribute)still).GetValue());

            // Two more hours on the clock are two more steps of water, up to five.
            GameTime.Instance.MilitaryTime += 2f;
            Assert.Equal(0.6f, ((IHaveAttribute)still).GetValue());
            // Seven more hours would reach 0.6 + 1.4 = 2, but the value stops at 1.
            GameTime.Instance.MilitaryTime += 7f;
            Assert.Equal(1f, ((IHaveAttribute)still).GetValue());
        }

        [Fact]
        public void APalmOfTheIslandIsClimbedLikeALadderAndAnAxeFellsItIntoJointedLogsAndDropsItsCoconuts()
        {
            IPlayer player = StartGame();
            var palm = Nearest<InteractiveObject_PALM>(player);
            // A spot 1.5 units towards -z from the palm. The player is set one unit above the
            // ground there, facing +z (identity rotation), towards the trunk.
            Vector3 foot = palm.transform.position - Vector3.forward * 1.5f;
            player.transform.position = new Vector3(foot.x, Singleton<StrandedWorld>.Instance.GetHeight(foot) + 1f, foot.z);
            player.transform.rotation = Quaternion.identity;
            Engine.RunFrames(20);

            // Its trunk is climbed as a ladder, up to its top.
            HoldKey(KeyCode.W, 0.4f);
            HoldKey(KeyCode.Space, 0.5f);
            Assert.True(player.Movement.isClimbingLadder);
            HoldKey(KeyCode.W, 10f);
            Assert.True(player.Movement.isClimbingLadder);
            Assert.Equal(palm.transform.position.y + 8f, player.transform.position.y, 0);

            // StepUpTo brings the player to a point one unit above the palm's base before the axe
            // is given.
            StepUpTo(player, palm.transform.position + Vector3.up);
            // Attached green coconuts are counted before felling, so the dropped ones can be
            // matched against those still attached.
            int coconuts = Object.FindObjectsOfType<InteractiveObject_FOOD>().Count(f => f.PrefabId == "COCONUT_GREEN" && f.IsAttached);
            Give(player, "CRUDE_AXE");

            Swing(palm);

            Assert.False(palm);
            InteractiveObject_PALM_LOG[] logs = Object.FindObjectsOfType<InteractiveObject_PALM_LOG>();
            // Felling leaves three logs, none of which can be picked up while they are joined.
            Assert.Equal(3, logs.Length);
            Assert.All(logs, log => Assert.False(log.CanPickUp));
            int dropped = Object.FindObjectsOfType<InteractiveObject_FOOD>().Count(f => f.PrefabId == "COCONUT_GREEN" && !f.IsAttached);
            // Between one and three coconuts come loose, and the attached count falls by exactly
            // that many.
            Assert.InRange(dropped, 1, 3);
            Assert.Equal(coconuts - dropped, Object.FindObjectsOfType<InteractiveObject_FOOD>().Count(f => f.PrefabId == "COCONUT_GREEN" && f.IsAttached));

            // The bottom log is chopped free of the rest, then split into firewood.
            InteractiveObject_PALM_LOG bottom = logs.OrderBy(log => log.transform.position.y).First();
            // Aimed half a unit up the log's own axis. Two swings free only this log, and one more
            // splits it into two LOG.
            LookAt(player, bottom.transform.position + bottom.transform.up * 0.5f);
            Swing(bottom, 2);
            Assert.True(bottom.CanPickUp);
            Assert.DoesNotContain(logs, log => log != bottom && log.CanPickUp);
            Swing(bottom);
            Assert.Equal(2, Count("LOG"));
        }

        // The island's yucca is where lashing comes from: cut down, it leaves two, and one makes the
        // axe with a stick and a rock.
        [Fact]
        public void AYuccaOfTheIslandGivesTheLashingForACrudeAxe()
        {
            IPlayer player = StartGame();
            Hold(player, "KNIFE");
            CutTheNearestYucca(player);

            // After sixty frames, exactly two lashings lie in the scene. E held for forty frames
            // on the first one puts it into storage.
            Engine.RunFrames(60);
            Assert.Equal(2, Count("LASHING"));
            LookAt(player, Object.FindObjectsOfType<InteractiveObject>().First(o => o.PrefabId == "LASHING").transform.position);
            var lashing = (InteractiveObject)player.GameInput.Raycaster.CurrentObject;
            Press(KeyCode.E, 40);
            Assert.True(player.Holder.Storage.Has(lashing));
            Give(player, "STICK");
            Give(player, "ROCK");
            // H empties the hands before Tab. Clicking the axe recipe then uses the picked-up
            // lashing, which is destroyed.
            Press(KeyCode.H);
            Press(KeyCode.Tab);
            Assert.True(UIInput.Click(Object.FindObjectsOfType<CombinationButtonPresenter>().Single(b => b.Combination.Name == "CRUDE AXE").gameObject));
            Engine.RunFrames(3);
            Assert.Equal("CRUDE_AXE", ((InteractiveObject)player.Holder.CurrentObject).PrefabId);
            Assert.False(lashing);
        }

        [Fact]
        public void RockNeedsAPickAndGivesARockPerStageWhilePlantsGiveTheirHarvest()
        {
            IPlayer player = SpawnOnGround();
            // A mining rock on the ground two units ahead. Two axe swings leave it at 100 points.
            var rock = Spawn<InteractiveObject_MININGROCK>("MINING_ROCK", new Vector3(0f, 2f, 2f));
            Give(player, "CRUDE_AXE");
            LookAt(player, rock.transform.position + Vector3.up * 0.5f);
            Swing(rock, 2);
            Assert.Equal(100f, rock.HealthPoints);

            Hold(player, "CRUDE_PICK");
            // Two pick swings show the Chipped child and give one rock. Swinging on until it
            // breaks makes three rocks in all.
            Swing(rock, 2);
            Assert.True(rock.transform.Find("Chipped").gameObject.activeSelf);
            Assert.Equal(1, Count("ROCK"));
            Swing(rock);
            Assert.False(rock);
            Assert.Equal(3, Count("ROCK"));

            // A yucca and a potato plant on either side of the player. Cutting the yucca gives two
            // lashings. One swing at the plant gives two potatoes and hides its Full child, and a
            // second swing gives none.
            var yucca = Spawn<InteractiveObject_HARVESTRESOURCE>("YUCCA", new Vector3(2f, 2f, 2f));
            var potatoes = Spawn<InteractiveObject_HARVESTPLANT>("POTATO_PLANT", new Vector3(-2f, 2f, 2f));
            Hold(player, "CRUDE_AXE");
            LookAt(player, yucca.transform.position + Vector3.up * 0.5f);
            Swing(yucca);
            Assert.Equal(2, Count("LASHING"));
            LookAt(player, potatoes.transform.position + Vector3.up * 0.3f);
            Swing(potatoes, 1);
            Assert.Equal(2, Count("POTATO"));
            Assert.False(potatoes.transform.Find("Full").gameObject.activeSelf);
            Swing(potatoes, 1);
            Assert.Equal(2, Count("POTATO"));
        }

        [Fact]
        public void AKnifeSkinsACarcassForRawhideThenMeatUntilItIsGone()
        {
            IPlayer player = SpawnOnGround();
            // The boar carcass is read both as an InteractiveObject and as ISkinnable, for its two
            // quantities.
            var carcass = Spawn<InteractiveObject>("BOAR_RAGDOLL", new Vector3(0f, 2.1f, 1.5f));
            var skinnable = (ISkinnable)carcass;
            Hold(player, "KNIFE");
            LookAt(player, carcass.transform.position);

            // At most twelve rounds of interact followed by 4.5 seconds. The loop ends once the
            // carcass is destroyed.
            for (int i = 0; i < 12 && carcass; i++)
            {
                HoldInteract();
                Engine.RunSeconds(4.5f);
            }

            Assert.False(carcass);
            // Storage holds as many RAWHIDE as LeatherQuantity and as many MEAT_LARGE as Quantity.
            // Empty slots cast to null and match neither.
            Assert.Equal(skinnable.LeatherQuantity, player.Holder.Storage.Storage.Count(item => ((InteractiveObject)item)?.PrefabId == "RAWHIDE"));
            Assert.Equal(skinnable.Quantity, player.Holder.Storage.Storage.Count(item => ((InteractiveObject)item)?.PrefabId == "MEAT_LARGE"));
        }

        // The mod's time settings: hours to the real second (also what new invokes are timed by).
        private static void GameHoursPerSecond(float hours)
        {
            // Both multipliers get the hours times 3600, truncated to int: 10 hours gives 36000
            // and 0.1 gives 360. One frame then runs.
            ModSettingsManager.ModSettings.WeatherSettings.DayTimeMultiplier = (int)(hours * 3600f);
            ModSettingsManager.ModSettings.WeatherSettings.NightTimeMultiplier = (int)(hours * 3600f);
            Engine.RunFrames(1);
        }

        // In a dry spell, a potato planted in a new plot.
        private static Farming_PLOT PlantAPotato(IPlayer player)
        {
            // The storm's queued weather events are cleared and the current one ended, for a dry
            // spell. The hoe is given, the plot is built with two sticks and a lashing, and a held
            // potato is planted.
            Singleton<AtmosphereStorm>.Instance.WeatherEvents.Clear();
            Singleton<AtmosphereStorm>.Instance.ClearWeatherEvent();
            Give(player, "CRUDE_HOE");
            var plot = Build<Farming_PLOT>(player, "PLOT", null, "STICK", "STICK", "LASHING");
            Hold(player, "POTATO");
            LookAt(player, plot.transform.position);
            HoldInteract();
            return plot;
        }

        [Fact]
        public void APlantedPotatoGrowsPotatoesWhenWatered()
        {
            IPlayer player = StartGame();
            try
            {
                // At ten game hours a real second, the 0.8 seconds before watering are about eight
                // game hours.
                GameHoursPerSecond(10f);
                Farming_PLOT plot = PlantAPotato(player);
                Assert.StartsWith("POTATO", plot.DisplayName);
                // One planted potato makes two Plant children.
                Assert.Equal(2, plot.GetComponentsInChildren<Plant>().Length);

                Engine.RunSeconds(0.8f);
                var bottle = (InteractiveObject_FOOD)Hold(player, "WATER_BOTTLE");
                HoldInteract();
                // One serving leaves the bottle, and the plot's water reads 1.
                Assert.Equal(1, bottle.Servings);
                Assert.Equal(1f, ((IHaveAttribute)plot).GetValue());
                // The bottle's last drink keeps the player alive to see the crop out.
                Press(KeyCode.Mouse0, 80);

                // Fruit after a day and a half; the water lasts five polls of 9.6 hours (timed as
                // planted, also with the clock slowed down), then the crop dies.
                Engine.RunSeconds(2f);
                Assert.Equal(2, Object.FindObjectsOfType<InteractiveObject_FOOD>().Count(f => f.PrefabId == "POTATO" && f.IsAttached));
                // After the slowdown, no potato stays attached and every plant's Dead child shows.
                GameHoursPerSecond(0.1f);
                Engine.RunSeconds(1.5f);
                Assert.DoesNotContain(Object.FindObjectsOfType<InteractiveObject_FOOD>(), f => f.PrefabId == "POTATO" && f.IsAttached);
                Assert.All(plot.GetComponentsInChildren<Plant>(), plant => Assert.True(plant.transform.Find("Dead").gameObject.activeSelf));

                // A seed on the dead crop takes its plants' place; that crop is hoed away and the
                // plot takes a new seed.
                Hold(player, "POTATO");
                HoldInteract();
                Assert.Equal(2, plot.GetComponentsInChildren<Plant>().Length);
                Hold(player, "CRUDE_HOE");
                HoldInteract();
                Assert.Empty(plot.GetComponentsInChildren<Plant>());
                InteractiveObject seed = Hold(player, "POTATO");
                HoldInteract();
                // The new seed is used up, so it converts to false.
                Assert.False(seed);
            }
            finally
            {
                // Runs whether or not an assertion fails, leaving GameTime.TIME_SCALE at 36 for
                // the facts that run after this one in the same process.
                GameTime.TIME_SCALE = 36f;
            }
        }

        [Fact]
        public void RainWatersAPlotAndAHoeClearsItForANewCrop()
        {
            IPlayer player = StartGame();
            try
            {
                GameHoursPerSecond(10f);
                Farming_PLOT plot = PlantAPotato(player);
                // A second potato on the planted plot is not taken; it stays alive.
                InteractiveObject second = Hold(player, "POTATO");
                HoldInteract();
                Assert.True(second);

                Engine.RunSeconds(1f);
                // Ten game hours dry the water from 1 to 0.8. Starting the event whose humidity is
                // 100 brings it back to 1 within half a second.
                Assert.Equal(0.8f, ((IHaveAttribute)plot).GetValue());
                Singleton<AtmosphereStorm>.Instance.GetComponentsInChildren<WeatherEvent>(true).First(w => w.Humidity == 100f).StartEvent();
                Engine.RunSeconds(0.5f);
                Assert.Equal(1f, ((IHaveAttribute)plot).GetValue());

                Hold(player, "CRUDE_HOE");
                HoldInteract();
                Assert.Empty(plot.GetComponentsInChildren<Plant>());
                // Hoed, the plot has no plants and its name falls back to Plot. The kept potato
                // can then be planted and is used up.
                Assert.Equal("Plot", plot.DisplayName);
                player.Holder.Select((IPickupable)second);
                HoldInteract();
                Assert.False(second);
            }
            finally
            {
                // As in the other farming fact, the clock scale is set back here even when an
                // assertion fails.
                GameTime.TIME_SCALE = 36f;
            }
        }

        [Fact]
        public void ContinueRestoresStructuresABurningFireAndACrop()
        {
            // QuickSave is switched on before the game starts, for the F5 press at the end.
            WriteSettings(s => s.GeneralSettings.QuickSave = true);
            IPlayer player = StartGame();
            // Clear of the palm that stands ahead of the start.
            player.transform.position += Vector3.left * 6f;
            var first = Foundation(player);
            Foundation(player, first.transform.position + Vector3.forward * 3f);
            // The wall on the first foundation's WallW edge is the third piece the reload finds in
            // the shared structure.
            Build<Construction_PANEL>(player, "WALL", first.transform.Find("WallW").position, "STICK", "STICK", "LASHING", "LASHING");
            player.transform.position += Vector3.left * 6f;
            Construction_CAMPFIRE fire = Campfire(player);
            fire.Ignite();
            // A torch lit at the fire burns half down and goes into the backpack.
            Hold(player, "FIRE_TORCH");
            LookAt(player, fire.transform.position);
            HoldInteract();
            // One game hour of the torch's two is half its fuel, the 0.5 checked after loading.
            GameTime.Instance.MilitaryTime += 1f;
            Press(KeyCode.H);
            player.transform.position += Vector3.left * 4f;
            PlantAPotato(player);
            // A hoed plot stays empty.
            player.transform.position += Vector3.left * 4f;
            PlantAPotato(player);
            Hold(player, "CRUDE_HOE");
            HoldInteract();
            // F5 is held for thirty frames. Restart then starts over, and the Continue button
            // loads what was saved.
            Press(KeyCode.F5, 30);

            Restart();
            StartGame("ContinueButton");

            Construction_FOUNDATION[] foundations = Object.FindObjectsOfType<Construction_FOUNDATION>();
            Assert.Equal(2, foundations.Length);
            // Both foundations share one structure of three pieces, the wall included.
            Assert.Same(foundations[0].Structure, foundations[1].Structure);
            Assert.Equal(3, foundations[0].Structure.Constructions.Count);
            // Thirteen connectors of the two foundations are free after loading.
            Assert.Equal(6 + 7, foundations.SelectMany(f => f.MyConnectors).Count(c => c.IsValid));
            var wall = Object.FindObjectOfType<Construction_PANEL>();
            Assert.Same(foundations[0].Structure, wall.Structure);
            Assert.Equal(2, wall.transform.Cast<Transform>().Count(child => child.name.StartsWith("Cap")));
            Assert.True(Object.FindObjectOfType<Construction_CAMPFIRE>().IsBurning);
            Assert.Equal(0.5f, PlayerRegistry.LocalPlayer.Holder.Storage.Storage.OfType<Interactive_FIRE_TORCH>().Single().GetHealthUnits(), 1);
            // Plant counts per plot, sorted: none on the hoed plot and two on the planted one.
            Assert.Equal(new[] { 0, 2 }, Object.FindObjectsOfType<Farming_PLOT>().Select(plot => plot.GetComponentsInChildren<Plant>().Length).OrderBy(n => n));
            // The foundation recipe's crafted count of two comes back with the load as well.
            Assert.Equal(2, CraftingCombinations.Combinations.Single(c => c.Name == "FOUNDATION").CraftedCount);
        }
    }
}
