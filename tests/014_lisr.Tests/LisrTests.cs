using System;
using System.IO;
using System.Reflection;
using Xunit;

public class LisrTests
{
    // Runs lisr's Main over a WMI repository file holding two report server instances.
    static (int code, string output) Run(params string[] args)
    {
        string repo = Path.GetTempFileName();
        File.WriteAllLines(repo, new[] {
            @"root\Microsoft\SqlServer\ReportServer\RS_MSSQLSERVER\v13\Admin|MSReportServer_ConfigurationSetting|InstanceName=MSSQLSERVER;PathName=C:\RS13\rsreportserver.config",
            @"root\Microsoft\SqlServer\ReportServer\RS_SSRS\v11\Admin|MSReportServer_ConfigurationSetting|InstanceName=SSRS;PathName=C:\RS11\rsreportserver.config" });
        var saved = Console.Out;
        var output = new StringWriter();
        Environment.SetEnvironmentVariable("WMI_REPOSITORY", repo);
        Console.SetOut(output);
        try
        {
            var main = typeof(lisr.Program1).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            return ((int)main.Invoke(null, new object[] { args }), output.ToString());
        }
        finally { Console.SetOut(saved); File.Delete(repo); }
    }

    [Fact]
    public void ListsInstancesWithoutPrefix()
    {
        var (code, output) = Run();
        Assert.Equal(0, code);
        Assert.Equal(new[] { "MSSQLSERVER", "SSRS" }, output.Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries));
    }

    [Fact]
    public void PrintsPathOfNamedInstance()
    {
        var (code, output) = Run("ssrs");
        Assert.Equal((0, @"C:\RS11\rsreportserver.config"), (code, output.Trim()));
    }

    [Fact]
    public void MissingInstanceExitsOne()
    {
        Assert.Equal((1, ""), Run("NOPE"));
    }
}
