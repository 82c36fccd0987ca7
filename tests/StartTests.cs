/*
 * Checks that a fresh start, left to run, reaches the title scene with its title controller and
 * logo shown.
 */
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void SplashFadesInItsLogosThenOpensTheTitle()
        {
            using var game = new TestGame();
            var output = game.Until("imgTitleLog");
            Assert.Equal("scene_Title", SceneManager.GetActiveScene().name);
            Assert.Contains("TitleController", output);
        }
    }
}
