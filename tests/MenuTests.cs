/*
 * Steers the shared game's menus with pad presses and checks which state or overlay each press
 * leaves. The menus covered are the main menu with its How to Play and Options overlays, character
 * select, level select, pause and victory. Each fact runs inside f.Do on the game thread and
 * starts from ToMainMenu, ToCharSelect or StartMatch, which release the pads and turn trial mode
 * on. Selections are read from the menus' public indices; volumes come from Game1's static fields
 * and from the audio engine's private fields through reflection. Menu singletons keep their
 * selections between facts, so a fact that changes them steps them back before it ends.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Avatar_SSBM.Tests
{
    [Collection("Game")]
    public class MenuTests
    {
        /// <summary>
        /// Stick directions with +Y up. On these menus, one push moves the selection one step.
        /// </summary>
        static readonly Vector2 Up = new Vector2(0, 1), Down = new Vector2(0, -1), Left = new Vector2(-1, 0), Right = new Vector2(1, 0);
        const PlayerIndex One = PlayerIndex.One, Two = PlayerIndex.Two, Three = PlayerIndex.Three;
        readonly GameFixture f;
        public MenuTests(GameFixture fixture) { f = fixture; }

        GameState_MainMenu Menu { get { return GameState_MainMenu.GetInstance(f.Game); } }

        [Fact]
        public void Main_menu_entries_open_their_screens_and_exit_ends_the_program()
        {
            f.Do(() =>
            {
                f.ToMainMenu();
                // One Down from the entry ToMainMenu selects reaches How to Play. Each of the six
                // buttons must close the overlay. A reopens it every round because Press releases
                // for a frame between presses.
                f.Press(One, 0, Down);
                foreach (Buttons close in new[] { Buttons.A, Buttons.B, Buttons.X, Buttons.Y, Buttons.Back, Buttons.Start })
                {
                    f.Press(One, Buttons.A);
                    Assert.IsType<MiniGameState_HowToPlay>(Menu.CurrentMiniState);
                    f.Press(One, close);
                    Assert.Null(Menu.CurrentMiniState);
                }
                f.Press(One, 0, Down);
                f.Press(One, Buttons.A);
                Assert.IsType<MiniGameState_Options>(Menu.CurrentMiniState);
                f.Press(One, Buttons.B);

                bool exiting = false;
                // Cancelling the exit keeps the one shared game running for later facts. The
                // handler is detached right after the press.
                EventHandler<ExitingEventArgs> onExiting = (sender, e) => { exiting = true; e.Cancel = true; };
                f.Game.Exiting += onExiting;
                f.Press(One, 0, Down);
                f.Press(One, Buttons.A);
                f.Game.Exiting -= onExiting;
                Assert.True(exiting);

                // Three Ups from Exit reach the entry that opens character select.
                f.Press(One, 0, Up);
                f.Press(One, 0, Up);
                f.Press(One, 0, Up);
                f.Press(One, Buttons.A);
                Assert.IsType<GameState_CharSelect>(f.Game.CurrentState);
            });
        }

        [Fact]
        public void Main_menu_selection_stops_at_buy_in_the_trial_and_at_start_in_the_full_game()
        {
            f.Do(() =>
            {
                f.ToMainMenu();
                // Pad Two drives the menu too, by stick or D-pad. In the trial the selection stops
                // at 0 going up and at 4 going down, so three Ups and six Downs land on those two
                // ends.
                for (int i = 0; i < 3; i++) f.Press(Two, 0, Up);
                Assert.Equal(0, Menu.ItemSelected);
                for (int i = 0; i < 6; i++) f.Press(Two, Buttons.DPadDown);
                Assert.Equal(4, Menu.ItemSelected);

                for (int i = 0; i < 5; i++) f.Press(Two, 0, Up);
                // Leaving trial mode while item 0 is selected moves the selection to 1 within one
                // frame. Up then stays at 1, so item 0 is reachable only in the trial.
                Guide.SimulateTrialMode = false;
                f.Frames(1);
                Assert.Equal(1, Menu.ItemSelected);
                f.Press(Two, 0, Up);
                Assert.Equal(1, Menu.ItemSelected);
            });
        }

        [Fact]
        public void A_held_button_or_stick_fires_once()
        {
            f.Do(() =>
            {
                f.ToMainMenu();
                // Ten frames of held stick move the selection one step only, onto item 2.
                f.Press(One, 0, Down, frames: 10);
                Assert.Equal(2, Menu.ItemSelected);
                // Held on, the A that opens the overlay does not close it.
                f.Press(One, Buttons.A, frames: 10);
                Assert.IsType<MiniGameState_HowToPlay>(Menu.CurrentMiniState);
                // B closes the overlay, so the next fact starts on the bare menu.
                f.Press(One, Buttons.B);
            });
        }

        [Fact]
        public void Options_step_the_volumes_and_close()
        {
            f.Do(() =>
            {
                f.ToMainMenu();
                // Two Downs from the opening entry reach Options.
                f.Press(One, 0, Down);
                f.Press(One, 0, Down);
                f.Press(One, Buttons.A);
                Assert.IsType<MiniGameState_Options>(Menu.CurrentMiniState);

                MIRIZOAudioEngine audio = MIRIZOAudioEngine.GetInstance();
                // Reads the first value of the named audio category's private _volume array. The
                // checks expect it to equal the volume step times 0.1.
                Func<string, float> volume = name => GameFixture.Field<float[]>(
                    GameFixture.Field<Microsoft.Xna.Framework.Audio.AudioEngine>(audio, "engine").GetCategory(name), "_volume")[0];
                // Baselines come from Game1's static steps, so the checks work from whatever value
                // earlier facts left.
                int sfx = Game1.SFXVolume, music = Game1.MusicVolume;

                // The rows stop at 0 and 2.
                f.Press(One, 0, Up);
                // The SFX cue pool is copied before the change, so a new "impact" cue can be told
                // apart from cues already in it. Lowering the SFX volume must play one.
                var pool = GameFixture.Field<System.Collections.Generic.List<Microsoft.Xna.Framework.Audio.Cue>>(audio, "sfxBank");
                var before = pool.ToArray();
                // Left lowers the SFX step by one, for example from 7 to 6, and the Default
                // category to 0.6. Right then restores the step.
                f.Press(One, 0, Left);
                Assert.Equal(sfx - 1, Game1.SFXVolume);
                Assert.Equal((sfx - 1) * 0.1f, volume("Default"), 3);
                Assert.Contains(pool, cue => cue.Name == "impact" && System.Array.IndexOf(before, cue) < 0);
                f.Press(One, 0, Right);
                Assert.Equal(sfx, Game1.SFXVolume);

                // On the music row, Left and Right change only the music step and the Music
                // category. The SFX step is left as it was.
                f.Press(One, 0, Down);
                f.Press(One, 0, Left);
                Assert.Equal(music - 1, Game1.MusicVolume);
                Assert.Equal((music - 1) * 0.1f, volume("Music"), 3);
                f.Press(One, 0, Right);
                Assert.Equal(music, Game1.MusicVolume);
                Assert.Equal(sfx, Game1.SFXVolume);

                // A on a volume row does nothing; on row 2 it closes, as B and Back do anywhere.
                f.Press(One, Buttons.A);
                Assert.NotNull(Menu.CurrentMiniState);
                // From row 1, the first Down reaches row 2 and the second is held there by the
                // limit. A then closes the overlay.
                f.Press(One, 0, Down);
                f.Press(One, 0, Down);
                f.Press(One, Buttons.A);
                Assert.Null(Menu.CurrentMiniState);
                // The main menu is still on Options, so A reopens the overlay each round before B
                // or Back closes it.
                foreach (Buttons close in new[] { Buttons.B, Buttons.Back })
                {
                    f.Press(One, Buttons.A);
                    Assert.NotNull(Menu.CurrentMiniState);
                    f.Press(One, close);
                    Assert.Null(Menu.CurrentMiniState);
                }
            });
        }

        [Fact]
        public void Character_select_joins_changes_and_removes_fighters()
        {
            f.Do(() =>
            {
                // Pad One's A on the main menu only enters character select. Pad Two's A joins and
                // fills slot 1, leaving slot 0 empty, so slots follow pad indices.
                f.ToCharSelect(Two);
                GameState_CharSelect select = GameState_CharSelect.GetInstance(f.Game);
                Player_Avatar fighter = Assert.IsType<Player_Avatar>(f.Game.PlayerList[1]);
                Assert.Equal(Two, fighter.ControllerIndex);
                Assert.NotNull(fighter.AvatarModel);
                Assert.Null(f.Game.PlayerList[0]);

                // Once joined, both A and X swap the fighter's model for a different object.
                foreach (Buttons change in new[] { Buttons.A, Buttons.X })
                {
                    object avatar = fighter.AvatarModel;
                    f.Press(Two, change);
                    Assert.NotNull(fighter.AvatarModel);
                    Assert.NotSame(avatar, fighter.AvatarModel);
                }

                // One fighter can't start; two can.
                f.Press(Two, Buttons.Start);
                Assert.Null(select.CurrentMiniState);
                // Pad Three's join fills slot 2 and makes two fighters, so pad Two's Start now
                // opens level select. Back closes it again.
                f.Press(Three, Buttons.A);
                Assert.NotNull(f.Game.PlayerList[2]);
                f.Press(Two, Buttons.Start);
                Assert.IsType<MiniGameState_LevelSelect>(select.CurrentMiniState);
                f.Press(Two, Buttons.Back);
                Assert.Null(select.CurrentMiniState);

                // B on a joined pad removes only that fighter. B on pad One, which never joined,
                // leaves for the main menu and empties every slot.
                f.Press(Three, Buttons.B);
                Assert.Null(f.Game.PlayerList[2]);
                Assert.Same(fighter, f.Game.PlayerList[1]);
                f.Press(One, Buttons.B);
                Assert.IsType<GameState_MainMenu>(f.Game.CurrentState);
                Assert.All(f.Game.PlayerList, Assert.Null);
            });
        }

        [Fact]
        public void Level_select_in_the_trial_changes_nothing_and_starts_with_the_trial_settings()
        {
            f.Do(() =>
            {
                f.ToCharSelect(One, Two);
                // Start opens the level-select singleton as character select's overlay.
                f.Press(One, Buttons.Start);
                MiniGameState_LevelSelect levels = MiniGameState_LevelSelect.GetInstance(f.Game);
                Assert.Same(levels, GameState_CharSelect.GetInstance(f.Game).CurrentMiniState);
                int level = levels.LevelSelected;

                // In the trial, Right leaves the level unchanged and trialAlpha reads 160. Left on
                // the lives row changes nothing either.
                f.Press(One, 0, Right);
                Assert.Equal(level, levels.LevelSelected);
                Assert.Equal(160, GameFixture.Field<int>(levels, "trialAlpha"));
                int lives = levels.LivesOptionSelected;
                f.Press(One, 0, Down);
                f.Press(One, 0, Left);
                Assert.Equal(lives, levels.LivesOptionSelected);

                // Gravity is zeroed first, so the check after the start proves that starting the
                // match wrote the trial gravity.
                Game1.Gravity = Vector3.Zero;
                f.Press(Two, Buttons.Start);
                Assert.IsType<GameState_Playing>(f.Game.CurrentState);
                // LevelSelected indexes the level types in the order Arena, Airplane, City.
                Assert.IsType(new[] { typeof(Level_Arena), typeof(Level_Airplane), typeof(Level_City) }[level], f.Game.CurrentLevel);
                Assert.Equal(3, GameState_Playing.GetInstance(f.Game).Lives);
                Assert.Equal(100, GameState_Playing.GetInstance(f.Game).Health);
                Assert.Equal(new Vector3(0, -3.14f, 0), Game1.Gravity);
                Assert.Equal(3, f.Game.PlayerList[0].Lives);
            });
        }

        [Fact]
        public void Level_select_in_the_full_game_sets_level_lives_health_and_gravity()
        {
            f.Do(() =>
            {
                f.ToCharSelect(One, Two);
                // Set after ToCharSelect, because ToCharSelect turns the trial back on.
                Guide.SimulateTrialMode = false;
                f.Press(One, Buttons.Start);
                MiniGameState_LevelSelect levels = MiniGameState_LevelSelect.GetInstance(f.Game);
                // Three Lefts end on level 0, and the rows below are lives, health and gravity.
                // Nine Rights on lives end at index 8, five Lefts on health at 0, and five Rights
                // on gravity at 4. ItemSelected 3 marks the gravity row.
                for (int i = 0; i < 3; i++) f.Press(One, 0, Left);
                f.Press(One, 0, Down);
                for (int i = 0; i < 9; i++) f.Press(One, 0, Right);
                f.Press(One, 0, Down);
                for (int i = 0; i < 5; i++) f.Press(One, 0, Left);
                f.Press(One, 0, Down);
                for (int i = 0; i < 5; i++) f.Press(One, 0, Right);
                Assert.Equal(new[] { 3, 0, 8, 0, 4 }, new[] { levels.ItemSelected, levels.LevelSelected,
                    levels.LivesOptionSelected, levels.HealthOptionSelected, levels.GravityOptionSelected });

                // Pad Two's A starts the match. Lives index 8 gives 25 lives, health index 0 gives
                // 50 and gravity index 4 gives -2.14, and the fighters receive those lives.
                f.Press(Two, Buttons.A);
                Assert.IsType<Level_Arena>(f.Game.CurrentLevel);
                Assert.Equal(25, GameState_Playing.GetInstance(f.Game).Lives);
                Assert.Equal(50, GameState_Playing.GetInstance(f.Game).Health);
                Assert.Equal(new Vector3(0, -2.14f, 0), Game1.Gravity);
                Assert.Equal(25, f.Game.PlayerList[1].Lives);

                // Back to the trial's values for the other tests.
                f.ToCharSelect(One, Two);
                Guide.SimulateTrialMode = false;
                f.Press(One, Buttons.Start);
                // The indices persist in the level-select singleton, so they are stepped back from
                // 0, 8, 0, 4 to 1, 2, 1, 2. That takes one Right, six Lefts, one Right and two
                // Lefts. B then closes the overlay without starting a match.
                f.Press(One, 0, Right);
                f.Press(One, 0, Down);
                for (int i = 0; i < 6; i++) f.Press(One, 0, Left);
                f.Press(One, 0, Down);
                f.Press(One, 0, Right);
                f.Press(One, 0, Down);
                f.Press(One, 0, Left);
                f.Press(One, 0, Left);
                f.Press(One, Buttons.B);
                Assert.Null(GameState_CharSelect.GetInstance(f.Game).CurrentMiniState);
                Assert.Equal(new[] { 1, 2, 1, 2 }, new[] { levels.LevelSelected, levels.LivesOptionSelected,
                    levels.HealthOptionSelected, levels.GravityOptionSelected });
                // ToMainMenu turns the trial back on for the facts that follow.
                f.ToMainMenu();
            });
        }

        [Fact]
        public void Pause_freezes_the_match_start_resumes_and_back_leaves()
        {
            f.Do(() =>
            {
                f.StartMatch<Level_Arena>();
                GameState_Playing playing = GameState_Playing.GetInstance(f.Game);
                // Start from pad One pauses the match. Twenty frames of pad Two's stick must leave
                // fighter Two exactly where it was.
                f.Press(One, Buttons.Start);
                Assert.IsType<MiniGameState_Pause>(playing.CurrentMiniState);
                Vector3 position = f.Game.PlayerList[1].Position;
                f.Press(Two, 0, Right, frames: 20);
                Assert.Equal(position, f.Game.PlayerList[1].Position);

                // Start from pad Two also resumes, and the same stick then moves the fighter
                // right.
                f.Press(Two, Buttons.Start);
                Assert.Null(playing.CurrentMiniState);
                f.Press(Two, 0, Right, frames: 20);
                Assert.True(f.Game.PlayerList[1].Position.X > position.X);

                // Back while paused leaves the match for character select.
                f.Press(One, Buttons.Start);
                f.Press(One, Buttons.Back);
                Assert.IsType<GameState_CharSelect>(f.Game.CurrentState);
            });
        }

        [Fact]
        public void Victory_follows_the_last_fighter_standing_and_returns_to_character_select()
        {
            f.Do(() =>
            {
                f.StartMatch<Level_City>();
                // Fighter One loses its last life in a long fall. Two frames later the outro timer
                // runs, and 100 more frames hand over to the victory screen with pad Two as the
                // winner.
                f.Game.PlayerList[0].Lives = 1;
                f.Game.PlayerList[0].Teleport(new Vector3(0, -5000, 0));
                f.Frames(2);
                Assert.Equal(0, f.Game.PlayerList[0].Lives);
                Assert.True(GameFixture.Field<int>(GameState_Playing.GetInstance(f.Game), "outroTimer") > 0);
                f.Frames(100);

                Assert.IsType<GameState_Victory>(f.Game.CurrentState);
                // winningPlayer is a static field, so it is read from the type, not from an
                // instance.
                Assert.Equal(Two, GameFixture.Field<PlayerIndex>(typeof(GameState_Victory), "winningPlayer"));
                // The winner stands 75 higher.
                Assert.Equal(-80, ((Player_Avatar)f.Game.PlayerList[0]).AvatarModel.World.Translation.Y, 3);
                Assert.Equal(-5, ((Player_Avatar)f.Game.PlayerList[1]).AvatarModel.World.Translation.Y, 3);

                // A from pad Three, which has no fighter, still leaves victory for character
                // select.
                f.Press(Three, Buttons.A);
                Assert.IsType<GameState_CharSelect>(f.Game.CurrentState);
            });
        }
    }
}
