/*
 * Drives life rafts, raft structures and the gyrocopter through simulated key holds and looks,
 * then checks positions, operators and vehicle links. Each test builds its own scene: CreateRaft
 * puts a paddle-equipped life raft at the origin, StandOnAJetty gives a sea bed and a jetty to
 * build floats from, the gyrocopter test lays a plain ground box, and the sea-anchor test starts a
 * full game. Engine frames or seconds run between inputs so the game can react before each assert.
 * The sea-anchor test also saves with F5, restarts and continues to check what the raft keeps.
 */
using System;
using System.IO;
using System.Linq;
using Prinelix.Crafting;
using Prinelix.Serialization;
using Prinelix.Utilities;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Object = UnityEngine.Object;

namespace Prinelix.Tests
{
    // Rafts and the gyrocopter, driven as a player drives them.
    public class VehicleTests : GameTest
    {
        // Past the short press, so the first action on the looked-at object runs.
        private static void HoldInteract() => HoldKey(KeyCode.E, 0.5f);

        /// <summary>
        /// Single throws unless exactly one interaction action is on offer, so each call also
        /// checks that the look lands on one target with one action.
        /// </summary>
        private static string Action(IPlayer player) => player.GameInput.Interacter.InteractionActions.Single().ResultingActionDescription;

        /// <summary>
        /// Reads the first Text under the notification system, which the tests treat as the message
        /// currently on screen.
        /// </summary>
        private static string Notification() => Singleton<NotificationSystem>.Instance.GetComponentInChildren<UnityEngine.UI.Text>().text;

        // A player on a life raft with its paddle on the hook, out on the ocean, as the shipwreck start makes them.
        private static InteractiveObject_LIFERAFT CreateRaft()
        {
            Boot();
            PlayerRegistry.CreatePlayers();
            // The cast throws if the LIFERAFT id yields anything other than an
            // InteractiveObject_LIFERAFT.
            var raft = (InteractiveObject_LIFERAFT)Prefabs.CreatePrefabFromId("LIFERAFT");
            raft.transform.position = new Vector3(0f, 0.2f, 0f);
            raft.PaddleHook.Attach((Interactive_PADDLE)Prefabs.CreatePrefabFromId("PADDLE"));
            // The player starts one unit above the raft, which sits at y 0.2.
            PlayerRegistry.LocalPlayer.Movement.transform.position = new Vector3(0f, 1.2f, 0f);
            // Sixty frames run before returning, so every caller starts from a scene that has
            // already been updated.
            Engine.RunFrames(60);
            return raft;
        }

        [Fact]
        public void PaddlingTheLiferaftMovesItWithThePlayerSeated()
        {
            InteractiveObject_LIFERAFT raft = CreateRaft();
            IPlayer player = PlayerRegistry.LocalPlayer;
            var paddle = (Interactive_PADDLE)raft.PaddleHook.Attached;

            // A tap takes the paddle off its hook; holding interact at the raft with it operates the raft.
            LookAt(player, paddle.transform.position);
            Press(KeyCode.E, 40);
            // Holding the paddle is what makes the raft offer OPERATE; with empty hands the second
            // test gets RIDE ALONG instead.
            Assert.Same(paddle, player.Holder.CurrentObject);
            Assert.Null(raft.PaddleHook.Attached);
            LookAt(player, raft.transform.position);
            Assert.Equal("OPERATE", Action(player));
            HoldInteract();
            // The link is recorded on both sides, the raft's Operator and the player's Vehicle, so
            // both are checked.
            Assert.Same(player, raft.VehicleMovement.Operator);
            Assert.Same(raft, player.Movement.Vehicle);

            Vector3 start = raft.transform.position;
            HoldKey(KeyCode.W, 3f);
            // Only world z is checked, so this expects three seconds of W to paddle the raft more
            // than 2 units toward +z.
            Assert.True(raft.transform.position.z - start.z > 2f);
            // While the raft moves, the player must stay within 0.1 of the raft's operating
            // position.
            Assert.InRange(Vector3.Distance(player.transform.position, raft.VehicleMovement.OperatingPosition.position), 0f, 0.1f);

            LookAt(player, raft.transform.position);
            HoldInteract();
            Assert.Null(raft.VehicleMovement.Operator);
            Assert.Null(player.Movement.Vehicle);
            // An enabled CharacterController shows that the player's own walking movement is back
            // after leaving the raft.
            Assert.True(player.Movement.CharacterController.enabled);

            // The paddle hangs back on its hook.
            LookAt(player, raft.PaddleHook.transform.position);
            Assert.Equal("ATTACH", Action(player));
            HoldInteract();
            Assert.Same(paddle, raft.PaddleHook.Attached);
            // Checked with IsNullOrDestroyed rather than Assert.Null, so a held object that is
            // gone but not null also passes.
            Assert.True(player.Holder.CurrentObject.IsNullOrDestroyed());
        }

