using System;
using System.Collections.Generic;
using System.IO;
using ibe_core;
using nsoftware.InEDI;
using Xunit;

// Drives Profilemgr's core ProfilemgrCore (what the component creates) over a profile folder the test makes.
public class ProfilemgrTests {
    private sealed class Owner : IProfilemgrEvents {
        public readonly List<string> Partners = new List<string>();
        public void FireError(int errorCode, string description) { }
        public void FirePartner(string partnerIdentifier, string partnerURL) { Partners.Add(partnerIdentifier + " " + partnerURL); }
        public void FirePartnerDirectory(string name, string[] directory) { }
        public void FireProperty(string propName, string propValue) { }
    }

    private static ProfilemgrCore Core(Owner owner) {
        var core = new ProfilemgrCore(owner, new object());
        core.Reset();
        core.SetDataDir(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "profiles-" + Guid.NewGuid())).FullName);
        return core;
    }

    [Fact]
    public void SavesAPartnerProfileAndLoadsItBack() {
        var owner = new Owner();
        var core = Core(owner);
        core.SetOrganization("Acme");
        core.SetURL("http://127.0.0.1:8080/as2");
        core.SetRequireSign(true);
        core.SetProperty("AS2Identifier", "ACME-AS2");
        core.SaveProfile("Acme");
        Assert.True(Directory.Exists(core.GetDirIncoming()));
        string dataDir = core.GetDataDir();
        core.Reset();
        core.SetDataDir(dataDir);
        core.LoadProfile("Acme");
        Assert.Equal("http://127.0.0.1:8080/as2", core.GetURL());
        Assert.True(core.GetRequireSign());
        Assert.Equal("ACME-AS2", core.GetProperty("AS2Identifier"));
        core.ListPartners();
        Assert.Equal(new[] { "Acme http://127.0.0.1:8080/as2" }, owner.Partners);
    }

    [Fact]
    public void LoadingAnUnknownPartnerIsAnError() {
        var error = Assert.Throws<InEDIException>(() => Core(new Owner()).LoadProfile("Nobody"));
        Assert.Equal(1305, error.Code);
    }
}
