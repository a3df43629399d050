using System.Linq;
using Prinelix;
using Prinelix.Crafting;
using Prinelix.Serialization;
using Rewired.StandIn;
using StrandedMod.Settings;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Prinelix.Tests
{
    public class CreatureFishingTests : GameTest
    {
        // On the shore with a rod in hand and a bobber in the pack: casts (secondary held, then
        // primary) and waits for a fish to bite; returns the hooked fish.
        private static Fish CastAndWaitForABite(IPlayer player)
        {
            CreatureHelpers.StandOnShore(player);
            var rod = (Interacting_FISHINGROD)Prefabs.CreatePrefabFromId("FISHING_ROD");
            player.Holder.Storage.Push((IPickupable)Prefabs.CreatePrefabFromId("FISHING_BOBBER"));
            player.Holder.Pickup(rod, null, false);
            Engine.RunFrames(90);
            Assert.True(rod.Reloaded);

            RewiredInput.SetButton(ActionType.CTRL_ActionSecondary, true);
            Engine.RunFrames(40);
            RewiredInput.SetButton(ActionType.CTRL_ActionPrimary, true);
            RunUntil(() => player.Holder.Storage.Get<Interacting_FISHING_BOBBER>() == null, 200);
            RewiredInput.SetButton(ActionType.CTRL_ActionPrimary, false);
            RewiredInput.SetButton(ActionType.CTRL_ActionSecondary, false);
            var bobber = Object.FindObjectsOfType<Interacting_FISHING_BOBBER>().Single();
            RunUntil(() => Object.FindObjectsOfType<Fish>().Any(f => !f.Renderer.Visible), 60 * 60);
            Assert.InRange(Vector3.Distance(bobber.transform.position, player.transform.position), 5f, 20f);
            return Object.FindObjectsOfType<Fish>().Single(f => !f.Renderer.Visible);
        }

        // Reels in bursts, resting while the fish pulls, until the bobber is back in the pack.
        private static void ReelIn(IPlayer player)
        {
            for (int i = 0; i < 30 && player.Holder.Storage.Get<Interacting_FISHING_BOBBER>() == null; i++)
            {
                RewiredInput.SetButton(ActionType.CTRL_ActionPrimary, i % 2 == 0);
                Engine.RunFrames(40);
            }
            RewiredInput.SetButton(ActionType.CTRL_ActionPrimary, false);
        }

        [Fact]
        public void RodCastsHooksAFishAndReelsItIntoTheInventory()
        {
            IPlayer player = StartGame();
            Fish fish = CastAndWaitForABite(player);
            ReelIn(player);

            Assert.NotNull(player.Holder.Storage.Get<Interacting_FISHING_BOBBER>());
            Assert.NotNull(player.Holder.Storage.Get<Interactive_FISH>());
            Assert.False(fish);
        }

        [Fact]
        public void HookedFishGetsAwayWhenThePlayerWadesIn()
        {
            IPlayer player = StartGame();
            Fish fish = CastAndWaitForABite(player);
            Vector3 shore = player.transform.position;
            player.transform.position = new Vector3(shore.x + 8f, -1f, shore.z);
            RunUntil(() => fish.Renderer.Visible, 120);

            // The empty bobber is still out, and comes back without a catch.
            Assert.Null(player.Holder.Storage.Get<Interacting_FISHING_BOBBER>());
            player.transform.position = shore;
            Engine.RunFrames(10);
            ReelIn(player);
            Assert.NotNull(player.Holder.Storage.Get<Interacting_FISHING_BOBBER>());
            Assert.Null(player.Holder.Storage.Get<Interactive_FISH>());
        }
    }

    public class CreatureWeaponTests : GameTest
    {
        // Holds secondary to draw, then primary to let go, keeping the aim on the target.
        private static void ChargeAndRelease(IPlayer player, Transform target, float height = 0.5f)
        {
            RewiredInput.SetButton(ActionType.CTRL_ActionSecondary, true);
            for (int i = 0; i < 110; i++)
            {
                RewiredInput.SetButton(ActionType.CTRL_ActionPrimary, i >= 40);
                CreatureHelpers.Aim(player, target.position + Vector3.up * height);
                Engine.Frame();
            }
            RewiredInput.SetButton(ActionType.CTRL_ActionPrimary, false);
            RewiredInput.SetButton(ActionType.CTRL_ActionSecondary, false);
        }

        [Fact]
        public void BowShootsAnArrowThatSticksInABoarAndHurtsIt()
        {
            IPlayer player = CreatureHelpers.SpawnOnGround();
            var boar = Create<InteractiveObject_BOAR>("BOAR", new Vector3(0f, 1f, 8f));
            var bow = Create<Interacting_BOW>("BOW");
            player.Holder.Storage.Push(Create<Interacting_ARROW>("ARROW"));
            player.Holder.Storage.Push(Create<Interacting_ARROW>("ARROW"));
            player.Holder.Pickup(bow, null, false);
            Engine.RunFrames(90);
            Assert.True(bow.Reloaded);

            ChargeAndRelease(player, boar.transform);
            var arrow = Object.FindObjectsOfType<Interacting_ARROW>().Single(a => !player.Holder.Storage.Has(a));
            RunUntil(() => arrow.ProjectileMovement.Attached != null, 120);

            Assert.Same(boar, arrow.ProjectileMovement.Attached);
            Assert.Equal("Body", arrow.transform.parent.name);
            Assert.Equal(70f, boar.HealthPoints);
            Assert.Equal(LandAnimalState.Flee, boar.GetComponent<Boar>().CurrentState);
            Assert.NotNull(player.Holder.Storage.Get<Interacting_ARROW>());
        }

        [Fact]
        public void ArrowsBreakOnStoneAndCrackACrabsShell()
        {
            IPlayer player = CreatureHelpers.SpawnOnGround();
            var cliff = new GameObject("Cliff");
            cliff.layer = Layers.TERRAIN;
            var face = cliff.AddComponent<BoxCollider>();
            face.size = new Vector3(4f, 4f, 1f);
            face.sharedMaterial = new UnityEngine.PhysicMaterial { name = "Stone" };
            cliff.transform.position = new Vector3(-4f, 2f, 10f);
            var bow = Create<Interacting_BOW>("BOW");
            player.Holder.Storage.Push(Create<Interacting_ARROW>("ARROW"));
            player.Holder.Storage.Push(Create<Interacting_ARROW>("ARROW"));
            player.Holder.Pickup(bow, null, false);
            Engine.RunFrames(90);

            ChargeAndRelease(player, cliff.transform, 0f);
            Engine.RunFrames(30);
            Assert.Empty(Object.FindObjectsOfType<Interacting_ARROW>());
            Assert.Single(Object.FindObjectsOfType<Gib>());
            Engine.RunFrames(60 * 8);
            Assert.Empty(Object.FindObjectsOfType<Gib>());

            var crab = Create<InteractiveObject_CRAB>("CRAB", new Vector3(3f, 1f, 6f));
            Engine.RunFrames(90);
            ChargeAndRelease(player, crab.transform, 0.15f);
            Engine.RunFrames(30);
            Assert.Empty(Object.FindObjectsOfType<Interacting_ARROW>());
            Assert.False(crab.IsAlive);
            Assert.True(crab.CanPickUp);
            Assert.Null(crab.GetComponent<LandCrab>());
        }

        // Moves the player to stand some units (5 by default) from the point, on its inland side.
        private static void StandBefore(IPlayer player, Vector3 point, float distance = 5f)
        {
            Vector3 inland = new Vector3(-point.x, 0f, -point.z).normalized;
            Vector3 spot = point + inland * distance;
            player.transform.position = new Vector3(spot.x, Singleton<StrandedWorld>.Instance.GetHeight(spot) + 1.1f, spot.z);
            Engine.RunFrames(30);
        }

        // Arrows stick in the island's sand and palms (wood), break on its rock outcrops (stone), and
        // kill a gull perched on a palm top.
        [Fact]
        public void ArrowsShotOnTheIslandStickInItsGroundAndPalmsAndBreakOnItsOutcropsAndKillAPerchedGull()
        {
            IPlayer player = StartGame();
            var bow = Create<Interacting_BOW>("BOW");
            for (int i = 0; i < 4; i++)
                player.Holder.Storage.Push(Create<Interacting_ARROW>("ARROW"));
            player.Holder.Pickup(bow, null, false);
            Engine.RunFrames(90);
            var target = new GameObject("Target").transform;
            Vector3 ahead = player.transform.position + Vector3.forward * 6f;
            target.position = new Vector3(ahead.x, Singleton<StrandedWorld>.Instance.GetHeight(ahead), ahead.z);

            ChargeAndRelease(player, target, 0f);
            var arrow = Object.FindObjectsOfType<Interacting_ARROW>().Single(a => !player.Holder.Storage.Has(a));
            RunUntil(() => arrow.ProjectileMovement.Rigidbody.isKinematic, 120);
            Vector3 stuck = arrow.transform.position;
            Engine.RunFrames(60);
            Assert.Equal(stuck, arrow.transform.position);
            Assert.InRange(stuck.y - Singleton<StrandedWorld>.Instance.GetHeight(stuck), -1f, 1f);

            var palm = Nearest<InteractiveObject_PALM>(player);
            StandBefore(player, palm.transform.position);
            ChargeAndRelease(player, palm.transform, 1.5f);
            RunUntil(() => Object.FindObjectsOfType<Interacting_ARROW>().Any(a => a.ProjectileMovement.Attached == (IBase)palm), 120);

            var outcrop = Nearest<InteractiveObject_MININGROCK>(player);
            StandBefore(player, outcrop.transform.position);
            ChargeAndRelease(player, outcrop.transform, 0.5f);
            Engine.RunFrames(30);
            Assert.Equal(2, Object.FindObjectsOfType<Interacting_ARROW>().Length);
            Assert.Single(Object.FindObjectsOfType<Gib>());

            // A gull that has just perched on a palm top, shot from 8 units away.
            LandingSpot perch = null;
            foreach (LandingSpot spot in Object.FindObjectsOfType<LandingSpot>().Where(s => s.GetComponentInParent<InteractiveObject_PALM>()))
                spot.Landed += () => perch ??= spot;
            RunUntil(() => perch != null, 60 * 60);
            var gull = perch.FlockChild.GetComponent<Interactive_BIRD>();
            StandBefore(player, perch.transform.parent.position, 8f);
            ChargeAndRelease(player, gull.transform, 0f);
            Engine.RunFrames(30);
            Assert.False(gull.IsAlive);
        }

        [Fact]
        public void FlareGunFiresOneFlarePerChargeThenStaysEmpty()
        {
            IPlayer player = CreatureHelpers.SpawnOnGround();
            var gun = Create<InteractiveObject_FLAREGUN>("FLAREGUN");
            player.Holder.Pickup(gun, null, false);
            Engine.RunFrames(30);
            player.PlayerCamera.transform.rotation = Quaternion.Euler(-60f, 0f, 0f);

            for (int shot = 1; shot <= 3; shot++)
            {
                RewiredInput.PressButton(ActionType.CTRL_ActionPrimary);
                Engine.RunFrames(150);
                Assert.Equal(Mathf.Min(shot, 2), Object.FindObjectsOfType<FlareGunProjectile>().Length);
            }
            Assert.Equal(0f, gun.DurabilityPoints);
            // Burst high in the sky, then gone once fallen into the sea.
            Assert.All(Object.FindObjectsOfType<FlareGunProjectile>(), f => Assert.True(f.transform.Find("Burst").gameObject.activeSelf));
            RunUntil(() => Object.FindObjectsOfType<FlareGunProjectile>().Length == 0, 60 * 30);
        }

        [Fact]
        public void ThrownSpearLeavesTheHandsAndSticksInABoar()
        {
            IPlayer player = CreatureHelpers.SpawnOnGround();
            var spear = Create<ConstructionObject_SPEAR>("SPEAR");
            player.Holder.Pickup(spear, null, false);
            Engine.RunFrames(30);
            var boar = Create<InteractiveObject_BOAR>("BOAR", new Vector3(0f, 1f, 7f));

            ChargeAndRelease(player, boar.transform, 0.8f);
            RunUntil(() => spear.ProjectileMovement.Attached != null, 120);
            Assert.Null(player.Holder.CurrentObject);
            Assert.Same(boar, spear.ProjectileMovement.Attached);
            Assert.Equal(60f, boar.HealthPoints);
        }
    }

    public class CreatureWildlifeTests : GameTest
    {
        [Fact]
        public void IslandHasWildlifeAndAKilledBoarLeavesACarcass()
        {
            StartGame();
            Assert.NotEmpty(Object.FindObjectsOfType<LandCrab>());
            Assert.NotEmpty(Object.FindObjectsOfType<Snake>());
            Boar boar = Object.FindObjectsOfType<Boar>().First();
            Vector3 start = boar.transform.position;
            Engine.RunFrames(600);
            Assert.True(Vector3.Distance(start, boar.transform.position) > 0.5f);
            Assert.True(boar.transform.position.y > 0f);

            var body = boar.GetComponent<InteractiveObject_BOAR>();
            body.Damage(40f);
            Assert.Equal(LandAnimalState.Flee, boar.CurrentState);
            Vector3 place = boar.transform.position;
            body.Damage(60f);
            Engine.RunFrames(2);

            Assert.False(body);
            var carcass = Object.FindObjectsOfType<InteractiveObject_RAGDOLL>().Single();
            Assert.True(Vector3.Distance(place, carcass.transform.position) < 0.5f);
            Assert.True(carcass.CanSkin);
            // Left alone, it stays where it fell.
            place = carcass.transform.position;
            Engine.RunSeconds(60f);
            Assert.True(Vector3.Distance(place, carcass.transform.position) < 0.1f);
        }

        // The mod's snake setting: 0 real bites, 1 harmless strikes, 2 no snakes.
        [Fact]
        public void SnakeBitesOnlyWhenTheModSettingAllows()
        {
            IPlayer player = CreatureHelpers.SpawnOnGround();
            for (int mode = 0; mode <= 2; mode++)
            {
                ModSettingsManager.ModSettings.GeneralSettings.SnakeSettings = mode;
                float health = player.Statistics.HealthPercent;
                var snake = Create<Snake>("SNAKE", new Vector3(0f, 1f, 2f));
                Engine.RunFrames(60);

                Assert.Equal(mode == 0 ? health - 75f / Statistics.MAX_STAT : health, player.Statistics.HealthPercent, 2);
                Assert.Equal(mode == 0, player.Statistics.HasStatusEffect(StatusEffect.POISON));
                if (mode == 2)
                {
                    Assert.False(snake);
                }
                else
                {
                    Assert.Equal(LandAnimalState.Flee, snake.CurrentState);
                    Object.Destroy(snake.gameObject);
                    player.Statistics.RemoveStatusEffect(StatusEffect.POISON);
                }
            }
        }

        [Fact]
        public void ShotSeagullDropsDeadForThePickingAndASecondBlowRemovesIt()
        {
            CreatureHelpers.SpawnOnGround();
            var bird = Create<Interactive_BIRD>("SEAGULL", new Vector3(0f, 6f, 5f));
            var flight = bird.GetComponent<FlockChild>();
            Engine.RunFrames(60);
            Assert.Equal(FlockChildState.Flying, flight.CurrentState);
            Assert.NotEqual(new Vector3(0f, 6f, 5f), bird.transform.position);

            bird.GetComponent<Shootable>().OnShot.Invoke(30f);
            Assert.False(bird.IsAlive);
            Assert.True(bird.CanPickUp);
            Assert.True(bird.CanSkin);
            Assert.Equal(FlockChildState.Dying, flight.CurrentState);
            RunUntil(() => bird.transform.position.y < 1.5f, 300);

            bird.Destroy();
            Engine.RunFrames(2);
            Assert.False(bird);
        }
    }

    public class CreatureHabitsTests : GameTest
    {
        // The world's gulls call in flight, now and then perch silent on a free landing spot of the
        // island, and take off again calling; silent on each perch, over several landings.
        [Fact]
        public void GullsPerchOnALandingSpotAndCallOnlyInFlight()
        {
            StartGame();
            Assert.Equal(4, GameObject.Find("Seagull Flock").transform.childCount);
            LandingSpot spot = null;
            int landings = 0;
            foreach (LandingSpot each in Object.FindObjectsOfType<LandingSpot>())
                each.Landed += () => { spot ??= each; landings++; };
            RunUntil(() => spot != null, 60 * 60);
            FlockChild gull = spot.FlockChild;
            AudioSource call = gull.GetComponentInChildren<AudioSource>();
            Assert.Equal(spot.transform.position, gull.transform.position);
            Assert.False(call.isPlaying);

            RunUntil(() => !spot.Occupied, 60 * 25);
            Assert.True(call.isPlaying);
            Assert.Equal(("seagull_call", 1.5f), (call.clip.name, call.clip.length));
            // Call after call, with a short quiet between.
            RunUntil(() => !call.isPlaying, 100);
            RunUntil(() => call.isPlaying, 130);

            FlockChild[] gulls = Object.FindObjectsOfType<FlockChild>();
            landings = 0;
            for (int i = 0; i < 60 * 60; i++, Engine.Frame())
                Assert.DoesNotContain(gulls, g => Equals(FlockChildState.Idle, g.CurrentState) && g.GetComponentInChildren<AudioSource>().isPlaying);
            Assert.True(landings >= 5, landings + " landings");
        }

        // A crab the player comes near flees, then runs to the nearest free hiding spot.
        [Fact]
        public void CrabRunsToAHidingSpotWhenThePlayerComesNear()
        {
            IPlayer player = StartGame();
            LandCrab crab = Object.FindObjectsOfType<LandCrab>().First();
            Vector3 near = crab.transform.position + Vector3.right * 3f;
            near.y = Singleton<StrandedWorld>.Instance.GetHeight(near) + 1.1f;
            player.transform.position = near;
            RunUntil(() => Equals(LandAnimalState.Hide, crab.CurrentState), 600);
            HidingSpot spot = HidingSpot.Spots.Single(s => s.HideChild == crab);

            RunUntil(() => Equals(LandAnimalState.Idle, crab.CurrentState), 60 * 30);
            Vector3 left = spot.transform.position - crab.transform.position;
            Assert.True(new Vector2(left.x, left.z).magnitude < 0.75f);
        }

        // Idle animals stand where they stopped on the island's slopes, for the 90 s they are watched.
        [Fact]
        public void IdleAnimalsStayPutOnTheIslandsSlopes()
        {
            StartGame();
            LandAnimal[] animals = Object.FindObjectsOfType<LandAnimal>();
            var rest = new Vector3?[animals.Length];
            float idle = 0f;
            for (int frame = 0; frame < 90 * 60; frame++)
            {
                Engine.Frame();
                for (int i = 0; i < animals.Length; i++)
                {
                    if (!Equals(LandAnimalState.Idle, animals[i].CurrentState))
                    {
                        rest[i] = null;
                        continue;
                    }
                    rest[i] ??= animals[i].transform.position;
                    Assert.True(Vector3.Distance(rest[i].Value, animals[i].transform.position) < 0.5f);
                    idle += Time.deltaTime;
                }
            }
            Assert.True(idle > 90f);
        }
    }

    public class CreatureSharkTests : GameTest
    {
        // In a new game, and after a quick save and Continue (one 3x3 grid again).
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void SharksAroundTheIslandHuntAndBiteASwimmer(bool continued)
        {
            WriteSettings(s => s.GeneralSettings.QuickSave = true);
            IPlayer player = StartGame();
            if (continued)
            {
                Press(KeyCode.F5, 30);
                Restart();
                player = StartGame("ContinueButton");
            }
            Assert.Equal(9, Object.FindObjectOfType<PiscusFollower>().transform.childCount);
            PiscusManager[] managers = Object.FindObjectsOfType<PiscusManager>();
            Assert.Equal(8, managers.Length);
            Assert.Empty(Object.FindObjectsOfType<Piscus_Creature>());

            // Swim out to where one of them keeps its shark.
            Vector3 spot = managers[0].transform.position + new Vector3(20f, 0f, 0f);
            player.transform.position = new Vector3(spot.x, -1f, spot.z);
            RunUntil(() => Object.FindObjectsOfType<Piscus_Creature>().Length == 1, 600);
            float health = player.Statistics.HealthPercent;
            RunUntil(() => player.Statistics.HealthPercent < health, 60 * 60);
            // One bite of the shark's: a nudge (20) or a grab (35).
            float bite = (health - player.Statistics.HealthPercent) * Statistics.MAX_STAT;
            Assert.True(Mathf.Abs(bite - 20f) < 0.1f || Mathf.Abs(bite - 35f) < 0.1f, "bite " + bite);

            // The danger music keeps up while the shark hunts the swimmer.
            AudioSource music = Object.FindObjectOfType<SoundtrackManager>().GetComponent<AudioSource>();
            RunUntil(() => music.clip?.name == "ingame_danger", 60 * 20);
            float volume = music.volume;
            Engine.RunSeconds(20f);
            Assert.Equal("ingame_danger", music.clip?.name);
            Assert.True(music.volume > volume);
        }

        // A shark kept by no manager, in a territory round its parent.
        private static Piscus_Creature CreateShark(Vector3 position)
        {
            var territory = new GameObject("Territory");
            var shark = Create<Piscus_Creature>("SHARK");
            shark.transform.SetParent(territory.transform, false);
            shark.transform.localPosition = position;
            return shark;
        }

        // The mod's shark setting: 0 hunts swimmers, 1 leaves them be, 2 no sharks; repellent drives
        // a hunting shark off.
        [Fact]
        public void SharksHuntByTheModSettingAndFleeRepellent()
        {
            CreatureHelpers.Spawn(new Vector3(0f, -1f, 0f));
            var settings = ModSettingsManager.ModSettings.GeneralSettings;
            settings.SharkSettings = 2;
            var removed = CreateShark(new Vector3(1f, -5f, 20f));
            Engine.RunFrames(2);
            Assert.False(removed);

            // The player's bait reads the setting when the player is made, as on a game load.
            settings.SharkSettings = 1;
            IPlayer player = CreatureHelpers.Spawn(new Vector3(0f, -1f, 0f), false);
            var shark = CreateShark(new Vector3(1f, -5f, 20f));
            Engine.RunFrames(300);
            Assert.Equal(Piscus_Creature.PiscusBehaviour.Explore, shark.CurrentState);
            Object.Destroy(shark.gameObject);

            settings.SharkSettings = 0;
            player = CreatureHelpers.Spawn(new Vector3(0f, -1f, 0f), false);
            shark = CreateShark(new Vector3(1f, -5f, 20f));
            RunUntil(() => Equals(Piscus_Creature.PiscusBehaviour.CircleTarget, shark.CurrentState), 300);
            player.Statistics.ApplyStatusEffect(StatusEffect.SHARK_REPELLENT);
            RunUntil(() => Equals(Piscus_Creature.PiscusBehaviour.Flee, shark.CurrentState), 600);
        }
    }

    public class CreatureBossTests : GameTest
    {
        [Fact]
        public void SleepingEelWakesForASwimmerAndBitesIt()
        {
            IPlayer player = CreatureHelpers.Spawn(new Vector3(0f, -1f, 0f));
            var eel = Create<Boss_Eel>("BOSS_EEL", new Vector3(0f, -8f, 20f));
            Engine.RunFrames(120);
            Assert.Equal(SwimCreature.SwimBehaviour.Idle, eel.CurrentState);
            Assert.True(player.Movement.inWater);

            player.transform.position = new Vector3(0f, -1f, 14f);
            RunUntil(() => eel.CurrentState.Equals(SwimCreature.SwimBehaviour.CircleTarget), 600);
            float health = player.Statistics.HealthPercent;
            RunUntil(() => player.Statistics.HasStatusEffect(StatusEffect.BLEEDING), 60 * 60);
            Assert.True((health - player.Statistics.HealthPercent) * Statistics.MAX_STAT > 24.9f);
        }

        // Each boss waits in the middle of its kind of sea zone (the squid under its buoy), wakes for a
        // swimmer, bites, and dies when shot to nothing in a lunge.
        [Theory]
        [InlineData(Zone.BiomeType.SHALLOW, typeof(Boss_Eel))]
        [InlineData(Zone.BiomeType.MEDIUM, typeof(Boss_Shark))]
        [InlineData(Zone.BiomeType.DEEP_SEA, typeof(Boss_Squid))]
        public void EachSeaBossInTheWorldBitesASwimmerAndDiesShotInALunge(Zone.BiomeType biome, System.Type kind)
        {
            IPlayer player = StartGame();
            Zone zone = Singleton<StrandedWorld>.Instance.Zones.First(z => z.Biome == biome);
            player.transform.position = zone.WorldPosition + new Vector3(0f, -1f, 20f);
            RunUntil(() => Object.FindObjectOfType(kind) != null, 600);
            var boss = (SwimCreature)Object.FindObjectOfType(kind);
            Engine.RunFrames(60);
            Assert.Equal(SwimCreature.SwimBehaviour.Idle, boss.CurrentState);
            Assert.Equal(zone.WorldPosition.x, boss.transform.position.x);
            Assert.Equal(biome == Zone.BiomeType.DEEP_SEA, Object.FindObjectOfType<Boss_Squid_Environment>() != null);

            player.transform.position = zone.WorldPosition + new Vector3(0f, -1f, 5f);
            float health = player.Statistics.HealthPercent;
            RunUntil(() => player.Statistics.HealthPercent < health, 60 * 60);
            RunUntil(() => boss.CurrentState.Equals(SwimCreature.SwimBehaviour.AttackPlayer), 60 * 60);
            boss.GetComponent<Shootable>().OnShot.Invoke(boss.GetComponent<InteractiveObject>().HealthPoints);
            Assert.Equal(SwimCreature.SwimBehaviour.Dead, boss.CurrentState);
            RunUntil(() => !boss, 300);
        }

        [Fact]
        public void ShotsWakeASleepingEelFarFromThePlayerAndEnoughOfThemKillIt()
        {
            CreatureHelpers.Spawn(new Vector3(0f, -1f, 0f));
            var eel = Create<Boss_Eel>("BOSS_EEL", new Vector3(0f, -8f, 40f));
            var shots = eel.GetComponent<Shootable>();
            Engine.RunFrames(10);

            shots.OnShot.Invoke(50f);
            RunUntil(() => eel.CurrentState.Equals(SwimCreature.SwimBehaviour.CircleTarget), 600);
            Assert.Equal(350f, eel.GetComponent<InteractiveObject>().HealthPoints);

            shots.OnShot.Invoke(350f);
            Assert.Equal(SwimCreature.SwimBehaviour.Dead, eel.CurrentState);
            // It fades away after its death throes.
            Engine.RunFrames(200);
            Assert.True(eel);
            RunUntil(() => !eel, 100);
        }

        // Out of the water the squid swipes its tentacle at the player, but not through the island.
        [Fact]
        public void TheSquidSwipesAtAPlayerOnADockButNotThroughTheIsland()
        {
            var dock = new GameObject("Dock");
            dock.AddComponent<BoxCollider>().size = new Vector3(4f, 1f, 4f);
            dock.transform.position = new Vector3(0f, 0.5f, 30f);
            var rock = new GameObject("Rock");
            rock.layer = Layers.TERRAIN;
            rock.AddComponent<BoxCollider>().size = new Vector3(200f, 30f, 2f);
            rock.transform.position = new Vector3(0f, 0f, 36f);
            IPlayer player = CreatureHelpers.Spawn(new Vector3(0f, 1.1f, 30f));
            var squid = Create<Boss_Squid>("BOSS_SQUID", new Vector3(0f, -3f, 70f));
            var tentacle = squid.transform.Find("Tentacle").GetComponent<SkinnedMeshRenderer>();
            Engine.RunFrames(10);
            squid.GetComponent<Shootable>().OnShot.Invoke(1f);
            for (int i = 0; i < 60 * 45; i++)
            {
                Engine.Frame();
                Assert.False(tentacle.enabled);
            }
            Assert.False(player.Movement.inWater);

            Object.Destroy(rock);
            RunUntil(() => tentacle.enabled, 60 * 30);
        }
    }
}
