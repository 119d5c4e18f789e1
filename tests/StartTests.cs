/*
 * Checks the fixture's start-up record: the game began on the splash and reached the main menu
 * after the expected number of 16 ms updates.
 */
using Xunit;

namespace Avatar_SSBM.Tests
{
    [Collection("Game")]
    public class StartTests
    {
        readonly GameFixture f;
        public StartTests(GameFixture fixture) { f = fixture; }

        [Fact]
        public void Splash_hands_over_to_the_main_menu_after_2_25_seconds()
        {
            Assert.True(f.StartedOnSplash);
            // 16 ms an update: the 141st reaches 2250 ms, 140 after the first.
            Assert.Equal(140, f.SplashFrames);
            f.Do(() => Assert.IsType<GameState_MainMenu>(f.Game.CurrentState));
        }
    }
}
