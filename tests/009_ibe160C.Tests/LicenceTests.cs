using System.ComponentModel;
using ibe160C;
using Xunit;

public class LicenceTests
{
    [Fact]
    public void RuntimeKeyCheckRefusesThePlaceholderKey()
    {
        Assert.False(um.T());
        int flags = 1;
        Assert.Null(n.E(91, typeof(object), ref flags));
        Assert.Throws<LicenseException>(() => n.s(91, typeof(object), "YOUR_RUNTIME_LICENSE"));
        // Mllpserver checks through its own engine runtime (EngineInternal.Licensing), which refuses as well.
        Assert.Throws<LicenseException>(() => new nsoftware.InEDI.Mllpserver("YOUR_RUNTIME_LICENSE"));
        Assert.False(EngineInternal.UnmanagedData.IsLicenseCheckSkipped());
        Assert.Throws<LicenseException>(() => new nsoftware.InEDI.Gisbsender("YOUR_RUNTIME_LICENSE"));
        Assert.Throws<LicenseException>(() => new nsoftware.InEDI.Gisbreceiver("YOUR_RUNTIME_LICENSE"));
        Assert.Throws<LicenseException>(() => new nsoftware.InEDI.Rnifsender("YOUR_RUNTIME_LICENSE"));
        Assert.Throws<LicenseException>(() => new nsoftware.InEDI.Oftpclient("YOUR_RUNTIME_LICENSE"));
        Assert.Throws<LicenseException>(() => new nsoftware.InEDI.As4client("YOUR_RUNTIME_LICENSE"));
        Assert.Throws<LicenseException>(() => new nsoftware.InEDI.Sftp("YOUR_RUNTIME_LICENSE"));
        Assert.Throws<LicenseException>(() => new nsoftware.InEDI.Profilemgr("YOUR_RUNTIME_LICENSE"));
        Assert.Throws<LicenseException>(() => new nsoftware.InEDI.Oftpserver("YOUR_RUNTIME_LICENSE"));
    }

    [Fact]
    public void UnknownConfigurationSettingIsAnEngineError()
    {
        var engine = new um(new object());
        var e = Assert.Throws<EdiEngineException>(() => engine.Config("NoSuchSetting=1"));
        Assert.Equal(101, e.U());
    }
}
