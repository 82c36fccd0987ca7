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
            var output = game.Run("wait 6", "screen");
            Assert.Equal("scene_Title", SceneManager.GetActiveScene().name);
            Assert.Contains("[scene] scene_Title", output);
            Assert.Contains("TitleController", output);
            Assert.Contains("imgTitleLog", output);
        }
    }
}
