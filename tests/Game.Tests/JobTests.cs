using Xunit;

public class JobTests
{
    [Fact]
    public void StartUpReachesTheFirstLevel()
    {
        string output = HostRun.Play("wait 3;screen");
        Assert.Contains("scene GameScene", output);
    }
}
