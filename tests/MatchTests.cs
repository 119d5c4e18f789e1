/*
 * Drives whole matches of the shared game and checks fighter movement, attack choice, hits,
 * deaths, the camera, level animation and the health bar. Each fact runs its body inside f.Do, so
 * every call reaches the game on the fixture's one game thread. Time moves only through f.Frames,
 * so all timing here is counted in frames. Input goes through the fixture's pads: Hold keeps a
 * state across frames until Release, and Press holds for the given frames and then releases for
 * one. The helpers read private game fields by name through reflection, so renaming one of those
 * fields breaks a fact at run time, not at compile time.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Avatar_SSBM.Tests
{
    /// <summary>
    /// The "Game" collection gives every fact the same GameFixture and keeps them from running in
    /// parallel, so each fact must leave the one game in a state the others can start from.
    /// </summary>
    [Collection("Game")]
    public class MatchTests
    {
        const PlayerIndex One = PlayerIndex.One, Two = PlayerIndex.Two;
        readonly GameFixture f;
        public MatchTests(GameFixture fixture) { f = fixture; }

        /// <summary>
        /// Slot i holds the fighter that joined on pad i, because character select fills the slots
        /// by pad index.
        /// </summary>
        Player P(int slot) { return f.Game.PlayerList[slot]; }
        /// <summary>
        /// Field walks the target's type and its base types for a field with this exact name,
        /// instance or static, public or private.
        /// </summary>
        int Health(int slot) { return GameFixture.Field<int>(P(slot), "health"); }
        string Animation(int slot) { return GameFixture.Field<object>(P(slot), "CurrentAnimation").ToString(); }
        PlayerState State(int slot) { return GameFixture.Field<PlayerState>(P(slot), "PlayerState"); }
        /// <summary>
        /// The timer belongs to the GameState_Playing singleton, not to one fighter, so a single
        /// read covers the whole match.
        /// </summary>
        int HitLag { get { return GameFixture.Field<int>(GameState_Playing.GetInstance(f.Game), "hitLagTimer"); } }

        /// <summary>Fighter Two stands 30 to the right of fighter One, both on the arena floor.</summary>
        void FaceOff()
        {
            // Each call goes through StartMatch, so lives, health and the intro are reset before
            // the fighters are placed.
            f.StartMatch<Level_Arena>();
            // A 30-unit gap keeps fighter Two within reach of fighter One's ground attacks. The
            // two frames let the teleport settle before the caller acts.
            P(1).Teleport(P(0).Position + new Vector3(30, 0, 0));
            f.Frames(2);
        }

        [Fact]
        public void A_match_starts_on_a_fresh_level_with_its_music_and_an_intro()
        {
            f.Do(() =>
            {
                // Starting City and then calling PlayGame<Level_Arena> checks that a second start
                // replaces the first level's entities and music instead of adding to them.
                f.StartMatch<Level_City>();
                f.Game.PlayGame<Level_Arena>();
                // The comparison is exact and ordered: four entities at these positions. Entity 1
                // must be a PassThruPlatform, which is what a stick-down later drops through.
                Assert.Equal(new[] { new Vector3(0, -25, 0), new Vector3(-250, 110, 0), new Vector3(250, 110, 0), new Vector3(0, 220, 0) },
                    EntityFactory.Entities.Select(e => e.Position));
                Assert.IsType<PassThruPlatform>(EntityFactory.Entities[1]);
                Assert.Equal("Action_3", GameFixture.Field<Microsoft.Xna.Framework.Audio.Cue>(MIRIZOAudioEngine.GetInstance(), "currentMusic").Name);
                for (int i = 0; i < 2; i++)
                {
                    Assert.Equal(f.Game.CurrentLevel.SpawnLocations[i], P(i).Position);
                    Assert.Equal(3, P(i).Lives);
                    Assert.Equal(100, Health(i));
                }

                // The fighters only animate through "get ready" and "rumble"; the explosion
                // sounds at the switch, 750 ms in.
                GameState_Playing playing = GameState_Playing.GetInstance(f.Game);
                // The stick is held right from the restart on, so the spawn check below shows that
                // the intro ignores input.
                f.Pads.Hold(One, 0, new Vector2(1, 0));
                // Counting from the second PlayGame, the explosion flag is still false after 46
                // frames and set after 48. That pins the 750 ms switch between those two frames.
                f.Frames(46);
                Assert.False(GameFixture.Field<bool>(playing, "soundPlayed"));
                f.Frames(2);
                Assert.True(GameFixture.Field<bool>(playing, "soundPlayed"));
                // At 93 frames fighter One still sits on its spawn despite the held stick. At 103
                // it has moved right, so the intro ends between those two frames.
                f.Frames(45);
                Assert.Equal(f.Game.CurrentLevel.SpawnLocations[0], P(0).Position);
                f.Frames(10);
                // The stick is released before asserting, so it cannot carry into later facts even
                // if the check fails.
                f.Pads.Release(One);
                Assert.True(P(0).Position.X > f.Game.CurrentLevel.SpawnLocations[0].X);
            });
        }

        [Fact]
        public void Fighters_walk_run_jump_land_drop_through_and_fast_fall()
        {
            f.Do(() =>
            {
                f.StartMatch<Level_Arena>();
                Player p = P(0);
                // Thirty more frames, on top of StartMatch's 100, let fighter One settle on the
                // ground before its speed is measured.
                f.Frames(30);
                Assert.True(p.onGround);
                // A 0.6 stick must give a walk between 0.1 and 2.25, and a full stick a run above
                // 2.25. Ten frames each give the fighter time to reach speed.
                f.Pads.Hold(One, 0, new Vector2(0.6f, 0));
                f.Frames(10);
                Assert.InRange(p.Velocity.X, 0.1f, 2.25f);
                f.Pads.Hold(One, 0, new Vector2(1, 0));
                f.Frames(10);
                Assert.True(p.Velocity.X > 2.25f);
                f.Pads.Release(One);
                f.Frames(30);

                // A held jump goes higher than a short hop.
                float floor = p.Position.Y, hop = floor, jump = floor;
                // A one-frame A is the short hop, and the held jump keeps A down for all 60
                // frames. The peak Y is tracked each frame. The hop must rise more than 20 above
                // the floor, and the held jump more than 20 above the hop.
                f.Pads.Hold(One, Buttons.A, Vector2.Zero);
                f.Frames(1);
                f.Pads.Release(One);
                for (int i = 0; i < 60; i++) { f.Frames(1); hop = Math.Max(hop, p.Position.Y); }
                Assert.True(p.onGround);
                f.Pads.Hold(One, Buttons.A, Vector2.Zero);
                for (int i = 0; i < 60; i++) { f.Frames(1); jump = Math.Max(jump, p.Position.Y); }
                f.Pads.Release(One);
                Assert.True(hop > floor + 20 && jump > hop + 20, hop + " " + jump);

                // Two jumps, no third.
                f.Frames(60);
                // Each jump is a fresh A press, with one released frame before the next. One frame
                // after each press, the upward speed must exceed 8, and 20 held frames let the
                // fighter rise.
                for (int i = 0; i < 2; i++)
                {
                    f.Pads.Hold(One, Buttons.A, Vector2.Zero);
                    f.Frames(1);
                    Assert.True(p.Velocity.Y > 8);
                    f.Frames(20);
                    f.Pads.Release(One);
                    f.Frames(1);
                }
                // A third A must not lift the fighter. Press holds A for one frame and releases
                // for one, and the vertical speed must end lower than before.
                float falling = p.Velocity.Y;
                f.Press(One, Buttons.A);
                Assert.True(p.Velocity.Y < falling);

                // Landed on a pass-through platform above; a quick stick-down drops through it.
                f.Frames(120);
                // Rounded, the landing height shows which platform caught the fighter: 120 or 230,
                // each 10 above the arena platforms at y 110 and 220.
                float ledge = (float)Math.Round(p.MinY);
                Assert.True(p.onGround);
                Assert.Contains(ledge, new[] { 120f, 230f });
                // A single frame of stick-down, released the next frame, drops the fighter
                // through. Sixty frames later it stands again, more than 50 below the ledge.
                f.Press(One, 0, new Vector2(0, -1));
                f.Frames(60);
                Assert.True(p.onGround);
                Assert.True(p.MinY < ledge - 50);

                // A stick-down while falling is a fast fall.
                f.Press(One, Buttons.A, frames: 30);
                while (p.Velocity.Y >= 0) f.Frames(1);
                // After a 30-frame held jump, the loop waits for the peak, where vertical speed
                // turns negative. One frame of stick-down must then push the speed to -8 or below.
                f.Pads.Hold(One, 0, new Vector2(0, -1));
                f.Frames(1);
                f.Pads.Release(One);
                Assert.True(p.Velocity.Y <= -8);
            });
        }

        [Fact]
        public void Buttons_and_stick_pick_the_attack_on_the_ground_and_in_the_air()
        {
            f.Do(() =>
            {
                f.StartMatch<Level_Arena>();
                // Each row gives a button, a stick direction and the animation it must start. On
                // the ground, X gives the neutral Attack_A or a tilt, and Y gives a smash; a
                // neutral Y gives the forward smash.
                var attacks = new[]
                {
                    Tuple.Create(Buttons.X, Vector2.Zero, "Attack_A"), Tuple.Create(Buttons.X, new Vector2(1, 0), "Attack_FTilt"),
                    Tuple.Create(Buttons.X, new Vector2(0, 1), "Attack_UTilt"), Tuple.Create(Buttons.X, new Vector2(0, -1), "Attack_DTilt"),
                    Tuple.Create(Buttons.Y, Vector2.Zero, "Attack_FSmash"), Tuple.Create(Buttons.Y, new Vector2(0, 1), "Attack_USmash"),
                    Tuple.Create(Buttons.Y, new Vector2(0, -1), "Attack_DSmash"),
                };
                foreach (var attack in attacks)
                {
                    // Sixty frames let the last attack end. The stick is held for one frame before
                    // Press, so the direction is already in place when the button arrives. The
                    // animation is read after Press's released frame.
                    f.Frames(60);
                    f.Pads.Hold(One, 0, attack.Item2);
                    f.Frames(1);
                    f.Press(One, attack.Item1, attack.Item2);
                    Assert.Equal(attack.Item3, Animation(0));
                }

                // Fighter One faces right; in the air the stick picks the aerial.
                var aerials = new[]
                {
                    Tuple.Create(Buttons.X, Vector2.Zero, "Attack_NAir"), Tuple.Create(Buttons.X, new Vector2(1, 0), "Attack_FAir"),
                    Tuple.Create(Buttons.Y, new Vector2(-1, 0), "Attack_BAir"), Tuple.Create(Buttons.X, new Vector2(0, 1), "Attack_UAir"),
                    Tuple.Create(Buttons.Y, new Vector2(0, -1), "Attack_DAir"),
                };
                foreach (var aerial in aerials)
                {
                    f.Frames(60);
                    // Facing is forced right each round, so a left stick counts as backwards and
                    // must give Attack_BAir. The A press starts a jump, and three frames put the
                    // fighter in the air before the stick and button arrive.
                    P(0).Right = true;
                    f.Press(One, Buttons.A);
                    f.Frames(3);
                    f.Pads.Hold(One, 0, aerial.Item2);
                    f.Frames(1);
                    f.Press(One, aerial.Item1, aerial.Item2);
                    Assert.Equal(aerial.Item3, Animation(0));
                }

                // Running fast on the ground, X is a dash attack.
                f.Frames(60);
                // Fifteen frames of full left stick build a run. X pressed with the stick still
                // left must then give the dash attack, not a tilt.
                f.Pads.Hold(One, 0, new Vector2(-1, 0));
                f.Frames(15);
                f.Press(One, Buttons.X, new Vector2(-1, 0));
                Assert.Equal("Attack_Dash", Animation(0));
            });
        }

        [Fact]
        public void A_hit_lands_once_knocks_back_turns_freezes_the_match_and_at_zero_health_launches()
        {
            f.Do(() =>
            {
                FaceOff();
                // Fighter Two faces right, away from fighter One on its left. After the jab it
                // must face left, toward its hitter.
                P(1).Right = true;
                // The jab takes 4 health (100 to 96), puts fighter Two in Hurt and starts rumble
                // on pad index 1. Health still reads 96 fifteen frames later, so one attack lands
                // only once.
                f.Press(One, Buttons.X);
                f.Frames(1);
                Assert.Equal(96, Health(1));
                Assert.Equal(PlayerState.Hurt, State(1));
                Assert.False(P(1).Right);
                Assert.True(GameFixture.Field<RumbleInfo[]>(MIRIZORumbleEngine.GetInstance(), "controllerRumble")[1].RumbleTimer > 0);
                f.Frames(15);
                Assert.Equal(96, Health(1));

                // A forward smash's 60 ms of hit lag hold every fighter still.
                f.Frames(40);
                // A fresh FaceOff restores full health. Y is held until health changes, giving up
                // after 60 frames. A forward smash takes 12, from 100 to 88.
                FaceOff();
                f.Pads.Hold(One, Buttons.Y, Vector2.Zero);
                int frames = 0;
                while (Health(1) == 100 && frames++ < 60) f.Frames(1);
                f.Pads.Release(One);
                Assert.Equal(88, Health(1));
                // While the hit lag runs, the fighter keeps its exact position for two frames.
                // Three frames later it has moved, with rightward speed, away from its hitter.
                Vector3 held = P(1).Position;
                Assert.True(HitLag > 0);
                f.Frames(2);
                Assert.Equal(held, P(1).Position);
                f.Frames(3);
                Assert.NotEqual(held, P(1).Position);
                Assert.True(P(1).Velocity.X > 0);

                // At zero health the next hit sends the fighter flying at full speed.
                f.Frames(60);
                FaceOff();
                // Health forced to 0 turns the next jab into a launch: state Flying, at a speed of
                // 25 checked to two decimal places.
                GameFixture.SetField(P(1), "health", 0);
                f.Press(One, Buttons.X);
                Assert.Equal(PlayerState.Flying, State(1));
                Assert.Equal(25, P(1).Velocity.Length(), 2);
            });
        }

        [Fact]
        public void A_fighter_out_of_bounds_dies_credits_its_last_hitter_and_respawns_invincible()
        {
            f.Do(() =>
            {
                FaceOff();
                // The jab makes fighter One the last hitter. Teleporting fighter Two far outside
                // the level a frame later costs it one life (3 to 2) and gives One a kill.
                f.Press(One, Buttons.X);
                f.Frames(1);
                P(1).Teleport(new Vector3(2000, 0, 0));
                f.Frames(1);
                Assert.Equal(2, P(1).Lives);
                Assert.Equal(1, P(0).Kills);
                Assert.True(P(1).DeathTimer > 0);

                // After 95 frames the death timer is back to 0 and fighter Two stands at the
                // second spawn X, compared to zero decimals. It is invincible, so a fresh jab
                // leaves health at 100.
                f.Frames(95);
                Assert.Equal(0, P(1).DeathTimer);
                Assert.Equal(f.Game.CurrentLevel.SpawnLocations[1].X, P(1).Position.X, 0);
                Assert.True(GameFixture.Field<int>(P(1), "invincibilityTimer") > 0);
                P(1).Teleport(P(0).Position + new Vector3(30, 0, 0));
                f.Press(One, Buttons.X);
                f.Frames(2);
                Assert.Equal(100, Health(1));

                // A hit more than 3 s old gives no credit; the last life stays out.
                f.Frames(100);
                // Press's two frames plus 195 more make 197 frames, about 3.15 s at 16 ms a frame,
                // before the last-life fall. One's kills therefore stay at 1.
                f.Press(One, Buttons.X);
                f.Frames(195);
                P(1).Lives = 1;
                P(1).Teleport(new Vector3(0, -2000, 0));
                // With no lives left, the death timer stays 0 and the fighter does not respawn.
                // Five frames later it is parked at X -9999.
                f.Frames(1);
                Assert.Equal(1, P(0).Kills);
                Assert.Equal(0, P(1).Lives);
                Assert.Equal(0, P(1).DeathTimer);
                f.Frames(5);
                Assert.Equal(-9999, P(1).Position.X);
            });
        }

        [Fact]
        public void The_camera_frames_the_living_fighters_within_the_level_bounds()
        {
            f.Do(() =>
            {
                // During the intro the fighters stay where they are put while the camera moves.
                Func<Vector3, Vector3, Vector3> frame = (a, b) =>
                {
                    // Each framing restarts through character select and PlayGame, without
                    // StartMatch's 100 frames. At 80 frames the intro is still holding the
                    // teleported fighters, below the 93 frames seen in the first fact, while the
                    // camera settles.
                    f.ToCharSelect(One, PlayerIndex.Two);
                    f.Game.PlayGame<Level_Arena>();
                    P(0).Teleport(a);
                    P(1).Teleport(b);
                    f.Frames(80);
                    return Game1.Camera.Position;
                };
                // Fighters 40 apart put the camera at their midpoint X of 20, at Y 75 (25 above
                // them) and at Z 265. Fighters 600 apart push Z out to 600. Far past the left
                // edge, near X -995 and Y 500, the camera stops at X -425 and Y 225. Near(2)
                // accepts any vector within 2 units.
                Vector3 camera = frame(new Vector3(0, 50, 0), new Vector3(40, 50, 0));
                Assert.Equal(new Vector3(20, 75, 265), camera, new Near(2));
                camera = frame(new Vector3(-300, 50, 0), new Vector3(300, 50, 0));
                Assert.Equal(new Vector3(0, 75, 600), camera, new Near(2));
                camera = frame(new Vector3(-1000, 500, 0), new Vector3(-990, 500, 0));
                Assert.Equal(new Vector3(-425, 225, 265), camera, new Near(2));
            });
        }

        [Fact]
        public void Each_level_animates_and_makes_its_particles()
        {
            f.Do(() =>
            {
                f.StartMatch<Level_Airplane>();
                Level level = f.Game.CurrentLevel;
                // The airplane level's rotations and escort position are sampled, and after 20
                // frames each must have changed and particles must be active. Arena is then
                // started fresh and must show active particles too.
                float propeller = GameFixture.Field<float>(level, "prop_Rot"), sky = GameFixture.Field<float>(level, "sky_Rot");
                Vector3 escort = GameFixture.Field<Vector3>(level, "bgPlane1Pos");
                f.Frames(20);
                Assert.True(GameFixture.Field<float>(level, "prop_Rot") > propeller);
                Assert.True(GameFixture.Field<float>(level, "sky_Rot") > sky);
                Assert.NotEqual(escort, GameFixture.Field<Vector3>(level, "bgPlane1Pos"));
                Assert.NotEmpty(ParticleFactory.GetActiveParticles());

                f.StartMatch<Level_Arena>();
                Assert.NotEmpty(ParticleFactory.GetActiveParticles());
            });
        }

        /// <summary>Reads one pixel of what the frame drew, before it is presented.</summary>
        class PixelProbe : DrawableGameComponent
        {
            /// <summary>
            /// at is a 1×1 rectangle. Draw refills the one-element buffer from the back buffer each
            /// time the component draws, so Pixel reports the latest frame's read.
            /// </summary>
            readonly Rectangle at;
            readonly Color[] pixel = new Color[1];
            public PixelProbe(Game game, int x, int y) : base(game) { at = new Rectangle(x, y, 1, 1); }
            public Color Pixel { get { return pixel[0]; } }
            public override void Draw(GameTime gameTime) { GraphicsDevice.GetBackBufferData(at, pixel, 0, 1); }
        }

        [Fact]
        public void The_health_bar_turns_from_green_to_yellow_to_red()
        {
            f.Do(() =>
            {
                f.StartMatch<Level_Arena>();
                // Fighter Two's bar starts 79 px into its HUD slot, at y 657.
                PixelProbe probe = new PixelProbe(f.Game, 128 + 256 + 79 + 4, 669);
                f.Game.Components.Add(probe);
                // Sets fighter Two's health and runs one frame, so the HUD is redrawn before the
                // probe's read is returned.
                Func<int, Color> bar = health =>
                {
                    GameFixture.SetField(P(1), "health", health);
                    f.Frames(1);
                    return probe.Pixel;
                };
                // The probe is removed in finally, so a failed colour check does not leave it
                // attached to the shared game.
                try
                {
                    // Green at 70, yellow from 69 down to 30, red at 29: the colour changes below
                    // 70 and again below 30.
                    Assert.Equal(new[] { Color.Green, Color.Yellow, Color.Yellow, Color.Red },
                        new[] { bar(70), bar(69), bar(30), bar(29) });
                }
                finally { f.Game.Components.Remove(probe); }
            });
        }
    }
}
