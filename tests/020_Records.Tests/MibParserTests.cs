using System.Collections.Generic;
using System.IO;
using Records;
using Xunit;

// Drives MibParser, the engine MibBrowser builds, on a small MIB file written here; the test is its listener.
public class MibParserTests : MibListener {
  const string Mib = @"TEST-MIB DEFINITIONS ::= BEGIN
testRoot OBJECT IDENTIFIER ::= { iso 3 6 1 4 1 99999 }
testName OBJECT-TYPE
    SYNTAX OCTET STRING
    ACCESS read-only
    STATUS mandatory
    DESCRIPTION ""Name of the test device.""
    ::= { testRoot 1 }
testCount OBJECT-TYPE
    SYNTAX INTEGER
    ACCESS read-write
    STATUS mandatory
    DESCRIPTION ""A counter.""
    ::= { testRoot 2 }
END
";
  readonly List<string> nodes = new List<string>();
  readonly List<string> errors = new List<string>();
  readonly List<int> syntaxes = new List<int>();

  void MibListener.FireError(int code, string description) { errors.Add(code + " " + description); }
  void MibListener.FireImportSymbols(string symbols, string moduleName) { }
  void MibListener.FireMibNode(string label, string oid, int type, string typeString, int syntax, string syntaxString, int access, string index, string parent, string description, string module, string file) {
    nodes.Add(label + " " + oid + " " + syntaxString + " " + description + " " + module);
    syntaxes.Add(syntax);
  }
  void MibListener.FireTrapNode(string name, int specific, string enterprise, string variables, string description, string references, string module, string file) { }

  [Fact]
  public void LoadsAMibAndReportsItsNodes() {
    string path = Path.Combine(Path.GetTempPath(), "TEST-MIB-" + System.Guid.NewGuid() + ".mib");
    File.WriteAllText(path, Mib);
    try {
      var parser = new MibParser(this, new object());
      parser.Load(path);
      parser.SelectNode("testCount");
      Assert.Equal("1.3.6.1.4.1.99999.2", parser.GetCurrentOid());
      parser.SelectNode("testRoot");
      parser.ReportChildren();
      Assert.Equal(new[] { "testName 1.3.6.1.4.1.99999.1 OCTET STRING Name of the test device. TEST-MIB", "testCount 1.3.6.1.4.1.99999.2 INTEGER A counter. TEST-MIB" }, nodes);
      Assert.Empty(errors);
    } finally { File.Delete(path); }
  }

  [Fact]
  public void ATextualConventionWithoutConstraintLeavesTheNextDefinition() {
    string path = Path.Combine(Path.GetTempPath(), "TC-MIB-" + System.Guid.NewGuid() + ".mib");
    File.WriteAllText(path, @"TC-MIB DEFINITIONS ::= BEGIN
TestString ::= TEXTUAL-CONVENTION
    STATUS current
    DESCRIPTION ""A string.""
    SYNTAX OCTET STRING
TestNumber ::= INTEGER
tcRoot OBJECT IDENTIFIER ::= { iso 3 6 1 4 1 99998 }
tcCount OBJECT-TYPE
    SYNTAX TestNumber
    ACCESS read-only
    STATUS mandatory
    DESCRIPTION ""Count.""
    ::= { tcRoot 1 }
END
");
    try {
      var parser = new MibParser(this, new object());
      parser.Load(path);
      parser.SelectNode("tcRoot");
      parser.ReportChildren();
      Assert.Equal(new[] { "tcCount 1.3.6.1.4.1.99998.1 TestNumber Count. TC-MIB" }, nodes);
      Assert.Equal(new[] { 2 }, syntaxes);
    } finally { File.Delete(path); }
  }

  [Fact]
  public void ATruncatedModuleEndsWithAnError() {
    var parser = new MibParser(this, new object());
    var load = System.Threading.Tasks.Task.Run(() => Assert.ThrowsAny<SnmpException>(() => parser.Load("CUT-MIB DEFINITIONS ::= BEGIN\nCutType ::= INTEGER (0..\n")));
    Assert.True(load.Wait(10000));
  }

  [Fact]
  public void TheComponentRefusesWithoutALicence() {
    Assert.Throws<System.ComponentModel.LicenseException>(() => new nsoftware.DraviNix.MibBrowser());
    Assert.Equal(9999, Assert.Throws<EngineException>(() => new nsoftware.DraviNix.MibBrowser("any key")).M());
  }

  [Fact]
  public void RejectsTextThatIsNoMib() {
    var parser = new MibParser(this, new object());
    var ex = Assert.ThrowsAny<SnmpException>(() => parser.Load("NOT-A-MIB nothing here"));
    Assert.Equal(1002, ex.M());
    Assert.StartsWith("Could not load mib.", ex.s());
  }
}
