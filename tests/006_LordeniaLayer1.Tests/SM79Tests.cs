using System;
using System.IO;
using Lordenia.Layer1;
using Xunit;

public class SM79Tests
{
    [Fact]
    public void ListsApplicationPools()
    {
        string config = Path.GetTempFileName();
        File.WriteAllText(config, "<configuration><system.applicationHost><applicationPools><add name=\"DefaultAppPool\" /><add name=\"Shop\" /></applicationPools></system.applicationHost></configuration>");
        Environment.SetEnvironmentVariable("IIS_APPLICATIONHOST_CONFIG", config);
        Assert.Equal(new[] { "DefaultAppPool", "Shop" }, SM79.GetApplicationPools());
    }

    [Fact]
    public void UnreadableConfigurationGivesEmptyList()
    {
        Environment.SetEnvironmentVariable("IIS_APPLICATIONHOST_CONFIG", Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
        Assert.Empty(SM79.GetApplicationPools());
    }
}
