/*
 * Walks one gamer flow in order inside a single f.Do, each step starting from the state the last
 * left. With no one signed in, the main menu's buy choice shows a timed message. At character
 * select a gamer signs in, and a gamer's own avatar and picture are checked at character select
 * and in a match. Back at the menu the same buy choice shows no message. Sign-ins are never
 * undone, so later tests see them.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Avatar_SSBM.Tests
{
    [Collection("Game")]
    public class SignInTests
    {
        const PlayerIndex One = PlayerIndex.One, Two = PlayerIndex.Two, Three = PlayerIndex.Three;
        readonly GameFixture f;
        public SignInTests(GameFixture fixture) { f = fixture; }

        /// <summary>
        /// Gets the avatar of the gamer signed in on pad through the Begin/End pair; the End call
        /// waits for the result.
        /// </summary>
        static AvatarDescription GamersAvatar(PlayerIndex pad)
        {
            return AvatarDescription.EndGetFromGamer(AvatarDescription.BeginGetFromGamer(Gamer.SignedInGamers[pad], null, null));
        }

        // The only test that signs in: nothing signs out again.
        [Fact]
        public void Buying_needs_a_gamer_and_signed_in_gamers_bring_their_avatar_and_picture()
        {
            f.Do(() =>
            {
                f.ToMainMenu();
                GameState_MainMenu menu = GameState_MainMenu.GetInstance(f.Game);
                Assert.Null(Gamer.SignedInGamers[One]);
                // A stick press and A with no gamer signed in bring up the can't-buy message at
                // full alpha, 255.
                f.Press(One, 0, new Vector2(0, 1));
                f.Press(One, Buttons.A);
                Assert.Equal(255, GameFixture.Field<int>(menu, "cantBuyAlpha"));
                // The message holds at 255 for 123 more frames and reads 0 after 33 more.
                f.Frames(123);
                Assert.Equal(255, GameFixture.Field<int>(menu, "cantBuyAlpha"));
                f.Frames(33);
                Assert.Equal(0, GameFixture.Field<int>(menu, "cantBuyAlpha"));

                // Before the sign-in a fighter gets a random avatar and no picture.
                f.ToCharSelect(One);
                Player_Avatar random = (Player_Avatar)f.Game.PlayerList[0];
                // Y on pad three signs a gamer in, and the test expects one on pad four, while
                // player one keeps its random avatar.
                f.Press(Three, Buttons.Y);
                Assert.NotNull(Gamer.SignedInGamers[PlayerIndex.Four]);
                Assert.NotSame(GamersAvatar(One), GameFixture.Field<AvatarDescription>(random, "avatarDescription"));

                // A on pad two uses that gamer's own avatar, X swaps it for another, and A brings
                // the gamer's back.
                f.Press(Two, Buttons.A);
                Player_Avatar gamer = (Player_Avatar)f.Game.PlayerList[1];
                Assert.Same(GamersAvatar(Two), GameFixture.Field<AvatarDescription>(gamer, "avatarDescription"));
                f.Press(Two, Buttons.X);
                Assert.NotSame(GamersAvatar(Two), GameFixture.Field<AvatarDescription>(gamer, "avatarDescription"));
                f.Press(Two, Buttons.A);
                Assert.Same(GamersAvatar(Two), GameFixture.Field<AvatarDescription>(gamer, "avatarDescription"));

                // In the match the HUD shows the gamer's picture.
                f.Game.PlayGame<Level_Arena>();
                // One frame into an arena match, the player's PlayerPic holds a picture 64 pixels
                // wide.
                f.Frames(1);
                Texture2D picture = GameFixture.Field<Texture2D>(gamer, "PlayerPic");
                Assert.NotNull(picture);
                Assert.Equal(64, picture.Width);

                // A signed-in gamer is sent to the marketplace: no message, and still a trial.
                f.ToMainMenu();
                f.Press(One, 0, new Vector2(0, 1));
                f.Press(One, Buttons.A);
                // With a gamer signed in, the same input shows no message, the game stays in trial
                // mode and the selection reads 0.
                Assert.Equal(0, GameFixture.Field<int>(menu, "cantBuyAlpha"));
                Assert.True(Guide.IsTrialMode);
                Assert.Equal(0, menu.ItemSelected);
            });
        }
    }
}
