using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using nsoftware.InScript;
using ScriptHosting;
using Xunit;

public class PowershellTests
{
    // The component's licence check refuses, so the tests drive the engine its constructor creates.
    private readonly Powershell component = new Powershell();
    private PowerShellEngine Engine => (PowerShellEngine)typeof(Powershell).GetField("obj", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(component);
    private static readonly string NL = Environment.NewLine;

    [Fact]
    public void VariableAndFunctionReachTheScript()
    {
        string name = null, arg = null, type = null;
        int count = 0;
        component.OnFunction += (s, e) => { name = e.Name; arg = component.Parameters[0].Value; type = component.Parameters[0].Type; count = component.Parameters.Count; e.ReturnValue = "84"; };
        Engine.SetVariable("x", "42");
        Engine.RegisterFunction("Double");
        string output = Engine.RunCommand("$y = Double $x 7\nWrite-Output \"x=$x y=$y\"");
        Assert.Equal("x=42 y=84" + NL, output);
        Assert.Equal(("Double", "42", "System.String", 2), (name, arg, type, count));
        Assert.Throws<NotSupportedException>(() => component.Parameters.Add(new Parameter()));
    }

    [Fact]
    public void ScriptErrorRaisesOnErrorAndGoesOn()
    {
        string error = null;
        component.OnError += (s, e) => error = e.ErrorCode + " " + e.Description;
        Assert.Equal("after" + NL, Engine.RunCommand("Write-Error 'disk full'; 'after'"));
        Assert.Equal("1501 disk full", error);
    }

    [Fact]
    public void ThrowFailsTheCommand()
    {
        ComponentException e = Assert.Throws<EngineException>(() => Engine.RunCommand("'before'\nthrow 'boom'"));
        Assert.Equal(1501, e.GetCode());
        Assert.Equal("System.Management.Automation.RuntimeException : boom", e.GetDescription());
    }

    [Fact]
    public void EvalFileRunsTheScriptFile()
    {
        string path = Path.Combine(Path.GetTempPath(), "015 it's.ps1");
        File.WriteAllText(path, "function greet { Write-Output \"hello $args\" }\ngreet 'file'");
        try { Assert.Equal("hello file" + NL, Engine.RunScriptFile(path)); }
        finally { File.Delete(path); }
        Assert.Equal(1502, Assert.Throws<EngineException>(() => Engine.RunScriptFile(path)).GetCode());
    }

    [Fact]
    public void InterruptFromAFunctionDropsTheRest()
    {
        component.OnFunction += (s, e) => Engine.Stop();
        Engine.RegisterFunction("halt");
        Assert.Equal("", Engine.RunCommand("halt; 'after'"));
    }

    [Fact]
    public void ConfigWritesAndReadsRunProfiles()
    {
        Assert.Equal("", Engine.Config("RunProfiles=true"));
        Assert.Equal("True", Engine.Config("RunProfiles"));
    }

    [Fact]
    public void ComponentRefusesWithoutLicence()
    {
        Assert.Throws<LicenseException>(() => component.Eval("1"));
        Assert.Throws<LicenseException>(() => new Powershell("any key"));
    }
}