        [Fact]
        public void LiferaftSeatsARiderWithoutAPaddleAndThrowsTheDriverOffWhenCapsized()
        {
            InteractiveObject_LIFERAFT raft = CreateRaft();
            IPlayer player = PlayerRegistry.LocalPlayer;
            VehicleMovementBase movement = raft.VehicleMovement;

            // Bare hands ride along in a passenger seat, and a second hold gets off again.
            LookAt(player, raft.transform.position);
            // No paddle is held, so the raft offers riding along and no operator is set.
            Assert.Equal("RIDE ALONG", Action(player));
            HoldInteract();
            Assert.Null(movement.Operator);
            Assert.Same(raft, player.Movement.Vehicle);
            // Passenger seat positions are local to the raft, hence TransformPoint; the player
            // must sit within 0.05 of seat 0.
            Assert.InRange(Vector3.Distance(player.transform.position, raft.transform.TransformPoint(movement.PassengerSeats[0].Position)), 0f, 0.05f);
            // The test looks straight up and then back at the raft before reading the action
            // again.
            LookAt(player, player.transform.position + Vector3.up * 5f);
            LookAt(player, raft.transform.position);
            Assert.Equal("STOP RIDING", Action(player));
            HoldInteract();
            Assert.Null(player.Movement.Vehicle);
            // GetPassengerSeat by the player's Id returns null once the seat is freed.
            Assert.Null(movement.GetPassengerSeat(player.Id));

            // The paddle is taken off the hook as in the first test, which turns the next hold
            // into OPERATE.
            LookAt(player, raft.PaddleHook.Attached.transform.position);
            Press(KeyCode.E, 40);
            LookAt(player, raft.transform.position);
            HoldInteract();
            Assert.Same(player, movement.Operator);

            // Capsized, the driver is thrown off and walks again.
            raft.transform.rotation = Quaternion.Euler(180f, 0f, 0f);
            // Euler(180, 0, 0) turns the raft upside down, and two frames are enough for the
            // driver to be thrown off.
            Engine.RunFrames(2);
            Assert.Null(movement.Operator);
            Assert.Null(player.Movement.Vehicle);
            Assert.True(player.Movement.CharacterController.enabled);
        }

        // A jetty over a sea bed three units down, the player on it.
        private static IPlayer StandOnAJetty()
        {
            Boot();
            var seabed = new GameObject("Seabed") { layer = Layers.TERRAIN };
            // The sea bed box is 1 high and centred at y -3.5, so its top lies at y -3.
            seabed.AddComponent<BoxCollider>().size = new Vector3(200f, 1f, 200f);
            seabed.transform.position = new Vector3(0f, -3.5f, 0f);
            var jetty = new GameObject("Jetty") { layer = Layers.TERRAIN };
            // The jetty box is 4 high at y -1.5 and z -2, spanning y -3.5 to 0.5 and z -4 to 0.
            jetty.AddComponent<BoxCollider>().size = new Vector3(4f, 4f, 4f);
            jetty.transform.position = new Vector3(0f, -1.5f, -2f);
            PlayerRegistry.CreatePlayers();
            IPlayer player = PlayerRegistry.LocalPlayer;
            // At z -1 and y 1.5 the player starts above the jetty, one unit over its top.
            player.Movement.transform.position = new Vector3(0f, 1.5f, -1f);
            Engine.RunFrames(10);
            return player;
        }

        /// <summary>
        /// Build returns the placed float, or null when placement is refused, as the aim onto an
        /// existing float shows.
        /// </summary>
        private static Construction_RAFT BuildFloat(IPlayer player, Vector3 aim) => Build<Construction_RAFT>(player, "RAFT", aim, "LOG", "LOG", "LASHING");

