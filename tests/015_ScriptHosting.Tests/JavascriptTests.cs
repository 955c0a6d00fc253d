using System;
using System.Reflection;
using nsoftware.InScript;
using ScriptHosting;
using Xunit;

public class JavascriptTests
{
    // The component's licence check refuses, so the tests drive the engine host its constructor creates, which loads
    // NSILP_JavaScript.v8.dll from beside 015_ScriptHosting.dll.
    private readonly Javascript component = new Javascript();
    private JavaScriptEngineHost Host => (JavaScriptEngineHost)typeof(Javascript).GetField("obj", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(component);

    [Fact]
    public void VariableAndFunctionReachTheScript()
    {
        string arguments = null;
        component.OnFunction += (s, e) => { arguments = e.Name + " " + component.Parameters[0].Value + " " + component.Parameters[0].Type + " " + component.Parameters.Count; e.ReturnValue = "84"; };
        Host.AddVariable("x", "42");
        Host.AddFunction("twice");
        Assert.Equal("x=42 y=84", Host.Eval("var y = twice(x, 7); 'x=' + x + ' y=' + y"));
        Assert.Equal("twice 42 string 2", arguments);
        Assert.Equal("", Host.Eval("var z = 1;"));
    }

    [Fact]
    public void ScriptErrorRaisesOnError()
    {
        string error = null;
        component.OnError += (s, e) => error = e.ErrorCode + " " + e.Description;
        component.EvalFrame = "calc.js";
        Assert.Equal("", Host.Eval("var a = 1;\nthrow new Error('boom')"));
        Assert.Equal("1501 Error: boom (calc.js:2)", error);
    }

    [Fact]
    public void InterruptFromAFunctionDropsTheRest()
    {
        string error = null;
        component.OnError += (s, e) => error = e.Description;
        component.OnFunction += (s, e) => Host.Interrupt();
        Host.AddFunction("halt");
        Assert.Equal("", Host.Eval("halt(); after = 'ran'"));
        Assert.Equal("undefined", Host.Eval("typeof after"));
        Assert.Null(error);
    }

    [Fact]
    public void CloseEngineThenEvalLoadsANewEngine()
    {
        string error = null;
        component.OnError += (s, e) => error = e.Description;
        Host.AddVariable("x", "1");
        Host.CloseEngine();
        Assert.Equal("undefined", Host.Eval("typeof x"));
        Assert.Null(error);
    }

    [Fact]
    public void EngineFileMustExist()
    {
        EngineException e = Assert.Throws<EngineException>(() => Host.SetEngineFileName("missing/NSILP_JavaScript.v8.dll"));
        Assert.Equal("Could not find engine file missing/NSILP_JavaScript.v8.dll.", e.GetDescription());
    }
}
