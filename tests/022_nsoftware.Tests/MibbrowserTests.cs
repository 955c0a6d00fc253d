using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using nsoftware.IPWorksSSNMP;
using Xunit;

public class MibbrowserTests
{
    const string Mib = @"TEST-MIB DEFINITIONS ::= BEGIN

org         OBJECT IDENTIFIER ::= { iso 3 }
dod         OBJECT IDENTIFIER ::= { org 6 }
internet    OBJECT IDENTIFIER ::= { dod 1 }
private     OBJECT IDENTIFIER ::= { internet 4 }
enterprises OBJECT IDENTIFIER ::= { private 1 }
testRoot OBJECT IDENTIFIER ::= { enterprises 99999 }

testName OBJECT-TYPE
    SYNTAX      OCTET STRING
    MAX-ACCESS  read-only
    STATUS      current
    DESCRIPTION ""Name of the test device.""
    ::= { testRoot 1 }

testCount OBJECT-TYPE
    SYNTAX      INTEGER
    MAX-ACCESS  read-write
    STATUS      current
    DESCRIPTION ""A counter.""
    ::= { testRoot 2 }

END
";

    static readonly string MibPath = WriteMib();

    static string WriteMib()
    {
        string path = Path.Combine(Path.GetTempPath(), "TEST-MIB-" + Guid.NewGuid().ToString("N") + ".mib");
        File.WriteAllText(path, Mib);
        return path;
    }

    static MibParsing.MibLoader EngineOf(Mibbrowser browser)
    {
        return (MibParsing.MibLoader)typeof(Mibbrowser).GetField("obj", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(browser);
    }

    [Fact]
    public void EngineLoadsMibAndListsItsNodesThroughTheComponent()
    {
        var browser = new Mibbrowser();
        var nodes = new List<string>();
        browser.OnMibNode += (s, e) => nodes.Add(e.NodeLabel + "=" + e.NodeOid + " " + e.NodeModuleName);
        var engine = EngineOf(browser);
        engine.LoadMib(MibPath);
        engine.SelectNode("testRoot");
        engine.ReportNodes();
        Assert.Contains(nodes, n => n.StartsWith("testName=1.3.6.1.4.1.99999.1"));
        Assert.Contains(nodes, n => n.StartsWith("testCount=1.3.6.1.4.1.99999.2"));
    }

    [Fact]
    public void ComponentRefusesWithoutLicence()
    {
        var browser = new Mibbrowser();
        Assert.ThrowsAny<Exception>(() => browser.LoadMib(MibPath));
    }

    [Fact]
    public void UnknownNodeIsAnError()
    {
        var engine = EngineOf(new Mibbrowser());
        engine.LoadMib(MibPath);
        var ex = Assert.ThrowsAny<Exception>(() => engine.SelectNode("noSuchNode"));
        Assert.Equal(1003, ((MibParsing.SnmpException)ex).GetErrorCode());
    }
    static string WriteText(string text)
    {
        string path = Path.Combine(Path.GetTempPath(), "TEST-MIB-" + Guid.NewGuid().ToString("N") + ".mib");
        File.WriteAllText(path, text);
        return path;
    }

    [Fact]
    public void MibEndingInsideIndexListIsAnError()
    {
        string path = WriteText(Mib.Substring(0, Mib.IndexOf("testCount OBJECT-TYPE")) +
            "testEntry OBJECT-TYPE\n    SYNTAX      TestEntry\n    MAX-ACCESS  not-accessible\n    STATUS      current\n    DESCRIPTION \"\"\n    INDEX { testName\n");
        var engine = EngineOf(new Mibbrowser());
        var load = System.Threading.Tasks.Task.Run(() => engine.LoadMib(path));
        Assert.True(System.Threading.Tasks.Task.WhenAny(load, System.Threading.Tasks.Task.Delay(10000)).Result == load, "load did not end");
        Assert.Equal(1002, ((MibParsing.SnmpException)load.Exception.InnerException).GetErrorCode());
    }

    [Fact]
    public void SecondModuleInOneFileKeepsItsName()
    {
        string path = WriteText(Mib + "\nSECOND-MIB DEFINITIONS ::= BEGIN\nsecondRoot OBJECT IDENTIFIER ::= { enterprises 99998 }\nEND\n");
        var browser = new Mibbrowser();
        var nodes = new List<string>();
        browser.OnMibNode += (s, e) => nodes.Add(e.NodeLabel + " " + e.NodeModuleName);
        var engine = EngineOf(browser);
        engine.LoadMib(path);
        engine.SelectNode("enterprises");
        engine.ReportNodes();
        Assert.Contains("secondRoot SECOND-MIB", nodes);
    }

    [Fact]
    public void UnplacedNodeKeepsSameNamedNodeOfLaterMib()
    {
        var engine = EngineOf(new Mibbrowser());
        engine.LoadMib(WriteText("OTHER-MIB DEFINITIONS ::= BEGIN\ntestRoot OBJECT IDENTIFIER ::= { unknownParent 7 }\nEND\n"));
        engine.LoadMib(MibPath);
        engine.SelectNode("testRoot");
    }
}
