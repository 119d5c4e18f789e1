/*
 * Checks game rules with small scenarios. Box push-out and platform landing run on bare entities.
 * Attack spheres, rumble and audio run inside the shared fixture's Do callback, some after
 * reaching character select first. Private engine state is read through GameFixture.Field. The
 * rumble and audio engines come from GetInstance, so a change one test makes stays for later ones;
 * the effect pool and rumble are put back before these tests end.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Xunit;

namespace Avatar_SSBM.Tests
{
    /// <summary>
    /// Every class in the "Game" collection gets the same fixture instance, and xunit does not run
    /// tests of one collection in parallel.
    /// </summary>
    [Collection("Game")]
    public class RuleTests
    {
        readonly GameFixture f;
        public RuleTests(GameFixture fixture) { f = fixture; }

        /// <summary>
        /// One update with 16 ms elapsed and zero total time; the sphere and rumble timers below
        /// advance only by the elapsed part.
        /// </summary>
        static readonly GameTime Update16 = new GameTime(System.TimeSpan.Zero, System.TimeSpan.FromMilliseconds(16));

        /// <summary>
        /// Box is an Entity3D with the given position and size, depth 10 and the other arguments
        /// null, so tests can call checkForCollisions and onCollision directly.
        /// </summary>
        class Box : Entity3D
        {
            public Box(float x, float y, float width, float height)
                : base(new Vector3(x, y, 0), null, new Vector3(width, height, 10), null, null) { }
            public Vector3 Push(Entity3D other) { return checkForCollisions(other); }
            /// <summary>
            /// PassThru is set before onCollision so the platform test can mark a body as dropping
            /// through.
            /// </summary>
            public void Collide(Entity3D other, Vector3 adjVector, bool passThru) { PassThru = passThru; onCollision(other, adjVector); }
        }

        [Fact]
        public void Boxes_are_pushed_apart_along_the_shortest_axis_and_touching_is_no_overlap()
        {
            Box a = new Box(0, 0, 2, 2);
            // Boxes at x 0 and 2, each 2 wide, share only an edge, so no push is returned.
            Assert.Equal(Vector3.Zero, a.Push(new Box(2, 0, 2, 2)));
            // At 1.5 the overlap is 0.5 on X against 2 on Y, so a is pushed 0.5 toward -X.
            Assert.Equal(new Vector3(-0.5f, 0, 0), a.Push(new Box(1.5f, 0, 2, 2)));
            // Here Y overlaps by 0.2 and X by 2, so Y is chosen; float subtraction is compared
            // within 0.001.
            Assert.Equal(new Vector3(0, -0.2f, 0), a.Push(new Box(0, 1.8f, 2, 2)), new Near(0.001f));
            Assert.Equal(new Vector3(0, 0.2f, 0), a.Push(new Box(0, -1.8f, 2, 2)), new Near(0.001f));
            // A tie keeps X.
            Assert.Equal(new Vector3(-0.5f, 0, 0), a.Push(new Box(1.5f, 1.5f, 2, 2)));
        }

        [Fact]
        public void Pass_through_platforms_only_catch_a_falling_body_from_above_that_is_not_dropping()
        {
            PassThruPlatform ledge = new PassThruPlatform(Vector3.Zero, null, new Vector3(100, 20, 10), null, null);
            Platform wall = new Platform(Vector3.Zero, null, new Vector3(100, 20, 10), null, null);
            Vector3 up = new Vector3(0, 1, 0);

            // The body starts at 19, one unit below the 20 the ledge test expects, and moves down.
            Box falling = new Box(0, 19, 10, 20) { Velocity = new Vector3(0, -3, 0) };
            falling.Collide(ledge, up, false);
            // Landing snaps the body to 20, marks it on the ground and stops its vertical speed.
            Assert.Equal(20, falling.Position.Y);
            Assert.True(falling.onGround);
            Assert.Equal(0, falling.Velocity.Y);

            Box rising = new Box(0, 19, 10, 20) { Velocity = new Vector3(0, 3, 0) };
            rising.Collide(ledge, up, false);
            Box dropping = new Box(0, 19, 10, 20) { Velocity = new Vector3(0, -3, 0) };
            dropping.Collide(ledge, up, true);
            Box below = new Box(0, 5, 10, 20) { Velocity = new Vector3(0, -3, 0) };
            below.Collide(ledge, up, false);
            // A rising body, one flagged as dropping through, and one deep inside the ledge at 5
            // all keep their position and stay airborne.
            Assert.Equal(new[] { 19f, 19f, 5f }, new[] { rising.Position.Y, dropping.Position.Y, below.Position.Y });
            Assert.False(rising.onGround || dropping.onGround || below.onGround);

            // A solid Platform moves even the rising body, here by the -up vector from 19 to 18.
            rising.Collide(wall, -up, false);
            Assert.Equal(18, rising.Position.Y);
        }

        [Fact]
        public void Attack_spheres_wait_their_delay_live_their_lifespan_and_the_stronger_wins_a_clash()
        {
            f.Do(() =>
            {
                f.ToCharSelect(PlayerIndex.One, PlayerIndex.Two);
                Player owner = f.Game.PlayerList[0], other = f.Game.PlayerList[1];
                // The expected ID is the label T after a 0 for this owner.
                CollisionSphere_Attack sphere = new CollisionSphere_Attack(10, 0, "Root", owner, f.Game, 5, 10, 3, 2, Vector2.One, "T");
                Assert.Equal("0T", sphere.AttackID);
                // 71 identity bone matrices with bone 0 moved to (5,6,7); the test expects the
                // "Root" sphere to take that translation.
                List<Matrix> bones = Enumerable.Repeat(Matrix.Identity, 71).ToList();
                bones[0] = Matrix.CreateTranslation(5, 6, 7);

                var alive = new List<bool>();
                var placed = new List<bool>();
                for (int i = 0; i < 6; i++)
                {
                    sphere.customUpdate(bones, Update16);
                    alive.Add(sphere.Alive);
                    placed.Add(sphere.Position == new Vector3(5, 6, 7));
                }
                // Over six 16 ms updates the sphere is placed from the third on and is dead at the
                // sixth, so its delay and lifespan are counted in these updates.
                Assert.Equal(new[] { true, true, true, true, true, false }, alive);
                Assert.Equal(new[] { false, false, true, true, true, true }, placed);

                // The three spheres differ only in owner, label and the sixth argument, 5, 3 and
                // 5.
                CollisionSphere_Attack strong = new CollisionSphere_Attack(10, 0, "Root", owner, f.Game, 5, 10, 0, 9, Vector2.One, "S");
                CollisionSphere_Attack weak = new CollisionSphere_Attack(10, 0, "Root", other, f.Game, 3, 10, 0, 9, Vector2.One, "W");
                CollisionSphere_Attack equal = new CollisionSphere_Attack(10, 0, "Root", other, f.Game, 5, 10, 0, 9, Vector2.One, "E");
                // The weaker one colliding with the stronger, and two with equal values, cancel
                // nothing.
                weak.onCollision(strong);
                strong.onCollision(equal);
                Assert.True(strong.Alive && equal.Alive && weak.Alive);
                strong.onCollision(weak);
                Assert.False(weak.Alive);
                // A cancelled sphere cancels nothing.
                CollisionSphere_Attack weaker = new CollisionSphere_Attack(10, 0, "Root", owner, f.Game, 1, 10, 0, 9, Vector2.One, "X");
                weak.onCollision(weaker);
                Assert.True(weaker.Alive);
                // Spheres touching at exactly the sum of their radii don't collide.
                weaker.Position = new Vector3(20, 0, 0);
                Assert.False(strong.collidesWith(weaker));
                // At 19.9 the distance is just under the 20 at which they stopped colliding, so
                // they now collide.
                weaker.Position = new Vector3(19.9f, 0, 0);
                Assert.True(strong.collidesWith(weaker));
            });
        }

        [Fact]
        public void Rumble_keeps_the_stronger_runs_out_on_its_timer_and_degrades()
        {
            f.Do(() =>
            {
                MIRIZORumbleEngine rumble = MIRIZORumbleEngine.GetInstance();
                // Reads the third pad's slot from the engine's private controllerRumble array anew
                // on each call.
                System.Func<RumbleInfo> pad3 = () => GameFixture.Field<RumbleInfo[]>(rumble, "controllerRumble")[2];
                rumble.RumbleController(PlayerIndex.Three, 200, new Vector2(0.5f, 0.5f));
                // The weaker 0.2 request does not replace the 0.5 one, so the 200 ms timer stays.
                rumble.RumbleController(PlayerIndex.Three, 900, new Vector2(0.2f, 0.2f));
                Assert.Equal(200, pad3().RumbleTimer);
                // A stronger request takes over, and its 9000 ms is cut to 2500.
                rumble.RumbleController(PlayerIndex.Three, 9000, new Vector2(0.9f, 0.9f));
                Assert.Equal(2500, pad3().RumbleTimer);
                Assert.Equal(new Vector2(0.9f, 0.9f), pad3().RumbleAmount);

                GameTime update900 = new GameTime(System.TimeSpan.Zero, System.TimeSpan.FromMilliseconds(900));
                rumble.customUpdate(update900);
                rumble.customUpdate(update900);
                // Two 900 ms updates leave 2500 - 1800 = 700 at full strength.
                Assert.Equal(700, pad3().RumbleTimer);
                Assert.Equal(new Vector2(0.9f, 0.9f), pad3().RumbleAmount);
                // The last 700 ms run the timer to 0, and the amount is zeroed with it.
                rumble.customUpdate(new GameTime(System.TimeSpan.Zero, System.TimeSpan.FromMilliseconds(700)));
                Assert.Equal(0, pad3().RumbleTimer);
                Assert.Equal(Vector2.Zero, pad3().RumbleAmount);

                // The overload with 0.5 gives (0.4, 0.2), half of (0.8, 0.4), after one 16 ms
                // update.
                rumble.RumbleController(PlayerIndex.Three, 1000, 0.5f, new Vector2(0.8f, 0.4f));
                rumble.customUpdate(Update16);
                Assert.Equal(new Vector2(0.4f, 0.2f), pad3().RumbleAmount);
                // Stopping leaves the pads quiet for later tests that share the engine.
                rumble.StopAllRumbles();
            });
        }

        [Fact]
        public void Twenty_effects_play_at_once_and_new_music_stops_the_old_but_the_same_is_not_restarted()
        {
            f.Do(() =>
            {
                MIRIZOAudioEngine audio = MIRIZOAudioEngine.GetInstance();
                List<Cue> pool = GameFixture.Field<List<Cue>>(audio, "sfxBank");
                // A copy of the pool's cue references, so the same cues can be put back
                // afterwards.
                Cue[] before = pool.ToArray();
                int played = 0;
                while (audio.PlaySound("victory") && played < 30) played++;
                Assert.InRange(played, 1, 20);
                Assert.All(pool, cue => Assert.True(cue.IsPlaying));
                // With every cue busy, even a different sound name is refused.
                Assert.False(audio.PlaySound("swoosh"));
                // Cues of one name share their sound: put the pool back for the other tests.
                pool.ForEach(cue => cue.Stop(AudioStopOptions.Immediate));
                pool.Clear();
                pool.AddRange(before);

                audio.PlayMusic("Menu_1");
                Cue menu = GameFixture.Field<Cue>(audio, "currentMusic");
                // Asking for the playing track again keeps the same cue.
                audio.PlayMusic("Menu_1");
                Assert.Same(menu, GameFixture.Field<Cue>(audio, "currentMusic"));
                audio.PlayMusic("Action_1");
                // After one update the new track plays and the old cue has stopped.
                audio.customUpdate(Update16);
                Assert.True(GameFixture.Field<Cue>(audio, "currentMusic").IsPlaying);
                Assert.False(menu.IsPlaying);
            });
        }
    }
}
