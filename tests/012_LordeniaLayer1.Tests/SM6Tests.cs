using System;
using System.IO;
using Lordenia.Layer1;
using Xunit;

public class SM6Tests
{
    // A WMI repository with two IIS pools (and an object of another class), and a Windows directory
    // that holds the IIS worker process when withIis.
    static void MakeHost(bool withIis)
    {
        string windir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(Path.Combine(windir, "system32", "inetsrv"));
        string repo = Path.Combine(windir, "wmi.txt");
        File.WriteAllLines(repo, new[] {
            @"root\MicrosoftIISv2|IIsApplicationPoolSetting|Name=W3SVC/AppPools/DefaultAppPool",
            @"root\MicrosoftIISv2|IIsApplicationPoolSetting|Name=W3SVC/AppPools/Shop",
            @"root\MicrosoftIISv2|IIsWebServerSetting|Name=W3SVC/1" });
        Environment.SetEnvironmentVariable("WMI_REPOSITORY", repo);
        Environment.SetEnvironmentVariable("windir", windir);
        if (withIis)
        {
            // The code names it with backslashes: place it under that literal name and in a real folder tree.
            File.WriteAllText(windir + @"\system32\inetsrv\w3wp.exe", "");
            File.WriteAllText(Path.Combine(windir, "system32", "inetsrv", "w3wp.exe"), "");
        }
    }

    [Fact]
    public void ListsApplicationPools()
    {
        MakeHost(true);
        Assert.Equal(new[] { "DefaultAppPool", "Shop" }, SM6.GetApplicationPools());
    }

    [Fact]
    public void NoIisGivesEmptyList()
    {
        MakeHost(false);
        Assert.Empty(SM6.GetApplicationPools());
    }
}