        [Fact]
        public void RaftFloatsBuiltOnTheWaterFloatAndJoinOneRaftCentredOnThem()
        {
            IPlayer player = StandOnAJetty();

            // Placed on the water, the float starts a raft that floats there.
            Construction_RAFT first = BuildFloat(player, new Vector3(0f, -3f, 4f));
            // The first float starts a new raft structure of its own.
            var raft = Assert.IsType<Construction_STRUCTURE_RAFT>(first.Structure);
            // Though aimed at the sea bed at y -3, the float sits at y 0.4 to two decimals right
            // after building.
            Assert.Equal(0.4f, first.transform.position.y, 2);
            Engine.RunSeconds(3f);
            // Three seconds on, the raft is still within half a unit of y 0.
            Assert.InRange(raft.transform.position.y, -0.5f, 0.5f);
            // Aimed onto it, a float is refused.
            Assert.Null(BuildFloat(player, first.transform.position));
            Press(KeyCode.Escape);

            // Aimed at its far edge, the next float joins it, and the raft re-centres between them.
            Construction_RAFT second = Build<Construction_RAFT>(player, "RAFT", first.transform.position + Vector3.forward * 3f);
            Assert.Same(raft, second.Structure);
            // One buoyancy entry per float, two after the join.
            Assert.Equal(2, raft.StructureBuoyancy.RaftBuoyancys.Count);
            Vector3 middle = (first.transform.position + second.transform.position) / 2f;
            // The structure's position is the mean of both floats: with the first at z 4 and the
            // second at z 7, the centre is z 5.5.
            Assert.InRange(Vector3.Distance(raft.transform.position, middle), 0f, 0.01f);
            Engine.RunSeconds(3f);
            Assert.InRange(raft.transform.position.y, -0.5f, 0.5f);
        }

        [Fact]
        public void ASailAndRudderBuiltOnARaftSailItAndSteerItUnderThePlayersInputAndItSailsOnWhenLetGo()
        {
            IPlayer player = StandOnAJetty();
            // Two floats three units apart, the stern nearer the jetty and the bow farther out
            // along +z.
            Construction_RAFT stern = BuildFloat(player, new Vector3(0f, -3f, 4f));
            Construction_RAFT bow = BuildFloat(player, stern.transform.position + Vector3.forward * 3f);
            var raft = (Construction_STRUCTURE_RAFT)stern.Structure;
            // The sail goes on a float's mast, the rudder on its stern.
            var sail = Build<Constructing_SAIL>(player, "SAIL", bow.transform.position, "LOG", "LASHING", "LASHING");
            // The rudder is aimed 1.5 units behind the stern float's centre.
            var rudder = Build<Constructing_RUDDER>(player, "RUDDER", stern.transform.position - new Vector3(0f, 0f, 1.5f), "STICK", "STICK", "LASHING");
            Assert.Same(raft, sail.Structure);
            // Both the sail and the rudder join the same raft structure as the floats.
            Assert.Same(raft, rudder.Structure);

            // From the water the player climbs aboard over the float's edge.
            LookAt(player, player.PlayerCamera.transform.position + new Vector3(0.35f, 0f, 1f));
            // The look leans slightly right of straight ahead; two seconds of W bring the player
            // to the float while still in the water, under half a unit above it.
            HoldKey(KeyCode.W, 2f);
            Assert.True(player.transform.position.y - stern.transform.position.y < 0.5f);
            HoldKey(KeyCode.Space, 0.3f);
            Engine.RunSeconds(2f);
            Assert.True(player.transform.position.y - stern.transform.position.y > 0.8f);
            // The player must land between 1.5 units behind the stern float and 1.5 units past the
            // bow float, a six-unit window with floats three apart.
            Assert.InRange(player.transform.position.z, stern.transform.position.z - 1.5f, bow.transform.position.z + 1.5f);

            // Raised, the sail drives the raft ahead with the player aboard.
            LookAt(player, player.PlayerCamera.transform.position + Vector3.forward);
            HoldKey(KeyCode.W, 1f);
            LookAt(player, sail.transform.position + Vector3.up);
            Assert.Equal("RAISE", Action(player));
            AnimationState hoist = sail.GetComponent<Animation>()["Sail_Hoist"];
            // A speed of -1 plays the hoist animation backward, the lowered state; the hold flips
            // it to 1.
            Assert.Equal(-1f, hoist.speed);
            HoldInteract();
            Assert.Equal(1f, hoist.speed);
            Vector3 start = raft.transform.position;
            Engine.RunSeconds(3f);
            // Three seconds of sail must carry the raft more than 4 units toward +z.
            Assert.True(raft.transform.position.z - start.z > 4f);

            // At the rudder, steering turns it.
            LookAt(player, rudder.transform.position);
            // After a short walk toward the rudder the look is aimed again, since walking moved
            // the player.
            HoldKey(KeyCode.W, 0.6f);
            LookAt(player, rudder.transform.position);
            Assert.Equal("OPERATE", Action(player));
            HoldInteract();
            // The player's vehicle becomes the rudder itself, not the raft structure.
            Assert.Same(rudder, player.Movement.Vehicle);
            // Steering sets the player's crouch animator value to 1.
            Assert.Equal(1f, player.Character.AnimatorController.GetFloat("crouch"));
            Vector3 heading = raft.transform.forward;
            HoldKey(KeyCode.D, 3f);
            // Turned right, by 10 to 90 degrees.
            Assert.InRange(Vector3.Angle(heading, raft.transform.forward), 10f, 90f);
            // A positive y in the cross product means a right turn: from forward (0,0,1) to right
            // (1,0,0) the cross product is (0,1,0).
            Assert.True(Vector3.Cross(heading, raft.transform.forward).y > 0f);

            // The player lets go of the rudder, clear of it, and the raft sails on.
            LookAt(player, rudder.transform.position);
            HoldInteract();
            Assert.Null(player.Movement.Vehicle);
            start = raft.transform.position;
            Engine.RunSeconds(1f);
            // No one is at the rudder, yet the raft must still travel more than one unit in a
            // second.
            Assert.True(Vector3.Distance(start, raft.transform.position) > 1f);
        }

