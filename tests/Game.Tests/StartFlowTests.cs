using UnityEngine;
using Xunit;

public class StartFlowTests
{
    [Fact]
    public void GameStartShowsTheStartScreenWithItsStartAndFacebookButtons()
    {
        using (new GameRun())
        {
            Player.RunFrames(2);

            Assert.True(UIMainController.Instance.GetWindow("StartScreen").IsWindowVisible());
            Assert.True(SceneLoader.Instance.StartButton.activeSelf);
            Assert.True(SceneLoader.Instance.FacebookButton.activeSelf);
            Assert.False(SceneLoader.Instance.Loading.activeSelf);
        }
    }
}
