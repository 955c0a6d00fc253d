using System;
using System.Collections.Generic;
using System.ComponentModel;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Tsp;
using Org.BouncyCastle.Utilities.Encoders;
using Xunit;

namespace Tests003
{
    /// <summary>Core.MessageTimestamperComponent (the MessageTimestamper engine). Its Timestamp ends in SBMessages'
    /// TElMessageTimestamper, which begins with the unit's refusing licence check; the step behind it is the engine's own
    /// TSP client on a virtual TSA, whose request the engine hands (as hex) to its TimestampRequest event.</summary>
    public class MessageTimestamperTests : App.Events.ITimestampEvents
    {
        Func<TimeStampRequest, byte[]> tsa;
        readonly List<string> notes = new List<string>();

        public void FireTLSCertValidate(string h, string ip, bool[] accept) { }
        public void FireError(int code, string text) { }
        public void FireExternalSign(string id, string alg, string pars, string data, string[] signed) { }
        public void FireNotification(string id, string param) => notes.Add(id);
        public void FireTimestampRequest(string url, string request, string[] response, bool[] suppress)
        {
            byte[] a = tsa(new TimeStampRequest(Hex.Decode(request)));
            response[0] = Hex.ToHexString(a);
        }

        int Stamp(byte[] digest, out byte[] token)
        {
            var engine = new Core.MessageTimestamperComponent(this, new object());
            engine.TspClient.Configure("virtual://tsa", "SHA256", "", 0);
            int sr = 0, fi = 0;
            token = null;
            return engine.TspClient.Timestamp(digest, ref sr, ref fi, ref token);
        }

        [Fact]
        public void EngineTspClientGetsTokenThroughTheEvent()
        {
            byte[] digest = TspClientTests.Sha256("message");
            tsa = r => TspClientTests.Answer(r);
            Assert.Equal(0, Stamp(digest, out byte[] token));
            var tst = new TimeStampToken(new CmsSignedData(token));
            tst.Validate(TspClientTests.Cert);
            Assert.Equal(digest, tst.TimeStampInfo.GetMessageImprintDigest());
            Assert.Contains("TimestampRequest", notes);

            var engine = new Core.MessageTimestamperComponent(this, new object()) { TimestampServer = "virtual://tsa", InputData = new byte[] { 1, 2, 3 } };
            Assert.Throws<SBBaseClasses.EElLicenseError>(() => engine.Timestamp());
        }

        [Fact]
        public void ComponentRefusesWithoutKeyAndAnswersItsEngineThroughItsEvent()
        {
            using (var component = new nsoftware.SecureBlackbox.MessageTimestamper())
            {
                component.OnTimestampRequest += (s, e) => e.TimestampResponse = Hex.ToHexString(TspClientTests.Answer(new TimeStampRequest(Hex.Decode(e.TimestampRequest))));
                Assert.Throws<LicenseException>(() => component.Timestamp());

                var engine = new Core.MessageTimestamperComponent(component, new object());
                engine.TspClient.Configure("virtual://tsa", "SHA256", "", 0);
                byte[] digest = TspClientTests.Sha256("message"), token = null;
                int sr = 0, fi = 0;
                Assert.Equal(0, engine.TspClient.Timestamp(digest, ref sr, ref fi, ref token));
                Assert.Equal(digest, new TimeStampToken(new CmsSignedData(token)).TimeStampInfo.GetMessageImprintDigest());
            }
        }

        [Fact]
        public void TokenOverAnotherDigestAndUnsupportedServerAreRefused()
        {
            tsa = r => TspClientTests.Answer(r, TspClientTests.Sha256("other"));
            Assert.Equal(SBTSPCommon.__Global.SB_TSP_ERROR_WRONG_IMPRINT, Stamp(TspClientTests.Sha256("message"), out _));
            Assert.Contains("TimestampError", notes);

            var engine = new Core.MessageTimestamperComponent(this, new object()) { TimestampServer = "ftp://tsa", InputData = new byte[] { 1 } };
            var e = Assert.ThrowsAny<Exception>(() => engine.Timestamp());
            Assert.Contains("Unsupported timestamp type", e.Message);
        }
    }
}