        [Fact]
        public void AGyrocopterBuiltFromItsKitSpoolsUpClimbsOnVehicleUpAndWindsDownWhenStopped()
        {
            Boot();
            // A unit box scaled 40 by 1 by 40 at the origin, so the ground's top lies at y 0.5.
            new GameObject("Ground", typeof(BoxCollider)) { layer = Layers.TERRAIN }.transform.localScale = new Vector3(40f, 1f, 40f);
            PlayerRegistry.CreatePlayers();
            IPlayer player = PlayerRegistry.LocalPlayer;
            player.Movement.transform.position = new Vector3(0f, 1.6f, -2f);
            Engine.RunFrames(10);

            // The frame set on the ground, then the rotor on its mast, make the gyrocopter in the frame's place.
            var frame = Build<Constructing>(player, "GYROCOPTER FRAME", new Vector3(0f, 0.5f, 0f), "LOG", "LOG", "LASHING", "LASHING");
            // The frame's position is kept now, because the finished gyrocopter replaces the
            // frame.
            Vector3 kit = frame.transform.position;
            Build<Constructing>(player, "GYROCOPTER ROTOR", kit + Vector3.up * 2.2f, "STICK", "STICK", "STICK", "LASHING");
            // No Constructing piece is left once the rotor completes the kit.
            Assert.Empty(Object.FindObjectsOfType<Constructing>());
            var gyro = Object.FindObjectOfType<InteractiveObject_HELICOPTER>();
            Assert.InRange(Vector3.Distance(kit, gyro.transform.position), 0f, 0.1f);
            var movement = (HelicopterVehicleMovement)gyro.VehicleMovement;
            Engine.RunFrames(60);

            LookAt(player, gyro.transform.position);
            Assert.Equal("START ENGINE", Action(player));
            HoldInteract();
            // Starting the engine also makes the player the operator.
            Assert.Same(player, movement.Operator);
            // About four seconds bring the rotor to full speed.
            Engine.RunSeconds(4.5f);
            Assert.True(gyro.transform.Find("Rotor").gameObject.activeSelf);
            // After 4.5 seconds the rotor object is shown and blade 0's material reads a _Cutoff
            // of 1.
            Assert.Equal(1f, gyro.transform.Find("Rotor/Blade0").GetComponent<MeshRenderer>().sharedMaterial.GetFloat("_Cutoff"));
            // The height is taken after spool-up, so the climb is measured from where the
            // gyrocopter rests.
            float ground = gyro.transform.position.y;
            HoldKey(KeyCode.Space, 2f);
            Assert.True(gyro.transform.position.y > ground + 2f);
            Assert.InRange(Vector3.Distance(player.transform.position, movement.OperatingPosition.position), 0f, 0.1f);

            // The engine winds down for about eight seconds after the pilot stops it.
            LookAt(player, gyro.transform.TransformPoint(new Vector3(0f, 0.25f, 1.5f)));
            Assert.Equal("STOP ENGINE", Action(player));
            HoldInteract();
            Assert.Null(movement.Operator);
            // The operator is cleared at once while the engine keeps running.
            Assert.True(movement.EngineIsRunning());
            Engine.RunSeconds(9f);
            // Nine seconds cover the wind-down, after which the engine has stopped and the rotor
            // is hidden.
            Assert.False(movement.EngineIsRunning());
            Assert.False(gyro.transform.Find("Rotor").gameObject.activeSelf);
        }

