using System;
using System.IO;
using Lordenia.Layer1;
using Xunit;

public class SMTests
{
    // A Windows directory whose system32\inetsrv holds the IIS management library, and an
    // applicationHost.config with two pools.
    static string MakeWindir(bool withLibrary)
    {
        string windir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(windir);
        string config = Path.Combine(windir, "applicationHost.config");
        File.WriteAllText(config, "<configuration><system.applicationHost><applicationPools><add name=\"DefaultAppPool\" /><add name=\"Shop\" /></applicationPools></system.applicationHost></configuration>");
        Environment.SetEnvironmentVariable("IIS_APPLICATIONHOST_CONFIG", config);
        Environment.SetEnvironmentVariable("windir", windir);
        if (withLibrary)
        {
            // The code names it with backslashes: place it under that literal name and in a real folder tree.
            string library = typeof(Microsoft.Web.Administration.ServerManager).Assembly.Location;
            Directory.CreateDirectory(Path.Combine(windir, "system32", "inetsrv"));
            File.Copy(library, windir + @"\system32\inetsrv\Microsoft.Web.Administration.dll", true);
            File.Copy(library, Path.Combine(windir, "system32", "inetsrv", "Microsoft.Web.Administration.dll"), true);
        }
        return windir;
    }

    [Fact]
    public void ListsApplicationPools()
    {
        MakeWindir(true);
        Assert.Equal(new[] { "DefaultAppPool", "Shop" }, SM.GetApplicationPools());
    }

    [Fact]
    public void NoManagementLibraryGivesEmptyList()
    {
        MakeWindir(false);
        Assert.Empty(SM.GetApplicationPools());
    }
}
