using Xunit;

public class HomeTests : GameTest
{
    [Fact]
    public void StartShowsTheTreeData()
    {
        StartGame();
        Assert.Single(Host("game/info"));
        Assert.Equal("25000", Player.Text("coinText"));
        Assert.Equal("12个", Player.Text("appleText"));
    }
}
