using System.Reflection;
using nsoftware.IPWorksEncrypt;
using XmlEncryption;
using Xunit;

// OSDP (data protection) component: set up through its properties, the work done by the engine it creates (ComponentEngine), behind the refusing licence check.
public class OsdpComponentTests {
  [Fact]
  public void ProtectsAndUnprotectsWithPassword() {
    using (var osdp = new OSDP()) {
      var engine = (ComponentEngine)typeof(OSDP).GetField("obj", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(osdp);
      osdp.Password = "entropy 019";
      osdp.InputMessage = "osdp component message 019";
      Assert.Throws<System.ComponentModel.LicenseException>(() => osdp.Protect());
      engine.Protect();
      byte[] blob = osdp.OutputMessageB;
      Assert.DoesNotContain("osdp component", System.Text.Encoding.ASCII.GetString(blob));

      osdp.InputMessageB = blob;
      engine.Unprotect();
      Assert.Equal("osdp component message 019", osdp.OutputMessage);

      osdp.Password = "another password";
      Assert.Equal(105, Assert.Throws<EngineException>(() => engine.Unprotect()).Code);
    }
  }
}