        [Fact]
        public void SeaAnchorNeedsDeepWaterAndTheRaftKeepsItWithThePaddleThroughASave()
        {
            // Quick save is switched on first so that the F5 press later writes a save to continue
            // from.
            WriteSettings(s => s.GeneralSettings.QuickSave = true);
            IPlayer player = StartGame();
            StrandedWorld world = Singleton<StrandedWorld>.Instance;
            var raft = (InteractiveObject_LIFERAFT)Prefabs.CreatePrefabFromId("LIFERAFT");
            raft.PaddleHook.Attach((Interactive_PADDLE)Prefabs.CreatePrefabFromId("PADDLE"));
            // The sea anchor is a child of the raft prefab, so it moves with the raft.
            var anchor = raft.GetComponentInChildren<Interactive_SEA_ANCHOR>();
            void DeployAnchor()
            {
                // Thirty frames let the game catch up with the raft and player being moved before
                // the look and hold.
                Engine.RunFrames(30);
                LookAt(player, anchor.transform.position);
                Assert.Equal("DEPLOY", Action(player));
                HoldInteract();
            }

            // Off the beach the water where the anchor would drop is too shallow.
            Vector3 shallow = new Vector3(43f, 0f, 0f) + Wind.Direction * 10f;
            // The anchor drops ten units upwind of the raft, so with the raft at (43,0,0) plus ten
            // downwind the drop point is (43,0,0), and the ground there must be between -5 and 0.
            Assert.InRange(world.GetHeight(shallow - Wind.Direction * 10f), -5f, 0f);
            raft.transform.position = shallow;
            // The player is put 1.2 units above the raft.
            player.Movement.transform.position = shallow + new Vector3(0f, 1.2f, 0f);
            DeployAnchor();
            Assert.False(anchor.Deployed);
            // A refused deploy leaves the anchor up and shows this notification.
            Assert.Equal("It's too shallow to deploy the Sea Anchor!", Notification());

            // Out at sea (the player rides along) it drops ten units upwind under the waves, on its rope.
            raft.transform.position = new Vector3(60f, 0.2f, -60f);
            DeployAnchor();
            Assert.True(anchor.Deployed);
            Engine.RunFrames(30);
            Transform dropped = anchor.transform.Find("Deployed");
            // The dropped anchor sits at y -1.1 to two decimals.
            Assert.Equal(-1.1f, dropped.position.y, 2);
            // Zero decimals means both distances are rounded to whole units, so 9.6 would also
            // pass as 10.
            Assert.Equal(10f, Vector2.Distance(new Vector2(dropped.position.x, dropped.position.z), new Vector2(raft.transform.position.x, raft.transform.position.z)), 0);
            var rope = anchor.GetComponentInChildren<LineRenderer>();
            // The rope's last point is the dropped anchor itself.
            Assert.Equal(dropped.position, rope.GetPosition(rope.positionCount - 1));
            // Point 5 lies below the midpoint of the rope's start and the anchor, so the rope
            // sags: with a start at y 0.5 and the anchor at -1.1 it must be under -0.3.
            Assert.True(rope.GetPosition(5).y < (rope.GetPosition(0).y + dropped.position.y) / 2f);

            Press(KeyCode.F5, 30);
            Restart();
            StartGame("ContinueButton");
            // The raft is looked up again, since the earlier reference belongs to the run before
            // the restart.
            raft = Object.FindObjectOfType<InteractiveObject_LIFERAFT>();
            Assert.IsType<Interactive_PADDLE>(raft.PaddleHook.Attached);
            // Both the paddle on its hook and the deployed anchor come back from the save.
            Assert.True(raft.GetComponentInChildren<Interactive_SEA_ANCHOR>().Deployed);
        }
    }
}
